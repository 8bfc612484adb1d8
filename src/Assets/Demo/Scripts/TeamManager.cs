/*
 * Keeps one side's members on a 3×3 grid and routes incoming battle actions to them.
 * SetStatusManagerList stores the members and builds mMap, which maps each grid cell to a
 * member-list index or -1. Every lookup goes through that map, so it must be rebuilt whenever list
 * order or positions change; SortStatusManagerListFromPosId does this. NextAction pulls this
 * side's actions with a cursor. RecvAction picks a search order from the acting member's position
 * id and hands the action to a PassActionLogic helper chosen by target id.
 */
using System.Collections.Generic;
using Log = MyLib.Log;

public class TeamManager {
	/// <summary>
	/// Grid of member-list indices keyed by [x, y]; -1 marks an empty cell.
	/// </summary>
	private int[,] mMap;
	private POWER_SIDE mSide;
	private List<StatusManager> mStatusManagerList;
	/// <summary>
	/// Index of the next member NextAction asks; it only moves forward until ResetCorsor or
	/// SetStatusManagerList sets it.
	/// </summary>
	private int mActionCorsor;

	/// <summary>
	/// Maps position id minus one to [x, y], where x is (id-1)/3 and y is (id-1)%3: id 5 becomes
	/// (1,1) and id 7 becomes (2,0).
	/// </summary>
	private static readonly int[,] mapDefine = new int[,]{
		{0,0},{0,1},{0,2},
		{1,0},{1,1},{1,2},
		{2,0},{2,1},{2,2},
	};

	/// <summary>
	/// Each search order lists all nine cells. Forward orders start at x 0 in the acting member's y
	/// row, Backward orders start at x 2, and both then spread to the other cells.
	/// </summary>
	private static readonly int[,] searchMapForwardTop = new int[,]{
		{0,0},{1,0},{2,0},{0,1},{1,1},{0,2},{2,1},{1,2},{2,2},
	};
	private static readonly int[,] searchMapForwardMid = new int[,]{
		{0,1},{1,1},{2,1},{0,0},{0,2},{1,0},{1,2},{2,0},{2,2},
	};
	private static readonly int[,] searchMapForwardBtm = new int[,]{
		{0,2},{1,2},{2,2},{0,1},{1,1},{0,0},{2,1},{1,0},{2,0},
	};
	private static readonly int[,] searchMapBackwardTop = new int[,]{
		{2,0},{1,0},{0,0},{2,1},{2,2},{1,1},{1,2},{0,1},{0,2},
	};
	private static readonly int[,] searchMapBackwardMid = new int[,]{
		{2,1},{1,1},{0,1},{2,0},{2,2},{1,0},{1,2},{0,0},{0,2},
	};
	private static readonly int[,] searchMapBackwardBtm = new int[,]{
		{2,2},{1,2},{0,2},{2,1},{2,0},{1,1},{1,0},{0,1},{0,0},
	};

	/// <summary>
	/// Call this before the other members, since ResetMap reads each member's current position id.
	/// </summary>
	public void SetStatusManagerList(POWER_SIDE side, List<StatusManager> list, int corsor)
	{
		mSide = side;
		mStatusManagerList = list;
		mActionCorsor = corsor;
		ResetMap();
	}

	/// <summary>
	/// Calls Remove on each member but leaves the list and map unchanged.
	/// </summary>
	public void Clear()
	{
		foreach (StatusManager sm in mStatusManagerList) {
			sm.Remove();
		}
	}

	/// <summary>
	/// A position id outside 1 to 9 indexes outside mapDefine and throws IndexOutOfRangeException.
	/// When two members share an id, the later index overwrites the earlier one.
	/// </summary>
	private void ResetMap()
	{
		mMap = new int[,]{
			{-1,-1,-1},
			{-1,-1,-1},
			{-1,-1,-1},
		};

		for (int i = 0; i < mStatusManagerList.Count; i++) {
			int posId = mStatusManagerList[i].GetNowPositionId () - 1;
			mMap [mapDefine[posId,0], mapDefine[posId,1]] = i;
		}

		Log.I ("-------");
		Log.I ("|" + mMap [0, 0] + "|" + mMap [1, 0] + "|" + mMap [2, 0] + "|");
		Log.I ("|" + mMap [0, 1] + "|" + mMap [1, 1] + "|" + mMap [2, 1] + "|");
		Log.I ("|" + mMap [0, 2] + "|" + mMap [1, 2] + "|" + mMap [2, 2] + "|");
		Log.I ("-------");
	}

