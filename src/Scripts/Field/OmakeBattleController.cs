/*
 * Runs a floor-by-floor battle run in one fixed dungeon, where a Referee drives the turns and
 * calls back here for turn starts, HP and state changes, deaths and SP loss. Init builds both
 * TeamManagers either fresh from the party capture table or from a snapshot kept in UserData and
 * the battle status capture table, chosen by UserData.BattleNowFlg (0 fresh, 1 written before
 * loading the rest scene, 2 written when the app pauses). A remaining-turn budget falls on each
 * action turn and each cleared floor, and the party loses when it goes below zero. After each
 * floor the chosen next action advances, rests or retreats, and Retreat settles members and loot
 * before chained dialogs reach BackScene. Bonus levels bought in the power-up dialog add turns,
 * rests, party stats and enemy HP, and OnFinishLevelUp reapplies them mid-battle; Time.timeScale
 * is shared by pause, speed and boost.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Implements the listener interfaces so the footer buttons, skill panel, Referee, speed control,
/// status managers, bonus dialog and share canvas can all call back into this controller.
/// </summary>
public class OmakeBattleController : AbstractQuestBattleController,
		OnFooterPanelButtonsEventListener,
		OnChangeSkillEventListener,
		RefereeEventListener,
		OnChangeAnimationSpeedListener,
		StatusManagerWithBattleBaseEventListner,
		OmakeBonusPowerUpDialogEventListener,
		OnOpenShareDialogListener
{
	#region static

	/// <summary>
	/// Key of the dungeon master row for this mode. CreateEnemyDataList also counts enemy-template
	/// dungeon ids upward from it, one id per five floors.
	/// </summary>
	private static readonly int SELECTED_DUNGEON_ID = 301;
	/// <summary>
	/// Turn budget of a fresh run before the bonus turns from GetBonusRemainderTurn are added.
	/// </summary>
	private static readonly int REMAINDER_TURN_BASE = 50;

	/// <summary>
	/// Pause, speed and boost all change the global Time.timeScale, so it is set back to 1 here to
	/// keep the change out of the next scene, and the share listener registered in Start is
	/// removed.
	/// </summary>
	private void OnDestroy()
	{
		Time.timeScale = 1;
		TweetCanvasController.SetOnOpenShareDialogListener(null);
	}

	/// <summary>
	/// アプリが中断したとき.
	/// </summary>
	/// <param name="pauseStatus">アプリのステータス.</param>
	private void OnApplicationPause(bool pauseStatus)
	{
		// mIsBattleNow is set only at the end of Init and cleared by Retreat, so nothing is saved
		// before the battle is built or after its results are settled.
		if (mIsBattleNow == false)
		{
			return;
		}

		if (pauseStatus) 
		{
			MyLib.Log.I("OmakeBattleController#OnApplicationPause in pause");

			// An open bonus power-up dialog is closed through ForceFinish before the snapshot is
			// written.
			if (mOmakeBonusPowerUpDialogController != null)
			{
				mOmakeBonusPowerUpDialogController.ForceFinish();
			}

			// Flag 2 marks a mid-turn snapshot. On the next Init it restores the referee position,
			// the team cursors, the saved action order and the saved enemies instead of rolling
			// new ones.
			SaveBattleData(2);
		}
		else
		{
			MyLib.Log.I("OmakeBattleController#OnApplicationPause in resume");
			// On resume the snapshot is discarded, so it stays stored only while the app is
			// paused. If the process ends then, the next Init finds flag 2 and restores it.
			RemoveSaveBattleData();
		}	
	}

	/// <summary>
	/// バトルのセーブ情報のセット.
	/// </summary>
	/// <param name="flag">フラグ.</param>
	private void SaveBattleData(int flag)
	{
		// The flag is stored first, and Init branches on it to decide which of the fields written
		// below it reads back.
		MyLib.Log.I("OmakeBattleController#SaveBattleData flag=" + flag);
		UserData.BattleNowFlg = flag;
		UserData.BattleDungeonId = mDungeonMasterData.id;
		UserData.BattleFloorNum = mNowFloorNum;
		UserData.BattleActionSetNum = mReferee.GetNowActionSet();
		UserData.BattleActionTurnNum = mReferee.GetNowActionTurn();
		UserData.BattleActionTimingNum = mReferee.GetNowActionTiming();
		UserData.BattleTeamCorsorIndexNum = mReferee.GetNowTeamCorsorIndex();
		// The order is stored inverted: 0 means the party acts first and 1 means the enemy does,
		// matching the == 0 test in Init.
		UserData.BattleActionOrderFlg = (mReferee.GetOrder() ? 0 : 1);
		UserData.BattleRestableNum = mRestableNum;
		UserData.BattleRemainderTurn = mRemainderTurn;
		// Exp gathered so far is stored as a plain total, and Init adds it back through
		// AddTreasureExp.
		UserData.BattleGetExp = GetTreasureExp();

		StringBuilder itemIds = new StringBuilder();
		StringBuilder itemLevels = new StringBuilder();

		// Each treasure is expanded into num repeated entries, and all entries are joined by
		// PERIOD into two parallel strings that Init reads back by index. For example, treasures
		// (id 5, level 2, num 2) and (id 7, level 1, num 1) give ids 5,5,7 and levels 2,2,1, each
		// joined by PERIOD.
		List<Treasure> treasureList = GetTreasureItem();
		for (int i = 0; i < treasureList.Count; i++)
		{
			Treasure treasure = treasureList[i];

			for (int j = 0; j < treasure.num; j++)
			{
				itemIds.Append(treasure.itemId);
				itemLevels.Append(treasure.level);
				if (j < treasure.num -1)
				{
					itemIds.Append(MyLib.Define.PERIOD);
					itemLevels.Append(MyLib.Define.PERIOD);
				}
			}
			if (i < treasureList.Count -1)
			{
				itemIds.Append(MyLib.Define.PERIOD);
				itemLevels.Append(MyLib.Define.PERIOD);
			}
		}

		UserData.BattleGetItemIds = itemIds.ToString();
		UserData.BattleGetItemLevels = itemLevels.ToString();

		UserData.BattleTeamCorsorParty = mPartyTeam.GetCorsor();
		UserData.BattleTeamCorsorEnemy = mEnemyTeam.GetCorsor();

		// The current footer speed is saved so that Init restores the same animation speed.
		UserData.BattleSpeed = mFooterPanel.GetComponent<FooterPanelButtonsController>().GetAnimationSpeed();

		UserData.Save();

		MyDatabase myDb = MyDatabase.Instance;

		BattleStatusCaptureTable battleStatusCaptureTable = myDb.GetBattleStatusCaptureTable();
		// Every capture row is deleted before the party and enemy rows are written, so the table
		// holds only this snapshot. RestoreStatusFromCaptureData later splits the rows by their
		// side value.
		battleStatusCaptureTable.DeleteAll();

		SaveStatusToCaptureData(mPartyTeam.GetStatusManagerList(), POWER_SIDE.PARTY);
		SaveStatusToCaptureData(mEnemyTeam.GetStatusManagerList(), POWER_SIDE.ENEMY);

		if (MyLib.Define.DEBUG)
		{
			myDb.GetBattleStatusCaptureTable().DebugPrint();
		}
	}

	/// <summary>
	/// ステータスデータをキャプチャデータに保存.
	/// </summary>
	/// <param name="list">ステータスリスト.</param>
	/// <param name="side">サイド.</param>
	private void SaveStatusToCaptureData(List<StatusManager> list, POWER_SIDE side)
	{
		MyDatabase myDb = MyDatabase.Instance;
		BattleStatusCaptureTable battleStatusCaptureTable = myDb.GetBattleStatusCaptureTable();

		for (int i = 0; i < list.Count; i++)
		{
			StatusManager status = list[i];

			BattleStatusCaptureData data = new BattleStatusCaptureData();

			// The id comes from the list row at the character's current position. Elsewhere in
			// this class that id is a party capture key for the party and an enemy master key for
			// enemies.
			data.id = GetCharacterListTableDataFromPositionId(side, status.GetNowPositionId()).mItemId;
			data.side = (int)side;
			data.orgPositionId = status.GetOrgPositionId();
			data.realPositionId = status.GetNowPositionId();
			// Only current HP is stored. Maximum HP is rebuilt on restore from the original status
			// plus the bonus values.
			data.realHp = status.GetNowStatus().hp;

			StringBuilder buffKinds = new StringBuilder();
			StringBuilder buffIds = new StringBuilder();
			StringBuilder buffAddStateIds = new StringBuilder();
			StringBuilder buffFlags = new StringBuilder();
			StringBuilder buffMaxTurns = new StringBuilder();
			StringBuilder buffElaspedTurns = new StringBuilder();

			List<Buff> passiveBuffList = status.GetPassiveBuffList();
			List<Buff> activeBuffList = status.GetActiveBuffList();

			// The six buff strings stay parallel, with one entry per buff: passive buffs first
			// with kind 1, then active buffs with kind 2. For example, two passive buffs and one
			// active buff give kinds 1,1,2 joined by PERIOD.
			for (int j = 0; j < passiveBuffList.Count; j++)
			{
				Buff buff = passiveBuffList[j];

				buffKinds.Append(1);
				buffIds.Append(buff.GetId());
				buffAddStateIds.Append(buff.GetAddStateId());
				buffFlags.Append(buff.IsBuff() ? 1 : 0);
				buffMaxTurns.Append(buff.GetMaxTurn());
				buffElaspedTurns.Append(buff.GetElapsedTurn());
				if (j < passiveBuffList.Count - 1)
				{
					buffKinds.Append(MyLib.Define.PERIOD);
					buffIds.Append(MyLib.Define.PERIOD);
					buffAddStateIds.Append(MyLib.Define.PERIOD);
					buffFlags.Append(MyLib.Define.PERIOD);
					buffMaxTurns.Append(MyLib.Define.PERIOD);
					buffElaspedTurns.Append(MyLib.Define.PERIOD);
				}
			}

			// A separator is placed between the two groups only when both are non-empty, so the
			// strings never start or end with one.
			if (passiveBuffList.Count > 0 && activeBuffList.Count > 0)
			{
				buffKinds.Append(MyLib.Define.PERIOD);
				buffIds.Append(MyLib.Define.PERIOD);
				buffAddStateIds.Append(MyLib.Define.PERIOD);
				buffFlags.Append(MyLib.Define.PERIOD);
				buffMaxTurns.Append(MyLib.Define.PERIOD);
				buffElaspedTurns.Append(MyLib.Define.PERIOD);
			}

			for (int j = 0; j < activeBuffList.Count; j++)
			{
				Buff buff = activeBuffList[j];

				buffKinds.Append(2);
				buffIds.Append(buff.GetId());
				buffAddStateIds.Append(buff.GetAddStateId());
				buffFlags.Append(buff.IsBuff() ? 1 : 0);
				buffMaxTurns.Append(buff.GetMaxTurn());
				buffElaspedTurns.Append(buff.GetElapsedTurn());
				if (j < activeBuffList.Count - 1)
				{
					buffKinds.Append(MyLib.Define.PERIOD);
					buffIds.Append(MyLib.Define.PERIOD);
					buffAddStateIds.Append(MyLib.Define.PERIOD);
					buffFlags.Append(MyLib.Define.PERIOD);
					buffMaxTurns.Append(MyLib.Define.PERIOD);
					buffElaspedTurns.Append(MyLib.Define.PERIOD);
				}
			}

			data.realBuffKinds = buffKinds.ToString();
			data.realBuffIds = buffIds.ToString();
			data.realBuffAddStateIds = buffAddStateIds.ToString();
			data.realBuffFlags = buffFlags.ToString();
			data.realBuffMaxTurns = buffMaxTurns.ToString();
			data.realBuffElapsedTurns = buffElaspedTurns.ToString();

			StringBuilder activeSkillIds = new StringBuilder();
			StringBuilder activeSkillLevels = new StringBuilder();

			List<int> activeSkillIdList = status.GetActiveSkillIdList();
			List<int> activeSkillLevelList = status.GetActiveSkillLevelList();

			// Skill ids and levels are written as parallel lists indexed by j, so the level list
			// must be at least as long as the id list.
			for (int j = 0; j < activeSkillIdList.Count; j++)
			{
				activeSkillIds.Append(activeSkillIdList[j]);
				activeSkillLevels.Append(activeSkillLevelList[j]);
				if (j < activeSkillIdList.Count -1)
				{
					activeSkillIds.Append(MyLib.Define.PERIOD);
					activeSkillLevels.Append(MyLib.Define.PERIOD);
				}
			}

			data.activeSkillIds = activeSkillIds.ToString();
			data.activeSkillLevels = activeSkillLevels.ToString();

			battleStatusCaptureTable.Update(data);
		}
	}

	/// <summary>
	/// バトルセーブ情報の削除.
	/// </summary>
	private void RemoveSaveBattleData()
	{
		// Puts every battle field back to zero, false or empty. This includes the raid, camp-trap
		// and panic flags that Init reads for flag 1, which SaveBattleData does not write.
		// BattleSpeed is left unchanged, so the chosen speed carries over to later battles.
		MyLib.Log.I("OmakeBattleController#RemoveSaveBattleData");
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
		UserData.BattleRemainderTurn = 0;
		UserData.BattleGetExp = 0;
		UserData.BattleGetItemIds = string.Empty;
		UserData.BattleGetItemLevels = string.Empty;
		UserData.BattleTeamCorsorParty = 0;
		UserData.BattleTeamCorsorEnemy = 0;
		UserData.Save();

		MyDatabase myDb = MyDatabase.Instance;
		// The capture rows are deleted as well, so a stale character snapshot cannot be matched
		// with fresh UserData.
		myDb.GetBattleStatusCaptureTable().DeleteAll();
	}

	#endregion static

	[SerializeField]
	protected Image mBloodCurtain;

	[SerializeField]
	protected Image mOptionImage;

	[SerializeField]
	protected GameObject mOptionBackground = null;

	[SerializeField]
	protected GameObject mPartyStatusPanel = null;

	[SerializeField]
	protected GameObject mEnemyStatusPanel = null;

	[SerializeField]
	protected GameObject mCharactersPanel = null;

	[SerializeField]
	protected GameObject mFooterPanel = null;

	[SerializeField]
	protected GameObject mDropItemGuide = null;

	[SerializeField]
	protected Text mDropItemGuideText = null;

	/// <summary>
	/// Current floor, starting at 1. It is compared with the master floorNum to detect the last
	/// floor and boss battles, and it is also the turn cost returned by GetNeedTurn.
	/// </summary>
	private int mNowFloorNum;

	/// <summary>
	/// Rests left in this run. It starts at master restNum plus bonus rests and is decremented each
	/// time the rest scene is entered.
	/// </summary>
	private int mRestableNum;

	private DungeonMasterData mDungeonMasterData; // ダンジョンのマスタデータ
	private OmakeDungeonBonusCaptureData mBonusData; // 大冒険ボーナスのキャプチャデータ

	private TeamManager mPartyTeam; // 自チーム
	private TeamManager mEnemyTeam; // 相手チーム

	private Referee mReferee; // 審判

	/// <summary>
	/// Action chosen in the footer. It is read only in OnEnemyGameover when a floor ends.
	/// </summary>
	private QUEST_NEXT_ACTION mNextAction; // 選択した次のアクション

	/// <summary>
	/// Speed scale already multiplied by mSpeedBoost. OnCliskPauseButton restores Time.timeScale to
	/// this value when unpausing.
	/// </summary>
	private float mBattleSpeed = 1;

	private bool mIsBattleNow = false; // バトル中かどうか

	/// <summary>
	/// Set only from saved data on a flag 1 load. While it is true, restored party members get
	/// shuffled positions, until RestorePanic clears it.
	/// </summary>
	private bool mIsPanic = false; // パニック中か

	/// <summary>
	/// Set by OnSkillChanged. Reserved skill changes are applied by ReflectChangeSkill only when
	/// this is true.
	/// </summary>
	private bool mIsChangeSkill = false; // バトル画面でスキルを変更したかどうか

	/// <summary>
	/// One entry per party StatusManager, built lazily by GetTmpActiveSkillsInfoList and handed to
	/// the party status panel, which records pending skill choices in it.
	/// </summary>
	private List<TmpActiveSkillsInfo> mReservedChangeSkillsInfoList = new List<TmpActiveSkillsInfo>(); // -スキル変更をセーブデータに保存するための予約変数リスト

	private bool mIsFirstClear = false; // ダンジョン初クリアかどうか

	/// <summary>
	/// Becomes true 0.3 seconds after Init and false when the rest scene is loaded. Character taps,
	/// the treasure button and pause are ignored while it is false.
	/// </summary>
	private bool mIsCanOperation = false;

	/// <summary>
	/// These three bonuses are re-summed from the enchantments of the counted party members and
	/// capped at 20 on every GetSkillCheckList call.
	/// </summary>
	private int mItemDropRateBonus;
	private int mRareDropRateBonus;
	private int mExpUpPerBonus;

	/// <summary>
	/// Becomes 1.5 when the speed booster item is held by a party member placed in the formation.
	/// It multiplies every speed scale chosen later.
	/// </summary>
	private float mSpeedBoost = 1;

	/// <summary>
	/// Non-null only while the bonus power-up dialog is open. OnFinishLevelUp sets it back to null.
	/// </summary>
	private OmakeBonusPowerUpDialogController mOmakeBonusPowerUpDialogController = null;

	/// <summary>
	/// Found in the header by OnSetHeaderBar. SetHeaderRemainderTurnLabel writes through it, so the
	/// header must be set up before Init runs.
	/// </summary>
	private Text mRemainderTurnLabel = null;
	/// <summary>
	/// Turn budget. OnActionTurnStart and OnEnemyGameover decrement it, and the party loses once it
	/// falls below zero.
	/// </summary>
	private int mRemainderTurn;

	/// <summary>
	/// Passive skill id to level pairs of the counted party members. It is refreshed after the
	/// party is built and before each game-over handling, and queried for skills 1137 and 1139.
	/// </summary>
	private List<Dictionary<int, int>> mCachePassiveSkillPairList;

	/// <summary>
	/// オプションパネルを隠す.
	/// </summary>
	private void HideOptionPanel()
	{
		mOptionImage.gameObject.SetActive(false);
		mOptionBackground.SetActive(false);
		mPartyStatusPanel.SetActive(false);
		mEnemyStatusPanel.SetActive(false);
	}

	/// <summary>
	/// パーティのステータスパネルを表示する.
	/// </summary>
	private void ShowPartyStatusPanel()
	{
		mOptionImage.gameObject.SetActive(true);
		mOptionBackground.SetActive(true);
		mPartyStatusPanel.SetActive(true);
		mEnemyStatusPanel.SetActive(false);
	}

	/// <summary>
	/// エネミーのステータスパネルを表示する.
	/// </summary>
	private void ShowEnemyStatusPanel()
	{
		mOptionImage.gameObject.SetActive(true);
		mOptionBackground.SetActive(true);
		mPartyStatusPanel.SetActive(false);
		mEnemyStatusPanel.SetActive(true);
	}

	protected override void OnSetHeaderBar(Transform headerBackground)
	{
		// Transform.FindChild returns null when no child has that name, so a header without
		// RemainderTurnLabel fails here with a null reference.
		mRemainderTurnLabel = headerBackground.FindChild("RemainderTurnLabel").gameObject.GetComponent<Text>();
	}

	/// <summary>
	/// ヘッダーの残りターンラベルの設定.
	/// </summary>
	/// <param name="turn">ターン数.</param>
	protected void SetHeaderRemainderTurnLabel(int turn)
	{
		// Builds the text as the localized label, SPACE, then the number, for example the label
		// followed by 48.
		StringBuilder sb = new StringBuilder();
		sb.Append(MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_REMAINDER_TURN));
		sb.Append(MyLib.Define.SPACE);
		sb.Append(turn);
		mRemainderTurnLabel.text = sb.ToString();
	}

	/// <summary>
	/// スタート.
	/// </summary>
	protected override void Start()
	{
		// Any exception from Init clears the saved battle data, so a broken snapshot is not
		// restored again. An error dialog is then shown, and its OK button leaves through
		// BackScene(false).
		base.Start();
		try
		{
			TweetCanvasController.SetOnOpenShareDialogListener(this);
			Init();
		}
		catch(System.Exception e)
		{
			MyLib.Log.E(e);
			RemoveSaveBattleData();

			SimpleDialogBuilder builder = new SimpleDialogBuilder();
			builder.SetHeight(300);
			builder.SetTitle(MyLib.TextManager.Get(MyLib.TextManager.KEY.DIALOG_TITLE_ERROR));
			builder.SetMessage(MyLib.TextManager.Get(MyLib.TextManager.KEY.DIALOG_MESSAGE_ERROR_RESTORE_BATTLE_DATA));
			builder.SetPositiveButton(MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_OK),
				()=>
				{
					BackScene(false);
				}
			);
			builder.SetSingleButton(true);
			builder.Show(mBackground);
		}
	}

	/// <summary>
	/// The turn cost of retreating equals the current floor number. The retreat button is enabled
	/// only while mRemainderTurn &gt;= this, so on floor 7 with 6 turns left retreat is disabled.
	/// </summary>
	private int GetNeedTurn()
	{
		return mNowFloorNum;
	}

	/// <summary>
	/// バトルの初期化.
	/// </summary>
	private void Init()
	{
		int battleNowFlg = UserData.BattleNowFlg;

		int actionSetNum = 0;
		int actionTurnNum = 0;
		int actionTimingNum = 0;
		int teamCorsorIndex = 0;
		int teamCorsorParty = 0;
		int teamCorsorEnemy = 0;

		bool isPartyFirst = false;
		bool isRaid = false;
		bool isSuccessCampTrap = false;
		bool isMonsterHouse = false;

		// The time scale is reset before the speed booster check multiplies it, so the 1.5 boost
		// is applied to 1 and not stacked on an earlier value.
		Time.timeScale = 1.0f;

		FooterPanelButtonsController footerPanelButtonController = mFooterPanel.GetComponent<FooterPanelButtonsController>();
		footerPanelButtonController.SetOnFooterPanelButtonsEventListener(this);
		footerPanelButtonController.SetAnimationSpeed(UserData.BattleSpeed);
		footerPanelButtonController.SetAction(QUEST_NEXT_ACTION.ADVANCE);
		footerPanelButtonController.SetTreasureButtonText(MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_OMAKE_BONUS_LEVELUP));

		MyDatabase myDb = MyDatabase.Instance;
		mDungeonMasterData = myDb.GetDungeonMasterTable().SelectFromPrimaryKey(SELECTED_DUNGEON_ID);

		// The bonus levels are kept in a single capture row with key 1.
		mBonusData = myDb.GetOmakeDungeonBonusCaptureTable().SelectFromPrimaryKey(1);

		if (battleNowFlg == 0)
		{
			// Fresh run on floor 1. Rests are master restNum plus restNum bonus times REST, and
			// turns are 50 plus remainderTurn bonus times TURN.
			mNowFloorNum = 1;
			mRestableNum = mDungeonMasterData.restNum + GetBonusRestNum(mBonusData);
			mRemainderTurn = REMAINDER_TURN_BASE + GetBonusRemainderTurn(mBonusData);
		}
		else
		{
			mNowFloorNum = UserData.BattleFloorNum;
			mRestableNum = UserData.BattleRestableNum;

			// Flags 1 and 2 both replay the gathered exp and items. Items are re-added one unit at
			// a time because SaveBattleData expanded each count into repeated entries.
			AddTreasureExp(UserData.BattleGetExp);
			List<int> itemList = StatusUtil.ParseIdsTextToInt(UserData.BattleGetItemIds);
			List<int> itemLevelList = StatusUtil.ParseIdsTextToInt(UserData.BattleGetItemLevels);
			for (int i = 0; i < itemList.Count; i ++)
			{
				AddTreasureItme(itemList[i], itemLevelList[i]);
			}

			mRemainderTurn = UserData.BattleRemainderTurn;

			// Flag 1 restores only the raid, camp-trap and panic state. Set, turn and cursors stay
			// 0, so a fresh encounter starts on the new floor.
			if (battleNowFlg == 1)
			{
				isRaid = UserData.BattleIsRaid;
				isSuccessCampTrap = UserData.BattleIsSuccessCampTrap;
				mIsPanic = UserData.BattleIsPanic;
			}
			else if (battleNowFlg == 2)
			{
				actionSetNum = UserData.BattleActionSetNum;
				actionTurnNum = UserData.BattleActionTurnNum;
				actionTimingNum = UserData.BattleActionTimingNum;
				teamCorsorIndex = UserData.BattleTeamCorsorIndexNum;
				teamCorsorParty = UserData.BattleTeamCorsorParty;
				teamCorsorEnemy = UserData.BattleTeamCorsorEnemy;
				isPartyFirst = (UserData.BattleActionOrderFlg == 0);
			}
		}

		SetHeaderFloorLabel(mNowFloorNum, mDungeonMasterData.floorNum);
		SetHeaderTurnLabel(actionSetNum, actionTurnNum);

		// The maximum shown next to the rests left includes the bonus rests.
		SetHeaderRestableLabel(mRestableNum, mDungeonMasterData.restNum + GetBonusRestNum(mBonusData));
		SetHeaderRemainderTurnLabel(mRemainderTurn);

		footerPanelButtonController.SetEnableRetreatButton(mRemainderTurn >= GetNeedTurn());
		footerPanelButtonController.SetEnableRestButton(mRestableNum > 0);

		// The party must be built before the cache, because the cache reads mPartyTeam. The
		// enemies come after, because CreateEnemyDataList reads skill 1139 from the cache.
		UpdatePartyStatusData(battleNowFlg, isRaid, isSuccessCampTrap, teamCorsorParty);
		UpdateCachePassiveSkillPairList();
		UpdateEnemyStatusData(battleNowFlg, isRaid, isSuccessCampTrap, isMonsterHouse, teamCorsorEnemy);

		// On a raid the party acts first only if the camp trap succeeded. A flag 2 restore keeps
		// the saved order, and every other case rolls IsPartyFirst.
		if (isRaid)
		{
			isPartyFirst = isSuccessCampTrap;
		}
		else if (battleNowFlg != 2)
		{
			isPartyFirst = IsPartyFirst();
		}

		SetVisibleTable(0);

		BgmManager.PlayBgm(MyLib.Define.BGM_BATTLE_3);

		if (battleNowFlg != 0)
		{
			// Once both teams are rebuilt from the snapshot, the snapshot is deleted so it is not
			// used a second time.
			RemoveSaveBattleData();
		}

		int m, n;
		// m receives the number of members taking part and n the number already dead. They set the
		// starting opacity of the blood curtain.
		mPartyTeam.GetBattleJoinMemberNum(out m, out n);
		SetBloodCurtain(m, n);

		// Only the first capture row of the speed booster is checked. Its equipmentId is used as a
		// party capture key, and a positionId above 0 counts as being in the formation.
		List<ItemCaptureData> itemCaptureDataList = myDb.GetItemCaptureTable().SelectFromItemId(MyLib.Define.DB_SPECIAL_ITEM_ID_SPEED_BOOSTER);
		if (itemCaptureDataList.Count > 0)
		{
			ItemCaptureData itemCaptureData = itemCaptureDataList[0];
			PartyCaptureData partyCaptureData = myDb.GetPartyCaptureTable().SelectFromPrimaryKey(itemCaptureData.equipmentId);
			if (partyCaptureData != null && partyCaptureData.positionId > 0)
			{
				mSpeedBoost = 1.5f;
				Time.timeScale *= mSpeedBoost;
			}
		}

		// The first turn of the run starts after a 2 second delay, while later floors use 1.5
		// seconds in Advance.
		BattleStart(actionSetNum, actionTurnNum, actionTimingNum, teamCorsorIndex, isPartyFirst, 2);
		mIsBattleNow = true;

		PostDeley(()=>{
			mIsCanOperation = true;
		}, 0.3f);
	}

	protected override TweetCanvasController.Size GetShareIconSize()
	{
		return TweetCanvasController.Size.SMALL;
	}

	/// <summary>
	/// 先攻かどうかの取得.
	/// </summary>
	/// <returns><c>true</c>, if party first was ised, <c>false</c> otherwise.</returns>
	private bool IsPartyFirst()
	{
		float pAgi = mPartyTeam.GetFirstMoveCaractersAgi();
		float eAgi = mEnemyTeam.GetFirstMoveCaractersAgi();

		float ave = 50;

		float per = 1 + (pAgi - eAgi) / eAgi / 2;

		int probability = Mathf.CeilToInt(ave * per);

		int passiveSkillLevel = StatusUtil.GetPassiveSkillLevelFromPassiveSkillPairList(
			mCachePassiveSkillPairList,
			1137
		);
		probability += passiveSkillLevel * 2;

		if (probability > 95)
		{
			probability = 95;
		}

		MyLib.Log.I("IsPartyFirst pAgi=" + pAgi + ", eAgi=" + eAgi + ", per=" + probability);

		return MyLib.MyRandom.Get() < probability;
	}

	private void UpdateCachePassiveSkillPairList()
	{
		// Passing false leaves dead members out, so only living, visible members with soul points
		// add their passive skills.
		mCachePassiveSkillPairList = StatusUtil.GetPassiveSkillPairListFromPartyCaptureList(GetSkillCheckList(false));
	}

	/// <summary>
	/// スキルチェック用リストの取得.
	/// </summary>
	/// <returns>スキルチェック用リスト.</returns>
	private List<PartyCaptureData> GetSkillCheckList(bool isIncludeDead)
	{
		mItemDropRateBonus = 0;
		mRareDropRateBonus = 0;
		mExpUpPerBonus = 0;

		PartyCaptureTable table = MyDatabase.Instance.GetPartyCaptureTable();

		List<PartyCaptureData> dataList = new List<PartyCaptureData>();

		List<StatusManager> pList = mPartyTeam.GetStatusManagerList();
		foreach (StatusManager status in pList)
		{
			if (status.IsHide())
			{
				continue;
			}
			if (isIncludeDead || !status.IsDead())
			{
				// The capture row is looked up by original position, so a panic shuffle of current
				// positions does not change which row is found.
				PartyCaptureData data = table.SelectFromPositionId(status.GetOrgPositionId());

				if (data.soulPoint > 0)
				{
					dataList.Add(data);

					mItemDropRateBonus += status.GetEnchantItemDropRateBonus();
					mRareDropRateBonus += status.GetEnchantRareDropRateBonus();
					mExpUpPerBonus += status.GetEnchantExpUpPerBonus();
				}
			}
		}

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

		return dataList;
	}

	/// <summary>
	/// Each bonus is the stored level times its OmakeBonusParam constant. The percentage getters
	/// divide by 100, so a product of 15 becomes 0.15.
	/// </summary>
	private int GetBonusRemainderTurn(OmakeDungeonBonusCaptureData data)
	{
		return data.remainderTurn * OmakeBonusParam.TURN;
	}

	private int GetBonusRestNum(OmakeDungeonBonusCaptureData data)
	{
		return data.restNum * OmakeBonusParam.REST;
	}

	private decimal GetBonusReturnExpPer(OmakeDungeonBonusCaptureData data)
	{
		// The division is done in decimal so small percentages are not truncated to zero as
		// integer division would.
		return (decimal)(data.returnExp * OmakeBonusParam.RETURN_EXP) / new decimal(100);
	}

	private decimal GetBonusEnemyMaxHpPer(OmakeDungeonBonusCaptureData data)
	{
		return (decimal)(data.enemyMaxHp * OmakeBonusParam.ENEMY_HP) / new decimal(100);
	}

	private float GetBonusHealPer(OmakeDungeonBonusCaptureData data)
	{
		return (float)(data.firstHeal * OmakeBonusParam.HEAL) / 100;
	}

	/// <summary>
	/// HP gets twice the per-level STATUS value. The other six stats get STATUS once, and every
	/// resistance gets RESIST per level.
	/// </summary>
	private Status GetBonusStatus(OmakeDungeonBonusCaptureData data)
	{
		Status status = new Status();

		status.hp = data.hp * OmakeBonusParam.STATUS * 2;

		status.str = data.str * OmakeBonusParam.STATUS;
		status.vit = data.vit * OmakeBonusParam.STATUS;
		status.intl = data.intl * OmakeBonusParam.STATUS;
		status.agi = data.agi * OmakeBonusParam.STATUS;
		status.dex = data.dex * OmakeBonusParam.STATUS;
		status.luk = data.luk * OmakeBonusParam.STATUS;

		status.fireRes = data.fireRes * OmakeBonusParam.RESIST;
		status.waterRes = data.waterRes * OmakeBonusParam.RESIST;
		status.thunderRes = data.thunderRes * OmakeBonusParam.RESIST;
		status.windRes = data.windRes * OmakeBonusParam.RESIST;
		status.earthRes = data.earthRes * OmakeBonusParam.RESIST;
		status.lightRes = data.lightRes * OmakeBonusParam.RESIST;
		status.darkRes = data.darkRes * OmakeBonusParam.RESIST;
		status.poisonRes = data.poisonRes * OmakeBonusParam.RESIST;
		status.paralysisRes = data.paralysisRes * OmakeBonusParam.RESIST;
		status.blindRes = data.blindRes * OmakeBonusParam.RESIST;
		status.sleepRes = data.sleepRes * OmakeBonusParam.RESIST;
		status.panicRes = data.panicRes * OmakeBonusParam.RESIST;
		status.silentRes = data.silentRes * OmakeBonusParam.RESIST;
		status.deathRes = data.deathRes * OmakeBonusParam.RESIST;

		return status;
	}

	/// <summary>
	/// プレイヤーパーティのステータスデータの更新.
	/// </summary>
	/// <param name="battleNowFlg">戦闘の状態.</param>
	/// <param name="isRaid">奇襲かどうか.</param>
	/// <param name="isSuccessCampTrap">警戒に成功したかどうか.</param>
	private void UpdatePartyStatusData(int battleNowFlg, bool isRaid, bool isSuccessCampTrap, int teamCorsor)
	{
		List<StatusManagerBuildSet> statusDataList = CreatePartyDataList(battleNowFlg, isRaid, isSuccessCampTrap);
		List<StatusManager> statusList = StatusManagerBuilder.GetStatusManagerWithBattleBaseList(
			statusDataList,
			mCharactersPanel,
			this,
			IsLostableStage()
		);

		Status extraStatus = GetBonusStatus(mBonusData);
		foreach (StatusManager status in statusList)
		{
			// The second argument is true only for a fresh run (flag 0) and false for a restore.
			status.SetExtraStatus(extraStatus, battleNowFlg == 0);
		}

		mPartyTeam = new TeamManager();
		mPartyTeam.SetStatusManagerList(POWER_SIDE.PARTY, statusList, teamCorsor);

		// The list rows are cleared before being re-added one per build set, so they line up with
		// the team in the same order.
		ClearPartyItemData();

		AddStateMasterTable addStateMasterTable = MyDatabase.Instance.GetAddStateMasterTable();
		// stateマスタテーブルのアドオンの名称から画像を取得する
		foreach (StatusManagerBuildSet data in statusDataList)
		{
			// Icons follow the buff order, passive buffs then active buffs, with one add-state
			// master lookup per buff.
			List<int> iconIdList = new List<int>();

			List<Buff> buffList = new List<Buff>();
			buffList.AddRange(data.GetPassiveBuffs());
			buffList.AddRange(data.GetActiveBuffs());
			
			for (int i = 0; i < buffList.Count; i++)
			{
				AddStateMasterData addStateData = addStateMasterTable.SelectFromPrimaryKey(buffList[i].GetAddStateId());
				iconIdList.Add(addStateData.iconId);
			}

			int hp = data.GetRealStatus().hp;
			if (battleNowFlg == 0)
			{
				hp += extraStatus.hp;
			}
	
			int maxHp = data.GetOrgStatus().hp + extraStatus.hp;

			AddPartyItemData(
				data.GetId(),
				data.GetOrgPositionId(),
				data.GetRealPositionId(),
				data.GetName(),
				hp,
				maxHp,
				data.GetSexId(),
				data.GetLevel(),
				data.GetSp(),
				data.GetRaceId(),
				data.GetJobId(),
				iconIdList
			);
		}

		UpdatePartyContents();
	}

	/// <summary>
	/// プレイヤーパーティのデータリストの作成
	/// </summary>
	/// <param name="battleNowFlg">バトルのセーブ情報</param>
	/// <param name="isRaid">奇襲されたかどうか</param>
	/// <param name="isSuccessCampTrap">先攻かどうか</param>
	/// <returns>プレイヤーパーティの張り付けデータリスト</returns>
	private List<StatusManagerBuildSet> CreatePartyDataList(int battleNowFlg, bool isRaid, bool isSuccessCampTrap)
	{
		List<StatusManagerBuildSet> dataList = new List<StatusManagerBuildSet>{};

		if (battleNowFlg == 0)
		{
			MyDatabase myDb = MyDatabase.Instance;

			List<PartyCaptureData> list = myDb.GetPartyCaptureTable().SelectAllOrderByPositionId();
			foreach (PartyCaptureData data in list)
			{
				StatusManagerBuildSet setData = new StatusManagerBuildSet(data);

				dataList.Add(setData);
			}
		}
		else
		{
			dataList = RestoreStatusFromCaptureData(POWER_SIDE.PARTY);
		}

		return dataList;
	}

	/// <summary>
	/// エネミーパーティのステータスデータの更新.
	/// </summary>
	/// <param name="battleNowFlg">戦闘の状態.</param>
	/// <param name="isRaid">奇襲かどうか.</param>
	/// <param name="isSuccessCampTrap">警戒に成功したかどうか.</param>
	private void UpdateEnemyStatusData(int battleNowFlg, bool isRaid, bool isSuccessCampTrap, bool isMonsterHouse, int teamCorsor)
	{
		MyLib.Log.I("OmakeBattleController#UpdateEnemyStatusData");
		List<StatusManagerBuildSet> statusDataList = CreateEnemyDataList(battleNowFlg, isRaid, isSuccessCampTrap, isMonsterHouse);

		List<StatusManager> statusList = StatusManagerBuilder.GetStatusManagerWithBattleBaseList(
			statusDataList,
			mCharactersPanel,
			this,
			IsLostableStage()
		);

		decimal extraHpPer = GetBonusEnemyMaxHpPer(mBonusData);
		foreach (StatusManager status in statusList)
		{
			status.SetExtraMaxHpPer(extraHpPer);
		}

		mEnemyTeam = new TeamManager();
		mEnemyTeam.SetStatusManagerList(POWER_SIDE.ENEMY, statusList, teamCorsor);

		ClearEnemyItemData();

		AddStateMasterTable addStateMasterTable = MyDatabase.Instance.GetAddStateMasterTable();
		// stateマスタテーブルのアドオンの名称から画像を取得する
		foreach (StatusManagerBuildSet data in statusDataList)
		{
			List<int> iconIdList = new List<int>();

			List<Buff> buffList = new List<Buff>();
			buffList.AddRange(data.GetPassiveBuffs());
			buffList.AddRange(data.GetActiveBuffs());
			for (int i = 0; i < buffList.Count; i++)
			{
				AddStateMasterData addStateData = addStateMasterTable.SelectFromPrimaryKey(buffList[i].GetAddStateId());
				iconIdList.Add(addStateData.iconId);
			}
	
			int maxHp = data.GetOrgStatus().hp;
			maxHp += Mathf.CeilToInt((float)(extraHpPer * maxHp));
			int hp = data.GetRealStatus().hp;
			if (maxHp < hp)
			{
				hp = maxHp;
			}

			AddEnemyItemData(
				data.GetId(),
				data.GetRealPositionId(),
				data.GetName(),
				hp,
				maxHp,
				data.GetSexId(),
				data.GetLevel(),
				data.GetSp(),
				data.GetRaceId(),
				data.GetJobId(),
				data.GetImageId(),
				iconIdList
			);
		}

		UpdateEnemyContents();
	}

	/// <summary>
	/// エネミーパーティのデータリストの作成
	/// </summary>
	/// <param name="battleNowFlg">バトルのセーブ情報</param>
	/// <param name="isRaid">奇襲されたかどうか</param>
	/// <param name="isSuccessCampTrap">先攻かどうか</param>
	/// <param name="isMonsterHouse">モンスターハウスかどうか</param>
	/// <returns>エネミーパーティの張り付けデータリスト</returns>
	private List<StatusManagerBuildSet> CreateEnemyDataList(int battleNowFlg, bool isRaid, bool isSuccessCampTrap, bool isMonsterHouse)
	{
		List<StatusManagerBuildSet> dataList = new List<StatusManagerBuildSet>{};

		if (battleNowFlg != 2)
		{
			MyDatabase myDb = MyDatabase.Instance;

			if (isMonsterHouse)
			{

			}
			else
			{
				// A raid with a successful camp trap gives each enemy a passive back-attack buff,
				// which is added only if no passive buff with the same add-state id is present.
				bool isRand = isRaid && isSuccessCampTrap;

				int floorNumPerDungeon = 5;
				int dungeonId = SELECTED_DUNGEON_ID + (mNowFloorNum - 1) / floorNumPerDungeon;

				List<EnemyTempleteMasterData> dataList2 = myDb.GetEnemyTempleteMasterTable()
					.SelectFromDungeonIdAndBossFlag(
						dungeonId,
						mNowFloorNum % floorNumPerDungeon == 0
					);


				// One template is picked at random from the matching list with
				// MyRandom.Get(count).
				int index = MyLib.MyRandom.Get(dataList2.Count);

				int skillLevel = StatusUtil.GetPassiveSkillLevelFromPassiveSkillPairList(
					mCachePassiveSkillPairList,
					1139
				);

				// enemyIds and positionIds are parallel lists, so enemy i is placed at position i
				// of the second list.
				List<int> enemyIdList = StatusUtil.ParseIdsTextToInt(dataList2[index].enemyIds);
				List<int> positionIdList = StatusUtil.ParseIdsTextToInt(dataList2[index].positionIds);

				EnemyMasterTable enemyMasterTable = myDb.GetEnemyMasterTable();
				for (int i = 0; i < enemyIdList.Count; i ++)
				{
					StatusManagerBuildSet setData = new StatusManagerBuildSet(
						positionIdList[i],
						enemyMasterTable.SelectFromPrimaryKey(enemyIdList[i])
					);

					// 図鑑解放状況の更新
					EnemyCaptureTable enemyCaptureTable = myDb.GetEnemyCaptureTable();
					// The bestiary release level of each encountered enemy is raised to the
					// party's passive 1139 level and is only ever raised, never lowered.
					EnemyCaptureData enemyCaptureData = enemyCaptureTable.SelectFromPrimaryKey(enemyIdList[i]);
					if (enemyCaptureData.releaseLevel < skillLevel)
					{
						enemyCaptureData.releaseLevel = skillLevel;
						enemyCaptureTable.Update(enemyCaptureData);
					}

					if (isRand)
					{
						bool isAdd = true;

						List<Buff> passiveBuffList = setData.GetPassiveBuffs();
						Buff backAttack = new Buff(
							2, // バックアタック
							2, // バックアタック
							false, // デバフ
							1 // 永続
						);
						foreach (Buff buff in passiveBuffList)
						{
							if (buff.GetAddStateId() == backAttack.GetAddStateId())
							{
								isAdd = false;
								break;
							}
						}
						if (isAdd)
						{
							passiveBuffList.Add(backAttack);
						}
					}

					dataList.Add(setData);
				}
			}
		}
		else
		{
			dataList = RestoreStatusFromCaptureData(POWER_SIDE.ENEMY);
		}

		return dataList;
	}

	/// <summary>
	/// Rebuilds one side from the capture rows that carry its side value. While in panic, each
	/// party member gets a random position drawn without replacement from 1 to 9, so positions stay
	/// distinct. The result is sorted by current position, so for example positions 7, 2, 5 come
	/// out as 2, 5, 7.
	/// </summary>
	private List<StatusManagerBuildSet> RestoreStatusFromCaptureData(POWER_SIDE side)
	{
		List<StatusManagerBuildSet> dataList = new List<StatusManagerBuildSet>{};

		List<int> restPositionIdList = new List<int>(new int[]{1,2,3,4,5,6,7,8,9});

		MyDatabase myDb = MyDatabase.Instance;

		List<BattleStatusCaptureData> list = myDb.GetBattleStatusCaptureTable().SelectAll();
		foreach (BattleStatusCaptureData data in list)
		{
			if (data.side == (int)side)
			{
				StatusManagerBuildSet setData = new StatusManagerBuildSet(data);

				if (side == POWER_SIDE.PARTY && mIsPanic)
				{
					int index = MyLib.MyRandom.Get(restPositionIdList.Count);
					int positionId = restPositionIdList[index];
					restPositionIdList.RemoveAt(index);

					setData.SetRealPositionId(positionId);
				}

				dataList.Add(setData);
			}
		}

		dataList.Sort((a, b)=>
		{
			return a.GetRealPositionId() - b.GetRealPositionId();
		});

		return dataList;
	}

	/// <summary>
	/// バトルスタート.
	/// </summary>
	private void BattleStart(int actionSetNum, int actionTurnNum, int actionTimingNum, int teamCorsorIndex, bool isPartyFirst, float delay)
	{
		MyLib.Log.I("OmakeBattleController#BattleStart");
		mReferee = new Referee(actionSetNum, actionTurnNum, actionTimingNum, teamCorsorIndex, this); 
		mReferee.SetPartyTeam(mPartyTeam);
		mReferee.SetEnemyTeam(mEnemyTeam);
		mReferee.SetOrder(isPartyFirst);

		// 最終フロアの場合は、次へ進むボタンを使用不可に設定する。
		if (mNowFloorNum >= mDungeonMasterData.floorNum)
		{
			mFooterPanel.GetComponent<FooterPanelButtonsController>().SetDisableNextActionButtons();
		}

		PostDeley(()=>{
			mReferee.StartTurn(this);
		}, delay);
	}

	/// <summary>
	/// ターン開始時の処理.
	/// </summary>
	/// <param name="set">セット数。必ず0以上なので、表示用にするときは１プラスする。</param>
	/// <param name="turn">ターン数。必ず0以上なので、表示用にするときは１プラスする。</param>
	public bool OnActionTurnStart(int set, int turn)
	{
		int dispSet = set + 1;
		int dispTurn = turn + 1;
		MyLib.Log.I("OmakeBattleController#OnActionTurnStart " + dispSet + "-" + dispTurn);
		SetHeaderTurnLabel(set, turn);

		List<StatusManager> partyStatusList = mPartyTeam.GetStatusManagerList();
		foreach (StatusManager status in partyStatusList)
		{
			status.DeleteOnlyOneTurnBuffs();
		}
		List<StatusManager> enemyStatusList = mEnemyTeam.GetStatusManagerList();
		foreach (StatusManager status in enemyStatusList)
		{
			status.DeleteOnlyOneTurnBuffs();
		}

		// A party shuffled by panic gets its original positions back when the second turn of the
		// first set begins.
		if (set == 0 && turn == 1)
		{
			RestorePanic();
		}

		if (set != 0 || turn != 0)
		{
			mRemainderTurn--;

			// Once the budget drops under the retreat cost, the retreat button is disabled and a
			// pending RETREAT is switched back to ADVANCE.
			if (mRemainderTurn < GetNeedTurn())
			{
				FooterPanelButtonsController footerPanelButtonsController = mFooterPanel.GetComponent<FooterPanelButtonsController>();
				footerPanelButtonsController.SetEnableRetreatButton(false);
				if (footerPanelButtonsController.GetAction() == QUEST_NEXT_ACTION.RETREAT)
				{
					footerPanelButtonsController.SetAction(QUEST_NEXT_ACTION.ADVANCE);
				}
			}
		}

		if (mRemainderTurn < 0)
		{
			OnPartyGameover();
			return false;
		}

		SetHeaderRemainderTurnLabel(mRemainderTurn);
		return true;
	}

	/// <summary>
	/// パニックの取り消し.
	/// </summary>
	private void RestorePanic()
	{
		// 最初のターンになったあと、パニックだったら解除して、位置を並び替える。
		if (mIsPanic)
		{
			MyLib.Log.I("OmakeBattleController#RestorePanic");
			mIsPanic = false;

			List<StatusManager> statusList = mPartyTeam.GetStatusManagerList();
			foreach (StatusManager status in statusList)
			{
				status.ResetPositionId();
			}
			mPartyTeam.SortStatusManagerListFromPosId();

			ResetPartyItemDataListFromPosId();
			UpdatePartyContents();
		}
	}

	/// <summary>
	/// アクションのセットが終了したとき.
	/// </summary>
	public void OnActionSetEnd()
	{
		MyLib.Log.I("OmakeBattleController#OnActionSetEnd");

		// Reserved skill changes are applied between sets, before the Referee starts the next
		// turn, so skills never change partway through a set.
		ReflectChangeSkill();

		mReferee.StartTurn(this);
	}

	/// <summary>
	/// スキル変更を反映.
	/// </summary>
	private void ReflectChangeSkill()
	{
		if (mIsChangeSkill)
		{
			MyLib.Log.I("OmakeBattleController#ReflectChangeSkill");
			foreach (TmpActiveSkillsInfo tmpActiveSkillsInfo in mReservedChangeSkillsInfoList)
			{
				tmpActiveSkillsInfo.Reflection();
			}

			mIsChangeSkill = false;
		}
	}

	/// <summary>
	/// プレイヤーパーティの敗北.
	/// </summary>
	public void OnPartyGameover()
	{
		MyLib.Log.I("OmakeBattleController#OnPartyGameover");
		UpdateCachePassiveSkillPairList();

		int totalExp = GetTreasureExp() * 3;
		AddTreasureExp(totalExp);

		UserData.HaveOmakePoint += totalExp;

		decimal returnExpPer = GetBonusReturnExpPer(mBonusData);

		long heroExp = 0;

		// ゲームオーバーの時ステータス計算
		PartyCaptureTable partyCaptureTable = MyDatabase.Instance.GetPartyCaptureTable();
		List<PartyCaptureData> list = partyCaptureTable.SelectAllOrderByPositionId();
		foreach (PartyCaptureData data in list)
		{
			Dictionary<int, int> passiveSkillPairIdLevels = StatusUtil.GetPassiveSkillIds(data);

			if (!passiveSkillPairIdLevels.ContainsKey(MyLib.Define.SPECIAL_SKILL_16))
			{
				data.soulPoint = 0;
				partyCaptureTable.Update(data);

				heroExp += (int)((decimal)LevelManager.GetSpentExp(data.level) * returnExpPer);
			}
		}

		UserData.AddExp(heroExp);
		UpdateDungeonCapture(false);
		Retreat(MyLib.TextManager.KEY.DIALOG_TITLE_DUNGEON_GAMEOVER);
	}

	/// <summary>
	/// エネミーパーティの敗北.
	/// </summary>
	public void OnEnemyGameover()
	{
		MyLib.Log.I("OmakeBattleController#OnEnemyGameover");
		UpdateCachePassiveSkillPairList();

		mPartyTeam.DeleteAllNormalBuffs();

		if (mNowFloorNum < mDungeonMasterData.floorNum)
		{
			mRemainderTurn--;
			if (mRemainderTurn < 0)
			{
				OnPartyGameover();
			}
			else
			{
				float healPer = GetBonusHealPer(mBonusData);
				if (healPer > 0)
				{
					mPartyTeam.ExtraHeal(healPer);
				}

				ReflectChangeSkill();
				SetHeaderRemainderTurnLabel(mRemainderTurn);

				if (mNextAction == QUEST_NEXT_ACTION.ADVANCE)
				{
					Advance();
				}
				else if (mNextAction == QUEST_NEXT_ACTION.REST)
				{
					// REST with no rests left falls back to advancing.
					if (mRestableNum < 1)
					{
						Advance();
					}
					else
					{
						// Taps are disabled, panic is cleared, and the floor and rests are updated
						// before SaveBattleData(1), so the snapshot already points at the next
						// floor when Init runs again after the rest scene.
						mIsCanOperation = false;
						RestorePanic();
						mNowFloorNum ++;
						mRestableNum --;
						SaveBattleData(1);
						QuestBattleRestController.sSelectedDungeonId = mDungeonMasterData.id;
						FadeManager.Instance.LoadLevel(
							MyLib.Define.SCENE_QUEST_BATTLE_REST,
							1f
						);
					}
				}
				else if (mNextAction == QUEST_NEXT_ACTION.RETREAT)
				{
					UpdateDungeonCapture(false);
					Retreat(MyLib.TextManager.KEY.DIALOG_TITLE_DUNGEON_RETREAT);
				}
			}
		}
		else
		{
			UpdateDungeonCapture(true);
			Retreat(MyLib.TextManager.KEY.DIALOG_TITLE_DUNGEON_CLEAR, true);
		}
	}

	/// <summary>
	/// On a clear, mIsFirstClear is decided before clearNum is incremented. Any other outcome adds
	/// one to failedNum.
	/// </summary>
	private void UpdateDungeonCapture(bool isClear)
	{
		int dungeonId = mDungeonMasterData.id;

		DungeonCaptureTable myDungeonCaptureTable = MyDatabase.Instance.GetDungeonCaptureTable();
		DungeonCaptureData myDungeonCaptureData = myDungeonCaptureTable.SelectFromPrimaryKey(dungeonId);
		if (isClear)
		{
			mIsFirstClear = (myDungeonCaptureData.clearNum == 0);
			myDungeonCaptureData.clearNum += 1;
		}
		else
		{
			myDungeonCaptureData.failedNum += 1;
		}		
		myDungeonCaptureTable.Update(myDungeonCaptureData);
	}

	/// <summary>
	/// Moves to the next floor within the same scene. The party keeps its StatusManagers while the
	/// enemy team is cleared and rebuilt as a fresh, non-raid encounter, and first strike is rolled
	/// again.
	/// </summary>
	private void Advance()
	{
		MyLib.Log.I("OmakeBattleController#Advance");
		RestorePanic();
		mNowFloorNum ++;
		SetHeaderFloorLabel(mNowFloorNum, mDungeonMasterData.floorNum);
		mFooterPanel.GetComponent<FooterPanelButtonsController>().SetEnableRetreatButton(mRemainderTurn >= GetNeedTurn());
		SetHeaderTurnLabel(0, 0);
		mEnemyTeam.Clear();
		UpdateEnemyStatusData(0, false, false, false, 0);
		BattleStart(0, 0, 0, 0, IsPartyFirst(), 1.5f);
	}

	private void Retreat(MyLib.TextManager.KEY dialogTitleKey)
	{
		Retreat(dialogTitleKey, false);
	}

	/// <summary>
	/// Ends the run: the snapshot is cleared, lost members are collected, and loot is settled.
	/// IsLostableStage returns true, so members with fewer than 1 soul point are lost, and a dead
	/// member who survives is revived only with SPECIAL_SKILL_13 or SPECIAL_SKILL_16.
	/// </summary>
	private void Retreat(MyLib.TextManager.KEY dialogTitleKey, bool isClear)
	{
		mIsBattleNow = false;
		RemoveSaveBattleData();

		MyDatabase myDb = MyDatabase.Instance;

		PartyCaptureTable partyCaptureTable = myDb.GetPartyCaptureTable();
		List<PartyCaptureData> list = partyCaptureTable.SelectAllOrderByPositionId();
		List<PartyCaptureData> lostMemberDataList = new List<PartyCaptureData>{};
		List<int> lostMemberIdList = new List<int>{};
		foreach (PartyCaptureData data in list)
		{
			if (IsLostableStage())
			{
				if (data.soulPoint < 1)
				{
					lostMemberDataList.Add(data);
					lostMemberIdList.Add(data.id);
				}
				else
				{
					if (data.deadFlg)
					{
						Dictionary<int, int> passiveSkillPairIdLevels = StatusUtil.GetPassiveSkillIds(data);
						if (passiveSkillPairIdLevels.ContainsKey(MyLib.Define.SPECIAL_SKILL_13)
							|| passiveSkillPairIdLevels.ContainsKey(MyLib.Define.SPECIAL_SKILL_16)
						)
						{
							data.deadFlg = false;
							partyCaptureTable.Update(data);
						}
					}
				}
			}
			else
			{
				if (data.deadFlg)
				{
					data.deadFlg = false;
					partyCaptureTable.Update(data);
				}
			}
		}


		int autoSellingRank = UserData.AutoSellingRank;
		int sellGold = 0;
		ItemMasterTable itemMasterTable = myDb.GetItemMasterTable();
		List<Treasure> itemList = GetTreasureItem();
		// Items of the other kind are stored as they are. Equipment whose rank is at or below the
		// auto-sell rank is valued for sale, and the rest is stored one unit at a time, each unit
		// with its own random enchants.
		foreach (Treasure data in itemList)
		{
			ItemMasterData itemMasterData = itemMasterTable.SelectFromPrimaryKey((int)data.itemId);
			if (itemMasterData.itemKindFlg == MyLib.Define.DB_OTHER_ITEM_KIND_FLG)
			{
				StatusUtil.CheckAndAddItem((int)data.itemId, (int)data.level, (int)data.num, MyLib.Define.DB_OTHER_ITEM_KIND_FLG, string.Empty, string.Empty);
			}
			else if (itemMasterData.rank <= autoSellingRank)
			{
				sellGold += ItemValue.GetSellValue(itemMasterData.value, (int)data.level) * (int)data.num;
			}
			else
			{
				for (int i = 0; i < data.num; i ++)
				{
					string prefixId, suffixId;
					StatusUtil.GetRamdomEnchants(itemMasterData.rank, (int)data.level, itemMasterData.itemKindFlg, out prefixId, out suffixId);
					StatusUtil.CheckAndAddItem((int)data.itemId, (int)data.level, 1, itemMasterData.itemKindFlg, prefixId, suffixId);
				}
			}
		}

		// 初クリアの場合はボーナスを付ける
		if (mIsFirstClear)
		{
			// mIsFirstClear can be true only after UpdateDungeonCapture(true), so this gold bonus
			// is given only for a first clear.
			UserData.AddGold(100L);
		}

		UserData.BattleSpeed = mFooterPanel.GetComponent<FooterPanelButtonsController>().GetAnimationSpeed();

		UserData.Save();

		// Lost members are removed only after the whole party has been checked. The lost-member
		// dialog then leads to the treasure dialog, and each dialog opens 0.3 seconds after this
		// call.
		if (lostMemberDataList.Count > 0)
		{	
			StatusUtil.LostPartyMember(lostMemberIdList);
			PostDeley(()=>{
				ShowLostMemberDialog(lostMemberDataList, isClear);
			}, 0.3f);
		}
		else
		{
			PostDeley(()=>{
				ShowTreasureDialog(isClear);
			}, 0.3f);
		}
	}

	private void ShowLostMemberDialog(List<PartyCaptureData> list, bool isClear)
	{
		SimpleDialogBuilder builder = new SimpleDialogBuilder();
		// The height grows by 38 for each listed member. Each line shows the name, race, job, then
		// LEVEL and the level.
		builder.SetHeight(300 + 38 * list.Count);
		builder.SetTitle(MyLib.TextManager.Get(MyLib.TextManager.KEY.DIALOG_TITLE_LOST_MEMBER_LIST));
		StringBuilder sb = new StringBuilder();
		sb.Append(MyLib.TextManager.Get(MyLib.TextManager.KEY.DIALOG_MESSAGE_LOST_MEMBER_LIST));
		sb.Append(MyLib.Define.ENTER);
		foreach (PartyCaptureData data in list)
		{
			sb.Append(MyLib.Define.ENTER);
			sb.Append(data.name);
			sb.Append(MyLib.Define.SPACE);
			string race;
			string job;
			StatusUtil.GetRaceTextAndJobText(data.raceId, data.jobId, out race, out job);
			sb.Append(race);
			sb.Append(MyLib.Define.SPACE);
			sb.Append(job);
			sb.Append(MyLib.Define.SPACE);
			sb.Append(MyLib.Define.LEVEL);
			sb.Append(data.level);
		}
		builder.SetMessage(sb.ToString());
		builder.SetPositiveButton(MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_OK),
			()=>
			{
				ShowTreasureDialog(isClear);
			}
		);
		builder.SetSingleButton(true);
		builder.Show(mBackground);
	}

	private void ShowTreasureDialog(bool isClear)
	{
		SimpleDialogBuilder builder = new SimpleDialogBuilder();
		string message = MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_GET_OMAKE_BONUS_VAL) + GetTreasureExp();
		int line = MyLib.StringUtil.CountLine(message);
		// The height is 224 plus 38 per message line, capped at 900.
		int height = 224 + 38 * line;
		if (height > 900) height = 900;
		builder.SetHeight(height);
		builder.SetTitle(MyLib.TextManager.Get(MyLib.TextManager.KEY.DIALOG_TITLE_TREASURE_LIST));
		builder.SetMessage(message);
		builder.SetPositiveButton(MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_OK),
			()=>
			{
				// OK continues to the first-clear dialog when there is one, and otherwise leaves
				// through BackScene.
				if (mIsFirstClear)
				{
					ShowFirstClearDialog();
				}
				else
				{
					BackScene(isClear);
				}
			}
		);
		if (isClear)
		{
			builder.SetNegativeButton(MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_SHARE), MyLib.Define.SOUND_BUTTON,
				()=>
				{
					// On a clear, Share posts the screenshot reserved in OnDead and then shows
					// this dialog again.
					TweetCanvasController.ShareReservedScreenshot(MyLib.TextManager.Get(MyLib.TextManager.KEY.APP_NAME) + MyLib.Define.SHARE_TEXT);
					ShowTreasureDialog(isClear);
				}
			);
		}
		else
		{
			builder.SetSingleButton(true);
		}
		builder.Show(mBackground);
	}

	private void ShowFirstClearDialog()
	{
		SimpleDialogBuilder builder = new SimpleDialogBuilder();
		builder.SetHeight(300);
		builder.SetTitle(MyLib.TextManager.Get(MyLib.TextManager.KEY.DIALOG_TITLE_GET_FIRST_CLEAR_BONUS));
		builder.SetMessage(MyLib.TextManager.Get(MyLib.TextManager.KEY.DIALOG_MESSAGE_GET_FIRST_CLEAR_BONUS));
		builder.SetPositiveButton(MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_OK),
			()=>
			{
				BackScene(true);
			}
		);
		builder.SetSingleButton(true);
		builder.Show(mBackground);
	}

	/// <summary>
	/// isOnlyBack is true when more than two scenes are stacked. isOmake2 is true when any party
	/// member has the ELIZA job. A first clear plays epilogue 1 and sets both epilogue flags as
	/// needed. A later clear with that job plays epilogue 2 once. Otherwise the game either returns
	/// one scene or restores the saved point and loads the main menu.
	/// </summary>
	private void BackScene(bool isClear)
	{
		bool isOnlyBack = MyLib.LoadSceneManager.GetStackSceneCount() > 2;

		bool isOmake2 = false;
		MyDatabase myDb = MyDatabase.Instance;
		PartyCaptureTable partyCaptureTable = myDb.GetPartyCaptureTable();
		List<PartyCaptureData> list = partyCaptureTable.SelectAllOrderByPositionId();
		foreach (PartyCaptureData data in list)
		{
			if (data.jobId == MyLib.Define.DB_JOB_ID_ELIZA)
			{
				isOmake2 = true;
				break;
			}
		}

		if (mIsFirstClear)
		{
			UserData.OmakeEpilogue1Flg = true;
			if (isOmake2)
			{
				UserData.OmakeEpilogue2Flg = true;
			}
			UserData.Save();

			BgmManager.PreloadAudioClip(MyLib.Define.BGM_OMAKE_EPILOGUE);
			OmakeEpilogue1Controller.sIsOnlyBack = isOnlyBack;
			OmakeEpilogue1Controller.sIsRestorePoint = true;
			OmakeEpilogue1Controller.sIsOmake2 = isOmake2;
			FadeManager.Instance.LoadLevel(
				MyLib.Define.SCENE_OMAKE_EPILOGUE1,
				2f
			);

		}
		else if (isClear && isOmake2 && !UserData.OmakeEpilogue2Flg)
		{
			UserData.OmakeEpilogue2Flg = true;
			UserData.Save();

			BgmManager.PreloadAudioClip(MyLib.Define.BGM_OMAKE_EPILOGUE);
			OmakeEpilogue2Controller.sIsOnlyBack = isOnlyBack;
			OmakeEpilogue2Controller.sIsRestorePoint = true;
			FadeManager.Instance.LoadLevel(
				MyLib.Define.SCENE_OMAKE_EPILOGUE2,
				2f
			);
		}
		else if (isOnlyBack)
		{
			MyLib.LoadSceneManager.BackScene();
		}
		else
		{
			MyLib.LoadSceneManager.RestorePoint();
			MyLib.LoadSceneManager.LoadScene(MyLib.Define.SCENE_MENU_MAIN);		
		}
	}

	/// <summary>
	/// プレイヤーパーティステータスを押したとき
	/// </summary>
	public void OnClickPartyStatusButton()
	{
		MyLib.Log.I("OmakeBattleController#OnClickPartyStatusButton");
		// Table 0 shows the party list and table 1 the enemy list. These two buttons are not gated
		// by mIsCanOperation.
		SetVisibleTable(0);
	}

	/// <summary>
	/// エネミーパーティステータスを押したとき
	/// </summary>
	public void OnClickEnemyStatusButton()
	{
		MyLib.Log.I("OmakeBattleController#OnClickEnemyStatusButton");
		SetVisibleTable(1);
	}

	/// <summary>
	/// 宝物を押した時
	/// </summary>
	public void OnClickTreasureButton()
	{
		MyLib.Log.I("OmakeBattleController#OnClickTreasureButton");

		// Opening the bonus dialog pauses global time and the footer. The dialog reports back
		// through OnFinishLevelUp.
		if (!mIsCanOperation)
		{
			return;
		}

		Time.timeScale = 0;
		mFooterPanel.GetComponent<FooterPanelButtonsController>().SetPause(true);

		OmakeBonusPowerUpDialogBuilder builder = new OmakeBonusPowerUpDialogBuilder();
		builder.SetListener(this);
		mOmakeBonusPowerUpDialogController = builder.Show(mBackground);
	}

	/// <summary>
	/// ユーザーアクションを変更
	/// </summary>
	/// <param name="nextAction">選択した次に進むアクション</param>
	public void OnChangeNextAction(QUEST_NEXT_ACTION nextAction)
	{
		MyLib.Log.I("OmakeBattleController#OnChangeNextAction nextAction=" + nextAction);
		// REST is refused when no rests are left: the footer is set back to ADVANCE and the
		// previous mNextAction is kept.
		if (nextAction == QUEST_NEXT_ACTION.REST && mRestableNum < 1)
		{
			mFooterPanel.GetComponent<FooterPanelButtonsController>().SetAction(QUEST_NEXT_ACTION.ADVANCE);
		}
		else
		{
			mNextAction = nextAction;
		}
	}

	/// <summary>
	/// フッターパネルのアニメーションスピードが押された時
	/// </summary>
	public void OnChangeSpeed (ANIMATION_SPEED speed)
	{
		MyLib.Log.I("OmakeBattleController#OnChangeSpeed speed=" + speed);

		float scale;

		if (speed == ANIMATION_SPEED.NORMAL)
		{
			scale = 1f;
		}
		else if (speed == ANIMATION_SPEED.SPEEDY)
		{
			scale = 2f;
		}
		else if (speed == ANIMATION_SPEED.IMMEDIATELY)
		{
			scale = 4f;
		}
		else
		{
			return;
		}

		mBattleSpeed = scale * mSpeedBoost;

		if (Time.timeScale != 0)
		{
			Time.timeScale = mBattleSpeed;
		}
	}

	public bool OnCliskPauseButton()
	{
		if (!mIsCanOperation)
		{
			return false;
		}
		MyLib.Log.I("OmakeBattleController#OnCliskPauseButton");

		// Toggles between 0 and mBattleSpeed, and returns true when the battle is now paused.
		bool nowPause = Time.timeScale == 0;
		Time.timeScale = nowPause ? mBattleSpeed : 0;
		return !nowPause;
	}

	/// <summary>
	/// パーティの場所を押した時の処理
	/// </summary>
	/// <param name="positionId">パーティの位置ID</param>
	protected override void OnClickPartyButton(int positionId)
	{
		if (!mIsCanOperation)
		{
			return;
		}
		OnClick(POWER_SIDE.PARTY, positionId);
	}

	/// <summary>
	/// 対戦相手の場所を押した時の処理
	/// </summary>
	/// <param name="positionId">対戦相手の位置ID</param>
	protected override void OnClickEnemyButton(int positionId)
	{
		if (!mIsCanOperation)
		{
			return;
		}
		OnClick(POWER_SIDE.ENEMY, positionId);
	}

	/// <summary>
	/// パーティ、エネミーのリストボタンを押した時の処理
	/// </summary>
	/// <param name="side">押された位置の種別 パーティかエネミーか</param>
	/// <param name="positionId">押された対象の位置ID</param>
	public void OnClick(POWER_SIDE side, int positionId)
	{
		MyLib.Log.I("OmakeBattleController#OnClick side=" + side + ", positionId=" + positionId);
		BgmManager.PlaySound(MyLib.Define.SOUND_BUTTON);

		Time.timeScale = 0;
		mFooterPanel.GetComponent<FooterPanelButtonsController>().SetPause(true);

		List<CharacterListTableDataForBattle> itemList;
		AbstractOptionStatusPanelController panel;
		if (side == POWER_SIDE.PARTY)
		{
			itemList = GetPartyItemDataList();
			PartyStatusPanelController partyPanel = mPartyStatusPanel.GetComponent<PartyStatusPanelController>();
			partyPanel.SetTmpActiveSkillsInfoListAndListener(GetTmpActiveSkillsInfoList(), this);
			panel = partyPanel;
			ShowPartyStatusPanel();
		}
		else
		{
			itemList = GetEnemyItemDataList();
			panel = mEnemyStatusPanel.GetComponent<EnemyStatusPanelController>();
			ShowEnemyStatusPanel();
		}

		int index = 0;
		for (int i = 0; i < itemList.Count; i++)
		{
			if (itemList[i].mNowPositionId == positionId)
			{
				index = i;
				break;
			}
		}

		panel.Init();
		panel.SetHeaderInfo(
			mDungeonMasterData,
			mNowFloorNum,
			mRestableNum,
			mReferee.GetNowActionSet(),
			mReferee.GetNowActionTurn()
		);
		panel.ShowStatus(
			itemList,
			index,
			HideOptionPanel
		);
	}

	/// <summary>
	/// HPの変更.
	/// </summary>
	/// <param name="side">サイド.パーティかエネミーか.</param>
	/// <param name="positionId">位置ID。パーティーは左上がポジションID１．右下は9。エネミーは1が左下で9が右上。</param>
	/// <param name="nowHp">変更後のHP.</param>
	public void OnChangeHp(POWER_SIDE side, int positionId, int nowHp)
	{
		MyLib.Log.I("OmakeBattleController#OnChangeHp side=" + side + ", positionId=" + positionId);

		// Only the list row mirroring the character is updated here, and the list is redrawn
		// afterwards.
		CharacterListTableDataForBattle data = GetCharacterListTableDataFromPositionId(side, positionId);
		data.mHp = nowHp;

		UpdateListContents(side);
	}

	/// <summary>
	/// ポジションIDからパーティデータの取得.
	/// </summary>
	/// <returns>The character list table data from position identifier.</returns>
	/// <param name="side">Side.</param>
	/// <param name="positionId">Position identifier.</param>
	private CharacterListTableDataForBattle GetCharacterListTableDataFromPositionId(POWER_SIDE side, int positionId)
	{
		// Searches the side's list rows by current position and returns null when no row is at
		// that position.
		CharacterListTableDataForBattle data = null;

		List<CharacterListTableDataForBattle> itemDataList;
		if (side == POWER_SIDE.PARTY)
		{
			itemDataList = GetPartyItemDataList();
		}
		else
		{
			itemDataList = GetEnemyItemDataList();
		}

		for (int i = 0; i < itemDataList.Count; i++)
		{
			CharacterListTableDataForBattle d = itemDataList[i];
			if (positionId == d.mNowPositionId)
			{
				data = d;
				break;
			}
		}

		return data;
	}

	/// <summary>
	/// ステートの変更通知
	/// </summary>
	/// <param name="side">側のフラグ</param>
	/// <param name="positionId">ポジションのID</param>
	/// <param name="addStateDataList">ステートデータのリスト</param>
	public void OnChangeState(POWER_SIDE side, int positionId, List<AddStateMasterData> addStateDataList)
	{
		MyLib.Log.I("OmakeBattleController#OnChangeState side=" + side + ", positionId=" + positionId);

		CharacterListTableDataForBattle data = GetCharacterListTableDataFromPositionId(side, positionId);

		List<int> iconIdList = new List<int>();
		foreach (AddStateMasterData addStateData in addStateDataList)
		{
			iconIdList.Add(addStateData.iconId);
		}

		// The icon list is replaced as a whole with the new states, in the order received.
		data.mAddStateIconIdList = iconIdList;

		UpdateListContents(side);
	}

	/// <summary>
	/// 死亡.
	/// </summary>
	/// <param name="side">サイド.パーティかエネミーか.</param>
	/// <param name="positionId">位置ID。パーティーは左上がポジションID１．右下は9。エネミーは1が左下で9が右上。</param>
	public void OnDead(POWER_SIDE side, int positionId, bool isExpDouble)
	{
		CharacterListTableDataForBattle data = GetCharacterListTableDataFromPositionId(side, positionId);

		MyDatabase myDb = MyDatabase.Instance;

		if (side == POWER_SIDE.PARTY)
		{
			PartyCaptureTable partyCaptureTable = myDb.GetPartyCaptureTable();
			PartyCaptureData partyCaptureData = partyCaptureTable.SelectFromPrimaryKey(data.mItemId);
			partyCaptureData.deadFlg = true;
			partyCaptureTable.Update(partyCaptureData);

			int maxMember, deadMember;
			mPartyTeam.GetBattleJoinMemberNum(out maxMember, out deadMember);
			SetBloodCurtain(maxMember, deadMember);
		}
		else if (side == POWER_SIDE.ENEMY)
		{
			if (IsBossBattle())
			{
				bool isNextStageLock = false;

				int dungeonId = mDungeonMasterData.id;
				int enemyId = data.mItemId;

				if (
					dungeonId == 1
					|| dungeonId == 2
					|| dungeonId == 3
				)
				{
					isNextStageLock = enemyId == 11;
				}
				else if (
					dungeonId == 4
					|| dungeonId == 5
					|| dungeonId == 6
				)
				{
					isNextStageLock = enemyId == 21;
				}
				else if (
					dungeonId == 7
				)
				{
					isNextStageLock = enemyId == 31;
				}
				else if (
					dungeonId == 8
					|| dungeonId == 9
				)
				{
					isNextStageLock = enemyId == 32;
				}
				else if (
					dungeonId == 10
				)
				{
					isNextStageLock = enemyId == 35;
				}
				else
				{
					isNextStageLock = enemyId % 10 == 0;
				}
				
				if (isNextStageLock)
				{
					PostDeley(()=>{
						TweetCanvasController.ReserveScreenshot();
					}, 0.4f);
				}
			}

			int getExp = myDb.GetEnemyMasterTable().SelectFromPrimaryKey(data.mItemId).haveExp;
			AddTreasureExp(getExp);
			UserData.HaveOmakePoint += getExp;
		}
	}

	/// <summary>
	/// Opacity is 0.0625 for each unit of (MAX_TACTICS - maxNum + deadNum), so a value of 4 gives
	/// 0.25. With no deaths the current colour is left unchanged.
	/// </summary>
	private void SetBloodCurtain(int maxNum, int deadNum)
	{
		if (deadNum > 0)
		{
			float alpha = 0.0625f;
			float a = alpha * (MyLib.Define.MAX_TACTICS - maxNum + deadNum);
			Color color = mBloodCurtain.color;
			color.a = a;
			mBloodCurtain.color = color;
		}
	}

	/// <summary>
	/// SPの減少.
	/// </summary>
	/// <param name="side">サイド.パーティかエネミーか.</param>
	/// <param name="positionId">位置ID。パーティーは左上がポジションID１．右下は9。エネミーは1が左下で9が右上。</param>
	public int OnDamageSp(POWER_SIDE side, int positionId)
	{
		MyLib.Log.I("OmakeBattleController#OnDamageSp side=" + side + ", positionId=" + positionId);

		if (side == POWER_SIDE.ENEMY)
		{
			return 0;
		}

		MyDatabase myDb = MyDatabase.Instance;

		CharacterListTableDataForBattle data = GetCharacterListTableDataFromPositionId(side, positionId);

		PartyCaptureTable partyCaptureTable = myDb.GetPartyCaptureTable();
		PartyCaptureData partyCaptureData = partyCaptureTable.SelectFromPrimaryKey(data.mItemId);

		if (data.mSp > 0)
		{
			bool isSgrifice = false;

			// もし、生贄の人形を持っていたらSP消費しない。
			ItemCaptureTable itemCaptureTable = myDb.GetItemCaptureTable();

			ItemCaptureData itemCaptureData = itemCaptureTable.SelectFromItemIdAndLevelWhereNoEquip(
				MyLib.Define.DB_SPECIAL_ITEM_ID_SACRIFICE_DOLL,
				1
			);
			if (itemCaptureData != null)
			{
				if (itemCaptureData.num > 0)
				{
					isSgrifice = MyLib.MyRandom.CoinToss();

					itemCaptureData.num -= 1;
					if (itemCaptureData.num < 1)
					{
						// １つも持ってなかったら削除する
						itemCaptureTable.DeleteFromPrimaryKey(itemCaptureData.id);
						itemCaptureTable.ResetAllIds();
					}
					else
					{
						// まだ持ってたらnumを１減らして保存
						itemCaptureTable.Update(itemCaptureData);
					}
				}
			}

			if (!isSgrifice)
			{		
				data.mSp -= 1;
				UpdateListContents(side);

				partyCaptureData.soulPoint -= 1;
				partyCaptureTable.Update(partyCaptureData);
			}
		}

		return partyCaptureData.soulPoint;
	}

	/// <summary>
	/// ボスバトルかどうか.
	/// </summary>
	/// <returns><c>true</c>, if boss battle was ised, <c>false</c> otherwise.</returns>
	public bool IsBossBattle()
	{
		// The boss battle is the one on the last floor of this dungeon.
		return mNowFloorNum >= mDungeonMasterData.floorNum;
	}

	/// <summary>
	/// ハイドさせることが出来る状態かどうか
	/// </summary>
	/// <returns><c>true</c> if this instance is hideable; otherwise, <c>false</c>.</returns>
	public bool IsHideable()
	{
		return false;
	}

	/// <summary>
	/// リスト情報を更新する
	/// </summary>
	/// <param name="side">パーティリストかエネミーリストかどうかを判定する</param>
	private void UpdateListContents(POWER_SIDE side)
	{
		if (side == POWER_SIDE.PARTY)
		{
			UpdatePartyContents();
		}
		else
		{
			UpdateEnemyContents();
		}
	}

	/// <summary>
	/// ロスト可能なステージかどうか
	/// </summary>
	/// <returns><c>true</c>, if lostable stage is was ised, <c>false</c> otherwise.</returns>
	private bool IsLostableStage()
	{
		// Always true here, so Retreat and the StatusManager builder always treat party members as
		// losable.
		return true;
	}

	/// <summary>
	/// 仮のスキルの変更リストの取得.
	/// </summary>
	/// <returns></returns>
	private List<TmpActiveSkillsInfo> GetTmpActiveSkillsInfoList()
	{
		List<StatusManager> partyStatusList = mPartyTeam.GetStatusManagerList();

		// The list is rebuilt only when its size no longer matches the party. Otherwise the same
		// objects are returned, so reservations recorded by the panel stay in place until
		// ReflectChangeSkill applies them.
		if (mReservedChangeSkillsInfoList.Count != partyStatusList.Count)
		{
			mReservedChangeSkillsInfoList.Clear();
			foreach (StatusManager status in partyStatusList)
			{
				mReservedChangeSkillsInfoList.Add(new TmpActiveSkillsInfo(status));
			}
		}

		return mReservedChangeSkillsInfoList;
	}

	/// <summary>
	/// スキルの変更通知
	/// </summary>
	public void OnSkillChanged()
	{
		mIsChangeSkill = true;
	}

	public void OnOpenShareDialog()
	{
	}

	public void OnClickHelpButton()
	{
		SimpleDialogBuilder builder = new SimpleDialogBuilder();
		builder.SetHeight(600);
		builder.SetTitle(MyLib.TextManager.Get(MyLib.TextManager.KEY.DIALOG_TITLE_ABOUT_OMAKE_BONUS_POWERUP));
		builder.SetMessage(MyLib.TextManager.Get(MyLib.TextManager.KEY.DIALOG_MESSAGE_ABOUT_OMAKE_BONUS_POWERUP));
		builder.SetPositiveButton(MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_OK), null);
		builder.SetSingleButton(true);
		builder.Show(mBackground);
	}

	/// <summary>
	/// Reloads the bonus row and applies only the changes. Extra turns and rests are added by their
	/// positive difference, enemy max HP is recomputed and current HP lowered to fit it, and the
	/// party gets the new bonus status. For example, an HP bonus rising from 20 to 30 raises each
	/// party member's shown max by 10. Both loops pair list rows with team members by index, so the
	/// two must stay in the same order.
	/// </summary>
	public void OnFinishLevelUp(bool isUp)
	{
		mOmakeBonusPowerUpDialogController = null;

		if (isUp)
		{
			OmakeDungeonBonusCaptureData prevData = mBonusData;
			mBonusData = MyDatabase.Instance.GetOmakeDungeonBonusCaptureTable().SelectFromPrimaryKey(1);

			FooterPanelButtonsController footerPanelButtonsController = mFooterPanel.GetComponent<FooterPanelButtonsController>();

			int pipe = GetBonusRemainderTurn(mBonusData) - GetBonusRemainderTurn(prevData);
			if (pipe > 0)
			{
				mRemainderTurn += pipe;
				SetHeaderRemainderTurnLabel(mRemainderTurn);

				footerPanelButtonsController.SetEnableRetreatButton((mRemainderTurn >= GetNeedTurn()));
			}

			pipe = GetBonusRestNum(mBonusData) - GetBonusRestNum(prevData);
			if (pipe > 0)
			{
				mRestableNum += pipe;
				SetHeaderRestableLabel(mRestableNum, mDungeonMasterData.restNum + GetBonusRestNum(mBonusData));
				footerPanelButtonsController.SetEnableRestButton(mRestableNum > 0);
			}

			decimal prevEnemyMaxHpPer = GetBonusEnemyMaxHpPer(prevData);
			decimal newEnemyMaxHpPer = GetBonusEnemyMaxHpPer(mBonusData);

			if (prevEnemyMaxHpPer != newEnemyMaxHpPer)
			{
				List<StatusManager> entityList =  mEnemyTeam.GetStatusManagerList();
				List<CharacterListTableDataForBattle> dataList = GetEnemyItemDataList();
				for (int i = 0; i < entityList.Count; i++)
				{
					entityList[i].SetExtraMaxHpPer(newEnemyMaxHpPer);

					CharacterListTableDataForBattle data = dataList[i];
					data.mHpMax = entityList[i].GetMaxHp();
					if (data.mHpMax < data.mHp)
					{
						data.mHp = data.mHpMax;
					}
				}
				UpdateEnemyContents();
			}

			Status prevStatus = GetBonusStatus(prevData);
			Status newStatus = GetBonusStatus(mBonusData);

			if (!BonusStatusEquals(prevStatus, newStatus))
			{
				pipe = newStatus.hp - prevStatus.hp;

				List<StatusManager> entityList =  mPartyTeam.GetStatusManagerList();
				List<CharacterListTableDataForBattle> dataList = GetPartyItemDataList();
				for (int i = 0; i < entityList.Count; i++)
				{
					// False here, so the bonus is applied without the current-HP increase used on
					// a fresh run. Current HP in the list is left unchanged and only the maximum
					// grows.
					entityList[i].SetExtraStatus(newStatus, false);

					if (pipe > 0)
					{
						dataList[i].mHpMax += pipe;
					}
				}

				if (pipe > 0)
				{
					UpdatePartyContents();
				}
			}
		}
	}

	/// <summary>
	/// Compares every bonus field one by one, so that OnFinishLevelUp touches the party only when
	/// some stat or resistance actually changed.
	/// </summary>
	private bool BonusStatusEquals(Status a, Status b)
	{
		return a.hp == b.hp 
			&& a.str == b.str
			&& a.vit == b.vit 
			&& a.intl == b.intl 
			&& a.agi == b.agi 
			&& a.dex == b.dex 
			&& a.luk == b.luk 
			&& a.fireRes == b.fireRes 
			&& a.waterRes == b.waterRes 
			&& a.thunderRes == b.thunderRes 
			&& a.windRes == b.windRes 
			&& a.earthRes == b.earthRes 
			&& a.lightRes == b.lightRes 
			&& a.darkRes == b.darkRes 
			&& a.poisonRes == b.poisonRes 
			&& a.paralysisRes == b.paralysisRes
			&& a.blindRes == b.blindRes 
			&& a.sleepRes == b.sleepRes 
			&& a.panicRes == b.panicRes 
			&& a.silentRes == b.silentRes 
			&& a.deathRes == b.deathRes;
	}
}
