/*
 * Runs a player-versus-player battle scene: the party is built from the local party tables and the
 * opponent from a received, encrypted and compressed data file, then a Referee drives turns and
 * calls back into this controller for turn starts, set ends, HP, state, death and SP changes. Init
 * builds both TeamManagers, then the passive-skill cache, then the turn order, before the Referee
 * is created, because each step reads what the one before produced. If the app is paused
 * mid-battle, the battle position and every fighter's status are written to UserData and the
 * capture table. The next Init reads them back when BattleNowFlg is nonzero, and a resume deletes
 * them. When the battle ends, Retreat clears that snapshot, optionally posts the result to the
 * server, and shows a result dialog whose list items lead to the enemy status panel, a rematch or
 * sharing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using MyLib;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Scene controller for the PV battle; it is the listener for the footer, the skill-change panel,
/// the Referee, status managers, the list dialog and the share canvas, so most public methods here
/// are callbacks rather than entry points.
/// </summary>
public class PvBattleController : AbstractQuestBattleController, OnFooterPanelButtonsEventListener, OnChangeSkillEventListener, global::RefereeEventListener, OnChangeAnimationSpeedListener, global::StatusManagerWithBattleBaseEventListner, ListDialogEventListener, OnOpenShareDialogListener {

	/// <summary>
	/// When false, Retreat skips the server request and shows the result dialog with a rating
	/// change of 0.
	/// </summary>
	public static ObscuredBool sIsSendResult = true;

	[SerializeField] protected Image				mBloodCurtain;
	[SerializeField] protected Image				mOptionImage;			// バトル中のオプションウィンドウヘッダー画像
	[SerializeField] protected GameObject				mOptionBackground;	// オプション背景
	[SerializeField] protected GameObject				mPartyStatusPanel;		// バトル中の自勢力詳細ステータスウィンドウ
	[SerializeField] protected GameObject				mEnemyStatusPanel;		// バトル中の敵勢力詳細ステータスウィンドウ
	[SerializeField] protected GameObject				mCharactersPanel;		// キャラ詳細ウインドウ

	[SerializeField] protected GameObject				mFooterPanel;			// フッター系のUI全集合

	[SerializeField] protected GameObject				mDropItemGuide;

	/// <summary>
	/// Time scale to use while the battle is running, already multiplied by mSpeedBoost; unpausing
	/// restores Time.timeScale to this value.
	/// </summary>
	private float mBattleSpeed = 1.0f;

	private TeamManager mPartyTeam;
	private TeamManager mEnemyTeam;

	private Referee mReferee;

	/// <summary>
	/// True only between the end of Init and Retreat; OnApplicationPause uses it so that no
	/// snapshot is saved before the battle starts or after it ends.
	/// </summary>
	private bool mIsBattleNow = false;

	private bool mIsPanic = false;

	/// <summary>
	/// Set by OnSkillChanged and consumed by ReflectChangeSkill at the next set boundary, so skill
	/// edits made mid-set take effect only when a new set starts.
	/// </summary>
	private bool mIsChangeSkill = false;

	/// <summary>
	/// One entry per party StatusManager, reused across panel openings so pending skill changes are
	/// kept until they are reflected.
	/// </summary>
	private List<TmpActiveSkillsInfo> mReservedChangeSkillsInfoList = new List<TmpActiveSkillsInfo>();

	/// <summary>
	/// Becomes true 0.3 s after the battle is set up; until then, pause and character taps are
	/// ignored.
	/// </summary>
	private bool mIsCanOperation = false;

	/// <summary>
	/// Set while the enemy data file is read; Init throws if it is still empty, and Retreat sends
	/// it URL-escaped with the result.
	/// </summary>
	private string mOpponentsPvId;

	private List<Dictionary<int, int>> mCachePassiveSkillPairList;

	/// <summary>
	/// 1.5 when a party member at a positive position has the speed-booster item equipped,
	/// otherwise 1.0; it scales every speed that OnChangeSpeed picks.
	/// </summary>
	private float mSpeedBoost = 1.0f;

	/// <summary>
	/// Time.timeScale is global and persists after the scene unloads, so it is put back to 1 here,
	/// and the share listener is detached so it no longer points at this destroyed object.
	/// </summary>
	void OnDestroy() {
		Time.timeScale = 1.0f;
		TweetCanvasController.SetOnOpenShareDialogListener(null);
	}

	/// <summary>
	/// A snapshot is written on pause and deleted on resume, so it survives only if the process
	/// dies while in the background; the next Init then finds a nonzero BattleNowFlg and restores
	/// from it.
	/// </summary>
	void OnApplicationPause(bool pauseStatus) {
		if(!mIsBattleNow) {
			return;
		}

		if(pauseStatus) {
			Log.I("PvBattleController#OnApplicationPause in pause");
			SaveBattleData(3);
		} else {
			Log.I("PvBattleController#OnApplicationPause in resume");
			RemoveSaveBattleData();
		}
	}

	/// <summary>
	/// Writes the Referee's position in the battle (set, turn, timing, team cursor, order) and both
	/// teams' cursors to UserData, then replaces the whole capture table with one row per fighter
	/// on both sides; Init reads these same fields back in the same meaning.
	/// </summary>
	private void SaveBattleData(int flag) {
		Log.I("PvBattleController#SaveBattleData flag=" + flag);
		// USERデータ保存
		UserData.BattleNowFlg = flag;
		//'現在のダンジョンID', → なし
		UserData.BattleDungeonId = 0;
		//'現在の階層数', → なし
		UserData.BattleFloorNum = 0;
		//'現在のターン数', → なし
		//'現在のレイド挑戦中フラグ', → なし
		//'キャンプトラップ発動成功時のフラグ', → なし
		//'再入室時のパニックフラグ', → パニック挙動は再現できないためなし。
		//'行動セット', → あり
		UserData.BattleActionSetNum = mReferee.GetNowActionSet();
		//'行動ターン', → あり
		UserData.BattleActionTurnNum = mReferee.GetNowActionTurn();
		//'行動ターン', → あり
		UserData.BattleActionTimingNum = mReferee.GetNowActionTiming();
		//'行動順番', → あり
		UserData.BattleTeamCorsorIndexNum = mReferee.GetNowTeamCorsorIndex();
		//'行動順番(プレイヤー寄りから行動)', → あり
		UserData.BattleActionOrderFlg = mReferee.GetOrder() ? 0 : 1;
		//'復帰回数', → なし
		UserData.BattleRestableNum = 0;
		//'経験値', → なし
		UserData.BattleGetExp = GetTreasureExp();
		//'拾得アイテムIDS', → なし
		StringBuilder getItemIdsText = new StringBuilder();
		StringBuilder getItemLevelsText = new StringBuilder();
		UserData.BattleGetItemIds = getItemIdsText.ToString();
		//'拾得アイテムLVS', → なし
		UserData.BattleGetItemLevels = getItemLevelsText.ToString();
		//'先頭POS位置', → あり
		UserData.BattleTeamCorsorParty = mPartyTeam.GetCorsor();
		//'先頭POS位置', → あり
		UserData.BattleTeamCorsorEnemy = mEnemyTeam.GetCorsor();
		//ＮＥＸＴボタンの状態
		UserData.BattleSpeed = mFooterPanel.GetComponent<FooterPanelButtonsController>().GetAnimationSpeed();

		UserData.Save();

		// DBデータ保存
		// いったん全部クリア
		MyDatabase.Instance.GetBattleStatusCaptureTable().DeleteAll();
		// 自勢力データ挿入
		SaveStatusToCaptureData(mPartyTeam.GetStatusManagerList(), POWER_SIDE.PARTY);
		// 敵勢力データ挿入
		SaveStatusToCaptureData(mEnemyTeam.GetStatusManagerList(), POWER_SIDE.PLAYER_ENEMY);
		
		if(Define.DEBUG) {
			MyDatabase.Instance.GetBattleStatusCaptureTable().DebugPrint();
		}
	}

	/// <summary>
	/// Serialises each StatusManager into one capture row; buff data goes into six parallel
	/// strings, each joined with Define.PERIOD, so the nth element of every string describes the
	/// same buff.
	/// </summary>
	private void SaveStatusToCaptureData(List<StatusManager> list, POWER_SIDE side) {
		MyDatabase db = MyDatabase.Instance;
		BattleStatusCaptureTable table = db.GetBattleStatusCaptureTable();

		for(int i = 0;i < list.Count;i++) {
			StatusManager data = list[i];
			
			BattleStatusCaptureData insertData = new BattleStatusCaptureData();
			// キャラCAPID
			insertData.id = GetCharacterListTableDataFromPositionId(side, data.GetNowPositionId()).mItemId;
			//'陣営', → 第5回で追加
			insertData.side = (int)side;
			//'元位置ID', → 値(1～9)
			insertData.orgPositionId = data.GetOrgPositionId();
			//'現在位置ID', → 値(1～9)
			insertData.realPositionId = data.GetNowPositionId();
			//'現在ＨＰ', → 値
			insertData.realHp = data.GetNowStatus().hp;

			StringBuilder realBuffKindsText = new StringBuilder();

			StringBuilder realBuffIdsText = new StringBuilder();

			StringBuilder realBuffAddStateIdsText = new StringBuilder();

			StringBuilder realBuffFlagsText = new StringBuilder();

			StringBuilder realBuffMaxTurnsText = new StringBuilder();

			StringBuilder realBuffElapsedTurnsText = new StringBuilder();

			List<Buff> passiveBuffList = data.GetPassiveBuffList();
			List<Buff> activeBuffList = data.GetActiveBuffList();

			// Passive buffs are written first with kind 1 and active buffs after them with kind 2;
			// for example, two passive buffs and one active buff give the kinds text 1, PERIOD, 1,
			// PERIOD, 2.
			for(int j = 0;j < passiveBuffList.Count;j++) {
				Buff buff = passiveBuffList[j];
				realBuffKindsText.Append(1);
				realBuffIdsText.Append(buff.GetId());
				realBuffAddStateIdsText.Append(buff.GetAddStateId());
				realBuffFlagsText.Append((buff.IsBuff())? 1: 0);
				realBuffMaxTurnsText.Append(buff.GetMaxTurn());
				realBuffElapsedTurnsText.Append(buff.GetElapsedTurn());
				if(j < passiveBuffList.Count - 1) {
					realBuffKindsText.Append(Define.PERIOD);
					realBuffIdsText.Append(Define.PERIOD);
					realBuffAddStateIdsText.Append(Define.PERIOD);
					realBuffFlagsText.Append(Define.PERIOD);
					realBuffMaxTurnsText.Append(Define.PERIOD);
					realBuffElapsedTurnsText.Append(Define.PERIOD);
				}
			}
			
			// A separator is needed between the two groups only when both are non-empty; otherwise
			// the strings would start or end with a stray PERIOD.
			if((passiveBuffList.Count > 0) && (activeBuffList.Count > 0)) {
				realBuffKindsText.Append(Define.PERIOD);
				realBuffIdsText.Append(Define.PERIOD);
				realBuffAddStateIdsText.Append(Define.PERIOD);
				realBuffFlagsText.Append(Define.PERIOD);
				realBuffMaxTurnsText.Append(Define.PERIOD);
				realBuffElapsedTurnsText.Append(Define.PERIOD);
			}
			
			for(int j = 0;j < activeBuffList.Count;j++) {
				Buff buff = activeBuffList[j];
				realBuffKindsText.Append(2);
				realBuffIdsText.Append(buff.GetId());
				realBuffAddStateIdsText.Append(buff.GetAddStateId());
				realBuffFlagsText.Append((buff.IsBuff())? 1: 0);
				realBuffMaxTurnsText.Append(buff.GetMaxTurn());
				realBuffElapsedTurnsText.Append(buff.GetElapsedTurn());
				if(j < activeBuffList.Count - 1) {
					realBuffKindsText.Append(Define.PERIOD);
					realBuffIdsText.Append(Define.PERIOD);
					realBuffAddStateIdsText.Append(Define.PERIOD);
					realBuffFlagsText.Append(Define.PERIOD);
					realBuffMaxTurnsText.Append(Define.PERIOD);
					realBuffElapsedTurnsText.Append(Define.PERIOD);
				}
			}

			insertData.realBuffKinds = realBuffKindsText.ToString();
			insertData.realBuffIds = realBuffIdsText.ToString();
			insertData.realBuffAddStateIds = realBuffAddStateIdsText.ToString();
			insertData.realBuffFlags = realBuffFlagsText.ToString();
			insertData.realBuffMaxTurns = realBuffMaxTurnsText.ToString();
			insertData.realBuffElapsedTurns = realBuffElapsedTurnsText.ToString();

			StringBuilder activeSkillIdsText = new StringBuilder();
			StringBuilder activeSkillLevelsText = new StringBuilder();
			List<int> activeSkillIdList = data.GetActiveSkillIdList();
			List<int> activeSkillLevelList = data.GetActiveSkillLevelList();

			// Ids and levels are walked with one index, so the level list is read at every index
			// of the id list and must be at least as long.
			for(int j = 0;j < activeSkillIdList.Count;j++) {
				activeSkillIdsText.Append(activeSkillIdList[j]);
				activeSkillLevelsText.Append(activeSkillLevelList[j]);
				if(j < activeSkillIdList.Count - 1) {
					activeSkillIdsText.Append(Define.PERIOD);
					activeSkillLevelsText.Append(Define.PERIOD);
				}
			}

			insertData.activeSkillIds = activeSkillIdsText.ToString();
			insertData.activeSkillLevels = activeSkillLevelsText.ToString();
			
			// どうせ全部クリアして保存しなおしてるので、updateじゃなくても問題ないと思われ
			table.Update(insertData);
		}
	}

	/// <summary>
	/// Resets every saved battle field to its empty value and clears the capture table, so the next
	/// Init treats the scene as a fresh battle.
	/// </summary>
	private void RemoveSaveBattleData() {
		Log.I("PvBattleController#RemoveSaveBattleData");
		UserData.BattleNowFlg = 0;
		UserData.BattleDungeonId = 0;
		UserData.BattleFloorNum = 0;
		UserData.BattleIsRaid = false;
		UserData.BattleIsSuccessCampTrap = false;
		UserData.BattleIsPanic = false;
		UserData.BattleActionSetNum = 0;
		UserData.BattleActionTurnNum = 0;
		UserData.BattleActionTimingNum = 0;
		UserData.BattleActionOrderFlg = 0;
		UserData.BattleRestableNum = 0;
		UserData.BattleGetExp = 0;
		UserData.BattleGetItemIds = string.Empty;
		UserData.BattleGetItemLevels = string.Empty;
		UserData.BattleTeamCorsorParty = 0;
		UserData.BattleTeamCorsorEnemy = 0;
		UserData.Save();

		MyDatabase db = MyDatabase.Instance;
		db.GetBattleStatusCaptureTable().DeleteAll();
	}

	/// <summary>
	/// Closes the whole option overlay; it is handed to the status panel as its close callback in
	/// OnClick.
	/// </summary>
	private void HideOptionPanel() {
		mOptionImage.gameObject.SetActive(false);
		mOptionBackground.gameObject.SetActive(false);

		mPartyStatusPanel.gameObject.SetActive(false);
		mEnemyStatusPanel.gameObject.SetActive(false);
	}

	private void ShowPartyStatusPanel() {
		mOptionImage.gameObject.SetActive(true);
		mOptionBackground.gameObject.SetActive(true);
		mPartyStatusPanel.gameObject.SetActive(true);
		mEnemyStatusPanel.gameObject.SetActive(false);
	}

	private void ShowEnemyStatusPanel() {
		mOptionImage.gameObject.SetActive(true);
		mOptionBackground.gameObject.SetActive(true);
		mPartyStatusPanel.gameObject.SetActive(false);
		mEnemyStatusPanel.gameObject.SetActive(true);
	}

	/// <summary>
	/// Any exception during setup, including a missing enemy file or a missing opponent id, lands
	/// here: the snapshot is discarded so the same failure is not restored again, and an error
	/// dialog sends the player back.
	/// </summary>
	protected override void Start() {
		base.Start();

		try {
			TweetCanvasController.SetOnOpenShareDialogListener(this);

			Init();
		} catch(Exception e) {
			Log.E(e);
			RemoveSaveBattleData();
			SimpleDialogBuilder builder = new SimpleDialogBuilder();
			builder.SetHeight(300);
			builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_ERROR));
			builder.SetMessage(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_ERROR_RESTORE_BATTLE_DATA));
			builder.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_OK), delegate () {
				BackScene();
			});
			builder.SetSingleButton(true);
			builder.Show(mBackground);
		}
	}

	protected override TweetCanvasController.Size GetShareIconSize() {
		return TweetCanvasController.Size.LARGE;
	}

	/// <summary>
	/// Builds the whole battle; the order matters because the passive-skill cache reads mPartyTeam,
	/// IsPartyFirst reads both teams and the cache, and the enemy build sets mOpponentsPvId, which
	/// is checked afterwards.
	/// </summary>
	private void Init() {
		int battleNowFlg = UserData.BattleNowFlg;
		// まずは絶対にnormal
		Time.timeScale = 1.0f;
		// footer
		FooterPanelButtonsController footer = mFooterPanel.GetComponent<FooterPanelButtonsController>();
		footer.SetOnFooterPanelButtonsEventListener(this);
		footer.SetAnimationSpeed(UserData.BattleSpeed);
		footer.SetAction(QUEST_NEXT_ACTION.ADVANCE);

		MyDatabase db = MyDatabase.Instance;

		int actionSetNum = 0;
		int actionTurnNum = 0;
		int actionTimingNum = 0;
		int teamCorsorIndex = 0;
		int teamCorsorPartyPos = 0;
		int teamCorsorEnemyPos = 0;
		bool isPartyFirst = false;
		bool isRaid = false;
		bool isSuccessCampTrap = false;
		bool isMonsterHouse = false;

		// Zero means a fresh battle with every counter at 0; nonzero means the values saved by
		// SaveBattleData are read back.
		if(battleNowFlg == 0) {
			// 何もない
		} else {
			// エキスポイント再加算
			AddTreasureExp(UserData.BattleGetExp);

			// アイテム再加算
			List<int> getItemIdList = StatusUtil.ParseIdsTextToInt(UserData.BattleGetItemIds);
			List<int> getItemLevelList = StatusUtil.ParseIdsTextToInt(UserData.BattleGetItemLevels);
			for(int i = 0;i < getItemIdList.Count;i++) {
				// The item id and level texts are parsed separately and read by the same index, so
				// they must hold the same number of entries.
				AddTreasureItme(getItemIdList[i], getItemLevelList[i]);
			}

			actionSetNum = UserData.BattleActionSetNum;
			actionTurnNum = UserData.BattleActionTurnNum;
			actionTimingNum = UserData.BattleActionTimingNum;
			teamCorsorIndex = UserData.BattleTeamCorsorIndexNum;

			teamCorsorPartyPos = UserData.BattleTeamCorsorParty;
			teamCorsorEnemyPos = UserData.BattleTeamCorsorEnemy;

			isPartyFirst = (UserData.BattleActionOrderFlg == 0);
		}


		SetHeaderTurnLabel(actionSetNum, actionTurnNum);

		UpdatePartyStatusData(battleNowFlg, isRaid, isSuccessCampTrap, teamCorsorPartyPos);

		UpdateCachePassiveSkillPairList();

		UpdateEnemyStatusData(battleNowFlg, isRaid, isSuccessCampTrap, isMonsterHouse, teamCorsorEnemyPos);

		// isRaid is always false in this scene, so a fresh battle rolls the order with
		// IsPartyFirst and a restored one keeps the saved order.
		if(isRaid) {
			isPartyFirst = isSuccessCampTrap;
		} else if(battleNowFlg == 0) {
			isPartyFirst = IsPartyFirst();
		}

		SetVisibleTable((int)POWER_SIDE.PARTY);

		BgmManager.PlayBgm(Define.BGM_BATTLE_2);

		// The snapshot is deleted only after both teams were rebuilt from the capture table;
		// deleting it earlier would leave the restore with no rows to read.
		if(battleNowFlg != 0) {
			RemoveSaveBattleData();

		}

		int phNum = 0;
		int pfNum = 0;

		mPartyTeam.GetBattleJoinMemberNum(out phNum, out pfNum);

		SetBloodCurtain(phNum, pfNum);

		if(string.IsNullOrEmpty(mOpponentsPvId)) {
			throw new Exception();
		}
		
		// The first capture row of the speed-booster item decides the boost; positionId > 0 on its
		// equipping party row is taken as being in the battle line.
		List<ItemCaptureData> list = db.GetItemCaptureTable().SelectFromItemId(Define.DB_SPECIAL_ITEM_ID_SPEED_BOOSTER);
		if(list.Count > 0) {
			PartyCaptureData pcData = db.GetPartyCaptureTable().SelectFromPrimaryKey(list[0].equipmentId);
			if(pcData != null && pcData.positionId > 0) {
				mSpeedBoost = 1.5f;
				Time.timeScale *= mSpeedBoost;				
			}
		}

		// The Referee's first turn is started 2 s later through PostDeley; this is counted in
		// scaled time if PostDeley uses it.
		BattleStart(actionSetNum, actionTurnNum, actionTimingNum, teamCorsorIndex, isPartyFirst, 2.0f);

		mIsBattleNow = true;

		PostDeley(delegate () {
			mIsCanOperation = true;
		}, 0.3f);
	}

	/// <summary>
	/// Chance of acting first: 75 scaled by the agility gap, plus twice the level of passive skill
	/// 1137, capped at 95. For example, party 120 and enemy 80 give 1 + 40 / 80 / 2 = 1.25, so
	/// ceil(93.75) = 94; a skill level of 2 adds 4 to make 98, which is cut to 95, and the party
	/// goes first if MyRandom.Get() is below 95.
	/// </summary>
	private bool IsPartyFirst() {
		float partyAgi = mPartyTeam.GetFirstMoveCaractersAgi();
		float enemyAgi = mEnemyTeam.GetFirstMoveCaractersAgi();
		float baseProbability = 75.0f;
		float factorFactor = 1.0f + (partyAgi - enemyAgi) / enemyAgi / 2.0f; // 差が100%なら1.5倍;
		int probabilityGot = Mathf.CeilToInt(baseProbability * factorFactor);

		int optionActionBonus = StatusUtil.GetPassiveSkillLevelFromPassiveSkillPairList(mCachePassiveSkillPairList, 1137);

		probabilityGot += optionActionBonus * 2;

		// max 95
		if(probabilityGot > 95) {
			probabilityGot = 95;
		}
		Log.I("IsPartyFirst pAgi=" + partyAgi + ", eAgi=" + enemyAgi + ", per=" + probabilityGot);

		return MyRandom.Get() < probabilityGot;
	}

	private void UpdateCachePassiveSkillPairList() {
		mCachePassiveSkillPairList = StatusUtil.GetPassiveSkillPairListFromPartyCaptureList(GetSkillCheckList(false));
	}

	/// <summary>
	/// Party capture rows for skill checks: only members that are not hidden, alive unless
	/// isIncludeDead is true, and with a soulPoint above 0.
	/// </summary>
	private List<PartyCaptureData> GetSkillCheckList(bool isIncludeDead) {
		PartyCaptureTable table = MyDatabase.Instance.GetPartyCaptureTable();
		List<PartyCaptureData> captureList = new List<PartyCaptureData>();
		List<StatusManager> smlist = mPartyTeam.GetStatusManagerList();
		foreach(StatusManager sm in smlist) {
			if(!sm.IsHide()) {
				if(isIncludeDead || !sm.IsDead()) {
					PartyCaptureData pcData = table.SelectFromPositionId(sm.GetOrgPositionId());
					if(pcData.soulPoint > 0) {
						captureList.Add(pcData);
					}
				}
			}
		}

		return captureList;
	}

	/// <summary>
	/// The cache is rebuilt only when its size differs from the party size; otherwise the same
	/// objects are returned, so reservations made in the party panel are kept.
	/// </summary>
	private List<TmpActiveSkillsInfo> GetTmpActiveSkillsInfoList() {
		List<StatusManager> smlist = mPartyTeam.GetStatusManagerList();
		if(mReservedChangeSkillsInfoList.Count != smlist.Count) {
			mReservedChangeSkillsInfoList.Clear();
			foreach(StatusManager sm in smlist) {
				mReservedChangeSkillsInfoList.Add(new TmpActiveSkillsInfo(sm));
			}
		}
		return mReservedChangeSkillsInfoList;
	}

	/// <summary>
	/// Rebuilds mPartyTeam and the party display list from the same build sets, so display entries
	/// and StatusManagers describe the same members; each display entry gets one icon per buff,
	/// passive first, then active.
	/// </summary>
	private void UpdatePartyStatusData(int battleNowFlg, bool isRaid, bool isSuccessCampTrap, int teamCorsor) {
		List<StatusManagerBuildSet> list = CreatePartyDataList(battleNowFlg, isRaid, isSuccessCampTrap);

		mPartyTeam = new TeamManager();
		mPartyTeam.SetStatusManagerList(POWER_SIDE.PARTY, StatusManagerBuilder.GetStatusManagerWithBattleBaseList(list, mCharactersPanel, this, IsLostableStage()), teamCorsor);

		ClearPartyItemData();
		
		AddStateMasterTable aTable = MyDatabase.Instance.GetAddStateMasterTable();
		foreach(StatusManagerBuildSet data in list) {
			List<int> iconIdIds = new List<int>();

			List<Buff> buffList = new List<Buff>();
			buffList.AddRange(data.GetPassiveBuffs());
			buffList.AddRange(data.GetActiveBuffs());
			for(int i = 0;i < buffList.Count;i++) {
				Buff b = buffList[i];
				iconIdIds.Add(aTable.SelectFromPrimaryKey(b.GetAddStateId()).iconId);
			}

			AddPartyItemData(
				data.GetId(),
				data.GetOrgPositionId(),
				data.GetRealPositionId(),
				data.GetName(),
				data.GetRealStatus().hp,
				data.GetOrgStatus().hp,
				data.GetSexId(),
				data.GetLevel(),
				data.GetSp(),
				data.GetRaceId(),
				data.GetJobId(),
				iconIdIds);
		}

		UpdatePartyContents();
	}

	/// <summary>
	/// A fresh battle reads the party table in position order; a restore reads the party rows of
	/// the capture table. isRaid and isSuccessCampTrap are not used here.
	/// </summary>
	private List<StatusManagerBuildSet> CreatePartyDataList(int battleNowFlg, bool isRaid, bool isSuccessCampTrap) {
		List<StatusManagerBuildSet> list = new List<StatusManagerBuildSet>();

		if(battleNowFlg == 0) {
			MyDatabase db = MyDatabase.Instance;
			List<PartyCaptureData> pcList = db.GetPartyCaptureTable().SelectAllOrderByPositionId();

			foreach(PartyCaptureData pcData in pcList) {
				StatusManagerBuildSet data = new StatusManagerBuildSet(pcData);
				list.Add(data);
			}
		} else {
			list = RestoreStatusFromCaptureData(POWER_SIDE.PARTY);
		}

		return list;
	}

	/// <summary>
	/// Same flow as UpdatePartyStatusData for the opponent; the display entry here takes only the
	/// original position id.
	/// </summary>
	private void UpdateEnemyStatusData(int battleNowFlg, bool isRaid, bool isSuccessCampTrap, bool isMonsterHouse, int teamCorsor) {
		Log.I("PvBattleController#UpdateEnemyStatusData");
		List<StatusManagerBuildSet> list = CreateEnemyDataList(battleNowFlg, isRaid, isSuccessCampTrap, isMonsterHouse);

		mEnemyTeam = new TeamManager();
		mEnemyTeam.SetStatusManagerList(POWER_SIDE.PLAYER_ENEMY, StatusManagerBuilder.GetStatusManagerWithBattleBaseList(list, mCharactersPanel, this, IsLostableStage()), teamCorsor);

		ClearEnemyItemData();

		AddStateMasterTable aTable = MyDatabase.Instance.GetAddStateMasterTable();
		foreach(StatusManagerBuildSet data in list) {
			List<int> iconIdIds = new List<int>();

			List<Buff> buffList = new List<Buff>();
			buffList.AddRange(data.GetPassiveBuffs());
			buffList.AddRange(data.GetActiveBuffs());
			for(int i = 0;i < buffList.Count;i++) {
				Buff b = buffList[i];
				iconIdIds.Add(aTable.SelectFromPrimaryKey(b.GetAddStateId()).iconId);
			}
			AddEnemyItemDataForPv(
				data.GetId(),
				data.GetOrgPositionId(),
				data.GetName(),
				data.GetRealStatus().hp,
				data.GetOrgStatus().hp,
				data.GetSexId(),
				data.GetLevel(),
				data.GetSp(),
				data.GetRaceId(),
				data.GetJobId(),
				iconIdIds);
		}

		UpdateEnemyContents();
	}

	/// <summary>
	/// The received file must exist even on restore, because the opponent's name and PV id come
	/// only from it; the serializer's encryption and compression are set before GetData reads it.
	/// </summary>
	private List<StatusManagerBuildSet> CreateEnemyDataList(int battleNowFlg, bool isRaid, bool isSuccessCampTrap, bool isMonsterHouse) {

		if(!System.IO.File.Exists( DataSerializer.GetFilePath(Define.FILE_NAME_OF_RECV_PVDATA))) {
			throw new Exception("recv pvdata is not exists.");
		}

		DataSerializer.EnableEncryption(Define.ENCRYPTION_KEY_OF_DATA_SERIALIZER, Define.ENCRYPTION_IV_OF_DATA_SERIALIZER);
		DataSerializer.EnableCompression(true);
		DataSerializer.RemoveData(Define.FILE_NAME_OF_RECV_PVDATA, false);

		PvDataStruct pds = DataSerializer.GetData<PvDataStruct>(Define.FILE_NAME_OF_RECV_PVDATA);
		PvHistory hisroty = new PvHistory();
		hisroty.name = pds.mName;
		hisroty.pvid = pds.mPvId;

		// Each battle start, restored or fresh, adds one history entry for this opponent.
		PvHistoryManager.Add(hisroty);

		// ヘッダーに勢力名をセットしとくのを忘れない
		SetHeaderDungeonNameLabel("vs " + pds.mName);

		mOpponentsPvId = pds.mPvId;

		List<StatusManagerBuildSet> list;
		if(battleNowFlg == 0) {
			list = pds.mBuildSet;
		} else {
			list = RestoreStatusFromCaptureData(POWER_SIDE.PLAYER_ENEMY);
		}

		return list;
	}

	/// <summary>
	/// Rebuilds one side from the capture table and sorts it by real position in ascending order.
	/// When mIsPanic is set, party members are given distinct random positions drawn from 1 to 9
	/// without repeats, so at most nine members can be placed.
	/// </summary>
	private List<StatusManagerBuildSet> RestoreStatusFromCaptureData(POWER_SIDE side) {
		List<int> posList = new List<int>(new int[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 });
		List<StatusManagerBuildSet> list = new List<StatusManagerBuildSet>();
		MyDatabase db = MyDatabase.Instance;
		List<BattleStatusCaptureData> bscdList = db.GetBattleStatusCaptureTable().SelectAll();
		foreach(BattleStatusCaptureData bscData in bscdList) {
			if(bscData.side == (int)side) {
				StatusManagerBuildSet data = new StatusManagerBuildSet(bscData);
				if((int)side == (int)POWER_SIDE.PARTY) {
					if(mIsPanic) {
						int posIdx = MyRandom.Get(posList.Count);
						int addPosIdIndex = posList[posIdx];
						posList.RemoveAt(posIdx);
						data.SetRealPositionId(addPosIdIndex);
					}
				}
				list.Add(data);
			}
		}
		// posIdでソート
		list.Sort(delegate (StatusManagerBuildSet a, StatusManagerBuildSet b) {
			return a.GetRealPositionId() - b.GetRealPositionId();
		});
		return list;
	}

	/// <summary>
	/// A new Referee is created from the given counters, so a restored battle resumes at the saved
	/// set, turn, timing and cursor instead of at zero.
	/// </summary>
	private void BattleStart(int actionSetNum, int actionTurnNum, int actionTimingNum, int teamCorsorIndex, bool isPartyFirst, float delay) {
		Log.I("PvBattleController#BattleStart");
		mReferee = new Referee(actionSetNum, actionTurnNum, actionTimingNum, teamCorsorIndex, this);
		mReferee.SetPartyTeam(mPartyTeam);
		mReferee.SetEnemyTeam(mEnemyTeam);
		mReferee.SetOrder(isPartyFirst);

		PostDeley(delegate () {
			mReferee.StartTurn(this);
		}, delay);
	}

	/// <summary>
	/// set and turn are zero-based (the log shows them plus 1); buffs that last one turn are
	/// removed from both teams before the turn runs, and returning true lets the Referee continue.
	/// </summary>
	public bool OnActionTurnStart(int set, int turn) {

		int tempSet = set + 1;
		int tempTurn = turn +1;
		Log.I("PvBattleController#OnActionTurnStart " + tempSet + "-" + tempTurn);

		SetHeaderTurnLabel(set, turn);

		// ワンターンのみのバフは削除
		foreach(StatusManager sm in mPartyTeam.GetStatusManagerList()) {
			sm.DeleteOnlyOneTurnBuffs();
		}

		foreach(StatusManager sm in mEnemyTeam.GetStatusManagerList()) {
			sm.DeleteOnlyOneTurnBuffs();
		}

		// Panic positions are put back once, at the turn with index 1 of the first set.
		if(set == 0 && turn == 1) {
			// ちなみにこの位置で別スレッドに逃げるとたまに配置が狂うw
			RestorePanic();
		}
		return true;
	}

	/// <summary>
	/// Puts each party member back on its original position, then re-sorts both the team and the
	/// display list by position so that display lookups by position match again.
	/// </summary>
	private void RestorePanic() {
		// パニック中なら戻す。
		if(mIsPanic) {
			Log.I("PvBattleController#RestorePanic");
			mIsPanic = false;
			foreach(StatusManager sm in mPartyTeam.GetStatusManagerList()) {
				sm.ResetPositionId();
			}
			mPartyTeam.SortStatusManagerListFromPosId();
			ResetPartyItemDataListFromPosId();
			UpdatePartyContents();
		}
	}

	/// <summary>
	/// After set 30 the battle ends as a draw (flag 3); otherwise pending skill changes are applied
	/// before the next set starts, so they never change in the middle of a set.
	/// </summary>
	public void OnActionSetEnd() {
		Log.I("PvBattleController#OnActionSetEnd");

		if(mReferee.GetNowActionSet() >= 30) {
			// 引き分け
			Retreat(3);
		} else {
			ReflectChangeSkill();

			mReferee.StartTurn(this);
		}
	}

	private void ReflectChangeSkill() {
		if(mIsChangeSkill) {
			Log.I("PvBattleController#ReflectChangeSkill");
			foreach(TmpActiveSkillsInfo probe in mReservedChangeSkillsInfoList) {
				probe.Reflection();
			}

			mIsChangeSkill = false;
		}
	}

	/// <summary>
	/// Result flag 1 is a loss; ShowTreasureDialog indexes its message array with resultFlg - 1.
	/// </summary>
	public void OnPartyGameover() {
		Log.I("PvBattleController#OnPartyGameover");

		// 負け
		Retreat(1);
	}

	public void OnEnemyGameover() {
		Log.I("PvBattleController#OnEnemyGameover");

		// 勝ち
		Retreat(2);
	}

	private void ShowDropItemGuide() {
		BgmManager.PlaySound(Define.SOUND_ITEMDROP);
		mDropItemGuide.SetActive(true);
		PostDeley(delegate() {
			mDropItemGuide.SetActive(false);
		}, 0.7f);
	}
	
	/// <summary>
	/// Ends the battle: clears the snapshot so a later launch does not restore a finished fight,
	/// saves the current speed setting, then either requests the rating change from the server or
	/// goes straight to the dialog.
	/// </summary>
	private void Retreat(int resultFlg) {
		
		mIsBattleNow = false;
		// 保存されているバトルデータを削除
		RemoveSaveBattleData();

		UserData.BattleSpeed = mFooterPanel.GetComponent<FooterPanelButtonsController>().GetAnimationSpeed();

		UserData.Save();
		
		if(sIsSendResult) {
			// The opponent's PV id is escaped because it goes into the URL; the server reply is
			// handled by HttpManagerListenerImp, which opens the dialog.
			string url = string.Format(Define.SERVER_URL_PUSH_PV_RESULT_FORMAT, UserData.UserId, Uri.EscapeDataString(mOpponentsPvId), resultFlg);
			// フルで送る
			HttpManager.GetAsciiData(this, url, new HttpManagerListenerImp(this, resultFlg));
		} else {
			PostDeley(delegate () {
				ShowTreasureDialog(resultFlg, 0);
			}, 0.3f);
		}
	}

	/// <summary>
	/// resultFlg 1, 2 and 3 choose the lose, win and draw messages. The rating text gets an
	/// explicit sign: 12 shows +12, 0 shows ±0, and -5 keeps the minus from ToString.
	/// </summary>
	private void ShowTreasureDialog(int resultFlg, int moveRatingValue) {
		TextManager.KEY[] values = {
			TextManager.KEY.DIALOG_MESSAGE_USER_BATTLE_YOU_LOSE,
			TextManager.KEY.DIALOG_MESSAGE_USER_BATTLE_YOU_WIN,
			TextManager.KEY.DIALOG_MESSAGE_USER_BATTLE_DRAW,
		};

		ListDialogBuilder builder = new ListDialogBuilder();
		builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_CONFIRM));

		string moveRtingValueString = moveRatingValue.ToString();
		if(moveRatingValue > 0) {
			moveRtingValueString = "+" + moveRtingValueString;
		} else if(moveRatingValue == 0) {
			moveRtingValueString = "±" + moveRtingValueString;
		}

		builder.SetMessage(
			TextManager.Get(values[resultFlg - 1]) + "\n\n" +
			TextManager.Get(TextManager.KEY.LABEL_RESULT_POINT) + moveRtingValueString
			, 150);

		// The share item is offered only for a win or a loss; a draw gets no third list entry, so
		// index 2 in OnClickListDialogItemButton can only be reached after a win or a loss.
		if(resultFlg != 3) {
			builder.SetListItemArray(new string[] {
			TextManager.Get(TextManager.KEY.DIALOG_LISTITEM_PV_BATTLE_1),
			TextManager.Get(TextManager.KEY.DIALOG_LISTITEM_PV_BATTLE_2),
			TextManager.Get(TextManager.KEY.LABEL_SHARE)
		});
		} else {
			builder.SetListItemArray(new string[] {
			TextManager.Get(TextManager.KEY.DIALOG_LISTITEM_PV_BATTLE_1),
			TextManager.Get(TextManager.KEY.DIALOG_LISTITEM_PV_BATTLE_2)
		});
		}
		
		builder.SetListDialogEventListener(this);
		builder.SetCancelButton(TextManager.Get(TextManager.KEY.LABEL_RETURN), true);
		builder.Show(mBackground);
	}

	/// <summary>
	/// With more than two scenes on the stack, the previous scene is popped; otherwise the restore
	/// point is applied and the main menu is loaded.
	/// </summary>
	private void BackScene() {
		bool hasStackBack = LoadSceneManager.GetStackSceneCount() > 2;
		if(hasStackBack) {
			// ダンジョン探索へ戻る。→ダンジョン一覧へ。
			LoadSceneManager.BackScene();
		} else {
			// 既に戻し済み
			LoadSceneManager.RestorePoint();
			// ルーム一覧へ ← 便宜上メニューに
			LoadSceneManager.LoadScene(Define.SCENE_MENU_MAIN);
		}
	}

	public void OnClickPartyStatusButton() {
		Log.I("PvBattleController#OnClickPartyStatusButton");
		SetVisibleTable((int)POWER_SIDE.PARTY);
	}

	public void OnClickEnemyStatusButton() {
		Log.I("PvBattleController#OnClickEnemyStatusButton");
		SetVisibleTable((int)POWER_SIDE.ENEMY);
	}

	public void OnClickTreasureButton() {
		Log.I("PvBattleController#OnClickTreasureButton");
		UpdateTreasureBoradMessage();
		SetVisibleTable((int)POWER_SIDE.TREASURE);
	}

	public void OnChangeNextAction(QUEST_NEXT_ACTION nextAction) {
		Log.I("PvBattleController#OnChangeNextAction nextAction=" + nextAction);
	}

	/// <summary>
	/// Speeds map to 1, 2 and 4, each times mSpeedBoost, so SPEEDY with the booster gives 3.0.
	/// While paused (scale 0) only mBattleSpeed changes, and the new value is applied when the
	/// player unpauses.
	/// </summary>
	public void OnChangeSpeed(ANIMATION_SPEED speed) {
		Log.I("PvBattleController#OnChangeSpeed speed=" + speed);
		float tempSpeed;
		if(speed == ANIMATION_SPEED.NORMAL) {
			tempSpeed = 1.0f;
		} else if(speed == ANIMATION_SPEED.SPEEDY) {
			tempSpeed = 2.0f;
		} else if(speed == ANIMATION_SPEED.IMMEDIATELY) {
			tempSpeed = 4.0f;
		} else {
			return;
		}

		mBattleSpeed = tempSpeed * mSpeedBoost;

		if(Time.timeScale != 0.0f) {
			Time.timeScale = mBattleSpeed;
		}
	}

	/// <summary>
	/// Toggles between a time scale of 0 and mBattleSpeed; returns true when the call has just
	/// paused the game.
	/// </summary>
	public bool OnCliskPauseButton() {
		if(!mIsCanOperation) {
			return false;
		}

		Log.I("PvBattleController#OnCliskPauseButton");
		bool resume = Time.timeScale == 0.0f;
		Time.timeScale = resume ? mBattleSpeed : 0.0f;

		return !resume;
	}

	protected override void OnClickPartyButton(int positionId) {
		if(!mIsCanOperation) {
			return;
		}
		OnClick(POWER_SIDE.PARTY, positionId);
	}

	protected override void OnClickEnemyButton(int positionId) {
		if(!mIsCanOperation) {
			return;
		}
		OnClick(POWER_SIDE.PLAYER_ENEMY, positionId);
	}

	/// <summary>
	/// Freezes time and marks the footer as paused, then opens the panel for the tapped side,
	/// starting at the entry whose current position matches, or at index 0 if none does.
	/// </summary>
	public void OnClick(POWER_SIDE side, int positionId) {
		Log.I("PvBattleController#OnClick side=" + side + ", positionId=" + positionId);
		BgmManager.PlaySound(Define.SOUND_BUTTON);


		// OnClickで呼ばれた際にはMonoBehavior上下限界値、Referee資産メイン含め完全にゲーム進行停止させる
		Time.timeScale = 0f;

		// footer
		FooterPanelButtonsController footer = mFooterPanel.GetComponent<FooterPanelButtonsController>();
		footer.SetPause(true);

		List<CharacterListTableDataForBattle> list;
		AbstractOptionStatusPanelController panel;
		if((int)side == (int)POWER_SIDE.PARTY) {
			list = GetPartyItemDataList();
			PartyStatusPanelController partyPanel = mPartyStatusPanel.GetComponent<PartyStatusPanelController>();
			// Only the party panel gets the reusable skill-info list and this controller as
			// listener, so skill edits come back through OnSkillChanged.
			partyPanel.SetTmpActiveSkillsInfoListAndListener(GetTmpActiveSkillsInfoList(), this);
			panel = partyPanel;
			ShowPartyStatusPanel();
		} else {
			list = GetEnemyItemDataList();

			panel = mEnemyStatusPanel.GetComponent<PlayerEnemyStatusPanelController>();
			ShowEnemyStatusPanel();
		}

		int initIdx = 0;

		for(int i = 0;i < list.Count;i++) {
			if(list[i].mNowPositionId == positionId) {
				initIdx = i;
				break;
			}
		}

		panel.Init();
		panel.SetHeaderInfo(GetHeaderDungeonNameLabel(), mReferee.GetNowActionSet(), mReferee.GetNowActionTurn());
		panel.ShowStatus(list, initIdx, HideOptionPanel);
	}

	/// <summary>
	/// Updates the cached HP of the display entry at that position and refreshes that side's list;
	/// the entry is found by current position, not by original position.
	/// </summary>
	public void OnChangeHp(POWER_SIDE side, int positionId, int nowHp) {
		Log.I("PvBattleController#OnChangeHp side=" + side + ", positionId=" + positionId);

		CharacterListTableDataForBattle data = GetCharacterListTableDataFromPositionId(side, positionId);
		data.mHp = nowHp;

		UpdateListContents(side);
	}

	/// <summary>
	/// Linear search by current position id; returns null when no entry of that side has that
	/// position.
	/// </summary>
	private CharacterListTableDataForBattle GetCharacterListTableDataFromPositionId(POWER_SIDE side, int positionId) {
		CharacterListTableDataForBattle data = null;
		List<CharacterListTableDataForBattle> list;
		if((int)side == (int)POWER_SIDE.PARTY) {
			list = GetPartyItemDataList();
		} else {
			list = GetEnemyItemDataList();
		}

		for(int i = 0;i < list.Count;i++) {
			CharacterListTableDataForBattle checkData = list[i];
			if(positionId == checkData.mNowPositionId) {
				data = checkData;
				break;
			}
		}

		return data;
	}

	/// <summary>
	/// Replaces the entry's state icons with those of the given states; when the side has no joined
	/// members left, a screenshot is reserved 0.4 s later for sharing.
	/// </summary>
	public void OnChangeState(POWER_SIDE side, int positionId, List<AddStateMasterData> addStateDataList) {
		Log.I("PvBattleController#OnChangeState side=" + side + ", positionId=" + positionId);

		CharacterListTableDataForBattle data = GetCharacterListTableDataFromPositionId(side, positionId);
		List<int> iconList = new List<int>();
		foreach(AddStateMasterData add in addStateDataList) {
			iconList.Add(add.iconId);
		}
		data.mAddStateIconIdList = iconList;

		UpdateListContents(side);

		int joinNum = 0;
		if(side == POWER_SIDE.PARTY) {
			joinNum = mPartyTeam.GetBattleJoinMemberNum();
		} else {
			joinNum = mEnemyTeam.GetBattleJoinMemberNum();
		}
		if(joinNum == 0) {
			PostDeley(delegate() {
				TweetCanvasController.ReserveScreenshot();
			}, 0.4f);
		}
	}

	/// <summary>
	/// Only a party death updates the blood curtain; for either side, when the two counts returned
	/// by GetBattleJoinMemberNum are equal, a screenshot is reserved 0.4 s later.
	/// </summary>
	public void OnDead(POWER_SIDE side, int positionId, bool isExpDouble) {
		CharacterListTableDataForBattle data = GetCharacterListTableDataFromPositionId(side, positionId);
		
		MyDatabase db = MyDatabase.Instance;
		int phNum = 0;
		int pfNum = 0;
		if(side == POWER_SIDE.PARTY) {
			mPartyTeam.GetBattleJoinMemberNum(out phNum, out pfNum);
			SetBloodCurtain(phNum, pfNum);
		} else {
			mEnemyTeam.GetBattleJoinMemberNum(out phNum, out pfNum);
		}

		if(phNum == pfNum) {
			PostDeley(delegate() {
				TweetCanvasController.ReserveScreenshot();
			}, 0.4f);
		}
	}

	/// <summary>
	/// Alpha is (MAX_TACTICS - maxNum + deadNum) / 16, so with a full line and 2 dead it is 2 / 16
	/// = 0.125. It is changed only when deadNum &gt; 0 and is never lowered here.
	/// </summary>
	private void SetBloodCurtain(int maxNum, int deadNum) {
		if(deadNum > 0) {
			float a = 1.0f / 16.0f;
			float alfa = a * ((int)Define.MAX_TACTICS - maxNum + deadNum);
			Color c = mBloodCurtain.color;
			c.a = alfa;
			mBloodCurtain.color = c;
		}
	}

	/// <summary>
	/// Enemy fighters never lose SP and 0 is returned. For the party, the shown SP and the stored
	/// soulPoint each drop by 1 only while the shown SP is above 0, and the stored value is
	/// returned either way.
	/// </summary>
	public int OnDamageSp(POWER_SIDE side, int positionId) {
		Log.I("PvBattleController#OnDamageSp side=" + side + ", positionId=" + positionId);
		if(side == POWER_SIDE.PLAYER_ENEMY) {
			// pvモードで敵が死んでもネタが台無しになるのでやらない
			return 0;
		}

		CharacterListTableDataForBattle data = GetCharacterListTableDataFromPositionId(side, positionId);
		
		PartyCaptureTable table = MyDatabase.Instance.GetPartyCaptureTable();
		PartyCaptureData pData = table.SelectFromPrimaryKey(data.mItemId);
		if(data.mSp > 0) {
			data.mSp--;
			UpdateListContents(side);
			
			pData.soulPoint--;
			table.Update(pData);
		}

		return pData.soulPoint;
	}

	private void UpdateListContents(POWER_SIDE side) {
		if((int)side == (int)POWER_SIDE.PARTY) {
			UpdatePartyContents();
		} else {
			UpdateEnemyContents();
		}
	}

	public bool IsBossBattle() {
		return true;
	}

	public bool IsHideable() {
		return true;
	}

	private bool IsLostableStage() {
		return false;
	}

	/// <summary>
	/// Only marks that a change is pending; it is applied by ReflectChangeSkill at the end of the
	/// set.
	/// </summary>
	public void OnSkillChanged() {
		mIsChangeSkill = true;
	}

	public void OnOpenShareDialog() {

	}

	/// <summary>
	/// Index 0 opens the status panel for the first enemy display entry, index 1 reloads the PV
	/// battle scene for a rematch, and index 2 shares the screenshot reserved when the battle
	/// ended.
	/// </summary>
	public void OnClickListDialogItemButton(int tag, int index) {
		switch (index) {
			case 0:
				// 敵の先頭勢力
				OnClick(POWER_SIDE.ENEMY, GetEnemyItemDataList()[0].mNowPositionId);
				break;
			case 1:
				// 再戦
				LoadSceneManager.LoadScene(Define.SCENE_PV_BATTLE);
				break;
			case 2:
				TweetCanvasController.ShareReservedScreenshot(TextManager.Get(TextManager.KEY.APP_NAME) + Define.SHARE_TEXT);
				break;
		}
	}

	// 戻る
	public void OnClickListDialogReturnButton(int tag) {
		BackScene();
	}


	/// <summary>
	/// Carries the result flag until the server answers, so the dialog can be shown with both the
	/// outcome and the returned rating change.
	/// </summary>
	private class HttpManagerListenerImp : HttpManagerListener {

		private PvBattleController mParent;
		private int mResultFlg;
		public HttpManagerListenerImp(PvBattleController parent, int resultFlg) {
			mParent = parent;
			mResultFlg = resultFlg;
		}

		/// <summary>
		/// The reply is read as an integer rating change; if parsing fails the value stays 0 and
		/// the dialog shows ±0.
		/// </summary>
		public void OnHttpGetAsciiData(string data) {

			int moveRating = 0;
			try {
				moveRating = int.Parse(data);
			}catch {}


			mParent.PostDeley(delegate () {
				mParent.ShowTreasureDialog(mResultFlg, moveRating);
			}, 0.3f);
		}

		public void OnHttpGetBinaryData(byte[] data) {

		}
	}


}
