/*
 * Dialog that lists an item's enchant slots and lets the player reroll a slot's enchant entirely
 * or reroll only its value. SetDialog parses the item's id and level strings into parallel lists,
 * clones a hidden template row for each slot, stacks the rows downward and sizes the dialog. Row
 * buttons call back with the row index, the lists and row texts are updated, the listener is
 * notified and the gold-based button disabling is checked again. Closing writes the lists back
 * into the ItemCaptureData only if something was rerolled, then reports to the listener.
 */
using UnityEngine;
using UnityEngine.UI;
using MyLib;
using UnityEngine.Events;
using System.Text;
using System.Collections.Generic;

public class EnchantChangeDialogController : AlertDialogController, EnchantChangeDialogItemClickListener
{
    [SerializeField]
    private GameObject mItemBase;
    [SerializeField]
    private Button mHelpButton;
    [SerializeField]
    private Button mCloseButton;
    
    /// <summary>
    /// The final dialog height is this value plus the heights of every row except the last.
    /// </summary>
    public static readonly int MIN_HEIGHT = 370;
    
    protected override void Start()
    {
        // Hides the template row; the rows built in AddListItem are clones that are activated
        // individually.
        mItemBase.gameObject.SetActive(false);
    }

    public void SetDialog(GameObject baseObj,
                          ItemCaptureData data, int rank, int kind,
                          EnchantChangeDialogEventListener listener)
    {
        mItemCaptureData = data;
        mItemRank = rank;
        mItemKindFlg = kind;

        mListener = listener;

        SetBase(baseObj);

        MyDatabase db = MyDatabase.Instance;
        TextMasterTable textTable = db.GetTextMasterTable();
        ItemCaptureTable itemCapTable = db.GetItemCaptureTable();
        EnchantMasterTable enchantTable = db.GetEnchantMasterTable();

        // The title is the item's name text, a space, the level label and data.level.
        ItemMasterData itemData = db.GetItemMasterTable().SelectFromPrimaryKey(data.itemId);

        StringBuilder titleSB = new StringBuilder();
        titleSB.Append(TextManager.Get(textTable.SelectFromPrimaryKey(itemData.nameId).define));
        titleSB.Append(" ");
        titleSB.Append(TextManager.Get(TextManager.KEY.LABEL_LEVEL));
        titleSB.Append(data.level);

        SetTitle(titleSB.ToString());
        SetMessage(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_REROLL_PRICE));

        // The id and level lists are read by the same index, so the level list must have at least
        // as many entries as the id list.
        mEnchantIdList = StringUtil.ParseNumsArrayStringToIntList(data.enchantIds);
        mEnchantLevelList = StringUtil.ParseNumsArrayStringToIntList(data.enchantLevels);
        List<string> textList = new List<string>();
        List<string> pointList = new List<string>();
        List<string> maxPointList = new List<string>();
        List<bool> pointRerollFlg = new List<bool>();

        for (int i = 0; i < mEnchantIdList.Count; i++)
        {
            int enchantId = mEnchantIdList[i];
            int enchantLevel = mEnchantLevelList[i];

            // Id 0 is an empty slot: it shows a hyphen with a blank value and a blank max, and the
            // blank max makes the row hide its max label.
            if (enchantId == 0)
            {
                textList.Add(Define.HYPHEN);
                pointList.Add(string.Empty);
                maxPointList.Add(string.Empty);
            }
            else
            {
                textList.Add(TextManager.Get(textTable.SelectFromPrimaryKey(enchantTable.SelectFromPrimaryKey(enchantId).nameId).define));
                pointList.Add(ResourceManager.GetEnchantPointText(enchantId, enchantLevel));

                int min, max;
                // Only the upper end of the level range is shown. For enchant id 1 it is
                // multiplied by ten before formatting, and OnClickKindButton does the same.
                StatusUtil.GetEnchantsLevelRange(enchantId, data.level, out min, out max);
                if (enchantId == 1)
                {
                    max *= 10;
                }
                maxPointList.Add(ResourceManager.GetEnchantPointText(enchantId, max));

            }

            pointRerollFlg.Add(IsPointRerollable(enchantId));
        }

        bool isDisableReroll;
        bool isDisablePointReroll;
        // The gold check runs once here and the same flags go to every row.
        GetDisableRerollButtonFlags(out isDisableReroll, out isDisablePointReroll);

