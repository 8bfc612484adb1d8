/*
 * Runs the camp rest between dungeon floors and writes its results back at the end. Start builds a
 * RestInfo for each side-0 party member and then plays one rest event per member in list order.
 * Each event reports back through the QuestRestEventListener callbacks, and its OnFinishEvent call
 * starts the next member's event. After the last member, a raid judgement event runs over the
 * whole list, and its finish calls finishRest. finishRest merges the gathered exp and items into
 * UserData, saves, writes each member's adjusted capture data back to the table, and shows the
 * Next button. RestInfo holds heal, damage and effect changes and applies them only when
 * GetDataAfterEvent is called.
 */
using System.Text;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using MyLib;

/// <summary>
/// Wraps one member's capture data together with the max HP computed in Start. During events it
/// collects heal and damage percentages and pending effects. Nothing touches the capture data until
/// GetDataAfterEvent applies it all at once.
/// </summary>
public class RestInfo
{
	private BattleStatusCaptureData	mCaptureData;
	private int						mMaxHp;
	private bool					mIsBalance;
	private int						mHealPer;
	private int						mDamagePer;
	private List<BattleEffectMasterData> mAddEffectList = new List<BattleEffectMasterData>();
	
	public RestInfo( BattleStatusCaptureData captureData, int maxHp ){
		mCaptureData = captureData;
		mMaxHp = maxHp;
		// A living member starts with 100, meaning full recovery of missing HP. A member at 0 HP
		// starts at 0, so they stay down unless an event calls AddHealPer.
		mHealPer = ( ( GetRealHp() > 0 ) ? 100 : 0 );
		mDamagePer = 0;
	}
	
	/// <summary>
	/// Must run before AddEffect to take effect; SelectEvent sets it before starting a living
	/// member's event. When true, AddEffect keeps only add-state ids 7 and 8. Members who go to the
	/// resurrection branch never call this, so their flag stays false.
	/// </summary>
	public void SetState( bool isBalance ){
		mIsBalance = isBalance;
	}
	
	public int GetId(){
		return mCaptureData.id;
	}
	public int GetRealHp(){
		return mCaptureData.realHp;
	}
	
	public StatusManagerBuildSet GetStatusManagerBuildSet(){
		return new StatusManagerBuildSet( mCaptureData );
	}
	
	public void AddHealPer( int add ){
		mHealPer += add;
	}
	public void AddDamagePer( int add ){
		mDamagePer += add;
	}
	
