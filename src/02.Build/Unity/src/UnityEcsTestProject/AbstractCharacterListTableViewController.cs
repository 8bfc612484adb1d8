/*
 * Wraps a character list table view for subclasses: Start finds its
 * CharacterListTableViewController, and the helpers forward rows, clearing, refreshing and scroll
 * position to it. Each added row gets a click callback that calls the subclass's OnClickMenuButton
 * with that row's id. The helpers use the controller found in Start, so they must not run before
 * it.
 */
using MyLib;
using Text = UnityEngine.UI.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public abstract class AbstractCharacterListTableViewController : AbstractReturnButtonController
{
	[SerializeField]
	private GameObject mTableView;

	private CharacterListTableViewController mTvc;

	protected override void Start ()
	{
		// Runs the base setup before the table view controller is looked up.
		base.Start ();

		mTvc = mTableView.GetComponent<CharacterListTableViewController> ();
	}

	protected abstract void OnClickMenuButton (int index);

	protected void AddItemData (int id, int posNum, string name, int sexId, int level, int sp, int raceId, int jobId)
	{
		// The lambda captures this call's id, so each row reports its own id, not a list index, to
		// OnClickMenuButton.
		var param = new CharacterListTableData {
			mItemId = id,
			mPositionNum = posNum,
			mName = name,
			mSex = sexId,
			mLevel = level,
			mSp = sp,
			mRaceId = raceId,
			mJobId = jobId,
			mClickEvent = new UnityAction (() => {
				OnClickMenuButton (id);
			}),
		};
		mTvc.AddItemData (param);
	}

	/// <summary>
	/// Same row as the overload above, plus the highlight flag for that row.
	/// </summary>
	protected void AddItemData (int id, int posNum, string name, int sexId, int level, int sp, int raceId, int jobId, bool highlightEnable)
	{
		var param = new CharacterListTableData {
			mItemId = id,
			mPositionNum = posNum,
			mName = name,
			mSex = sexId,
			mLevel = level,
			mSp = sp,
			mRaceId = raceId,
			mJobId = jobId,
			mClickEvent = new UnityAction (() => {
				OnClickMenuButton (id);
			}),
			isHighlight = highlightEnable
		};
		mTvc.AddItemData (param);
	}

	protected void ClearItemData (bool isScrollPosReset)
	{
		mTvc.ClearItemData (isScrollPosReset);
	}

	protected void ChangeItemData (int id, string name)
	{
		var itemData = mTvc.GetItemData (id);
	}

	protected void UpdateContents ()
	{
		mTvc.UpdateContents ();
	}

	protected int GetScrollPosition ()
	{
		return mTvc.GetScrollPosition ();
	}

	protected void SetScrollPosition (int y)
	{
		mTvc.SetScrollPosition (y);
	}

}
