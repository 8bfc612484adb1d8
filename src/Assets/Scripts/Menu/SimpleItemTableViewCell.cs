/*
 * Table cell that shows a row's name and, when the cell is clicked, runs the click action copied
 * from that row's data.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

[RequireComponent(typeof(Button))]
public class SimpleItemTableViewCell : TableViewCell<SimpleItemTableData>
{
	[SerializeField]
	private Text mItemName;

	public UnityAction mClickEvent;

	public override void UpdateContent(SimpleItemTableData itemData)
	{
		mItemName.text = itemData.mItemName;
		mClickEvent = itemData.mClickEvent;
	}

	protected override void OnClickInvoke()
	{
		// Rows built without an action do nothing when clicked.
		if (mClickEvent != null) {
			mClickEvent();
		}
	}
}