	/// <summary>
	/// Changes and returns the same capture object, so a second call would apply the heal, damage
	/// and effects again. Heal is a share of the missing HP and damage is a share of max HP.
	/// Example: max 200, hp 50, heal 50, damage 10 gives heal 75 and damage 20, so hp becomes 105.
	/// The result is clamped to the range 1 to max HP.
	/// </summary>
	public BattleStatusCaptureData GetDataAfterEvent(){
		// A member who is dead and was given no heal is returned untouched, with no HP change and
		// no new effects.
		if ( GetRealHp() < 1 && mHealPer < 1 ) return mCaptureData;
		int healHP = ( mMaxHp - mCaptureData.realHp ) * mHealPer / 100;
		int damageHP = mMaxHp * mDamagePer / 100;
		mCaptureData.realHp += healHP - damageHP;
		if ( mMaxHp < mCaptureData.realHp ){
			mCaptureData.realHp = mMaxHp;
		}
		else if ( mCaptureData.realHp < 1 ){
			// A member who ends up here with heal applied, including a revived one, never drops
			// below 1 HP through damage.
			mCaptureData.realHp = 1;
		}
		// The six buff fields are parallel period-separated strings. Each builder starts from the
		// existing value, so every new effect lands at the same index in all six.
		StringBuilder kinds = new StringBuilder();
		StringBuilder ids = new StringBuilder();
		StringBuilder addStatusIds = new StringBuilder();
		StringBuilder flags = new StringBuilder();
		StringBuilder maxTurns = new StringBuilder();
		StringBuilder elapsedTurns = new StringBuilder();
		// The flag means a separator is needed before the next entry. It is set after existing
		// data and after each appended effect.
		bool isFirst = false;
		if ( !string.IsNullOrEmpty( mCaptureData.realBuffKinds ) ){
			isFirst = true;
			kinds.Append( mCaptureData.realBuffKinds );
			ids.Append( mCaptureData.realBuffIds );
			addStatusIds.Append( mCaptureData.realBuffAddStateIds );
			flags.Append( mCaptureData.realBuffFlags );
			maxTurns.Append( mCaptureData.realBuffMaxTurns );
			elapsedTurns.Append( mCaptureData.realBuffElapsedTurns );
		}
		// Parsed once from the original data, so effects the member already carries are skipped.
		// Duplicates inside the pending list were already blocked by AddEffect.
		List<int> memberBuffAddStateIds = StringUtil.ParseNumsArrayStringToIntList( mCaptureData.realBuffAddStateIds );
		AddStateMasterTable asmt = MyDatabase.Instance.GetAddStateMasterTable();
		for ( int i=0; i<mAddEffectList.Count; ++i ){
			BattleEffectMasterData eff = mAddEffectList[i];
			bool isAdd = true;
			foreach ( int buffAddStateId in memberBuffAddStateIds ){
				if ( buffAddStateId == eff.addStateId ){
					isAdd = false;
					break;
				}
			}
			if ( isAdd ){
				if ( isFirst ){
					isFirst = false;
					kinds.Append( Define.PERIOD );
					ids.Append( Define.PERIOD );
					addStatusIds.Append( Define.PERIOD );
					flags.Append( Define.PERIOD );
					maxTurns.Append( Define.PERIOD );
					elapsedTurns.Append( Define.PERIOD );
				}
				// Kind is written as 1 when kindFlg is true and 2 otherwise. The flag is 1 when
				// the add-state master row is a buff. Elapsed turns start at 0.
				kinds.Append( eff.kindFlg ? 1 : 2 );
				ids.Append( eff.id );
				addStatusIds.Append( eff.addStateId );
				flags.Append( asmt.SelectFromPrimaryKey( eff.addStateId ).isBuff ? 1 : 0 );
				maxTurns.Append( eff.effectTrun );
				elapsedTurns.Append( 0 );
				isFirst = true;
			}
		}
		mCaptureData.realBuffKinds = kinds.ToString();
		mCaptureData.realBuffIds = ids.ToString();
		mCaptureData.realBuffAddStateIds = addStatusIds.ToString();
		mCaptureData.realBuffFlags = flags.ToString();
		mCaptureData.realBuffMaxTurns = maxTurns.ToString();
		mCaptureData.realBuffElapsedTurns = elapsedTurns.ToString();
		return mCaptureData;
	}
	
	/// <summary>
	/// Ignores an effect whose addStateId is already queued. Under the balance state, only
	/// add-state ids 8 and 7 are queued.
	/// </summary>
	public void AddEffect( BattleEffectMasterData effect ){
		bool isAdd = true;
		foreach ( BattleEffectMasterData eff in mAddEffectList ){
			if ( eff.addStateId == effect.addStateId ){
				isAdd = false;
				break;
			}
		}
		if ( isAdd ){
			if ( !mIsBalance || effect.addStateId == 8 || effect.addStateId == 7 ){
				mAddEffectList.Add( effect );
			}
		}
	}
}

/// <summary>
/// Acts as the listener for every rest event. Events log text, add exp and items, raise the raid
/// risk, and finish through the callbacks below.
/// </summary>
public class QuestBattleRestController : AbstractBattleSceneController, QuestRestEventListener
{
	
	// 選択したダンジョンのId
	public static int sSelectedDungeonId;

	
	// ログボード
	[SerializeField]
	private GameObject		mLogBoard;
	
	// 次に進むボタン
	[SerializeField]
	private Button			mNextButton;
	
	
	// ログボードコントローラ
	private RestLogBoardController	mLogBoradController;
	
	
	
	
	// 今日会ったメンバー
	private int			mListCnt;
	/// <summary>
	/// Filled in Start in capture-table order. mListCnt is the read cursor over it. mPartyRaceList
	/// holds each listed member's race id in the same order and is passed to the meet-someone
	/// event.
	/// </summary>
	private	List<RestInfo>	mMemberList;
	private	List<int>		mPartyRaceList;
	// 全イベント終了
	private bool		mAllEventFinish;
	