	public int GetCorsor()
	{
		return mActionCorsor;
	}

	public List<StatusManager> GetStatusManagerList()
	{
		return mStatusManagerList;
	}

	/// <summary>
	/// The map is rebuilt after sorting by ascending position id, because its stored indices no
	/// longer point at the same members.
	/// </summary>
	public void SortStatusManagerListFromPosId()
	{
		mStatusManagerList.Sort(delegate(StatusManager a, StatusManager b) {
			return a.GetNowPositionId() - b.GetNowPositionId();
		});

		ResetMap();
	}

	public void ResetCorsor()
	{
		mActionCorsor = 0;
	}

	/// <summary>
	/// Skips members whose GetAction returns null and stops just past the first member that returns
	/// an action, so repeated calls go through members in list order. Returns null once the cursor
	/// reaches the end.
	/// </summary>
	public BattleAction NextAction(int actionCnt, int actionTiming)
	{
		BattleAction action = null;
		while (mActionCorsor < mStatusManagerList.Count) {
			StatusManager sm = mStatusManagerList[mActionCorsor];
			mActionCorsor++;

			action = sm.GetAction(actionCnt, actionTiming);

			if (action != null)
				break;
		}

		return action;
	}

	/// <summary>
	/// Ids 1, 4, 7 have y 0 (Top) and ids 2, 5, 8 have y 1 (Mid); any other id falls to Btm.
	/// </summary>
	public void RecvAction(BattleAction action)
	{
		StatusManager orgStatusManager = action.GetStatusManager();

		int[,] searchMapForward, searchMapBackward;

		int orgPositionId = orgStatusManager.GetNowPositionId();
		if (orgPositionId == 1 || orgPositionId == 4 || orgPositionId == 7) {
			searchMapForward = searchMapForwardTop;
			searchMapBackward = searchMapBackwardTop;
		} else if (orgPositionId == 2 || orgPositionId == 5 || orgPositionId == 8) {
			searchMapForward = searchMapForwardMid;
			searchMapBackward = searchMapBackwardMid;
		} else {
			searchMapForward = searchMapForwardBtm;
			searchMapBackward = searchMapBackwardBtm;
		}

		// Target ids without a case here throw.
		TargetId targetId = (TargetId)action.GetTargetId ();
		switch (targetId) {
		case TargetId.SINGLE_FORWARD:
			PassActionLogic1 (searchMapForward, action);
			break;
		case TargetId.SINGLE_BACK:
			PassActionLogic1 (searchMapBackward, action);
			break;
		case TargetId.SINGLE_FORWARD_OROCHI:
			PassActionLogic2 (searchMapForward, action);
			break;
		case TargetId.SINGLE_NOT_FORWARD:
			PassActionLogic3 (searchMapForward, action);
			break;
		case TargetId.SINGLE_NOT_SUIKEN:
			PassActionLogic4 (searchMapForward, action);
			break;
		case TargetId.FORWARD:
		case TargetId.BUFF_FOWARD:
			// searchMapForward covers all nine cells, so every member that can receive the action
			// gets it.
			PassActionLogic5 (searchMapForward, action);
			break;
		case TargetId.BACK:
			int[,] center = {{1,0},{1,1},{1,2},};
			PassActionLogic5 (center, action);
			break;
		case TargetId.SINGLE_3_OR_6:
		case TargetId.SINGLE_REVIVAL:
			PassActionLogic6 (action);
			break;
		case TargetId.SELF:
			PassActionLogic7 (action);
			break;
		case TargetId.CROSS:
			PassActionLogic8 (action);
			break;
		case TargetId.SINGLE_LOWEST_HP:
			PassActionLogic9 (searchMapForward, action);
			break;
		default:
			throw new System.Exception ("TeamManager#RecvAction targetId=" + targetId);
		}
	}

