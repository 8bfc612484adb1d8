/*
 * Supplies fixed layout values for ranking rows: height 96, no content padding, 80 units of
 * visible padding above and below, spacing 3 and a scrollbar threshold of 10.
 */
using MyLib;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class UserRankingTableViewController : TableViewController<UserRankingTableData> {
	protected override float CellHeightAtIndex(int index) {
		return 96;
	}

	protected override RectOffset GetScrollContentPadding() {
		return new RectOffset();
	}

	protected override RectOffset GetVisibleRectPadding() {
		return new RectOffset(0, 0, 80, 80);
	}

	protected override float GetSpacingHeight() {
		return 3;
	}

	protected override int GetThresholdItemNumForScrollBarDisable() {
		return 10;
	}
}