	// 各Lv
	private int			mDangerPerceiveLevel;
	/// <summary>
	/// These party-wide levels come from the living members in Start. Per-member skill levels are
	/// read separately in SelectEvent.
	/// </summary>
	private int			mItemKnowledgeLevel;
	private int			mMysteriousLuckLevel;
	private int			mKnowledgeOfCampLevel;
	private int			mResurrectionLevel;
	private int			mDialogueLevel;
	
	// 経験値
	private int			mGetExp;
	// アイテム
	private List<Treasure>	mTreasureList = new List<Treasure>();
	
	// 初心者ダンジョンかどうか
	private bool		mIsBeginnerDungeon;
	
	// 海上ダンジョンかどうか
	private bool		mIsOnTheSea;
	
	// おまけダンジョンかどうか
	private bool		mIsOmakeDungeon;
	
	// 戻ったか
	private bool		mIsBack = false;
	
	
	
	// 襲撃リスク率
	private int			mRaidPercent = 200;
	
	/// <summary>
	/// Seconds to wait after Start before the first member's event.
	/// </summary>
	private static readonly float START_WAIT		= 1f;
	
	
	
	protected override void Start(){
		base.Start();
		
		Log.I( "QuestBattleRestController#Start" );
		
		int dungeonId = UserData.BattleDungeonId;
		int floorNum = UserData.BattleFloorNum;
		int restableNum = UserData.BattleRestableNum;
		
		MyDatabase md = MyDatabase.Instance;
		DungeonMasterData dungeon = md.GetDungeonMasterTable().SelectFromPrimaryKey( dungeonId );
		// These flags pick the event-rate table in SelectEvent, where the beginner check comes
		// first and wins. mIsOnTheSea is true only for dungeon id 134.
		mIsBeginnerDungeon	= dungeon.kindId == 1;
		mIsOnTheSea			= dungeon.id == 134;
		mIsOmakeDungeon		= dungeon.kindId == 3;
		
		OmakeDungeonBonusCaptureData omakeBonus = null;
		if ( mIsOmakeDungeon ){
			// Row 1 of the bonus table. omakeBonus stays null outside this dungeon kind and is
			// read later only under the same flag, for the HP bonus.
			omakeBonus = md.GetOmakeDungeonBonusCaptureTable().SelectFromPrimaryKey( 1 );
			SetHeaderDungeonNameLabel( TextManager.Get( TextManager.KEY.MENU_SPECIAL_DUNGEON ) );
			SetHeaderRestableLabel( restableNum, dungeon.restNum );
			OmakeDungeonBonusCaptureData bonus = md.GetOmakeDungeonBonusCaptureTable().SelectFromPrimaryKey( 1 );
			// The shown rest maximum adds the bonus rest count scaled by OmakeBonusParam.REST.
			SetHeaderRestableLabel( restableNum, dungeon.restNum + bonus.restNum * OmakeBonusParam.REST );
		}
		else {
			SetHeaderDungeonNameLabel( TextManager.Get( md.GetTextMasterTable().SelectFromPrimaryKey( dungeon.nameId ).define ) );
			SetHeaderRestableLabel( restableNum, dungeon.restNum );
		}
		SetHeaderFloorLabel( floorNum, dungeon.floorNum );
		SetHeaderTurnLabel( 0, 0 );
		
		mLogBoradController = mLogBoard.GetComponent<RestLogBoardController>();
		
		// 次に進むボタン
		mNextButton.transform.FindChild( "Text" ).gameObject.GetComponent<Text>().text = TextManager.Get( TextManager.KEY.LABEL_NEXT );
		// Hidden until finishRest makes it visible.
		mNextButton.onClick.AddListener( OnClickNextButton );
		mNextButton.gameObject.SetActive( false );
		
		// 野営場のBGM再生
		BgmManager.PlayBgm( Define.BGM_REST, false );
		
		// 今のパーティメンバーの中から、今日会ったメンバーリスト作成
		mMemberList = new List<RestInfo>();
		mPartyRaceList = new List<int>();
		List<PartyCaptureData> skillCheckList = new List<PartyCaptureData>();	// スキル保有者チェック用
		PartyCaptureTable pcTbl = md.GetPartyCaptureTable();
		List<BattleStatusCaptureData> allBattleStatList = md.GetBattleStatusCaptureTable().SelectAll();
		foreach ( BattleStatusCaptureData bsc in allBattleStatList ){
			// Only side-0 rows are taken as members.
			if ( bsc.side == 0 ){
				// メンバー
				bool isDismissal = false;
				// Rows that carry add-state id 8 are skipped entirely. They get no rest event, no
				// write-back and no race entry.
				List<int> memberBuffAddStateIds = StringUtil.ParseNumsArrayStringToIntList( bsc.realBuffAddStateIds );
				foreach ( int buffAddStateId in memberBuffAddStateIds ){
					if ( buffAddStateId == 8 ){
						isDismissal = true;
						break;
					}
				}
				if ( isDismissal ) continue;
				
				// パーティキャプチャデータ
				PartyCaptureData pc = pcTbl.SelectFromPrimaryKey( bsc.id );
				
				// スキルチェックのリストに入れる
				if ( !pc.deadFlg ){
					skillCheckList.Add( pc );
				}
				
				// 回復リストに入れる
				int hp = StatusUtil.GetDefaultStatusOnlyHp( pc ).hp;
				if ( mIsOmakeDungeon ){
					hp += omakeBonus.hp * OmakeBonusParam.STATUS * 2;
				}
				mMemberList.Add( new RestInfo( bsc, hp ) );
				
				// 種族リストに入れる
				mPartyRaceList.Add( pc.raceId );
			}
		}
		Log.I( "QuestBattleRestController#Start skillCheckList.Count=" + skillCheckList.Count );
		Log.I( "QuestBattleRestController#Start mMemberList.Count=" + mMemberList.Count );
		Log.I( "QuestBattleRestController#Start mPartyRaceList.Count=" + mPartyRaceList.Count );
		
		// スキルレベル見る
		List<Dictionary<int, int>> passiveSkillPairList = StatusUtil.GetPassiveSkillPairListFromPartyCaptureList( skillCheckList );
		// Party-wide levels for the given passive skill ids, computed from the living members'
		// skill pairs.
		mDangerPerceiveLevel	= StatusUtil.GetPassiveSkillLevelFromPassiveSkillPairList( passiveSkillPairList, 1136 );
		mItemKnowledgeLevel		= StatusUtil.GetPassiveSkillLevelFromPassiveSkillPairList( passiveSkillPairList, 1138 );
		mMysteriousLuckLevel	= StatusUtil.GetPassiveSkillLevelFromPassiveSkillPairList( passiveSkillPairList, 1142 );
		mKnowledgeOfCampLevel	= StatusUtil.GetPassiveSkillLevelFromPassiveSkillPairList( passiveSkillPairList, 1143 );
		mResurrectionLevel		= StatusUtil.GetPassiveSkillLevelFromPassiveSkillPairList( passiveSkillPairList, 1144 );
		mDialogueLevel			= StatusUtil.GetPassiveSkillLevelFromPassiveSkillPairList( passiveSkillPairList, 2001 );
		Log.I( "QuestBattleRestController#Start mDangerPerceiveLevel="+mDangerPerceiveLevel+", mItemKnowledgeLevel="+mItemKnowledgeLevel+", mMisteriousLuckLevel="+mMysteriousLuckLevel+", mKnowledgeOfCampLevel="+mKnowledgeOfCampLevel+", mResurrectionLevel="+mResurrectionLevel+", mDialogueLevel="+mDialogueLevel );
		

		mAllEventFinish = false;
		
		// Starts the chain after a delay. Each later member is started from OnFinishEvent rather
		// than a loop.
		PostDeley( () =>{
			SelectEvent( GetNextMember() );
		}, START_WAIT );
	}

