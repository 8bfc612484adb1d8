/*
 * Runs one dungeon run's battle scene. Init builds the party and enemy teams, either fresh from
 * the database or from a saved mid-battle snapshot, then hands them to a Referee that drives the
 * turns and calls back here for HP, state, SP, death, turn and set events. When the enemies fall,
 * the chosen next action advances a floor, saves and moves to the rest scene, or retreats; the
 * last floor ends in a clear. Retreat settles the run (lost or revived members, items, experience,
 * gold) and shows dialogs that end in BackScene. Global Time.timeScale is shared state, changed by
 * pause, speed and the booster, and reset on destroy.
 */
using MyLib;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// クエスト戦闘画面のController
/// </summary>
public class QuestBattleController : AbstractQuestBattleController, OnFooterPanelButtonsEventListener
								   , OnChangeSkillEventListener, RefereeEventListener, OnChangeAnimationSpeedListener
                                   , StatusManagerWithBattleBaseEventListner , OnOpenShareDialogListener
{
	#region 変数(SerializeField)
	/// <summary>
	/// Its alpha grows with the number of missing or dead party slots; SetBloodCurtain writes it at
	/// start and after each party death.
	/// </summary>
	[SerializeField] protected Image mBloodCurtain;
	[SerializeField] protected Image mOptionImage;
	[SerializeField] protected GameObject mOptionBackground;
	[SerializeField] protected GameObject mPartyStatusPanel;
	[SerializeField] protected GameObject mEnemyStatusPanel;
	[SerializeField] protected GameObject mCharactersPanel;
	[SerializeField] protected GameObject mFooterPanel;
	/// <summary>
	/// Shown briefly by ShowDropItemGuide after any drop and hidden again by a delayed callback.
	/// </summary>
	[SerializeField] protected GameObject mDropItemGuide;
	[SerializeField] protected Text mDropItemGuideText;
	#endregion

	#region staic変数
	/**
	 * 選択したダンジョンID
	 */
	public static int sSelectedDungeonId;
	#endregion

	#region メンバ変数
	/**
	 * バトルの再生速度
	 */
	private float mBattleSpeed = 1.0f;

	/**
	 * 現在の階数
	 */
	private int mNowFloorNum;

	/**
	 * 休憩可能回数
	 */
	private int mRestableNum;

	/**
	 * ダンジョンマスターデータ
	 */
	private DungeonMasterData mDungeonMasterData;

	/**
	 * パーティーチーム
	 */
	private TeamManager mPartyTeam;

	/**
	 * エネミーチーム
	 */
	private TeamManager mEnemyTeam;

	/**
	 * 進行担当オブジェクト
	 */
	private Referee mReferee;

	/**
	 * 次に起こすアクション
	 */
	private QUEST_NEXT_ACTION mNextAction;

	/// <summary>
	/// True from the end of Init until Retreat starts. OnApplicationPause checks it so a snapshot
	/// is saved only while a fight is running.
	/// </summary>
	private bool mIsBattleNow;

	/// <summary>
	/// Restored from UserData on a rest resume. While true, restored party members get shuffled
	/// positions, and RestorePanic clears it and puts positions back.
	/// </summary>
	private bool mIsPanic;

	/// <summary>
	/// Set by OnSkillChanged when the party status panel edits skills. ReflectChangeSkill consumes
	/// it at the next set end or enemy defeat.
	/// </summary>
	private bool mIsChangeSkill;

	/// <summary>
	/// Written only by UpdateDungeonCapture on a clear, true when the dungeon's clearNum was 0
	/// beforehand. It drives the gold bonus, the first-clear dialog and the epilogue.
	/// </summary>
	private bool mIsFirstClear;

	/// <summary>
	/// Stays false until 0.3 s after Init, so pause and character taps during the opening are
	/// ignored.
	/// </summary>
	private bool mIsCanOperation;

	/// <summary>
	/// This and the next two bonuses are recomputed by GetSkillCheckList as sums over eligible
	/// members, each capped at 20.
	/// </summary>
	private int mItemDropRateBonus;

	private int mRareDropRateBonus;

	private int mExpUpPerBonus;

	/**
	 * 予約したスキル変化情報
	 */
	private List<TmpActiveSkillsInfo> mReservedChangeSkillsInfoList = new List<TmpActiveSkillsInfo>();

	/// <summary>
	/// Passive skill id-to-level pairs of the living party, refreshed by
	/// UpdateCachePassiveSkillPairList and read by IsPartyFirst, CreateEnemyDataList and DropItem.
	/// </summary>
	private List<Dictionary<int, int>> mCachePassiveSkillPairList;

	/// <summary>
	/// 1.0 normally, or 1.5 when the speed booster item is equipped. OnChangeSpeed multiplies every
	/// chosen speed by it.
	/// </summary>
	private float mSpeedBoost = 1.0f;
	#endregion

	#region Monobehaviourのメソッドのover       
	/// <summary>
	/// This controller sets the global Time.timeScale (0 on pause, up to 4 × 1.5 on speed), so it
	/// is reset to 1 here to keep later scenes from running paused or fast.
	/// </summary>
	private void OnDestroy()
	{
		Time.timeScale = 1.0f;
		TweetCanvasController.SetOnOpenShareDialogListener(null);
	}

    /// <summary>
    /// Backgrounding mid-battle writes a full snapshot under the soul-catch flag, so a restart
    /// resumes at the exact referee position. Returning to the foreground discards it again.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if (!mIsBattleNow)
        {
            return;
        }

        // pauseStatus is true when the app goes to the background and false when it resumes.
        if (pauseStatus)
        {
            Log.I("QuestBattleController#OnApplicationPause in pause");
            SaveBattleData(BattleUtil.BATTLE_NOW_FLG_SOUL_CATCH);
        }
        else
        {
            Log.I("QuestBattleController#OnApplicationPause in resume");
            RemoveSaveBattleData();
        }
    }

    /// <summary>
    /// 戦闘途中の状態を保存する
    /// </summary>
    private void SaveBattleData(int flag)
	{
		// The flag is later read by Init: the soul-catch flag restores the referee position and
		// cursors, while the quest flag (used before resting) starts a fresh fight on the saved
		// floor.
		Log.I("QuestBattleController#SaveBattleData flag=" + flag);

		// バトル状態を保存
		UserData.BattleNowFlg = flag;
		UserData.BattleDungeonId = mDungeonMasterData.id;
		UserData.BattleFloorNum = mNowFloorNum;
		UserData.BattleActionSetNum = mReferee.GetNowActionSet();
		UserData.BattleActionTurnNum = mReferee.GetNowActionTurn();
		UserData.BattleActionTimingNum = mReferee.GetNowActionTiming();
		UserData.BattleTeamCorsorIndexNum = mReferee.GetNowTeamCorsorIndex();
		// The order is stored inverted: 0 means GetOrder() was true. Init reads it back with `==
		// 0`, so both sides must change together.
		UserData.BattleActionOrderFlg = mReferee.GetOrder() ? 0 : 1;
		UserData.BattleRestableNum = mRestableNum;
		UserData.BattleGetExp = GetTreasureExp();

		// 獲得アイテムの個数分だけTextを更新
		StringBuilder getItemIdsBuilder = new StringBuilder();
		StringBuilder getItemLevelsBuilder = new StringBuilder();
		// Each treasure is repeated num times, so ids and levels stay parallel. Treasures (id 5,
		// lv 2, num 2) and (id 9, lv 1, num 1) give ids 5,5,9 and levels 2,2,1, joined by
		// Define.PERIOD with no trailing separator. Init rebuilds them with AddTreasureItme one
		// unit at a time.
		List<Treasure> treasureList = GetTreasureItem();
		for (int i = 0, iMax = treasureList.Count; i < iMax; ++i)
		{
			Treasure treasure = treasureList [i];
			for (int n = 0, nMax = treasure.num; n < nMax; ++n)
			{
				getItemIdsBuilder.Append(treasure.itemId);
				getItemLevelsBuilder.Append(treasure.level);
				if (n < nMax - 1)
				{
					getItemIdsBuilder.Append(Define.PERIOD);
					getItemLevelsBuilder.Append(Define.PERIOD);
				}
			}
			if (i < iMax - 1)
			{
				getItemIdsBuilder.Append(Define.PERIOD);
				getItemLevelsBuilder.Append(Define.PERIOD);
			}
		}
		UserData.BattleGetItemIds = getItemIdsBuilder.ToString();
		UserData.BattleGetItemLevels = getItemLevelsBuilder.ToString();

		// The team cursors and the footer speed are saved so a soul-catch resume can rebuild the
		// teams with the same cursor and playback speed.
		UserData.BattleTeamCorsorParty = mPartyTeam.GetCorsor();
		UserData.BattleTeamCorsorEnemy = mEnemyTeam.GetCorsor();
		UserData.BattleSpeed = mFooterPanel.GetComponent<FooterPanelButtonsController>().GetAnimationSpeed();
		UserData.Save();

		MyDatabase db = MyDatabase.Instance;
		BattleStatusCaptureTable battleStatusCaptureTable = db.GetBattleStatusCaptureTable();
		// The capture table is cleared before both sides are written, so it holds only this
		// snapshot. SaveStatusToCaptureData writes party rows first, then enemy rows.
		battleStatusCaptureTable.DeleteAll();

		// パーティ
		SaveStatusToCaptureData(mPartyTeam.GetStatusManagerList(), POWER_SIDE.PARTY);

		// エネミー
		SaveStatusToCaptureData(mEnemyTeam.GetStatusManagerList(), POWER_SIDE.ENEMY);

		if (Define.DEBUG)
		{
			battleStatusCaptureTable.DebugPrint();
		}
	}

	/// <summary>
	/// Writes one BattleStatusCaptureData row per status manager of one side. Buffs become six
	/// parallel separator-joined strings (kind, id, add-state id, buff flag, max turn, elapsed
	/// turn), and active skills become two parallel strings (ids and levels).
	/// </summary>
	private void SaveStatusToCaptureData(List<StatusManager> list, POWER_SIDE side)
	{
		MyDatabase db = MyDatabase.Instance;
		BattleStatusCaptureTable battleStatusCaptureTable = db.GetBattleStatusCaptureTable();

		for (int i = 0, iMax = list.Count; i < iMax; ++i)
		{
			StatusManager battle = list [i];

			BattleStatusCaptureData data = new BattleStatusCaptureData();
			// The row's id comes from the UI list entry at the member's current position. The
			// entry must exist and the positions must match, or charaData is null.
			CharacterListTableDataForBattle charaData = GetCharacterListTableDataFromPositionId(side, battle.GetNowPositionId());
			data.id = charaData.mItemId;
			data.side = (int)side;
			data.orgPositionId = battle.GetOrgPositionId();
			data.realPositionId = battle.GetNowPositionId();
			data.realHp = battle.GetNowStatus().hp;
			StringBuilder bkBuilder = new StringBuilder();
			StringBuilder bidBuilder = new StringBuilder();
			StringBuilder basBuilder = new StringBuilder();
			StringBuilder bfBuilder = new StringBuilder();
			StringBuilder bmtBuilder = new StringBuilder();
			StringBuilder betBuilder = new StringBuilder();
			List<Buff> passiveList = battle.GetPassiveBuffList();
			List<Buff> activeList = battle.GetActiveBuffList();
			// Passive buffs are written first with kind 1, then active buffs with kind 2. Passive
			// [A] and active [B, C] give kinds 1,2,2 and ids A,B,C, with the same separators in
			// all six strings.
			for (int j = 0, jMax = passiveList.Count; j < jMax; ++j)
			{
				Buff buff = passiveList [j];
				bkBuilder.Append(1);
				bidBuilder.Append(buff.GetId());
				basBuilder.Append(buff.GetAddStateId());
				bfBuilder.Append(buff.IsBuff() ? 1 : 0);
				bmtBuilder.Append(buff.GetMaxTurn());
				betBuilder.Append(buff.GetElapsedTurn());
				if (j < jMax - 1)
				{
					bkBuilder.Append(Define.PERIOD);
					bidBuilder.Append(Define.PERIOD);
					basBuilder.Append(Define.PERIOD);
					bfBuilder.Append(Define.PERIOD);
					bmtBuilder.Append(Define.PERIOD);
					betBuilder.Append(Define.PERIOD);
				}
			}
			// A separator between the two groups is added only when both are non-empty, so neither
			// string starts or ends with a separator.
			if (passiveList.Count > 0 && activeList.Count > 0)
			{
				bkBuilder.Append(Define.PERIOD);
				bidBuilder.Append(Define.PERIOD);
				basBuilder.Append(Define.PERIOD);
				bfBuilder.Append(Define.PERIOD);
				bmtBuilder.Append(Define.PERIOD);
				betBuilder.Append(Define.PERIOD);
			}
			for (int j = 0, jMax = activeList.Count; j < jMax; ++j)
			{
				Buff buff = activeList [j];
				bkBuilder.Append(2);
				bidBuilder.Append(buff.GetId());
				basBuilder.Append(buff.GetAddStateId());
				bfBuilder.Append(buff.IsBuff() ? 1 : 0);
				bmtBuilder.Append(buff.GetMaxTurn());
				betBuilder.Append(buff.GetElapsedTurn());
				if (j < jMax - 1)
				{
					bkBuilder.Append(Define.PERIOD);
					bidBuilder.Append(Define.PERIOD);
					basBuilder.Append(Define.PERIOD);
					bfBuilder.Append(Define.PERIOD);
					bmtBuilder.Append(Define.PERIOD);
					betBuilder.Append(Define.PERIOD);
				}
			}
			data.realBuffKinds = bkBuilder.ToString();
			data.realBuffIds = bidBuilder.ToString();
			data.realBuffAddStateIds = basBuilder.ToString();
			data.realBuffFlags = bfBuilder.ToString();
			data.realBuffMaxTurns = bmtBuilder.ToString();
			data.realBuffElapsedTurns = betBuilder.ToString();
			StringBuilder asIdsBuilder = new StringBuilder();
			StringBuilder asLvsBuilder = new StringBuilder();
			// Ids and levels are walked by the id list's count, so the level list must be at least
			// as long.
			List<int> asIdList = battle.GetActiveSkillIdList();
			List<int> asLvList = battle.GetActiveSkillLevelList();
			for (int j = 0, jMax = asIdList.Count; j < jMax; ++j)
			{
				asIdsBuilder.Append(asIdList [j]);
				asLvsBuilder.Append(asLvList [j]);
				if (j < jMax - 1)
				{
					asIdsBuilder.Append(Define.PERIOD);
					asLvsBuilder.Append(Define.PERIOD);
				}
			}
			data.activeSkillIds = asIdsBuilder.ToString();
			data.activeSkillLevels = asLvsBuilder.ToString();

			// Saved with Update, not an insert call, for every row after the DeleteAll above.
			battleStatusCaptureTable.Update(data);
		}
	}

	/// <summary>
	/// Zeroes every resumable battle field in UserData and empties the capture table. After this,
	/// Init sees the off flag and starts a new run.
	/// </summary>
	private void RemoveSaveBattleData()
	{
		Log.I("QuestBattleController#RemoveSaveBattleData");

		// 保存した戦闘データを削除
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
		BattleStatusCaptureTable battleStatusCaptureTable = db.GetBattleStatusCaptureTable();
		battleStatusCaptureTable.DeleteAll();
	}

	/// <summary>
	/// Passed to the status panels as their close callback, so closing a panel hides the overlay
	/// and both panels.
	/// </summary>
	private void HideOptionPanel()
	{
		mOptionImage.gameObject.SetActive(false);
		mOptionBackground.gameObject.SetActive(false);
		mPartyStatusPanel.gameObject.SetActive(false);
		mEnemyStatusPanel.gameObject.SetActive(false);
	}

	/// <summary>
	/// Uses the same overlay as the enemy panel; only one of the two panels is active at a time.
	/// </summary>
	private void ShowPartyStatusPanel()
	{
		mOptionImage.gameObject.SetActive(true);
		mOptionBackground.gameObject.SetActive(true);
		mPartyStatusPanel.gameObject.SetActive(true);
		mEnemyStatusPanel.gameObject.SetActive(false);
	}

	private void ShowEnemyStatusPanel()
	{
		mOptionImage.gameObject.SetActive(true);
		mOptionBackground.gameObject.SetActive(true);
		mPartyStatusPanel.gameObject.SetActive(false);
		mEnemyStatusPanel.gameObject.SetActive(true);
	}

	/**
	 * Baseのstartの上書き
	 */
	protected override void Start()
	{
		base.Start();
		// Any exception while setting up, for example while restoring a damaged snapshot, is
		// caught below.
		try
		{
			TweetCanvasController.SetOnOpenShareDialogListener(this);
			Init();
		}
		catch (Exception e)
		{
			// The saved battle is wiped first, so the next launch does not retry the same failing
			// restore. OK then leaves the scene.
			Log.E(e);
			RemoveSaveBattleData();
			SimpleDialogBuilder builder = new SimpleDialogBuilder();
			builder.SetHeight(300);
			builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_ERROR));
			builder.SetMessage(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_ERROR_RESTORE_BATTLE_DATA));
			builder.SetPositiveButton(
				TextManager.Get(TextManager.KEY.LABEL_OK),
				()=>{ BackScene(); });
			builder.SetSingleButton(true);
			builder.Show(mBackground);
		}
	}

	/// <summary>
	/// Init
	/// </summary>
	private void Init()
	{
		// Read once here because RemoveSaveBattleData later in Init zeroes UserData.BattleNowFlg
		// while this local still drives the rest of setup.
		int battleNowFlg = UserData.BattleNowFlg;

		// ゲームスピードを等倍に設定
		Time.timeScale = 1.0f;

		// フッター設定
		FooterPanelButtonsController footerController = mFooterPanel.GetComponent<FooterPanelButtonsController>();
		footerController.SetOnFooterPanelButtonsEventListener(this);
		footerController.SetAnimationSpeed(UserData.BattleSpeed);
		// Each fight starts with the footer set to advance; OnChangeNextAction then stores the
		// player's choice in mNextAction.
		footerController.SetAction(QUEST_NEXT_ACTION.ADVANCE);

		// 選択したダンジョンID
		if (battleNowFlg != BattleUtil.BATTLE_NOW_FLG_OFF)
		{
			// On a resume the dungeon comes from the save, not from whatever the caller put into
			// sSelectedDungeonId.
			sSelectedDungeonId = UserData.BattleDungeonId;
		}

		//--+--+--+--+--+--+--+--+--+--+
		// DBを読み込む
		//--+--+--+--+--+--+--+--+--+--+
		MyDatabase db = MyDatabase.Instance;

		// ダンジョンデータ
		mDungeonMasterData = db.GetDungeonMasterTable().SelectFromPrimaryKey(sSelectedDungeonId);

		// These defaults describe a fresh fight at set 0, turn 0. Only the soul-catch branch below
		// replaces them with saved values.
		int battleActionSetNum = 0;
		int battleActionTurnNum = 0;
		int battleActionTimingNum = 0;
		int battleTeamCorsorIndexNum = 0;
		int battleTeamCorsorParty = 0;
		int battleTeamCorsorEnemy = 0;
		bool battleIsRaid = false;
		bool battleIsSuccessCampTrap = false;
		bool battleIsMonsterHouse = false;
		bool battleActionOrderFlg = false;
		// A fresh run starts on floor 1 with the dungeon's full number of rests.
		if (battleNowFlg == BattleUtil.BATTLE_NOW_FLG_OFF)
		{
			// 現在の階数
			mNowFloorNum = 1;

			// 休憩可能回数
			mRestableNum = mDungeonMasterData.restNum;
		}
		else
		{
			// 途中から

			// 現在の階数
			mNowFloorNum = UserData.BattleFloorNum;

			// 休憩可能回数
			mRestableNum = UserData.BattleRestableNum;

			// お宝情報
			AddTreasureExp(UserData.BattleGetExp);
			// Ids and levels are parsed as parallel lists, one entry per item unit as written by
			// SaveBattleData. Each unit is added back individually.
			List<int> itemIds = StatusUtil.ParseIdsTextToInt(UserData.BattleGetItemIds);
			List<int> levels = StatusUtil.ParseIdsTextToInt(UserData.BattleGetItemLevels);
			for (int i = 0, iMax = itemIds.Count; i < iMax; ++i)
			{
				AddTreasureItme(itemIds[i], levels[i]);
			}

			// The quest flag comes from saving before a rest. It restores the raid, camp-trap and
			// panic state, but the enemies are rolled fresh.
			if (battleNowFlg == BattleUtil.BATTLE_NOW_FLG_QUEST)
			{
				// 戦闘途中
				battleIsRaid = UserData.BattleIsRaid;
				battleIsSuccessCampTrap = UserData.BattleIsSuccessCampTrap;
				mIsPanic = UserData.BattleIsPanic;
			}
			else if (battleNowFlg == BattleUtil.BATTLE_NOW_FLG_SOUL_CATCH)
			{
				// ソウルキャッチの途中
				battleActionSetNum = UserData.BattleActionSetNum;
				// Only a soul-catch resume restores the referee's set, turn, timing and team
				// cursors, so the interrupted fight continues where it stopped.
				battleActionTurnNum = UserData.BattleActionTurnNum;
				battleActionTimingNum = UserData.BattleActionTimingNum;
				battleTeamCorsorIndexNum = UserData.BattleTeamCorsorIndexNum;
				battleTeamCorsorParty = UserData.BattleTeamCorsorParty;
				battleTeamCorsorEnemy = UserData.BattleTeamCorsorEnemy;
				// This undoes the inversion written in SaveBattleData: a stored 0 means the party
				// moved first.
				battleActionOrderFlg = UserData.BattleActionOrderFlg == 0;
			}
		}

		//--+--+--+--+--+--+--+--+--+--+
		// ヘッダー部
		//--+--+--+--+--+--+--+--+--+--+
		// ダンジョン名
		SetHeaderDungeonNameLabel(TextManager.Get(db.GetTextMasterTable().SelectFromPrimaryKey(mDungeonMasterData.nameId).define));

		// 階層数
		SetHeaderFloorLabel(mNowFloorNum, mDungeonMasterData.floorNum);

		// ターン数
		SetHeaderTurnLabel(battleActionSetNum, battleActionTurnNum);

		// 休憩可能回数
		SetHeaderRestableLabel(mRestableNum, mDungeonMasterData.restNum);

		// ドロップアイテムガイド
		mDropItemGuideText.text = TextManager.Get(TextManager.KEY.LABEL_ITEM_GET);

		// 可能行動ボタンを設定
		footerController.SetEnableRestButton(mRestableNum > 0);

		//--+--+--+--+--+--+--+--+--+--+
		// パーティメンバー
		//--+--+--+--+--+--+--+--+--+--+
		UpdatePartyStatusData(battleNowFlg, battleIsRaid, battleIsSuccessCampTrap, battleTeamCorsorParty);
		// The cache is built after the party exists because it reads mPartyTeam, and before the
		// enemies because CreateEnemyDataList reads skill 1139 from it. The action order then
		// follows: a raid uses camp-trap success, a soul-catch resume keeps the saved order, and
		// any other start rolls IsPartyFirst.
		UpdateCachePassiveSkillPairList();

		//--+--+--+--+--+--+--+--+--+--+
		// エネミー
		//--+--+--+--+--+--+--+--+--+--+
		UpdateEnemyStatusData(battleNowFlg, battleIsRaid, battleIsSuccessCampTrap, battleIsMonsterHouse, battleTeamCorsorEnemy);

		// 行動順
		if (battleIsRaid)
		{
			// レイド
			battleActionOrderFlg = battleIsSuccessCampTrap;
		}
		else if (battleNowFlg != BattleUtil.BATTLE_NOW_FLG_SOUL_CATCH)
		{
			// パーティ側が先手
			battleActionOrderFlg = IsPartyFirst();
		}

		// テーブル表示
		SetVisibleTable(TABLE_PARTY);

		BgmManager.PlayBgm(Define.BGM_BATTLE);

		// The snapshot is removed only after both teams are built, because
		// RestoreStatusFromCaptureData reads the capture table that this call empties.
		if (battleNowFlg != BattleUtil.BATTLE_NOW_FLG_OFF)
		{
			RemoveSaveBattleData();
		}

		//--+--+--+--+--+--+--+--+--+--+
		// 血カーテン
		//--+--+--+--+--+--+--+--+--+--+
		int maxNum;
		int deadNum;
		// maxNum and deadNum come from the party team and feed the curtain alpha; see
		// SetBloodCurtain.
		mPartyTeam.GetBattleJoinMemberNum(out maxNum, out deadNum);
		SetBloodCurtain(maxNum, deadNum);

		// 魔法の木槌の確認
		List<ItemCaptureData> itemCaptureDatas = db.GetItemCaptureTable().SelectFromItemId(Define.DB_SPECIAL_ITEM_ID_SPEED_BOOSTER);
		// The booster counts only when its capture row points, through equipmentId, to a party
		// capture whose positionId is above 0. The timeScale was set to 1 above, so the result
		// here is exactly 1.5.
		if (itemCaptureDatas.Count > 0)
		{
			PartyCaptureData charaData = db.GetPartyCaptureTable().SelectFromPrimaryKey(itemCaptureDatas[0].equipmentId);
			if (charaData != null && charaData.positionId > 0)
			{
				mSpeedBoost = 1.5f;
				Time.timeScale *= mSpeedBoost;
				mBattleSpeed *= mSpeedBoost;
			}
		}

		// 戦闘開始
		BattleStart(battleActionSetNum, battleActionTurnNum, battleActionTimingNum, battleTeamCorsorIndexNum, battleActionOrderFlg, 2f);

		// From here on, app pauses save snapshots.
		mIsBattleNow = true;

		// The short delay keeps taps from opening panels or pausing while the fight is starting.
		PostDeley(() => 
			{
				// 操作可能にする
				mIsCanOperation = true;
			}, 0.3f);
	}

	/*
	 * シェアアイコンの大きさ
	 */
	protected override TweetCanvasController.Size GetShareIconSize()
	{
		// This scene asks for the small share icon size.
		return TweetCanvasController.Size.SMALL;
	}

	/// <summary>
	/// パーティ側が先手か？
	/// </summary>
	private bool IsPartyFirst()
	{
		// 速度を考慮して計算する
		float pAgi = mPartyTeam.GetFirstMoveCaractersAgi();
		float eAgi = mEnemyTeam.GetFirstMoveCaractersAgi();

		float firstPer = 75f;
		// The base 75 % chance is scaled by half of the relative agility difference. pAgi 120 and
		// eAgi 100 give multi 1.1, and per = ceil(82.5) = 83.
		float multi = 1 + (pAgi - eAgi) / eAgi / 2f;
		int per = Mathf.CeilToInt(firstPer * multi);

		// 前のめりスキルを考慮する
		int level = StatusUtil.GetPassiveSkillLevelFromPassiveSkillPairList(mCachePassiveSkillPairList, 1137);
		// Each level of passive skill 1137 in the living party adds 2 points; with level 3, 83
		// becomes 89.
		per += level * 2;

		// The chance is capped at 95, so the enemy keeps a chance to move first.
		if (per > 95)
		{
			per = 95;
		}

		Log.I("IsPartyFirst pAgi=" + pAgi + ", eAgi=" +  eAgi + ", per=" + per);

		// Returns true (party first) when the random value falls below per.
		return MyRandom.Get() < per;
	}

	private void UpdateCachePassiveSkillPairList()
	{
		// GetSkillCheckList(false) skips dead and hidden members, so the cache describes the
		// living party only. It also resets the three bonus fields as a side effect.
		mCachePassiveSkillPairList = StatusUtil.GetPassiveSkillPairListFromPartyCaptureList(GetSkillCheckList(false));
	}

	private List<PartyCaptureData> GetSkillCheckList(bool isIncludeDead)
	{
		// Builds the list of party captures whose skills count, and recomputes the three enchant
		// bonuses from the same members. Hidden members are skipped, and dead ones too unless
		// isIncludeDead is set.
		mItemDropRateBonus = 0;
		mRareDropRateBonus = 0;
		mExpUpPerBonus = 0;

		PartyCaptureTable table = MyDatabase.Instance.GetPartyCaptureTable();
		List<PartyCaptureData> datalist = new List<PartyCaptureData>();
		List<StatusManager> memberList = mPartyTeam.GetStatusManagerList();
		foreach (StatusManager statusManager in memberList)
		{
			if (statusManager.IsHide())
			{
				continue;
			}

			if (!isIncludeDead && statusManager.IsDead())
			{
				continue;
			}

			PartyCaptureData data = table.SelectFromPositionId(statusManager.GetOrgPositionId()); 
			// Only members with at least one soul point count. Their skills enter the list and
			// their enchant bonuses are summed.
			if (data.soulPoint > 0)
			{
				datalist.Add(data);
				mItemDropRateBonus += statusManager.GetEnchantItemDropRateBonus();
				mRareDropRateBonus += statusManager.GetEnchantRareDropRateBonus();
				mExpUpPerBonus += statusManager.GetEnchantExpUpPerBonus();
			}
		}

		// Each sum is capped at 20. Item-drop bonuses of 8, 9 and 7 sum to 24, which is stored as
		// 20.
		if (mItemDropRateBonus > 20)
		{
			mItemDropRateBonus = 20;
		}
		if (mRareDropRateBonus > 20)
		{
			mRareDropRateBonus = 20;
		}
		if (mExpUpPerBonus > 20)
		{
			mExpUpPerBonus = 20;
		}

		return datalist;
	}


	/// <summary>
	/// パーティ情報を設定する
	/// </summary>
	private void UpdatePartyStatusData(int battleNowFlg, bool isRaid, bool isSuccessCampTrap, int teamCorsor)
	{
		// Replaces mPartyTeam with a new TeamManager and rebuilds the party UI list from the same
		// build sets, so team order and UI rows start in the same order.
		List<StatusManagerBuildSet> partyDataList = CreatePartyDataList(battleNowFlg, isRaid, isSuccessCampTrap);

		// Status managers are created under mCharactersPanel with this as listener, so they report
		// HP, state and death changes back here.
		mPartyTeam = new TeamManager();
		mPartyTeam.SetStatusManagerList(POWER_SIDE.PARTY
										, StatusManagerBuilder.GetStatusManagerWithBattleBaseList(partyDataList
																								  , mCharactersPanel
																								  , this
																								  , IsLostableStage())
										, teamCorsor);

		// Listのデータ（UIなどに表示する段階で使用するデータ）を更新
		ClearPartyItemData();

		AddStateMasterTable addStateMasterTable = MyDatabase.Instance.GetAddStateMasterTable();

		foreach (StatusManagerBuildSet data in partyDataList)
		{
			List<int> iconIdList = new List<int>();
			List<Buff> buffList = new List<Buff>();
			buffList.AddRange(data.GetPassiveBuffs());
			buffList.AddRange(data.GetActiveBuffs());
			// Passive then active buff icons are looked up through the add-state master, in the
			// same order used for snapshots.
			for (int j = 0, jMax = buffList.Count; j < jMax; ++j)
			{
				Buff buff = buffList[j];
				iconIdList.Add(addStateMasterTable.SelectFromPrimaryKey(buff.GetAddStateId()).iconId);
			}

			AddPartyItemData(data.GetId()
							 , data.GetOrgPositionId()
							 , data.GetRealPositionId()
							 , data.GetName()
							 , data.GetRealStatus().hp
							 , data.GetOrgStatus().hp
							 , data.GetSexId()
							 , data.GetLevel()
							 , data.GetSp()
							 , data.GetRaceId()
							 , data.GetJobId()
							 , iconIdList);
		}

		UpdatePartyContents();
	}

	private List<StatusManagerBuildSet> CreatePartyDataList(int battleNowFlg, bool isRaid, bool isSuccessCampTrap)
	{
		List<StatusManagerBuildSet> partyDataList = new List<StatusManagerBuildSet>();
		// A fresh run takes every party capture ordered by position. Any resume flag reads the
		// party from the capture snapshot instead.
		if (battleNowFlg == BattleUtil.BATTLE_NOW_FLG_OFF)
		{
			MyDatabase db = MyDatabase.Instance;
			List<PartyCaptureData> list = db.GetPartyCaptureTable().SelectAllOrderByPositionId();
			foreach (PartyCaptureData data in list)
			{
				StatusManagerBuildSet statusManagerBuildSet = new StatusManagerBuildSet(data);
				partyDataList.Add(statusManagerBuildSet);
			}
		}
		else
		{
			// 復帰時はDBから
			partyDataList = RestoreStatusFromCaptureData(POWER_SIDE.PARTY);
		}
		return partyDataList;
	}

	/// <summary>
	/// エネミー情報を設定する
	/// </summary>
	private void UpdateEnemyStatusData(int battleNowFlg, bool isRaid, bool isSuccessCampTrap, bool isMonsterHouse, int teamCorsor)
	{
		// Mirrors UpdatePartyStatusData for the enemy side, replacing mEnemyTeam and the enemy UI
		// list. Advance calls it with the off flag to roll a new group.
		Log.I("QuestBattleController#UpdateEnemyStatusData");
		List<StatusManagerBuildSet> enemyDataList = CreateEnemyDataList(battleNowFlg, isRaid, isSuccessCampTrap, isMonsterHouse);

		mEnemyTeam = new TeamManager();
		mEnemyTeam.SetStatusManagerList(POWER_SIDE.ENEMY
										, StatusManagerBuilder.GetStatusManagerWithBattleBaseList(enemyDataList
																								  , mCharactersPanel
																								  , this
                                                                                                  , IsLostableStage())
										, teamCorsor);

		// Listのデータ（UIなどに表示する段階で使用するデータ）を更新
		ClearEnemyItemData();

		AddStateMasterTable addStateMasterTable = MyDatabase.Instance.GetAddStateMasterTable();

		foreach (StatusManagerBuildSet data in enemyDataList)
		{
			List<int> iconIdList = new List<int>();
			List<Buff> buffList = new List<Buff>();
			buffList.AddRange(data.GetPassiveBuffs());
			buffList.AddRange(data.GetActiveBuffs());
			for (int j = 0, jMax = buffList.Count; j < jMax; ++j)
			{
				Buff buff = buffList[j];
				iconIdList.Add(addStateMasterTable.SelectFromPrimaryKey(buff.GetAddStateId()).iconId);
			}

			AddEnemyItemData(data.GetId()
							 , data.GetRealPositionId()
							 , data.GetName()
							 , data.GetRealStatus().hp
							 , data.GetOrgStatus().hp
							 , data.GetSexId()
							 , data.GetLevel()
							 , data.GetSp()
							 , data.GetRaceId()
							 , data.GetJobId()
							 , data.GetImageId()
							 , iconIdList);
		}

		UpdateEnemyContents();
	}

	private List<StatusManagerBuildSet> CreateEnemyDataList(int battleNowFlg, bool isRaid, bool isSuccessCampTrap, bool isMonsterHouse)
	{
		List<StatusManagerBuildSet> enemyDataList = new List<StatusManagerBuildSet>();

		// A new enemy group is rolled unless resuming a soul catch, which restores the saved
		// enemies.
		if (battleNowFlg != BattleUtil.BATTLE_NOW_FLG_SOUL_CATCH)
		{
			// 復帰時以外
			MyDatabase db = MyDatabase.Instance;
			if (isMonsterHouse)
			{
				// モンスターハウス
			}
			else
			{
				// ボス部屋（現在の階数＝階層数で判定）
				bool bossTrigger = isRaid && isSuccessCampTrap;
				// Boss templates are chosen when the current floor equals the dungeon's floor
				// count; otherwise regular templates are used.
				List<EnemyTempleteMasterData> enemyTempleteList = db.GetEnemyTempleteMasterTable().SelectFromDungeonIdAndBossFlag(sSelectedDungeonId,
																																  mNowFloorNum == mDungeonMasterData.floorNum);
				// One template is picked at random; its enemy ids and position ids are parallel
				// lists.
				int index = MyRandom.Get(enemyTempleteList.Count);

                // The party's level of passive skill 1139 raises each spawned enemy's capture
                // releaseLevel if it is lower. The value is only ever raised here.
                int level = StatusUtil.GetPassiveSkillLevelFromPassiveSkillPairList(mCachePassiveSkillPairList, 1139);

				List<int> enemyIdList = StatusUtil.ParseIdsTextToInt(enemyTempleteList[index].enemyIds);
				List<int> positionIdList = StatusUtil.ParseIdsTextToInt(enemyTempleteList[index].positionIds);
				EnemyMasterTable enemyMasterTable = db.GetEnemyMasterTable();
				for (int i = 0, iMax = enemyIdList.Count; i < iMax; ++i)
				{
					StatusManagerBuildSet t = new StatusManagerBuildSet(positionIdList[i], enemyMasterTable.SelectFromPrimaryKey(enemyIdList[i]));
					EnemyCaptureTable enemyCaptureTable = db.GetEnemyCaptureTable();
					EnemyCaptureData enemyCaptureData = enemyCaptureTable.SelectFromPrimaryKey(enemyIdList[i]);
					if (enemyCaptureData.releaseLevel < level)
					{
						enemyCaptureData.releaseLevel = level;
						enemyCaptureTable.Update(enemyCaptureData);
					}

					// レイド成功の際の設定
					if (bossTrigger)
					{
						// When both raid and camp-trap success are set, each enemy gets the
						// Buff(2, 2, false, 1) passive unless one with the same add-state id is
						// already present.
						bool isNone = true;
						List<Buff> passiveBuffList = t.GetPassiveBuffs();
						Buff buffPowerUpAll3 = new Buff(2, 2, false, 1);
						foreach (Buff buff in passiveBuffList)
						{
							if (buff.GetAddStateId() == buffPowerUpAll3.GetAddStateId())
							{
								isNone = false;
								break;
							}
						}
						if (isNone)
						{
							passiveBuffList.Add(buffPowerUpAll3);
						}
					}

					enemyDataList.Add(t);
				}
			}


		}
		else
		{
			// 復帰時はDBから
			enemyDataList = RestoreStatusFromCaptureData(POWER_SIDE.ENEMY);
		}

		return enemyDataList;
	}

	private List<StatusManagerBuildSet> RestoreStatusFromCaptureData(POWER_SIDE side)
	{
		// Positions 1 to 9 form the pool for panic shuffling; each draw removes its entry, so
		// shuffled members get distinct positions.
		List<int> posIdPool = new List<int>(new int[] { 1, 2, 3,
														4, 5, 6,
														7, 8, 9});
		List<StatusManagerBuildSet> dataList = new List<StatusManagerBuildSet>();
		MyDatabase db = MyDatabase.Instance;
		List<BattleStatusCaptureData> datas = db.GetBattleStatusCaptureTable().SelectAll();
		foreach (BattleStatusCaptureData d in datas)
		{
			if (d.side == (int)side)
			{
				StatusManagerBuildSet data = new StatusManagerBuildSet(d);
				
				// Under panic, each restored party member gets a random position. RestorePanic
				// later calls ResetPositionId to undo it.
				if (side == POWER_SIDE.PARTY && mIsPanic)
				{
					// パニック状態だったらポジションを再設定する
					int index = MyRandom.Get(posIdPool.Count);
					int realPositionId = posIdPool[index];
					posIdPool.RemoveAt(index);
					data.SetRealPositionId(realPositionId);
				}

				dataList.Add(data);
			}
		}

		// Sorted ascending by real position, so team order and UI rows follow the positions,
		// including shuffled ones.
		dataList.Sort(delegate(StatusManagerBuildSet a, StatusManagerBuildSet b)
					  {
							return a.GetRealPositionId() - b.GetRealPositionId();
					  });

		return dataList;
	}

	/// <summary>
	/// 戦闘スタート
	/// </summary>
	private void BattleStart(int actionSetNum, int actionTurnNum, int actionTimingNum, int teamCorsorIndex, bool isPartyFirst, float delay)
	{
		Log.I("QuestBattleController#BattleStart");
		// A new Referee is made for each fight, starting at the given set, turn, timing and
		// cursor, and reporting to this controller.
		mReferee = new Referee(actionSetNum, actionTurnNum, actionTimingNum, teamCorsorIndex, this);
		mReferee.SetPartyTeam(mPartyTeam);
		mReferee.SetEnemyTeam(mEnemyTeam);
		mReferee.SetOrder(isPartyFirst);

		// クリア時
		if (mNowFloorNum >= mDungeonMasterData.floorNum)
		{
			// On the final floor the footer's next-action buttons are disabled.
			mFooterPanel.GetComponent<FooterPanelButtonsController>().SetDisableNextActionButtons();
		}

		// The first turn starts after the delay (2 s at scene start, 1.5 s when advancing).
		PostDeley(() => 
			{
				mReferee.StartTurn(this);
			},
			delay);
	}

	/**
	 * ターン開始時の処理
	 */
	public bool OnActionTurnStart(int set, int turn)
	{
		// 0始まりなので＋１して表示する
		int nowSet = set + 1;
		// set and turn are 0-based; the header setter receives the raw values.
		int nowTurn = turn + 1;

		Log.I("QuestBattleController#OnActionTurnStart " + nowSet + "-" + nowTurn);

		// ターン数表示を更新
		SetHeaderTurnLabel(set, turn);

		// 一ターンのみのBuffを削除
		foreach (StatusManager manager in mPartyTeam.GetStatusManagerList())
		{
			// Buffs that last one turn are cleared on both sides at the start of each turn.
			manager.DeleteOnlyOneTurnBuffs();
		}
		foreach (StatusManager manager in mEnemyTeam.GetStatusManagerList())
		{
			manager.DeleteOnlyOneTurnBuffs();
		}

		// Panic ends at the start of the second turn of the first set (set 0, turn 1).
		if (set == 0 && turn == 1)
		{
			// パニックが発動している状態なら解除する
			RestorePanic();
		}

		return true;
	}

	private void RestorePanic()
	{
		// Does nothing unless panic is active. Otherwise it resets positions, re-sorts the team,
		// re-sorts the UI list, and redraws, so team and UI stay aligned.
		if (mIsPanic)
		{
			// パニックが発動している状態なら解除する
			Log.I("QuestBattleController#RestorePanic");
			mIsPanic = false;

			// ポジションを元に戻す
			foreach (StatusManager manager in mPartyTeam.GetStatusManagerList())
			{
				manager.ResetPositionId();
			}

			// パーティ情報とUIを入れ替え
			mPartyTeam.SortStatusManagerListFromPosId();
			ResetPartyItemDataListFromPosId();
			UpdatePartyContents();
		}
	}

	/**
	 * アクションセット終了時の処理
	 */
	public void OnActionSetEnd()
	{
		Log.I("QuestBattleController#OnActionSetEnd");
		// Once the set count reaches 50, the run counts as a failure and ends in a forced retreat.
		// Otherwise skill edits are applied between sets and the next turn begins.
		if (mReferee.GetNowActionSet() >= 50)
		{
			// ターン数超過による逃走
			UpdateDungeonCapture(false);
			Retreat(TextManager.KEY.DIALOG_TITLE_DUNGEON_RETREAT);
		}
		else
		{

			// スキル変化の反映
			ReflectChangeSkill();

			// ターンを開始
			mReferee.StartTurn(this);
		}
	}

	private void ReflectChangeSkill()
	{
		// Skill edits made in the status panel wait in mReservedChangeSkillsInfoList and are
		// applied here in one pass.
		if (mIsChangeSkill)
		{
			Log.I("QuestBattleController#ReflectChangeSkill");
			foreach (TmpActiveSkillsInfo info in mReservedChangeSkillsInfoList)
			{
				info.Reflection();
			}
			mIsChangeSkill = false;
		}
	}

	/**
	 * パーティゲームオーバーの処理
	 */
	public void OnPartyGameover()
	{
		Log.I("QuestBattleController#OnPartyGameover");
		// The cache and bonuses are refreshed, half the treasure experience is kept, and all items
		// found are dropped before settlement.
		UpdateCachePassiveSkillPairList();
		HalfCutTreasureExp();
		ClearTreasureItme();
		UpdateTreasureBoradMessage();

		// GetSkillCheckList(true) includes dead members, so any counted member with
		// SPECIAL_SKILL_11 at level 1 or more protects the party.
		int level = StatusUtil.GetPassiveSkillLevelFromPartyCaptureList(GetSkillCheckList(true), MyLib.Define.SPECIAL_SKILL_11);

		// Only in lostable dungeons (id 101 and up), and without that protection, do dead members
		// lose souls.
		if (IsLostableStage() && level < 1)
		{
			PartyCaptureTable table = MyDatabase.Instance.GetPartyCaptureTable();
			List<PartyCaptureData> list = table.SelectAllOrderByPositionId();
			foreach (PartyCaptureData data in list)
			{
				if (data.deadFlg)
				{
					Dictionary<int, int> passiveSkillPair = StatusUtil.GetPassiveSkillIds(data);
					if (!passiveSkillPair.ContainsKey(Define.SPECIAL_SKILL_16))
					{
						// A dead member without SPECIAL_SKILL_16 drops to 0 soul points, which
						// makes Retreat list them as lost.
						data.soulPoint = 0;
						table.Update(data);
					}
				}
			}
		}

		UpdateDungeonCapture(false);
		Retreat(TextManager.KEY.DIALOG_TITLE_DUNGEON_GAMEOVER);
	}

	/**
	 * エネミーゲームオーバーの処理
	 */
	public void OnEnemyGameover()
	{
		Log.I("QuestBattleController#OnEnemyGameover");
		UpdateCachePassiveSkillPairList();
		// Normal buffs are removed from the party when the enemies are defeated.
		mPartyTeam.DeleteAllNormalBuffs();

		// Below the final floor the run continues by mNextAction; on the final floor it ends in a
		// clear.
		if (mNowFloorNum < mDungeonMasterData.floorNum)
		{
			// スキル変化の反映
			ReflectChangeSkill();
			// ドロップ判定
			if (MyRandom.Get() < mDungeonMasterData.dropItemRate + mItemDropRateBonus)
			{
				// The drop chance is the dungeon's dropItemRate plus the capped item-drop bonus.
				DropItem(false);
			}

			// まだ階数が達していなかったら
			QUEST_NEXT_ACTION nextAction = mNextAction;
			// mNextAction holds the footer choice made through OnChangeNextAction.
			if (nextAction == QUEST_NEXT_ACTION.ADVANCE)
			{
				// 進む
				Advance();
			}
			else if (nextAction == QUEST_NEXT_ACTION.REST)
			{
				// 休憩
				if (mRestableNum < 1)
				{
					// 休めなくなってた時は進む
					Advance();
				}
				else
				{
					// Resting ends panic, moves to the next floor and uses a rest. The quest-flag
					// snapshot lets Init start a fresh fight on that floor after the rest scene.
					RestorePanic();

					mNowFloorNum++;
					mRestableNum--;

					// 休憩
					SaveBattleData(BattleUtil.BATTLE_NOW_FLG_QUEST);
					// The rest scene is told which dungeon to come back to.
					QuestBattleRestController.sSelectedDungeonId = mDungeonMasterData.id;
					FadeManager.Instance.LoadLevel(Define.SCENE_QUEST_BATTLE_REST, 1f);
				}
			}
			else if (nextAction == QUEST_NEXT_ACTION.RETREAT)
			{
				// A voluntary retreat counts as a failed attempt.
				UpdateDungeonCapture(false);
				// 撤退
				Retreat(TextManager.KEY.DIALOG_TITLE_DUNGEON_RETREAT);
			}
		}
		else
		{
			// 最終階層だったら

			if (mDungeonMasterData.id == 7 
			    && MyDatabase.Instance.GetItemCaptureTable().SelectFromItemId(Define.DB_SPECIAL_ITEM_ID_ELIZA).Count == 0)
			{
				// Dungeon id 7 gives the special item instead of a normal boss drop while the item
				// capture table has no row for it.
				SpecialDropItem();
			}
			else
			{
				DropItem(true);
			}
			// The clear is recorded before Retreat, because Retreat and the dialogs read
			// mIsFirstClear.
			UpdateDungeonCapture(true);
			Retreat(TextManager.KEY.DIALOG_TITLE_DUNGEON_CLEAR, true);
		}
	}

    /// <summary>
    /// Adds the special item at level 1 to the treasure, then refreshes the board and shows the
    /// drop guide, like DropItem.
    /// </summary>
    private void SpecialDropItem()
    {
        int droppedItemId = Define.DB_SPECIAL_ITEM_ID_ELIZA;
        int droppedItemLevel = 1;

        AddTreasureItme(droppedItemId, droppedItemLevel);
        UpdateTreasureBoradMessage();

        ShowDropItemGuide();
    }

    private void DropItem(bool isBoss)
    {
        Log.I("QuestBattleController#DropItem");
        List<int> dropItemRanks = StatusUtil.ParseIdsTextToInt(mDungeonMasterData.dropItemRanks);
        List<int> dropItemlevelRanges = StatusUtil.ParseIdsTextToInt(mDungeonMasterData.dropItemLevelRange);

        // The party's level of passive skill 1138 is passed to the item roll.
        int testLevel = StatusUtil.GetPassiveSkillLevelFromPassiveSkillPairList(mCachePassiveSkillPairList, 1138);

        int rareFlag = 0;
        // The rare chance is the capped rare-drop bonus, plus 3 for a boss drop; a bonus of 10
        // gives 13 on a boss.
        int per = mRareDropRateBonus;
        if (isBoss)
        {
            per += 3;
        }

        if (MyRandom.Get() < per)
        {
            rareFlag = 1;
        }

        int droppedItemId;
        int droppedItemLevel;
        // Rank and level ranges come from the dungeon master as separator-joined lists.
        BattleUtil.GetItemIdAndLevels(dropItemRanks, dropItemlevelRanges, testLevel, rareFlag, out droppedItemId, out droppedItemLevel);

        AddTreasureItme(droppedItemId, droppedItemLevel);
        UpdateTreasureBoradMessage();

        ShowDropItemGuide();
    }

    /// <summary>
    /// The guide hides itself 0.7 s after the sound plays.
    /// </summary>
    private void ShowDropItemGuide()
    {
        BgmManager.PlaySound(Define.SOUND_ITEMDROP);
        mDropItemGuide.SetActive(true);
        PostDeley(() =>
                  {
                      mDropItemGuide.SetActive(false);
                  }, 0.7f);
    }

	private void UpdateDungeonCapture(bool isClear)
	{
		int dungeonId = mDungeonMasterData.id;
		DungeonCaptureTable captures = MyDatabase.Instance.GetDungeonCaptureTable();
		DungeonCaptureData capture = captures.SelectFromPrimaryKey(dungeonId);

		// 初クリアだったら次のダンジョンを開放

		if (isClear)
		{
			// A clear counts as the first when clearNum was 0 before this increment.
			mIsFirstClear = capture.clearNum == 0;
			capture.clearNum++;
			if (mIsFirstClear)
			{
				// A first clear unlocks dungeon id + 1 if such a row exists.
				DungeonCaptureData nextCapture = captures.SelectFromPrimaryKey(dungeonId + 1);
				if (nextCapture != null)
				{
					nextCapture.releaseFlg = true;
					captures.Update(nextCapture);
				}
			}

		}
		else
		{
			// Failures increase failedNum. For dungeon id 7, a failure also unlocks the next
			// dungeon if it is not yet released.
			capture.failedNum++;
			if (dungeonId == 7)
			{
				DungeonCaptureData nextCapture = captures.SelectFromPrimaryKey(dungeonId + 1);
				if (nextCapture != null && !nextCapture.releaseFlg)
				{
					nextCapture.releaseFlg = true;
					captures.Update(nextCapture);
				}
			}
		}

		// The current dungeon row is saved last, after any change to the next dungeon's row.
		captures.Update(capture);
	}

	/// <summary>
	/// Moves to the next floor. Panic ends first so positions are reset before the new fight.
	/// </summary>
	private void Advance()
	{
		Log.I("QuestBattleController#Advance");
		RestorePanic();

		mNowFloorNum++;

		SetHeaderFloorLabel(mNowFloorNum, mDungeonMasterData.floorNum);
		SetHeaderTurnLabel(0, 0);

		// The old enemies are cleared before a new group is rolled with the off flag and zeroed
		// cursors.
		mEnemyTeam.Clear();
		UpdateEnemyStatusData(BattleUtil.BATTLE_NOW_FLG_OFF, false, false, false, 0);

		// The order is rolled again for each floor, using the cache updated at the enemy defeat.
		BattleStart(0, 0, 0, 0, IsPartyFirst(), 1.5f);
	}

	/// <summary>
	/// Retreat without a clear; the gameover and forced-retreat paths use it.
	/// </summary>
	private void Retreat(TextManager.KEY dialogTitleKey)
	{
		Retreat(dialogTitleKey, false);
	}

	/// <summary>
	/// あきらめる・撤退する処理
	/// </summary>
	private void Retreat(TextManager.KEY dialogTitleKey, bool isClear)
	{
		// Turned off first so an app pause during settlement no longer saves a snapshot; the saved
		// battle is discarded next.
		mIsBattleNow = false;

		// バトル中断状態を削除
		RemoveSaveBattleData();

		// ロスト判定
		MyDatabase db = MyDatabase.Instance;

		// ポジションファイル
		PartyCaptureTable partyCaptureTable = db.GetPartyCaptureTable();
		// Settlement works on the stored party captures, whose deadFlg and soulPoint fields were
		// updated during the fight.
		List<PartyCaptureData> partyCaptureDatas = partyCaptureTable.SelectAllOrderByPositionId();

		// ロスト
		List<PartyCaptureData> lostMemberDataList = new List<PartyCaptureData>();
		List<int> lostMemberIds = new List<int>();
		foreach (PartyCaptureData data in partyCaptureDatas)
		{
			// In lostable dungeons, members with no soul points are lost. Dead members holding
			// SPECIAL_SKILL_13 or SPECIAL_SKILL_16 are revived, and other dead members stay dead.
			if (IsLostableStage())
			{
				if (data.soulPoint < 1)
				{
					// ロストするメンバー
					lostMemberDataList.Add(data);
					lostMemberIds.Add(data.id);
				}
				else
				{
                    if (data.deadFlg)
                    {
                        Dictionary<int, int> passiveSkillPair = StatusUtil.GetPassiveSkillIds(data);
                        if (passiveSkillPair.ContainsKey(Define.SPECIAL_SKILL_13) || passiveSkillPair.ContainsKey(Define.SPECIAL_SKILL_16))
                        {
                            data.deadFlg = false;
                            partyCaptureTable.Update(data);
                        }
                    }
				}
			}
            else if (data.deadFlg)
            {
                // Outside lostable dungeons, every dead member is revived at the end of the run.
                data.deadFlg = false;
                partyCaptureTable.Update(data);
            }
		}

        // 獲得アイテム分を所持アイテムへ追加
        int autoSellingRank = UserData.AutoSellingRank;
        int sellingPrice = 0;
        ItemMasterTable itemMasterTable = db.GetItemMasterTable();
        List<Treasure> treasures = GetTreasureItem();
        foreach (Treasure item in treasures)
        {
            ItemMasterData itemData = itemMasterTable.SelectFromPrimaryKey(item.itemId);
            // Items of the other kind are added as found, without enchants or auto-selling.
            if (itemData.itemKindFlg == Define.DB_OTHER_ITEM_KIND_FLG)
            {
                // その他
                StringBuilder enchantIdsBuilder = new StringBuilder();
                StringBuilder enchantLvsBuilder = new StringBuilder();
                StatusUtil.CheckAndAddItem(item.itemId, item.level, item.num, Define.DB_OTHER_ITEM_KIND_FLG, enchantIdsBuilder.ToString(), enchantLvsBuilder.ToString());
                continue;
            }

            // Items at or below the user's auto-sell rank are sold, and their value times the
            // count is collected in sellingPrice.
            if (itemData.rank <= autoSellingRank)
            {
                sellingPrice += ItemValue.GetSellValue(itemData.value, item.level) * item.num;
            }
            else
            {
                // Kept items are added one unit at a time, so each unit gets its own random
                // enchants.
                for (int n = 0, nMax = item.num; n < nMax; ++n)
                {
                    string enchantIds;
                    string enchantLvs;
                    StatusUtil.GetRamdomEnchants(itemData.rank, item.level, itemData.itemKindFlg, out enchantIds, out enchantLvs);
                    StatusUtil.CheckAndAddItem(item.itemId, item.level, 1, itemData.itemKindFlg, enchantIds, enchantLvs);
                }
            }
        }
        // Sale proceeds are added through AddExp together with the treasure experience.
        UserData.AddExp(GetTreasureExp() + sellingPrice);
        if (mIsFirstClear)
        {
            // A first clear adds a fixed bonus of 100 gold.
            UserData.AddGold(100L);
        }

        FooterPanelButtonsController footerController = mFooterPanel.GetComponent<FooterPanelButtonsController>();
        // The current playback speed is stored so the next battle starts at the same speed.
        UserData.BattleSpeed = footerController.GetAnimationSpeed();
        UserData.Save();

		// ロスト
		if (lostMemberDataList.Count > 0)
		{
			// Lost members are removed before the dialog, and the dialog's OK then leads to the
			// treasure dialog.
			StatusUtil.LostPartyMember(lostMemberIds);

			// ロストダイアログを出す
			PostDeley(() =>
					  {
						  ShowLostMemberDialog(lostMemberDataList, isClear);
					  },0.3f);
		}
		else
		{
            PostDeley(() =>
                      {
                          ShowTreasureDialog(isClear);
                      },0.3f);
		}
	}

    private void ShowLostMemberDialog(List<PartyCaptureData> list, bool isClear)
	{
		// ロストメンバー宣告
		SimpleDialogBuilder builder = new SimpleDialogBuilder();
		// The height grows by 38 per lost member; three members give 300 + 114 = 414.
		builder.SetHeight(300 + 38 * list.Count);
		builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_LOST_MEMBER_LIST));

		StringBuilder msgBuilder = new StringBuilder();
		msgBuilder.Append(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_LOST_MEMBER_LIST));
		msgBuilder.Append(Define.ENTER);
		foreach (PartyCaptureData data in list)
		{
			msgBuilder.Append(Define.ENTER);
			msgBuilder.Append(data.name);
			msgBuilder.Append(Define.SPACE);

			string raceJapanese;
			string jobJapanese;
			StatusUtil.GetRaceTextAndJobText(data.raceId, data.jobId, out raceJapanese, out jobJapanese);

			msgBuilder.Append(raceJapanese);
			msgBuilder.Append(Define.SPACE);
			msgBuilder.Append(jobJapanese);
			msgBuilder.Append(Define.SPACE);
			// レベル
			msgBuilder.Append(Define.LEVEL);
			msgBuilder.Append(data.level);
		}
		builder.SetMessage(msgBuilder.ToString());

		builder.SetPositiveButton(
			TextManager.Get(TextManager.KEY.LABEL_OK),
			()=>{ ShowTreasureDialog(isClear); });
		builder.SetSingleButton(true);
		builder.Show(mBackground);
	}

	/// <summary>
	/// 獲得したアイテムの宣告状態に対してシェア機能を実装する
	/// </summary>
	/// <param name="isClear">クリアしているか判定</param>
	private void ShowTreasureDialog(bool isClear)
	{
		SimpleDialogBuilder builder = new SimpleDialogBuilder();
		string body = GetTreasureBoradMessage();
		int line = StringUtil.CountLine(body);
		// The height grows by 38 per line of the board and is capped at 900: 10 lines give 604,
		// and 19 lines give 946, capped to 900.
		int height = 224 + 38 * line;
		if (height > 900)
		{
			height = 900;
		}
		builder.SetHeight(height);
		builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_TREASURE_LIST));
		builder.SetMessage(body);

		builder.SetPositiveButton(
			TextManager.Get(TextManager.KEY.LABEL_OK),
			()=>
			{
				// OK leads to the first-clear notice on a first clear, otherwise straight to
				// BackScene.
				if (mIsFirstClear)
				{
					ShowFirstClearDialog();
				}
				else
				{
					BackScene();
				}
			});
		// Only a clear gets a share button. It shares the screenshot reserved in OnDead, then
		// calls this method again to show the treasure dialog.
		if (isClear)
		{
			builder.SetNegativeButton(TextManager.Get(TextManager.KEY.LABEL_SHARE), Define.SOUND_BUTTON, () =>
				{
					TweetCanvasController.ShareReservedScreenshot(TextManager.Get(TextManager.KEY.APP_NAME) + Define.SHARE_TEXT);
					ShowTreasureDialog(isClear);
                });
		}
		else
		{
			builder.SetSingleButton(true);
		}
		builder.Show(mBackground);
    }

	/// <summary>
	/// 初クリア報酬があることを知らせる
	/// </summary>
	private void ShowFirstClearDialog()
	{
		// Its OK also ends in BackScene, so every dialog path leaves the scene there.
		SimpleDialogBuilder builder = new SimpleDialogBuilder();
		builder.SetHeight(300);
		builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_GET_FIRST_CLEAR_BONUS));
		builder.SetMessage(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_GET_FIRST_CLEAR_BONUS));
		builder.SetPositiveButton(
			TextManager.Get(TextManager.KEY.LABEL_OK),
			()=>{ BackScene (); });
		builder.SetSingleButton(true);
		builder.Show(mBackground);
	}

	private void BackScene()
	{
		// With more than two scenes stacked, the scene simply goes back; otherwise it returns to
		// the restore point and loads the main menu.
		bool isForceBackScene = LoadSceneManager.GetStackSceneCount() > 2;

		// エピローグ
		if (mIsFirstClear && mDungeonMasterData.id == 140)
		{
			UserData.GameClearFlg = true;
			UserData.Save();

			// クリアマークを持っていなかったら
			int clearMarkItemId = Define.DB_SPECIAL_ITEM_ID_CLEAR_MARK;
			int clearMarkLevel = 1;
			// クリアマーク獲得
			ItemCaptureTable itemCaptureTable = MyDatabase.Instance.GetItemCaptureTable();
			// A first clear of dungeon id 140 sets the game-clear flag and adds one level-1 clear
			// mark if no unequipped one exists, then loads the epilogue.
			if (itemCaptureTable.SelectFromItemIdAndLevelWhereNoEquip(clearMarkItemId, clearMarkLevel) == null)
			{
				itemCaptureTable.AddCaptureData(
					clearMarkItemId,
					clearMarkLevel,
					1,
					Define.DB_OTHER_ITEM_KIND_FLG,
					string.Empty,
					string.Empty);
			}
			BgmManager.PreloadAudioClip(Define.BGM_GAME_CLEAR);
			// The epilogue is told whether to go back and whether to return to the restore point
			// afterwards.
			EpilogueController.sIsOnlyBack = isForceBackScene;
			EpilogueController.sIsRestorePoint = true;
			FadeManager.Instance.LoadLevel(Define.SCENE_EPILOGUE, 2f);
		}
		else
		{
			if (isForceBackScene)
			{
				LoadSceneManager.BackScene();
			}
			else
			{
				LoadSceneManager.RestorePoint();
				LoadSceneManager.LoadScene(Define.SCENE_MENU_MAIN);
			}
		}
	}

	/// <summary>
	/// 味方ステータスボタンが押下された時の処理
	/// </summary>
	public void OnClickPartyStatusButton()
	{
		// Switches the lower table to the party list.
		Log.I("QuestBattleController#OnClickPartyStatusButton");
		SetVisibleTable(TABLE_PARTY);
	}
		
	/// <summary>
	/// 敵ステータスボタンが押下された時の処理
	/// </summary>
	public void OnClickEnemyStatusButton()
	{
		// Switches the lower table to the enemy list.
		Log.I("QuestBattleController#OnClickEnemyStatusButton");
		SetVisibleTable(TABLE_ENEMY);
	}

	/// <summary>
	/// お宝ボタンが押下された時の処理
	/// </summary>
	public void OnClickTreasureButton()
	{
		Log.I("QuestBattleController#OnClickTreasureButton");
		// The board message is rebuilt before the treasure table is shown so it reflects the
		// latest experience and items.
		UpdateTreasureBoradMessage();
		SetVisibleTable(TABLE_TREASURE);
	}

	/**
	 * 次の行動の変更通知
	 */
	public void OnChangeNextAction(QUEST_NEXT_ACTION nextAction)
	{
		Log.I("QuestBattleController#OnChangeNextAction nextAction=" + nextAction);
		// Rest is refused when no rests remain: the footer is set back to advance and mNextAction
		// keeps its previous value.
		if (nextAction == QUEST_NEXT_ACTION.REST && mRestableNum < 1)
		{
			// 休めないなら「進む」に戻す
			mFooterPanel.GetComponent<FooterPanelButtonsController>().SetAction(QUEST_NEXT_ACTION.ADVANCE);
		}
		else
		{
			mNextAction = nextAction;
		}
	}

	/**
	 * スピード変更通知
	 */
	public void OnChangeSpeed(ANIMATION_SPEED speed)
	{
		Log.I("QuestBattleController#OnChangeSpeed speed=" + speed);

		float speedMultiply;
		if (speed == ANIMATION_SPEED.DEFAULT)
		{
			speedMultiply = 1f;
		}
		else if (speed == ANIMATION_SPEED.SPEEDY)
		{
			speedMultiply = 2f;
		}
		else if (speed == ANIMATION_SPEED.IMMEDIATELY)
		{
			speedMultiply = 4f;
		}
		else
		{
			return;
		}

		// The chosen multiplier is combined with the booster: SPEEDY with a 1.5 boost gives 3.
		mBattleSpeed = speedMultiply * mSpeedBoost;
		// A paused game (timeScale 0) stays paused; the new speed is applied when pause ends,
		// since resume uses mBattleSpeed.
		if (Time.timeScale != 0)
		{
			Time.timeScale = mBattleSpeed;
		}
	}

	/// <summary>
	/// ポーズボタン押下通知
	/// </summary>
	public bool OnCliskPauseButton()
	{
		// Returns false and does nothing until the startup delay has enabled input.
		if (!mIsCanOperation)
		{
			return false;
		}

		Log.I("QuestBattleController#OnCliskPauseButton");
		// Toggles between 0 and the current battle speed, and returns true when the game is now
		// paused.
		bool isResume = Time.timeScale == 0;
		Time.timeScale = isResume ? mBattleSpeed : 0;
		return !isResume;
	}

	/**
	 * パーティ側のボタンが押下された時の処理
	 */
	protected override void OnClickPartyButton(int positionId)
	{
		// Taps before the startup delay ends are ignored.
		if (!mIsCanOperation)
		{
			return;
		}

		OnClick(POWER_SIDE.PARTY, positionId);
	}

	/**
	 * エネミー側のボタンが押下された時の処理
	 */
	protected override void OnClickEnemyButton(int positionId)
	{
		if (!mIsCanOperation)
		{
			return;
		}

		OnClick(POWER_SIDE.ENEMY, positionId);
	}

	/**
	 * キャラクタボタンが押下された時の処理
	 */
	public void OnClick(POWER_SIDE side, int positionId)
	{
		// Any character tap pauses the game and shows that side's status panel, focused on the
		// tapped member.
		Log.I("QuestBattleController#OnClick side=" + side + ", positionId=" + positionId);

		// 音
		BgmManager.PlaySound(Define.SOUND_BUTTON);

		// バトルを一時停止する
		Time.timeScale = 0;
		// The footer shows the paused state to match the timeScale of 0.
		mFooterPanel.GetComponent<FooterPanelButtonsController>().SetPause(true);

		// データを設定
		List<CharacterListTableDataForBattle> dataList;
		AbstractOptionStatusPanelController controller;
		if (side == POWER_SIDE.PARTY)
		{
			dataList = GetPartyItemDataList();

			PartyStatusPanelController partyController = mPartyStatusPanel.GetComponent<PartyStatusPanelController>();
			// The party panel edits the shared reserved skill list and calls OnSkillChanged, so
			// the edits apply at the next set end or enemy defeat.
			partyController.SetTmpActiveSkillsInfoListAndListener(GetTmpActiveSkillsInfoList(), this);
			controller = partyController;

			ShowPartyStatusPanel();
		}
		else
		{
			dataList = GetEnemyItemDataList();
			controller = mEnemyStatusPanel.GetComponent<EnemyStatusPanelController>();

			ShowEnemyStatusPanel();
		}

		// Finds the row at the tapped position; if none matches, the panel opens on the first row.
		int dataIndex = 0;
		for (int i = 0; i < dataList.Count; ++i)
		{
			if (dataList[i].mNowPositionId == positionId)
			{
				dataIndex = i;
				break;
			}
		}

		// パネルコントローラの初期化
		controller.Init();

		// ヘッダー部
		controller.SetHeaderInfo(mDungeonMasterData, mNowFloorNum, mRestableNum, mReferee.GetNowActionSet(), mReferee.GetNowActionTurn());

		// HideOptionPanel is passed in as the close callback.
		controller.ShowStatus(dataList, dataIndex, HideOptionPanel);
	}

	/**
	 * HP変化通知
	 */
	public void OnChangeHp(POWER_SIDE side, int positionId, int nowHp)
	{
		Log.I("QuestBattleController#OnChangeHp side=" + side + ", positionId=" + positionId);
		// Keeps the UI row's HP in step with the battle and redraws that side's list.
		CharacterListTableDataForBattle data = GetCharacterListTableDataFromPositionId(side, positionId);
		data.mHp = nowHp;
		UpdateListContents(side);
	}

	/**
	 * ポジションIDから
	 */
	private CharacterListTableDataForBattle GetCharacterListTableDataFromPositionId(POWER_SIDE side, int positionId)
	{
		// Linear search of one side's UI list by current position; returns null when no row has
		// that position.
		CharacterListTableDataForBattle ret = null;
		List<CharacterListTableDataForBattle> list;
		if (side == POWER_SIDE.PARTY)
		{
			list = GetPartyItemDataList();
		}
		else
		{
			list = GetEnemyItemDataList();
		}
		for (int i = 0, iMax = list.Count; i < iMax; i++)
		{
			CharacterListTableDataForBattle data = list [i];
			if (positionId == data.mNowPositionId)
			{
				ret = data;
				break;
			}
		}
		return ret;
	}

	/**
	 * ステート変化通知
	 */
	public void OnChangeState(POWER_SIDE side, int positionId, List<AddStateMasterData> addStateDataList)
	{
		Log.I("QuestBattleController#OnChangeState side=" + side + ", positionId=" + positionId);
		// The row's state icons are replaced with the icons of the current states, in the given
		// order.
		CharacterListTableDataForBattle data = GetCharacterListTableDataFromPositionId(side, positionId);

		List<int> list = new List<int>();
		foreach(AddStateMasterData d in addStateDataList)
		{
			list.Add (d.iconId);
		}
		data.mAddStateIconIdList = list;

		UpdateListContents(side);
	}

	/**
	 * 死んだ時の処理
	 */
	public void OnDead(POWER_SIDE side, int positionId, bool isExpDouble)
	{
		// Party deaths are written to the capture table and darken the curtain. Enemy deaths award
		// experience and may reserve a share screenshot.
		CharacterListTableDataForBattle data = GetCharacterListTableDataFromPositionId(side, positionId);
		MyDatabase db = MyDatabase.Instance;
		if (side == POWER_SIDE.PARTY)
		{
			// 死亡フラグが立ったのでDBを更新
			PartyCaptureTable table = db.GetPartyCaptureTable();
			PartyCaptureData d = table.SelectFromPrimaryKey(data.mItemId);
			// deadFlg set here is what Retreat and OnPartyGameover later read to decide revival
			// and soul loss.
			d.deadFlg = true;
			table.Update(d);

			// 見た目も更新
			int maxNum;
			int deadNum;
			mPartyTeam.GetBattleJoinMemberNum(out maxNum, out deadNum);
			SetBloodCurtain(maxNum, deadNum);
		}
		else if (side == POWER_SIDE.ENEMY)
		{
			// In a boss fight the boss enemy is picked by dungeon id: fixed enemy ids for dungeons
			// 1 to 10, and ids divisible by 10 elsewhere.
			if (IsBossBattle())
			{
				bool isBossBattleChara = false;
				switch (mDungeonMasterData.id)
				{
					case 1:
					case 2:
					case 3:
						isBossBattleChara = data.mItemId == 11;
						break;
					case 4:
					case 5:
					case 6:
						isBossBattleChara = data.mItemId == 21;
						break;
					case 7:
						isBossBattleChara = data.mItemId == 31;
						break;
					case 8:
					case 9:
						isBossBattleChara = data.mItemId == 32;
						break;
					case 10:
						isBossBattleChara = data.mItemId == 35;
						break;
					default:
						// For example, enemy id 120 counts as the boss here and 121 does not.
						isBossBattleChara = data.mItemId % 10 == 0;
						break;
				}
				if (isBossBattleChara)
				{
					// The screenshot is reserved 0.4 s after the boss dies, for the share button
					// of the clear dialog.
					PostDeley(() => { TweetCanvasController.ReserveScreenshot(); }, 0.4f);
				}
			}

			// 経験値を獲得
			EnemyMasterData en = db.GetEnemyMasterTable().SelectFromPrimaryKey(data.mItemId);
			int exp = en.haveExp;
			if (isExpDouble)
			{
				exp *= 2;
			}
			// Experience is doubled first, then raised by the capped bonus and rounded up: haveExp
			// 7 with a bonus of 10 gives 8, or 16 when doubled (14 × 1.1 = 15.4).
			exp = Mathf.CeilToInt(exp * ((100 + mExpUpPerBonus) * 0.01f));
			AddTreasureExp(exp);
			UpdateTreasureBoradMessage();
		}
	}

	private void SetBloodCurtain(int maxNum, int deadNum)
	{
		// Nothing changes until someone has died. After that, each empty or dead slot adds 0.0625
		// to the alpha: four empty slots and two dead give 0.375.
		if (deadNum > 0)
		{
			float division = 0.0625f;
			// alphaが0のときは血溜まりありの状態なので現在の生存メンバーにより設定
			float alpha = division * ((int)Define.MAX_TACTICS - maxNum + deadNum);
			// 透明度変える
			Color c = mBloodCurtain.color;
			c.a = alpha;
			mBloodCurtain.color = c;
		}
	}

	/**
	 * Sp消費通知
	 */
	public int OnDamageSp(POWER_SIDE side, int positionId)
	{
		// Spends one soul point of a party member when their shown SP is above 0, and returns the
		// member's stored soul points afterwards.
		Log.I("QuestBattleController#OnDamageSp side=" + side + ", positionId=" + positionId);

		if (side == POWER_SIDE.ENEMY)
		{
			// エネミーはSPが非表示なので0固定
			return 0;
		}

		MyDatabase db = MyDatabase.Instance;

		// UIを更新
		CharacterListTableDataForBattle data = GetCharacterListTableDataFromPositionId(side, positionId);

		PartyCaptureTable partyCaptureTable = db.GetPartyCaptureTable();
		PartyCaptureData partyCaptureData = partyCaptureTable.SelectFromPrimaryKey(data.mItemId);

		// Nothing is spent at 0, but the stored value is still returned.
		if (data.mSp > 0)
		{
			// SPが１以上の時に消費する
			bool useDoll = false;
			ItemCaptureTable itemCaptureTable = db.GetItemCaptureTable();
			ItemCaptureData scape = itemCaptureTable.SelectFromItemIdAndLevelWhereNoEquip(
				Define.DB_SPECIAL_ITEM_ID_SACRIFICE_DOLL,
				1);
			// If an unequipped level-1 sacrifice doll is held, one is used up whatever the result,
			// and a coin toss decides whether it takes the cost.
			if (scape != null && scape.num > 0)
			{
				useDoll = MyRandom.CoinToss();
				scape.num--;
				if (scape.num < 1)
				{
					// When the count reaches 0 the row is deleted and the table's ids are
					// renumbered.
					itemCaptureTable.DeleteFromPrimaryKey(scape.id);
					itemCaptureTable.ResetAllIds();
				}
				else
				{
					itemCaptureTable.Update(scape);
				}
			}
			// Without the doll's save, both the UI row and the capture lose one point, so they
			// stay in step.
			if (!useDoll)
			{
				data.mSp--;
				UpdateListContents(side);

				// DBを更新
				partyCaptureData.soulPoint--;
				partyCaptureTable.Update(partyCaptureData);
			}
		}

        // The value returned comes from the capture after any decrement.
        return partyCaptureData.soulPoint;
	}

	public bool IsBossBattle()
	{
		// True on the final floor or beyond; this is the same floor test used for boss templates
		// and for the clear.
		return mNowFloorNum >= mDungeonMasterData.floorNum;
	}

	public bool IsHideable()
	{
		// Always returns true.
		return true;
	}

	private void UpdateListContents(POWER_SIDE side)
	{
		// Redraws the list of whichever side changed.
		if (side == POWER_SIDE.PARTY)
		{
			UpdatePartyContents();
		}
		else
		{
			UpdateEnemyContents();
		}
	}

    private bool IsLostableStage()
    {
        // Dungeons with id 101 and up are the lostable ones, where souls and members can be lost.
        return mDungeonMasterData.id >= 101;
    }

	/**
	 * ターゲットスキルの情報を変更する
	 */
	private List<TmpActiveSkillsInfo> GetTmpActiveSkillsInfoList()
	{
		// 差分をreservedTargetListに反映する
		List<StatusManager> statusManagerList = mPartyTeam.GetStatusManagerList();
		// The list is rebuilt only when its size no longer matches the party. Otherwise the same
		// entries, with any edits waiting in them, are reused.
		if (mReservedChangeSkillsInfoList.Count != statusManagerList.Count)
		{
			mReservedChangeSkillsInfoList.Clear();

			// リストが存在しないのでreservedTargetListを作成
			foreach (StatusManager manager in statusManagerList)
			{
				mReservedChangeSkillsInfoList.Add(new TmpActiveSkillsInfo(manager));
			}
		}

		return mReservedChangeSkillsInfoList;
	}

	/**
	 * パーティコンテンツ上でスキル構成が変更された際に呼び出される
	 */
	public void OnSkillChanged()
	{
		// Only marks that edits are waiting; ReflectChangeSkill applies them later.
		mIsChangeSkill = true;
	}

    /*
     * シェアボタンが押されてダイアログが開いたときに呼び出される
     */
    public void OnOpenShareDialog()
    {
    }
	#endregion
}
