/*
 * Wraps the SimpleItemTableViewController found on mTableView during Start. Adds, renames, clears,
 * reversal and scroll position are all forwarded to it, and every row's click calls
 * OnClickMenuButton with that row's item id.
 */
using MyLib;
using UnityEngine;
using UnityEngine.Events;

public abstract class AbstractSimpleItemTableViewController : AbstractReturnButtonController
{
    [SerializeField]
    private GameObject mTableView;

    private SimpleItemTableViewController mTvc;

    protected override void Start()
    {
        base.Start();
        mTvc = mTableView.GetComponent<SimpleItemTableViewController>();
    }

    protected void AddItemData(int id, string name)
    {
        SimpleItemTableData d = new SimpleItemTableData();
        d.mItemId = id;
        d.mItemName = name;
        // The click passes the item id, not the row position, as the index argument.
        d.mClickEvent = () => OnClickMenuButton(id);

        mTvc.AddItemData(d);
    }

    protected void AddItemData(int id, string name, int index)
    {
        SimpleItemTableData d = new SimpleItemTableData();
        d.mItemId = id;
        d.mItemName = name;
        d.mClickEvent = () => OnClickMenuButton(id);

        mTvc.AddItemData(d, index);
    }

    protected void ChangeItemData(int id, string name)
    {
        // Only the stored name changes; UpdateContents must run to show it.
        SimpleItemTableData d = mTvc.GetItemData(id);
        d.mItemName = name;
    }

    protected void UpdateContents()
    {
        mTvc.UpdateContents();
    }

    protected void ClearItemData(bool isScrollPosReset)
    {
        mTvc.ClearItemData(isScrollPosReset);
    }

    protected void ReverseItemData() {
        mTvc.ReverseItemData();
    }

    protected int GetScrollPosition()
    {
        return mTvc.GetScrollPosition();
    }

    protected void SetScrollPosition(int y)
    {
        mTvc.SetScrollPosition(y);
    }

    protected abstract void OnClickMenuButton(int index);
}