	/// <summary>
	/// Hands out members in list order and advances the cursor. It returns null once the list is
	/// used up. The cursor is never reset, so each member is visited once.
	/// </summary>
	private RestInfo GetNextMember(){
		if ( mListCnt < mMemberList.Count ) {
			RestInfo temp = mMemberList[ mListCnt ];
			mListCnt++;
			return temp;
		}
		else {
			return null;
		}
	}

	private void SelectEvent( RestInfo info ){
		PartyCaptureData pc = MyDatabase.Instance.GetPartyCaptureTable().SelectFromPrimaryKey( info.GetId() );
		Log.I( "QuestBattleRestController#SelectEvent member=" + pc.name );
		
		// A member at 0 HP skips the random table and gets the resurrection event at the
		// party-wide resurrection level.
		if ( 1 <= info.GetRealHp() ){

			// スキルレベル見る
			Dictionary<int, int> passiveSkillIdPairs = StatusUtil.GetPassiveSkillIds( pc );
			int lockBreakLevel			= StatusUtil.GetPassiveSkillLevelFromPassiveSkillIdList( passiveSkillIdPairs, 1134 );	//「TA-4185：パッシブスキル：不用意」Id=1134
			int unlockLevel				= StatusUtil.GetPassiveSkillLevelFromPassiveSkillIdList( passiveSkillIdPairs, 1135 );	//「TA-4184：パッシブスキル：ロック解除」Id=1135
			int dangerPerceiveLevel		= StatusUtil.GetPassiveSkillLevelFromPassiveSkillIdList( passiveSkillIdPairs, 1136 );	//「TA-4222：パッシブスキル：危機感知」Id=1136
			int sixSenseLevel			= StatusUtil.GetPassiveSkillLevelFromPassiveSkillIdList( passiveSkillIdPairs, 1140 );	//「TA-4181：パッシブスキル：六感」Id=1140
			int goodLucklevel			= StatusUtil.GetPassiveSkillLevelFromPassiveSkillIdList( passiveSkillIdPairs, 1141 );	//「TA-4180：パッシブスキル：強運」Id=1141
			bool isBalance				= StatusUtil.GetPassiveSkillLevelFromPassiveSkillIdList( passiveSkillIdPairs, 4078 ) > 0;//「TA-5785：パッシブスキル：器用貧乏」Id=4078
			info.SetState( isBalance );
			Log.I( "QuestBattleRestController#SelectEvent lockBreakLevel="+lockBreakLevel+", unlockLevel="+unlockLevel+", dangerPerceiveLevel="+dangerPerceiveLevel+", sixSenseLevel="+sixSenseLevel+", goodLucklevel="+goodLucklevel+", isBalance="+isBalance );

			// 各イベントの確率
			int dropItemPer		= 12 + goodLucklevel * 2;
			int niceIdeaPer		= 11;
			int somethingFallPer= 10;
			int meetSomeonePer	= 7;
			int findStairsPer	= 9 + sixSenseLevel;
			int findTreasureBoxPer	= 7 + sixSenseLevel;
			int findDoorPer		= 5 + sixSenseLevel;
			if ( mIsBeginnerDungeon ){
				// 初心者ダンジョンの場合は、発見(探し物)と、誰かと会うが出なくなる
				dropItemPer			= 0;
				// In a beginner dungeon only the nice-idea event can occur, at double weight (22).
				niceIdeaPer			= 11 * 2;
				somethingFallPer	= 0;
				meetSomeonePer		= 0;
				findStairsPer		= 0;
				findTreasureBoxPer	= 0;
				findDoorPer			= 0;
			}
			else if ( mIsOnTheSea ){
				// 海上ダンジョンの場合は、誰かと会うと発見系が出なくなる
				meetSomeonePer		= 0;
				findStairsPer		= 0;
				findTreasureBoxPer	= 0;
				findDoorPer			= 0;
			}
			else if ( mIsOmakeDungeon ){
				// おまけダンジョンの場合は、何も起きない
				dropItemPer			= 0;
				niceIdeaPer			= 0;
				somethingFallPer	= 0;
				meetSomeonePer		= 0;
				findStairsPer		= 0;
				findTreasureBoxPer	= 0;
				findDoorPer			= 0;
			}
			Log.I( "QuestBattleRestController#SelectEvent dropItemPer="+dropItemPer+", niceIdeaPer="+niceIdeaPer+", somethingFallPer="+somethingFallPer+", meetSomeonePer="+meetSomeonePer+", findStairsPer="+findStairsPer+", findTreasureBoxPer="+findTreasureBoxPer+", findDoorPer="+findDoorPer );


			int[] rate = {
				dropItemPer,		//アイテム拾う
				niceIdeaPer,		//名案思いつく
				somethingFallPer,	//何か落ちていった
				meetSomeonePer,		//誰かと会う
				findStairsPer,		//階段を見つける
				findTreasureBoxPer,	//宝箱を見つける
				findDoorPer			//扉を見つける
			};
			
			// 数
			int num = MyRandom.Get();
			int loop = 0;
			
			// セレクト
			int selected = -1;
			// Walks the running totals until num falls below one. With default weights, num 25
			// passes 12 and 23 and stops below 33, which selects index 2. For non-negative num,
			// zero-weight entries are never chosen. If num is at or above the total, selected
			// stays -1 and the normal event runs.
			for ( int i = 0; i < rate.Length; i++  ){
				loop += rate[i];
				if ( num < loop ){
					selected = i;
					break;
				}
			}
			
			Log.I( "QuestBattleRestController#SelectEvent num=" + num + ", selected=" + selected );

			AbstractQuestRestEvent eve;
			switch ( selected ){
				case 0:	eve = new QuestRestEventDropItem( sSelectedDungeonId, mItemKnowledgeLevel, goodLucklevel ); break;									//アイテムを手に入れる
				case 1:	eve = new QuestRestEventNiceIdea( sSelectedDungeonId ); break;															//良いことを思いつく
				case 2:	eve = new QuestRestEventSomethingFall( sSelectedDungeonId ); break;														//何かが落ちてきた
				case 3:	eve = new QuestRestEventMeetSomeone( sSelectedDungeonId, mItemKnowledgeLevel, goodLucklevel,  mDialogueLevel, mMysteriousLuckLevel, mPartyRaceList  ); break;	//誰かに会う
				case 4:	eve = new QuestRestEventFindStairs( sSelectedDungeonId, mItemKnowledgeLevel, goodLucklevel, dangerPerceiveLevel ); break;	//階段を見つける
				case 5:	eve = new QuestRestEventFindTreasureBox( sSelectedDungeonId, mItemKnowledgeLevel, goodLucklevel, dangerPerceiveLevel, lockBreakLevel, unlockLevel );	break;	//宝箱を見つける
				case 6:	eve = new QuestRestEventFindDoor( sSelectedDungeonId, mItemKnowledgeLevel, goodLucklevel, dangerPerceiveLevel, lockBreakLevel, unlockLevel );	break;	//扉を見つける
				default:eve = new QuestRestEventNormal();break; //通常
			}
			// The listener is set before the coroutine starts so that every callback, including
			// OnFinishEvent, reaches this controller.
			eve.SetEventListner( this );
			eve.StartCoroutine( this, info );
		}
		else {
			Log.I( "isDead mResurrectionLevel=" + mResurrectionLevel );
			QuestRestEventResurrection eventResurrection = new QuestRestEventResurrection( mResurrectionLevel );
			eventResurrection.SetEventListner( this );
			eventResurrection.StartCoroutine( this, info );
		}
		
		
	}
	
