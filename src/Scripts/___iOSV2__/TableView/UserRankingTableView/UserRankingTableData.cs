/*
 * Plain data for one ranking row: id, rank, name, points, level and a click callback.
 */
using UnityEngine;
using UnityEngine.Events;

public class UserRankingTableData {
	public int mItemId;
	public int mRank;
	public string mName;
	public int mInfoPoint;
	public int mLevel;
	public UnityAction mClickEvent;
}
