/*
 * Supplies the layout numbers the generic table controller asks for: every row is 170 high with 10
 * between rows, there is no content padding, the visible rect gets an 80-unit top and bottom
 * margin, and the scroll bar disable threshold is 15.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class GachaItemTableViewController : TableViewController<GachaItemTableData>
{
	protected override float CellHeightAtIndex(int index)
	{
		return 170.0f;
    }
    
    protected override RectOffset GetScrollContentPadding()
    {
        return new RectOffset();
    }
    
	protected override RectOffset GetVisibleRectPadding()
	{
		return new RectOffset(0, 0, 80, 80);
	}
    
	protected override float GetSpacingHeight()
    {
        return 10;
    }

	protected override int GetThresholdItemNumForScrollBarDisable()
	{
		return 15;
    }
}