	/// <summary>
	/// mIsBack makes only the first click sound the button and start the fade back a level.
	/// </summary>
	private void OnClickNextButton(){
		if ( !mIsBack ){
			Log.I( "QuestBattleRestController#OnClickNextButton" );
			mIsBack = true;
			BgmManager.PlaySound( Define.SOUND_BUTTON );
			FadeManager.Instance.BackLevel( 1f );
		}
	}
	
	
	
	
	// QuestRestEventListener
	
	public GameObject GetBackground(){ return mBackground; }
	
	// それぞれのリアクション
	public void OnPutLog( string text ){
		mLogBoradController.AddLog( text );
	}
	public void OnAddExp( int exp ){
		// Exp is added up across all events and committed to UserData only in finishRest.
		mGetExp += exp;
	}
	public void OnAddItem( int itemId, int level ){
		mTreasureList.Add( new Treasure( itemId, level ) );
	}
	public void OnRaidRiskUp(){
		// Each call adds 50 to the starting value of 200. The total is handed to the raid
		// judgement event.
		mRaidPercent += 50;
	}
	
	// 各イベント終了
	public void OnFinishEvent( RestInfo info ){
		Log.I( "QuestBattleRestController#OnFinishEvent" );
		RestInfo nextMember = GetNextMember();
		if ( nextMember != null ) {
			// 次がいる場合
			// 次のイベントに移行
			SelectEvent( nextMember );
		}
		else if ( !mAllEventFinish ) {
			// 次がいない場合の最初の1回
			mAllEventFinish = true;
			
			// 死亡リスク演出
			if ( mIsBeginnerDungeon ){
				// Beginner dungeons force the raid chance to zero, whatever risk the events
				// raised.
				mRaidPercent = 0;
			}
			QuestRestEventJudgeOfRaid eve = new QuestRestEventJudgeOfRaid( mRaidPercent, mKnowledgeOfCampLevel, mDangerPerceiveLevel );
			eve.SetEventListner( this );
			// The judgement receives the whole member list. Its finish calls OnFinishEvent again
			// and lands in the final branch.
			eve.StartCoroutine( this, mMemberList );
		}
		else {
			// 二周目
			// 全イベント終了の2度目＝キリの良い終了地点

			finishRest();
		}
		
	}
	
