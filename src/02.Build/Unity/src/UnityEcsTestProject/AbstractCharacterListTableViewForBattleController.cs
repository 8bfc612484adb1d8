/*
 * Wraps a battle character list table view whose rows carry HP and a selection flag. Start finds
 * its controller; AddItemData adds unselected rows whose clicks call OnClickMenuButton with the
 * row id, and SelectItem keeps at most one row selected, toggling it off when chosen again. The
 * helpers use the controller found in Start, so they must run after it.
 */
using MyLib;
using System.Collections.Generic;
using Text = UnityEngine.UI.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public abstract class AbstractCharacterListTableViewForBattleController : AbstractReturnButtonController
{
	[SerializeField]
	private GameObject mTableView;

	private CharacterListTableViewForBattleController mTvc;

	protected override void Start ()
	{
		base.Start ();

		mTvc = mTableView.GetComponent<CharacterListTableViewForBattleController> ();
	}

	protected abstract void OnClickMenuButton (int index);

	protected void AddItemData (int id, int posNum, string name, int hp, int hpMax, int sexId, int level, int sp, int raceId, int jobId)
	{
		var param =  new CharacterListTableDataForBattle ();
		param.mItemId = id;
		param.mNowPositionId = posNum;
		param.mName = name;
		param.mHp = hp;
		param.mHpMax = hpMax;
		param.mSex = sexId;
		param.mLevel = level;
		param.mSp = sp;
		param.mRaceId = raceId;
		param.mJobId = jobId;
		// New rows always start unselected; SelectItem is what sets the flag.
		param.mIsSelect = false;
		param.mClickEvent = new UnityAction (() => {
			OnClickMenuButton (id);
		});
		mTvc.AddItemData (param);
	}

	protected void ClearItemData(bool isScrollPosReset)
	{
		mTvc.ClearItemData (isScrollPosReset);
	}

	/// <summary>
	/// 指定したIDのデータを選択する
	/// ただし、既に選択している場合はキャンセルする
	/// </summary>
	/// <returns><c>true</c>, if selected someone <c>false</c> otherwise.</returns>
	/// <param name="id">Identifier.</param>
	protected bool SelectItem (int id)
	{
		var isSelectSomeone = false;
		var tableDataList = mTvc.GetItemDataList ();
		// Row objects are changed in place, so the table's own list sees the new flags. Example
		// with rows 1, 2, 3 and row 2 selected: SelectItem(2) clears all and returns false;
		// SelectItem(3) leaves only 3 selected and returns true; an unknown id clears all and
		// returns false.
		foreach (var tableData in tableDataList) {
			var isTargetId = (tableData.mItemId == id) ? true : false;

			if (tableData.mIsSelect && isTargetId) {
				tableData.mIsSelect = false;
				continue;
			}
			tableData.mIsSelect = isTargetId;

			if (isTargetId) {
				isSelectSomeone = true;
			}
		}
		// Redraws the table so the new selection flags show.
		UpdateContents ();
		return isSelectSomeone;
	}

	protected void UpdateContents()
	{
		mTvc.UpdateContents ();
	}

	/// <summary>
	/// Returns the controller's list itself, so callers can read each row's mIsSelect.
	/// </summary>
	protected List<CharacterListTableDataForBattle> GetItemDataList()
	{
		return mTvc.GetItemDataList ();
	}
}