	/// <summary>
	/// Length / Rank gives the row count of an n-by-2 array, for example 18 / 2 = 9. The first
	/// occupied cell in search order whose member can receive the action gets it; if none can,
	/// nothing happens.
	/// </summary>
	private void PassActionLogic1(int[,] searchMap, BattleAction action) {
		int maxCnt = searchMap.Length / searchMap.Rank;
		for (int i = 0; i < maxCnt; i++) {
			int index = mMap [searchMap [i, 0], searchMap [i, 1]];
			if (index == -1)
				continue;

			StatusManager sm = mStatusManagerList [index];
			if (sm.IsCanRecvAction ()) {
				sm.RecvAction (action);
				break;
			}
		}
	}

	/// <summary>
	/// The first flying member in search order wins; failing that, the first receivable member gets
	/// the action. With A (not flying) then B (flying), B receives; with only A, A receives.
	/// Nulling orgStatusManager on a flying hit prevents a second delivery after the loop.
	/// </summary>
	private void PassActionLogic2(int[,] searchMap, BattleAction action) {
		StatusManager orgStatusManager = null;

		int maxCnt = searchMap.Length / searchMap.Rank;
		for (int i = 0; i < maxCnt; i++) {
			int index = mMap [searchMap [i, 0], searchMap [i, 1]];
			if (index == -1)
				continue;

			StatusManager sm = mStatusManagerList [index];
			if (!sm.IsCanRecvAction ())
				continue;

			if (sm.IsFlying ()) {
				sm.RecvAction (action);
				orgStatusManager = null;
				break;
			} else {
				if (orgStatusManager == null)
					orgStatusManager = sm;
			}
		}

		if (orgStatusManager != null)
			orgStatusManager.RecvAction (action);
	}

	/// <summary>
	/// Finds the first receivable member in search order, then hits every receivable member in the
	/// three cells that share its y.
	/// </summary>
	private void PassActionLogic3(int[,] searchMap, BattleAction action) {
		int maxCnt = searchMap.Length / searchMap.Rank;
		for (int i = 0; i < maxCnt; i++) {
			int x = searchMap[i,0];
			int y = searchMap[i,1];
			int index = mMap [x, y];
			if (index == -1)
				continue;

			StatusManager sm = mStatusManagerList [index];
			if (sm.IsCanRecvAction ()) {
				int[,] col = {{0,y},{1,y},{2,y}};
				PassActionLogic5 (col, action);
				break;
			}
		}
	}

	/// <summary>
	/// Works like PassActionLogic3 but spreads to the three cells that share the found member's x.
	/// </summary>
	private void PassActionLogic4(int[,] searchMap, BattleAction action) {
		int maxCnt = searchMap.Length / searchMap.Rank;
		for (int i = 0; i < maxCnt; i++) {
			int x = searchMap[i,0];
			int y = searchMap[i,1];
			int index = mMap [x, y];
			if (index == -1)
				continue;

			StatusManager sm = mStatusManagerList [index];
			if (sm.IsCanRecvAction ()) {
				int[,] row = {{x,0},{x,1},{x,2}};
				PassActionLogic5 (row, action);
				break;
			}
		}
	}

	/// <summary>
	/// Does not stop at the first hit: each receivable member in the listed cells receives the
	/// action.
	/// </summary>
	private void PassActionLogic5(int[,] searchMap, BattleAction action) {
		int maxCnt = searchMap.Length / searchMap.Rank;
		for (int i = 0; i < maxCnt; i++) {
			int index = mMap [searchMap [i, 0], searchMap [i, 1]];
			if (index == -1)
				continue;

			StatusManager sm = mStatusManagerList [index];
			if (sm.IsCanRecvAction ()) {
				sm.RecvAction (action);
			}
		}
	}

	/// <summary>
	/// The first receivable member in list order with IsLightningRod takes the action. Otherwise
	/// one receivable member is picked by MyRandom.Get(list.Count); if none are receivable, nothing
	/// happens.
	/// </summary>
	private void PassActionLogic6(BattleAction action) {
		List<StatusManager> list = new List<StatusManager>();
		foreach (StatusManager sm in mStatusManagerList) {
			if (!sm.IsCanRecvAction ())
				continue;

			if (sm.IsLightningRod ()) {
				sm.RecvAction (action);
				return;
			} else {
				list.Add (sm);
			}
		}

		if (list.Count > 0) {
			int index = MyLib.MyRandom.Get(list.Count);
			list[index].RecvAction(action);
		}
	}

