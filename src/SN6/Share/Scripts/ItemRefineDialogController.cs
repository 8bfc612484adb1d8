/*
 * Runs a refine dialog in which the player spends EXP to try to raise one item's level, optionally
 * using refine stones or oil to change the odds and the penalty for failure. SetDialog reads the
 * item, its level cap and the stone and oil counts from the database, then wires the toggles and
 * buttons. Each OnRefine attempt rolls a random number, updates the working level and item counts,
 * appends a colored line to the result log, refreshes the labels and charges EXP through the
 * listener. Level and counts are kept only in fields until RefineFinish reports them through
 * OnDecide.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ItemRefineDialogController : AbstractDialogController
{
    [SerializeField] Text mTitle;
    [SerializeField] Text mItemName;
    [SerializeField] Text mPriceLabel;
    [SerializeField] Text mPrice;
    [SerializeField] Text mPercentLabel;
    [SerializeField] Text mParcent;
    [SerializeField] Text mFailedLevelLabel;
    [SerializeField] Text mFailedLevel;
    [SerializeField] Text mToggleLabel;
    [SerializeField] Text mHighToggleLabel;
    [SerializeField] Text mResultMessage;
    [SerializeField] Toggle mToggle;
    [SerializeField] Toggle mHighToggle;
    [SerializeField] Text mHaveItems;
    [SerializeField] Scrollbar mResultMessageScrollbar;
    [SerializeField] Button mPositiveButton;
    [SerializeField] Button mNegativeButton;

    /// <summary>
    /// Lowest level after a failed refine: a plain failure resets to it, and a stone failure cannot
    /// drop below it.
    /// </summary>
    static readonly int IF_FAILED_LEVEL = 1;

    /// <summary>
    /// These ids are only stored so they can be passed back unchanged in OnDecide.
    /// </summary>
    int mSelectedItemId;
    int mRefineStoneItemId;
    int mRefineOilItemId;

    string mItemNameText;
    int mItemLevel;
    /// <summary>
    /// EXP cost of one attempt, charged through the listener after every attempt, whether it
    /// succeeds or fails.
    /// </summary>
    int mPriceForItemRefine;
    /// <summary>
    /// Working counts that OnRefine decreases. A capture row that does not exist counts as zero.
    /// </summary>
    int mRefineStoneNum;
    int mRefineOilNum;

    /// <summary>
    /// These mirror the two toggles. CheckToggleState keeps at most one of them true when a toggle
    /// is turned on.
    /// </summary>
    bool mIsUseSpecialItem;
    bool mIsUseHighSpecialItem;

    int mItemLevelMax;

    ItemRefineDialogEventListener mListener;
    /// <summary>
    /// Set after each attempt so that the next scrollbar change resets the scrollbar once.
    /// </summary>
    bool mIsUpdateScrollbar;
    /// <summary>
    /// While true, toggle changes made by code do not play the button sound.
    /// </summary>
    bool mIsAutoToggleUpdate;

    public virtual void SetDialog(int selectedItemId, int refineStoneItemId, int refineOilItemId, ItemRefineDialogEventListener listener)
    {
        mSelectedItemId = selectedItemId;
        mRefineStoneItemId = refineStoneItemId;
        mRefineOilItemId = refineOilItemId;

        MyDatabase database = MyDatabase.Instance;
        ItemCaptureTable itemCaptureTable = database.GetItemCaptureTable();

        ItemCaptureData selectedItemCaptureData = itemCaptureTable.SelectFromPrimaryKey(selectedItemId);
        ItemMasterData selectedItemMasterData = database.GetItemMasterTable().SelectFromPrimaryKey(selectedItemCaptureData.itemId);

        mItemNameText = MyLib.TextManager.Get(database.GetTextMasterTable().SelectFromPrimaryKey(selectedItemMasterData.nameId).define);
        mItemLevel = selectedItemCaptureData.level;
        mItemLevelMax = selectedItemMasterData.maxLevel;

        // Cost grows linearly with rank, for example rank 3 costs 3 times ITEM_VALUE_RANK_COEF.
        mPriceForItemRefine = selectedItemMasterData.rank * (int)MyLib.Define.ITEM_VALUE_RANK_COEF;

        ItemCaptureData refineStoneItemCaptureData = itemCaptureTable.SelectFromPrimaryKey(refineStoneItemId);
        if (refineStoneItemCaptureData == null)
        {
            mRefineStoneNum = 0;
        }
        else
        {
            mRefineStoneNum = refineStoneItemCaptureData.num;
        }
        ItemCaptureData refineOilItemCaptureData = itemCaptureTable.SelectFromPrimaryKey(refineOilItemId);
        if (refineOilItemCaptureData == null)
        {
            mRefineOilNum = 0;
        }
        else
        {
            mRefineOilNum = refineOilItemCaptureData.num;
        }

        mListener = listener;

        mTitle.text = MyLib.TextManager.Get(MyLib.TextManager.KEY.DIALOG_TITLE_REFINE_CONFIRM);
        mPriceLabel.text = MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_NEED_EXP);
        mPercentLabel.text = MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_SUCCESS_PERCENT);
        mFailedLevelLabel.text = MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_IF_FAILED_REFINE);
        mPrice.text = mPriceForItemRefine.ToString();
        mToggleLabel.text = MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_USE_REFINE_STONE);
        mHighToggleLabel.text = MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_USE_REFINE_OIL);

        // This runs before the toggle listeners are added, so any toggle this first sync forces
        // off does not reach the handlers.
        UpdateDialogLabels();

        mToggle.onValueChanged.AddListener(OnToggleChangeMediumRefine);
        mHighToggle.onValueChanged.AddListener(OnToggleChangeHighRefine);
        mResultMessageScrollbar.onValueChanged.AddListener(OnScrollbarValueChange);

        mPositiveButton.transform.FindChild("Text").gameObject.GetComponent<Text>().text = MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_REFINE);
        mPositiveButton.onClick.AddListener(() =>
                                           {
                                               BgmManager.PlaySound(MyLib.Define.SOUND_BUTTON);
                                               OnRefine();
                                           });

        mNegativeButton.transform.FindChild("Text").gameObject.GetComponent<Text>().text = MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_CLOSE);
        mNegativeButton.onClick.AddListener(() =>
                                           {
                                               BgmManager.PlaySound(MyLib.Define.SOUND_CANCEL);
                                               RefineFinish();
                                           });
    }

    /// <summary>
    /// Toggle state must be settled before UpdateRefineTerms, because the terms read the flags that
    /// UpdateToggleState sets.
    /// </summary>
    void UpdateDialogLabels()
    {
        UpdateItemName();
        UpdateToggleState();
        UpdateRefineTerms();
    }

    void UpdateItemName()
    {
        mItemName.text = mItemNameText + MyLib.Define.SPACE + MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_LEVEL) + mItemLevel;
    }

    /// <summary>
    /// Shows the odds and the level after failure, following the same rules OnRefine applies. The
    /// stone case is checked before the oil case.
    /// </summary>
    void UpdateRefineTerms()
    {
        StringBuilder percent = new StringBuilder();
        StringBuilder failedLevelText = new StringBuilder();

        failedLevelText.Append(MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_LEVEL));
        if (mIsUseSpecialItem)
        {
            percent.Append((int)MyLib.Define.PERCENT_FOR_ITEM_REFINE_WHEN_USE_STONE);
            // With decrement d, level L falls to max(L - d, 1), so a low level never shows below
            // the floor.
            failedLevelText.Append(Math.Max(mItemLevel - (int)MyLib.Define.DECREMENT_LEVEL_FOR_ITEM_REFINE_WHEN_USE_STONE, IF_FAILED_LEVEL));
        }
        else if (mIsUseHighSpecialItem)
        {
            percent.Append((int)MyLib.Define.PERCENT_FOR_ITEM_REFINE_WHEN_USE_OIL);
            // With oil, a failure keeps the current level.
            failedLevelText.Append(mItemLevel);
        }
        else
        {
            percent.Append((int)MyLib.Define.PERCENT_FOR_ITEM_REFINE);
            failedLevelText.Append(IF_FAILED_LEVEL);
        }
        percent.Append(MyLib.Define.PERCENT);
        mParcent.text = percent.ToString();
        mFailedLevel.text = failedLevelText.ToString();
    }

    /// <summary>
    /// Enables each option only when its cost can be paid. Stones need at least 1 to enable either
    /// toggle. Oil needs at least 20 stones and 1 oil, which matches what OnRefine deducts.
    /// </summary>
    void UpdateToggleState()
    {
        mHaveItems.text = string.Format(MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_HAVE_REFINE_ITEMS), mRefineStoneNum, mRefineOilNum);
        if (mRefineStoneNum < 1)
        {
            // Setting isOn to false turns off any option that can no longer be paid for, for
            // example after the counts drop.
            mToggle.isOn = false;
            mToggle.interactable = false;
            mHighToggle.isOn = false;
            mHighToggle.interactable = false;
        }
        else
        {
            mToggle.interactable = true;
            if (mRefineStoneNum < 20 || mRefineOilNum < 1)
            {
                mHighToggle.isOn = false;
                mHighToggle.interactable = false;
            }
            else
            {
                mHighToggle.interactable = true;
            }
        }
        // The toggles may have just been forced off, so the flags are re-read from them.
        mIsUseSpecialItem = mToggle.isOn;
        mIsUseHighSpecialItem = mHighToggle.isOn;
    }

    void OnToggleChangeMediumRefine(bool isCheck)
    {
        if (!mIsAutoToggleUpdate)
        {
            BgmManager.PlaySound(MyLib.Define.SOUND_BUTTON);
        }
        mIsUseSpecialItem = isCheck;
        // Only a toggle being turned on clears the other one. Turning one off leaves the other
        // unchanged.
        if (isCheck)
        {
            CheckToggleState(false);
        }
        UpdateRefineTerms();
    }

    void OnToggleChangeHighRefine(bool isCheck)
    {
        if (!mIsAutoToggleUpdate)
        {
            BgmManager.PlaySound(MyLib.Define.SOUND_BUTTON);
        }
        mIsUseHighSpecialItem = isCheck;
        if (isCheck)
        {
            CheckToggleState(true);
        }
        UpdateRefineTerms();
    }

    /// <summary>
    /// Turning the other toggle off fires its handler with false. That handler does not call back
    /// here, so there is no loop, and the flag keeps the sound from playing.
    /// </summary>
    void CheckToggleState(bool isHigh)
    {
        mIsAutoToggleUpdate = true;
        if (isHigh)
        {
            mToggle.isOn = false;
            mIsUseSpecialItem = false;
        }
        else
        {
            mHighToggle.isOn = false;
            mIsUseHighSpecialItem = false;
        }
        mIsAutoToggleUpdate = false;
    }

    void OnRefine()
    {
        // The EXP check comes before the level cap check. Neither failing check spends anything.
        if (UserData.GetHaveExp() < mPriceForItemRefine) {
            new SimpleDialogBuilder()
                .SetTitle(MyLib.TextManager.Get(MyLib.TextManager.KEY.DIALOG_TITLE_CONFIRM))
                .SetMessage(MyLib.TextManager.Get(MyLib.TextManager.KEY.DIALOG_MESSAGE_NOT_ENOUGH_EXP))
                .SetPositiveButton(MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_OK), null)
                .SetSingleButton(true)
                .Show(mBase);
            return;
        }

        if (mItemLevel >= mItemLevelMax) {
            new SimpleDialogBuilder()
                .SetTitle(MyLib.TextManager.Get(MyLib.TextManager.KEY.DIALOG_TITLE_CONFIRM))
                .SetMessage(MyLib.TextManager.Get(MyLib.TextManager.KEY.DIALOG_MESSAGE_CANT_REFINE_THIS_ITEM))
                .SetPositiveButton(MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_OK), null)
                .SetSingleButton(true)
                .Show(mBase);
            return;
        }

        // Without an option the plain odds apply, and no items are consumed.
        int successPercent = (int)MyLib.Define.PERCENT_FOR_ITEM_REFINE;
        if (mIsUseSpecialItem)
        {
            successPercent = (int)MyLib.Define.PERCENT_FOR_ITEM_REFINE_WHEN_USE_STONE;
            mRefineStoneNum -= 1;

        }
        else if (mIsUseHighSpecialItem)
        {
            successPercent = (int)MyLib.Define.PERCENT_FOR_ITEM_REFINE_WHEN_USE_OIL;
            // The oil option consumes 20 stones and 1 oil, the same amounts UpdateToggleState
            // requires.
            mRefineStoneNum -= 20;
            mRefineOilNum -= 1;
        }

        StringBuilder resultMessageBuilder = new StringBuilder();

        // When the log has more than 50 separated pieces, the oldest one is dropped. The loop then
        // re-adds a separator only after non-empty pieces, so the trailing empty piece does not
        // add an extra blank line.
        int limitLine = 50;
        string[] lines = mResultMessage.text.Split(MyLib.Define.CHAR_ENTER);
        if (lines.Length > limitLine)
        {
            // それ以前のメッセージはバッサリ割愛
            for (int i = 1; i < lines.Length; i++)
            {
                resultMessageBuilder.Append(lines[i]);
                if (!string.IsNullOrEmpty(lines[i]))
                {
                    resultMessageBuilder.Append(MyLib.Define.ENTER);
                }
            }
        }
        else
        {
            resultMessageBuilder.Append(mResultMessage.text);
        }

        int random = MyLib.MyRandom.Get();
        MyLib.Log.I("ItemRefineDialogController#OnRefine random=" + random + ", successPercent=" + successPercent);
        // The attempt succeeds when the roll is below the chosen percentage.
        if (random < successPercent)
        {
            resultMessageBuilder.Append("<color=green>");
            resultMessageBuilder.Append(MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_SUCCESS));
            mItemLevel += 1;
            // A second roll for an extra level is made only after a success.
            if (IsDoubleUp())
            {
                MyLib.Log.I("Item level double up!");
                mItemLevel += 1; // 2段階アップ！
            }
            // For example, level 9 with a cap of 10 rises to 11 after a double-up and is clamped
            // back to 10.
            if (mItemLevel > mItemLevelMax)
            {
                mItemLevel = mItemLevelMax;
            }
        }
        else
        {
            resultMessageBuilder.Append("<color=red>");
            resultMessageBuilder.Append(MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_FAILED));
            if (mIsUseSpecialItem)
            {
                mItemLevel = Math.Max(mItemLevel - (int)MyLib.Define.DECREMENT_LEVEL_FOR_ITEM_REFINE_WHEN_USE_STONE, IF_FAILED_LEVEL);
            }
            else if (!mIsUseHighSpecialItem)
            {
                mItemLevel = IF_FAILED_LEVEL;
            }
        }
        resultMessageBuilder.Append(MyLib.Define.SPACE);
        resultMessageBuilder.Append(MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_ITEM_LEVEL));
        resultMessageBuilder.Append(mItemLevel);
        resultMessageBuilder.Append("</color>");
        resultMessageBuilder.Append(MyLib.Define.ENTER);
        mResultMessage.text = resultMessageBuilder.ToString();
        mIsUpdateScrollbar = true;
        // UpdateDialogLabels may force toggles off when the counts run low, and this keeps those
        // changes silent.
        mIsAutoToggleUpdate = true;
        UpdateDialogLabels();
        mIsAutoToggleUpdate = false;
        mListener.OnExpendExp(mPriceForItemRefine);
    }

    /// <summary>
    /// Gives a chance of one extra level on success. The extra roll happens only when the player
    /// has SPECIAL_SKILL_6.
    /// </summary>
    bool IsDoubleUp()
    {
        if (StatusUtil.CheckHaveSpecialSkill(MyLib.Define.SPECIAL_SKILL_6, true, false))
        {
            int random = MyLib.MyRandom.Get();
            MyLib.Log.I("Special Skill random=" + random + ", successPercent=" + MyLib.Define.PERCENT_FOR_ITEM_REFINE_SPECIAL_SKILL);
            if (random < (int)MyLib.Define.PERCENT_FOR_ITEM_REFINE_SPECIAL_SKILL)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The first scrollbar change after an attempt resets the value to 0. Later changes are left
    /// alone until the next attempt sets the flag again.
    /// </summary>
    void OnScrollbarValueChange(float value)
    {
        if (mIsUpdateScrollbar)
        {
            mIsUpdateScrollbar = false;
            mResultMessageScrollbar.value = 0f;
        }
    }

    /// <summary>
    /// Closes the dialog, then reports the final level and the remaining stone and oil counts so
    /// the caller can store them.
    /// </summary>
    void RefineFinish()
    {
        Dismiss();
        mListener.OnDecide(mSelectedItemId, mItemLevel, mRefineStoneItemId, mRefineOilItemId, mRefineStoneNum, mRefineOilNum);
    }

    /// <summary>
    /// Lets outside code close the dialog through the same path as the close button, so the results
    /// are still reported.
    /// </summary>
    public void ForceFinish()
    {
        RefineFinish();
    }
}
