/*
 * Row data for the gacha item list: icon, title, value and the row's click action.
 */
using UnityEngine.Events;

public class GachaItemTableData
{
    public int mItemId;
    public int mIconId;
    public int mIconCoverFlg;
    public string mTitle;
    public int mValue;
    public int mValueFlg;
    public UnityAction mClickEvent;
}
