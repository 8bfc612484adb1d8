/*
 * Supplies layout values for a table of SimpleItemTableData, with each item's height depending on
 * the line breaks in its name.
 */
using MyLib;
using UnityEngine;
using UnityEngine.UI;


[RequireComponent(typeof(ScrollRect))]
public class TableViewDialogTableViewController : TableViewController<SimpleItemTableData> {
	protected override float CellHeightAtIndex(int index) {
		// 初期の縦のサイズ84に＋改行数 X 1行の高さ（38 X n）
		float defaultHeight = 84f;
		float unitLength = 38f;
		int unitNum = StringUtil.CountChar(this.GetItemData(index).mItemName, Define.ENTER);
		// Example: if CountChar returns 2, the height is 84 + 38 × 2 = 160.
		return defaultHeight + (unitLength * unitNum);
	}

	protected override RectOffset GetScrollContentPadding() {
		return new RectOffset();
	}

	protected override RectOffset GetVisibleRectPadding() {
		return new RectOffset(0, 0, 80, 80);
	}

	protected override float GetSpacingHeight() {
		return 5;
	}
	
	protected override int GetThresholdItemNumForScrollBarDisable() {
		return 10;
	}
}
