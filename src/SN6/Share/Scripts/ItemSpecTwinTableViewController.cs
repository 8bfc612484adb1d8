/*
 * Defines the row data for item lists, plus the cell and table controller that display it. A
 * cell's UpdateContent copies a row's name, level, info, highlight, lock state and click action
 * into its UI. The controller fixes row height, spacing and padding for the
 * TwinTableViewController base.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ItemSpecTableData
{
    public int mItemId;

    public string mItemName;
    public int mItemLevel;
    public int mNextLevel;
    public bool mIsRefineable;
    public string mItemInfo;
    public bool mIsSelect;
    public string mEnchantIds;
    public string mEnchantLevels;
    public bool mIsLock;

    /// <summary>
    /// Action run when this row's cell is clicked.
    /// </summary>
    public UnityEngine.Events.UnityAction mClickEvent;
}

/// <summary>
/// アイテム売却画面用.
/// 上のやつに加え、アイテム数と売却価格の表示UIを含む
/// </summary>
public class ItemSpecTableDataForSell : ItemSpecTableData
{
    //これはマスターのID
    //アイテム売却時はマスターID単位で売却したい
    //売却時はマスターIDを元に売却しよう
    public int mItemMasterId;
    //これは売却対象アイテムの総数
    public int mItemNum;
    //これは単価x毎度入替わる個数を元にした最大値
    public int mItemValue;
}
[RequireComponent(typeof(Button))]
public class ItemSpecTableViewCell : TableViewCell<ItemSpecTableData>
{
    [SerializeField] Text mItemNameLabel;
    [SerializeField] Text mItemLevelLabel;
    [SerializeField] Text mItemInfoLabel;
    [SerializeField] Image mHighlight;
    [SerializeField] Image mLock;

    public UnityAction mClickEvent;

    /// <summary>
    /// セルにパラメータを設定
    /// </summary>
    /// <param name="itemData">Item spec data.</param>
    public override void UpdateContent(ItemSpecTableData itemData)
    {
        mItemNameLabel.text = itemData.mItemName;
        // Names of 14 or more characters use the smaller font size 32; shorter names use 34.
        if (mItemNameLabel.text.Length >= 14)
        {
            mItemNameLabel.fontSize = 32;
        }
        else
        {
            mItemNameLabel.fontSize = 34;
        }

        // The level label is hidden only when there is no next level and the item either has a
        // level below 1 or cannot be refined. Otherwise it shows the level label and level, plus
        // an arrow and the next level when that is higher; for example, level 3 with next level 4
        // shows the arrow form.
        if (itemData.mNextLevel == 0 && (itemData.mItemLevel < 1 || !itemData.mIsRefineable))
        {
            mItemLevelLabel.gameObject.SetActive(false);
        }
        else
        {
            mItemLevelLabel.gameObject.SetActive(true);
            System.Text.StringBuilder levelTextBuilder = new System.Text.StringBuilder();
            levelTextBuilder.Append(MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_LEVEL)).Append(itemData.mItemLevel);
            if (itemData.mItemLevel < itemData.mNextLevel)
            {
                levelTextBuilder.Append(MyLib.Define._2BYTE_RIGHT_ARROW).Append(itemData.mNextLevel);
            }
            mItemLevelLabel.text = levelTextBuilder.ToString();
        }
        mItemInfoLabel.text = itemData.mItemInfo;
        mHighlight.gameObject.SetActive(itemData.mIsSelect);
        // mLock may be left unassigned, so the lock icon is optional; its active state is changed
        // only when it differs from the row's value.
        if (mLock != null)
        {
            if (itemData.mIsLock != mLock.gameObject.activeSelf)
            {
                mLock.gameObject.SetActive(itemData.mIsLock);
            }
        }
            
        // Stored on each content update, so a cell clicked after being given a new row invokes
        // that row's action; OnClickInvoke does nothing when the row has none.
        mClickEvent = itemData.mClickEvent;
    }

    protected override void OnClickInvoke ()
    {
        if(mClickEvent != null){
            mClickEvent.Invoke();
        }
    }
}
[RequireComponent(typeof(ScrollRect))]
public class ItemSpecTwinTableViewController : TwinTableViewController<ItemSpecTableData>
{
    /// <summary>
    /// Every row is 135 units high with 10 between rows, and the visible area is padded by 100 at
    /// the top and bottom.
    /// </summary>
    protected override float CellHeightAtIndex(int index)
    {
        return 135f;
    }

    protected override RectOffset GetScrollContentPadding()
    {
        return new RectOffset();
    }

    protected override RectOffset GetVisibleRectPadding()
    {
        return new RectOffset(0, 0, 100, 100);
    }

    protected override float GetSpacingHeight()
    {
        return 10f;
    }

    /// <summary>
    /// Returns 15 as the item-count threshold used for disabling the scroll bar.
    /// </summary>
    protected override int GetThresholdItemNumForScrollBarDisable()
    {
        return 15;
    }
}