	/// <summary>
	/// Commits the rest results: exp and item strings into UserData, then each member's HP and buff
	/// changes into the battle status table.
	/// </summary>
	private void finishRest(){
		if ( Define.DEBUG ){
			Log.I( "===== finishRest start =====" );
			Log.I( "before" );
			Log.I( "UserData.BattleGetExp="+UserData.BattleGetExp );
			Log.I( "UserData.BattleGetItemIds="+UserData.BattleGetItemIds );
			Log.I( "UserData.BattleGetItemLevels="+UserData.BattleGetItemLevels );
		}
		
		// データの書き換え
		
		// 経験値
		UserData.BattleGetExp += mGetExp;
		// アイテムゲットリスト
		StringBuilder itemIds = new StringBuilder();
		StringBuilder itemLevels = new StringBuilder();
		// 拾って帰還したアイテム
		if ( !string.IsNullOrEmpty( UserData.BattleGetItemIds ) ){
			itemIds.Append( UserData.BattleGetItemIds );
			itemLevels.Append( UserData.BattleGetItemLevels );
			if ( 0 < mTreasureList.Count ){
				itemIds.Append( Define.PERIOD );
				itemLevels.Append( Define.PERIOD );
			}
		}
		// 拾ったアイテム
		for ( int i=0; i<mTreasureList.Count; ++i ){
			Treasure treasure = mTreasureList[i];
			itemIds.Append( (int)treasure.itemId );
			itemLevels.Append( (int)treasure.level );
			if ( i < mTreasureList.Count - 1 ){
				itemIds.Append( Define.PERIOD );
				itemLevels.Append( Define.PERIOD );
			}
		}
		UserData.BattleGetItemIds = itemIds.ToString();
		UserData.BattleGetItemLevels = itemLevels.ToString();

		// UserData is saved before the capture rows are updated.
		UserData.Save();
		if ( Define.DEBUG ){
			Log.I( "after" );
			Log.I( "UserData.BattleGetExp="+UserData.BattleGetExp );
			Log.I( "UserData.BattleGetItemIds="+UserData.BattleGetItemIds );
			Log.I( "UserData.BattleGetItemLevels="+UserData.BattleGetItemLevels );
			Log.I( "===== finishRest  end  =====" );
		}
		
		// キャプチャデータも戻す
		BattleStatusCaptureTable bscT = MyDatabase.Instance.GetBattleStatusCaptureTable();
		foreach ( RestInfo info in mMemberList ){
			// GetDataAfterEvent is applied here exactly once per member, because finishRest runs
			// only once, after mAllEventFinish is set.
			bscT.Update( info.GetDataAfterEvent() );
		}
		
		
		
		//次へボタンの表示
		mNextButton.gameObject.SetActive( true );
	}
}
