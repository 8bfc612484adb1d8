/*
 * Row data for the simple list: an item ID, the name shown in the row, and an optional click
 * action.
 */
using UnityEngine.Events;

/// <summary>
/// 名前だけのリストのデータ
/// </summary>
public class SimpleItemTableData
{
	public int mItemId;
	public string mItemName;
	public UnityAction mClickEvent;
}