	/// <summary>
	/// Hands the action back to the acting member without checking IsCanRecvAction.
	/// </summary>
	private void PassActionLogic7(BattleAction action) {
		StatusManager sm = action.GetStatusManager();
		sm.RecvAction (action);
	}

	/// <summary>
	/// Builds a plus shape around the acting member's own cell and drops cells off the grid. Id 5
	/// at (1,1) gives five cells; id 1 at (0,0) gives (0,0), (1,0) and (0,1).
	/// </summary>
	private void PassActionLogic8(BattleAction action) {
		StatusManager sm = action.GetStatusManager ();
		int posId = sm.GetNowPositionId () - 1;
		int x = mapDefine [posId, 0];
		int y = mapDefine [posId, 1];

		List<int[]> list = new List<int[]>();
		list.Add (new int[]{x, y});

		int minX = x - 1;
		int maxX = x + 1;
		int minY = y - 1;
		int maxY = y + 1;
		if (minX >= 0) {
			list.Add (new int[]{minX, y});
		}
		if (maxX <= 2) {
			list.Add (new int[]{maxX, y});
		}
		if (minY >= 0) {
			list.Add (new int[]{x, minY});
		}
		if (maxY <= 2) {
			list.Add (new int[]{x, maxY});
		}

		int[,] map = new int[list.Count, 2];
		for (int i = 0; i < list.Count; i++) {
			int[] pos = list[i];
			map [i, 0] = pos [0];
			map [i, 1] = pos [1];
		}
		PassActionLogic5 (map, action);
	}

	/// <summary>
	/// Starts with the acting member's HP percent as the bar, and only a strictly lower receivable
	/// member replaces it, so ties keep the earlier cell. An actor at 60 with targets at 80, 40, 40
	/// picks the first 40. If none is below 60, the actor itself receives the action.
	/// </summary>
	private void PassActionLogic9(int[,] searchMap, BattleAction action) {
		StatusManager actionStatusManager = action.GetStatusManager ();
		float maxHpPersent = actionStatusManager.GetHpPersent ();

		int maxCnt = searchMap.Length / searchMap.Rank;
		for (int i = 0; i < maxCnt; i++) {
			int x = searchMap[i,0];
			int y = searchMap[i,1];
			int index = mMap [x, y];
			if (index == -1)
				continue;

			StatusManager sm = mStatusManagerList [index];
			if (!sm.IsCanRecvAction ())
				continue;
			
			float hpPersent = sm.GetHpPersent ();
			if (hpPersent < maxHpPersent) {
				actionStatusManager = sm;
				maxHpPersent = hpPersent;
			}
		}

		actionStatusManager.RecvAction (action);
	}

	/// <summary>
	/// True when every member is dead or hidden, and also when the list is empty.
	/// </summary>
	public bool IsGameover()
	{
		foreach (StatusManager sm in mStatusManagerList) {
			if (!sm.IsDead () && !sm.IsHide())
				return false;
		}
		return true;
	}

	public int GetBattleJoinMemberNum()
	{
		int cnt = 0;

		foreach (StatusManager sm in mStatusManagerList) {
			if (!sm.IsDead () && !sm.IsHide()) {
				cnt++;
			}
		}
		return cnt;
	}

	/// <summary>
	/// maxNum counts every member, including hidden ones; deadNum counts only IsDead members.
	/// </summary>
	public void GetBattleJoinMemberNum(out int maxNum, out int deadNum)
	{
		maxNum = 0;
		deadNum = 0;

		foreach (StatusManager sm in mStatusManagerList) {
			maxNum++;
			if (sm.IsDead ()) {
				deadNum++;
			}
		}
	}

	public void DeleteAllNormalBuffs()
	{
		foreach (StatusManager sm in mStatusManagerList) {
			sm.DeleteAllNormalBuffs ();
		}
	}

	public void ExtraHeal(float per)
	{
		foreach (StatusManager sm in mStatusManagerList) {
			if (sm.IsDead ())
				continue;

			sm.ExtraHeal(per);
		}
	}

	/// <summary>
	/// Returns the agi of the first living, visible member in list order, or 1 when there is none.
	/// </summary>
	public int GetFirstMoveCaractersAgi()
	{
		foreach (StatusManager sm in mStatusManagerList) {
			if (!sm.IsDead () && !sm.IsHide()) {
				return sm.GetNowStatus ().agi;
			}
		}
		return 1;
	}
}