        for (int i = 0; i < textList.Count; i++)
        {
            int addHeight = AddListItem(i, textList[i], pointList[i], maxPointList[i], pointRerollFlg[i],
                                        isDisableReroll, isDisablePointReroll, listener);
            // The last row's height is left out of the total; for example three rows of 60 add
            // 120, giving a height of 370 + 120 = 490.
            if (i < textList.Count - 1)
            {
                mItemsHeight += addHeight;
            }
        }

        mHelpButton.onClick.AddListener(OnClickHelpButton);

        // Closing the dialog runs OnFinishEnchantReroll, which writes back any changes and
        // notifies the listener.
        SetButton(ref mCloseButton, TextManager.Get(TextManager.KEY.LABEL_CLOSE), Define.SOUND_CANCEL, OnFinishEnchantReroll);

        // Calls the base version directly because this class overrides SetHeight to do nothing.
        base.SetHeight(MIN_HEIGHT + mItemsHeight);
    }

    /// <summary>
    /// Point-only rerolls are blocked for empty slots and for enchant ids 901 and 902.
    /// </summary>
    private bool IsPointRerollable(int enchantId)
    {
        return !(enchantId == 0 || enchantId == 901 || enchantId == 902);
    }

    private void GetDisableRerollButtonFlags(out bool isDisableReroll, out bool isDisablePointReroll)
    {
        isDisableReroll = false;
        isDisablePointReroll = false;

        // The checks are nested: point reroll is disabled below ENCHANT_ONLY_POINT_VAL, and full
        // reroll is disabled only when gold is also below ENCHANT_REROLL_VAL.
        long haveGold = UserData.GetHaveGold();

        if (haveGold < Define.ENCHANT_ONLY_POINT_VAL)
        {
            isDisablePointReroll = true;
            if (haveGold < Define.ENCHANT_REROLL_VAL)
            {
                isDisableReroll = true;
            }
        }

    }

    /// <summary>
    /// The reroll handlers run this after calling the listener, so the gold is read after that
    /// callback. Rows only ever get disabled here; nothing is re-enabled.
    /// </summary>
    private void CheckDisableRerollButtons()
    {
        bool isDisableReroll;
        bool isDisablePointReroll;
        GetDisableRerollButtonFlags(out isDisableReroll, out isDisablePointReroll);

        foreach (EnchantChangeDialogItemController item in mItemList)
        {
            item.SetDisableRerollButtons(isDisableReroll, isDisablePointReroll);
        }
    }

    /// <summary>
    /// Clones the template, keeps its scale and offsets across the reparent, places the clone at
    /// mAnchoredPosY and moves that cursor down by the row height. With rows 60 high the rows sit
    /// at -150, -210 and -270. Returns the height so SetDialog can total it.
    /// </summary>
    private int AddListItem(int index, string kind, string point, string maxPoint, bool isRerollPoint,
                            bool isDisableReroll, bool isDisablePointReroll,
                            EnchantChangeDialogEventListener listener)
    {

        GameObject obj = GameObject.Instantiate(mItemBase);
        obj.gameObject.SetActive(true);

        RectTransform rt = obj.GetComponent<RectTransform>();
        Vector3 scale = rt.localScale;
        Vector2 size = rt.sizeDelta;
        Vector2 min = rt.offsetMin;
        Vector2 max = rt.offsetMax;

        // SetParent keeps the world position, which can change local values, so the saved scale
        // and offsets are reapplied afterward.
        obj.transform.SetParent(mItemBase.transform.parent);
        RectTransform rt2 = obj.GetComponent<RectTransform>();

        rt2.localScale = scale;

        rt2.offsetMin = min;
        rt2.offsetMax = max;

        Vector2 anchor = rt2.anchoredPosition;
        anchor.y = mAnchoredPosY;
        rt2.anchoredPosition = anchor;

        // The row height is truncated to an int both for the cursor and for the returned total.
        int height = (int)rt2.sizeDelta.y;
        mAnchoredPosY -= height;

        EnchantChangeDialogItemController controller = obj.GetComponent<EnchantChangeDialogItemController>();

        // The disable flags are set before SetEnablePointButton, because that call leaves the
        // point button alone once gold has disabled it.
        controller.SetDisableRerollButtons(isDisableReroll, isDisablePointReroll);

        controller.SetKind(kind);
        controller.SetPoint(point);
        controller.SetPointMax(maxPoint);
        controller.SetEnablePointButton(isRerollPoint);
        // The index becomes the row's tag, which comes back in click callbacks and indexes
        // mItemList and both enchant lists.
        controller.SetEventListener(index, this);

        mItemList.Add(controller);

        return height;
    }

    public void SetButtonText(int index, string text)
    {
        // The label is the row's child object named "Text"; index must be a valid position in
        // mItemList.
        GameObject obj = mItemList[index].transform.FindChild("Text").gameObject;
        obj.GetComponent<Text>().text = text;
    }

    protected override int GetMinHeight()
    {
        return MIN_HEIGHT;
    }

    public override void SetHeight(int height)
    {
        //何も書かない
    }

    public void OnClickHelpButton()
    {
        mListener.OnClickHelpButton();
    }

    //EnchantChangeDialogItemClickListenerから
    public void OnClickKindButton(int tag)
    {
        // A full reroll draws a new enchant id and level from the item's rank, level and kind,
        // replaces that slot in both lists, and refreshes the row's name, value, max and point
        // button.
        BgmManager.PlaySound(Define.SOUND_BUTTON);
        // Marks the dialog as changed so closing writes the lists back into the item data.
        mIsReroll = true;

        int enchantId, enchantLevel;
        StatusUtil.GetSingleEnchant(mItemRank, mItemCaptureData.level, mItemKindFlg,
                                    out enchantId, out enchantLevel);
        mEnchantIdList[tag] = enchantId;
        mEnchantLevelList[tag] = enchantLevel;

        MyDatabase db = MyDatabase.Instance;
        TextMasterTable textTable = db.GetTextMasterTable();
        EnchantMasterTable enchantTable = db.GetEnchantMasterTable();

        EnchantChangeDialogItemController item = mItemList[tag];

        item.SetKind(TextManager.Get(textTable.SelectFromPrimaryKey(
            enchantTable.SelectFromPrimaryKey(enchantId).nameId).define));
        item.SetPoint(ResourceManager.GetEnchantPointText(enchantId, enchantLevel));

        int min, max;
        StatusUtil.GetEnchantsLevelRange(enchantId, mItemCaptureData.level, out min, out max);
        if (enchantId == 1)
        {
            max *= 10;
        }
        item.SetPointMax(ResourceManager.GetEnchantPointText(enchantId, max));

        // If the new enchant is 901 or 902 the point button is turned off, unless gold had already
        // disabled it.
        item.SetEnablePointButton(IsPointRerollable(enchantId));

        mListener.OnEnchantReroll();
        CheckDisableRerollButtons();
    }

    public void OnClickPointButton(int tag)
    {
        // A point-only reroll keeps the slot's enchant id and draws only a new level for it at the
        // item's level.
        BgmManager.PlaySound(Define.SOUND_BUTTON);

        mIsReroll = true;

        int enchantId = mEnchantIdList[tag];
        int enchantPoint = StatusUtil.GetRamdomEnchantsLevel(mEnchantIdList[tag], mItemCaptureData.level);
        mEnchantLevelList[tag] = enchantPoint;

        EnchantChangeDialogItemController item = mItemList[tag];
        item.SetPoint(ResourceManager.GetEnchantPointText(enchantId, enchantPoint));

        mListener.OnOnlyPointReroll();
        CheckDisableRerollButtons();
    }

    private void OnFinishEnchantReroll()
    {
        // Without a reroll the item data is left untouched; either way the listener receives the
        // same ItemCaptureData object.
        if (mIsReroll)
        {
            mItemCaptureData.enchantIds = StringUtil.ParseNumsArrayToString(mEnchantIdList.ToArray());
            mItemCaptureData.enchantLevels = StringUtil.ParseNumsArrayToString(mEnchantLevelList.ToArray());
        }

        mListener.OnFinishEnchantReroll(mIsReroll, mItemCaptureData);
    }

    /// <summary>
    /// Dismisses the dialog and then reports the result exactly as the close button would.
    /// </summary>
    public void ForceFinish()
    {
        Dismiss();
        OnFinishEnchantReroll();
    }

    private ItemCaptureData mItemCaptureData;
    private List<int> mEnchantIdList;
    private List<int> mEnchantLevelList;
    private int mItemRank;
    private int mItemKindFlg;

    private bool mIsReroll = false;

    private List<EnchantChangeDialogItemController> mItemList = new List<EnchantChangeDialogItemController>();

    /// <summary>
    /// The y position for the next row; the first row is placed at -150, and each row lowers this
    /// by its own height.
    /// </summary>
    private float mAnchoredPosY = -150f;

    private EnchantChangeDialogEventListener mListener;

    /// <summary>
    /// Sum of the heights of every row except the last, added to MIN_HEIGHT in SetDialog.
    /// </summary>
    private int mItemsHeight = 0;
}
