/*
 * Gathers what one combatant needs to enter battle: display data, base status, weapon kinds,
 * active and passive skills, saved buffs and the live battle capture. Four constructors fill it
 * from different sources: a saved battle capture, a player party member, an enemy master row at a
 * position, and a party member shown on the enemy side together with its equipment. Skill ids and
 * skill levels are kept as parallel lists, so the entries at the same index belong together.
 * StatusManagerBuilder reads the getters to create battle status managers, and GetRealStatus
 * merges the base status with the hp held in mRealStatusCapture.
 */
using UnityEngine;
using System.Collections.Generic;



/// <summary>
/// Serializable record of one equipment slot. The party-as-enemy constructor fills it, and an empty
/// slot gets master id 0, level 0 and empty enchant strings.
/// </summary>
[System.Serializable]
public class EquipItemInfo
{
	public int mMasterId = 0;
	public int mLevel = 0;

	/// <summary>
	/// Enchant ids and levels are kept as the raw strings from the item capture row and are not
	/// parsed here.
	/// </summary>
	public string mEnchantIds;
	public string mEnchantLevels;

	public EquipItemInfo(){}
	
	public void DebugPrint()
	{
		Debug.Log( "mMasterId=" + mMasterId + ", mLevel=" + mLevel + ", mEnchantIds="+mEnchantIds+", mEnchantLevels="+mEnchantLevels );
	}
}

[System.Serializable]
 public class StatusManagerBuildSet
{
	/// <summary>
	/// Rebuilds a combatant from a saved battle capture. Active skills and buffs always come from
	/// the capture. The rest depends on side: 0 reads the party capture table, 1 reads the enemy
	/// master, and any other value copies from the received PvDataStruct entry at the same
	/// realPositionId.
	/// </summary>
	public StatusManagerBuildSet(BattleStatusCaptureData captureData)
	{
		mRealStatusCapture = captureData;
		mActiveSkillIds = StatusUtil.ParseIdsTextToInt( captureData.activeSkillIds );
		mActiveSkillLevels = StatusUtil.ParseIdsTextToInt( captureData.activeSkillLevels );

		// Buff lists are restored before the side branch, so every side gets them.
		RestoreBuffList( captureData );

		MyDatabase myDb = MyDatabase.Instance ;

		if( captureData.side == 0 )
		{//party
			PartyCaptureData partyCapture = myDb.GetPartyCaptureTable().SelectFromPrimaryKey( captureData.id );
			mName = partyCapture.name;
			mSexId = partyCapture.sexId;
			mLevel = partyCapture.level;
			mSp = partyCapture.soulPoint;
			mRaceId = partyCapture.raceId;
			mJobId = partyCapture.jobId;
			mImageId = partyCapture.id;;

			//装備アイテムからアイテム種別を取得
			ItemMasterTable itemMasterTable = myDb.GetItemMasterTable();
			ItemCaptureTable itemCaptureTable = myDb.GetItemCaptureTable();
			// Slot 0 of mWeaponItemKindFlgs gets the weapon's item kind and slot 1 the shield's. A
			// slot with nothing equipped keeps the 0 from the field initializer.
			int[] equipIds = new int[]{ (int)MyLib.Define.EquipId.WEAPON ,(int)MyLib.Define.EquipId.SHIELD };
			for( int index = 0 ; index < equipIds.Length ; index ++ )
			{
				ItemCaptureData itemCapture = itemCaptureTable.SelectFromEquipmentIds( partyCapture.id, equipIds[ index ] );
				if( itemCapture != null ) {
					mWeaponItemKindFlgs[ index ] = itemMasterTable.SelectFromPrimaryKey( itemCapture.itemId ).itemKindFlg;
				}
			}

			Dictionary<int,int> passiveSkillIdDict = StatusUtil.GetPassiveSkillIds( partyCapture );
			mOrgStatus = StatusUtil.GetDefaultStatus( partyCapture, passiveSkillIdDict );

			//save order
			mPassiveSkillIds = new List< int >();
			mPassiveSkillLevels = new List< int >();
			// The dictionary is unrolled into two parallel lists so that each id stays paired with
			// its level at the same index. The order is the dictionary's enumeration order.
			foreach( KeyValuePair<int,int> pair in passiveSkillIdDict )
			{
				mPassiveSkillIds.Add( pair.Key );
				mPassiveSkillLevels.Add( pair.Value );
			}
		}
		else if( captureData.side == 1 )
		{//battle enemy
			EnemyMasterData status = myDb.GetEnemyMasterTable().SelectFromPrimaryKey( captureData.id );
			mName = MyLib.TextManager.Get( myDb.GetTextMasterTable().SelectFromPrimaryKey( status.nameId ).define );
			mRaceId = status.raceId;
			mJobId = status.jobId;
			mImageId = status.iconId;
			// Sex, level and soul point are not read from the enemy master and are marked -1.
			mSexId = -1;
			mLevel = -1;
			mSp = -1;

			mOrgStatus = new Status();
			mOrgStatus.Copy( status );

			//passive skill
			mPassiveSkillIds = StatusUtil.ParseIdsTextToInt( status.passiveSkillIds );
			mPassiveSkillLevels = StatusUtil.ParseIdsTextToInt( status.passiveSkillLevels );
		}
		else
		{
			// Matching depends on mRealStatusCapture, which is assigned at the top of the
			// constructor. The skill lists and the weapon flag array become the same objects as
			// the matched entry's and are not duplicated. If no entry matches, these fields keep
			// their initializers or their default values.
			PvDataStruct pvData = DataSerializer.GetData<PvDataStruct>( MyLib.Define.FILE_NAME_OF_RECV_PVDATA );

			foreach( StatusManagerBuildSet setData in pvData.mBuildSet)
			{
				if( mRealStatusCapture.realPositionId == setData.mRealStatusCapture.realPositionId )
				{
					mName = setData.mName;
					mSexId = setData.mSexId;
					mLevel = setData.mLevel;
					mSp = setData.mSp;
					mRaceId = setData.mRaceId;
					mJobId = setData.mJobId;
					mImageId = setData.mImageId;
					mWeaponItemKindFlgs = setData.mWeaponItemKindFlgs;
					mOrgStatus = setData.mOrgStatus;
					mPassiveSkillIds = setData.mPassiveSkillIds;
					mPassiveSkillLevels = setData.mPassiveSkillLevels;

					break;
				}
			}
		}
	}

	/// <summary>
	/// Builds a player party member from its capture row. It creates a fresh battle capture with
	/// realHp equal to the base status hp, and the original and current positions both set to the
	/// party position.
	/// </summary>
	public StatusManagerBuildSet(PartyCaptureData partyCapture)
	{
		mName = partyCapture.name;
		mSexId = partyCapture.sexId;
		mLevel = partyCapture.level;
		mSp = partyCapture.soulPoint;
		mRaceId = partyCapture.raceId;
		mJobId = partyCapture.jobId;
		mImageId = partyCapture.id;;

		MyDatabase myDb = MyDatabase.Instance;

		//装備アイテムからアイテム種別を取得
		ItemMasterTable itemMasterTable = myDb.GetItemMasterTable();
		ItemCaptureTable itemCaptureTable = myDb.GetItemCaptureTable();
		int[] equipIds = new int[]{ (int)MyLib.Define.EquipId.WEAPON ,(int)MyLib.Define.EquipId.SHIELD };
		for( int index = 0 ; index < equipIds.Length ; index ++ )
		{
			ItemCaptureData itemCapture = itemCaptureTable.SelectFromEquipmentIds( partyCapture.id, equipIds[ index ] );
			if( itemCapture != null ) {
				mWeaponItemKindFlgs[ index ] = itemMasterTable.SelectFromPrimaryKey( itemCapture.itemId ).itemKindFlg;
			}
		}

		Dictionary<int,int> passiveSkillIdDict = StatusUtil.GetPassiveSkillIds( partyCapture );
		mOrgStatus = StatusUtil.GetDefaultStatus( partyCapture, passiveSkillIdDict );

		mRealStatusCapture = new BattleStatusCaptureData();
		mRealStatusCapture.realHp = mOrgStatus.hp;
		mRealStatusCapture.id = partyCapture.id;
		mRealStatusCapture.side = (int)POWER_SIDE.PLAYER;
		mRealStatusCapture.orgPositionId = partyCapture.positionId;
		mRealStatusCapture.realPositionId = partyCapture.positionId;

		SkillLearnableJobMasterTable jobSkillTable = myDb.GetSkillLearnableJobMasterTable();
		SkillLearnableRaceMasterTable raceSkillTable = myDb.GetSkillLearnableRaceMasterTable();
		Dictionary< int, int > itemSkill = null;

		//分類(AC or PS)ではなく、所得場所でスキルを習得
		mActiveSkillIds = StatusUtil.ParseIdsTextToInt( partyCapture.activeSkillIds );
		mActiveSkillLevels = new List<int>();

		foreach( int trainActiveSkillId in mActiveSkillIds )
		{
			bool isGet = false;
			List<SkillMasterDataWithLevel> tmpSkillList = jobSkillTable.SelectAllActiveSkillFromJobId( partyCapture.jobId );

			foreach( SkillMasterDataWithLevel jobSkill in tmpSkillList )
			{
				if( jobSkill.id == trainActiveSkillId )
				{
					mActiveSkillLevels.Add( jobSkill.level );
					isGet = true;
					break;
				}
			}

			if( !isGet ) {
				tmpSkillList = raceSkillTable.SelectAllActiveSkillFromRaceId( partyCapture.raceId );
				foreach( SkillMasterDataWithLevel raceSkill in tmpSkillList )
				{
					if( raceSkill.id == trainActiveSkillId )
					{
						mActiveSkillLevels.Add( raceSkill.level );
						isGet = true;
						break;
					}
				}
			}

			if( !isGet ) {
				// The item skill dictionary is built at most once, and only when some skill is in
				// neither the job list nor the race list. If the id is missing from it too, the
				// indexer throws KeyNotFoundException.
				if( itemSkill == null ) {
					itemSkill = GetItemActiveSkillIdAndLevelDict( partyCapture.id );
				}

				mActiveSkillLevels.Add( itemSkill[ trainActiveSkillId ] );
			}
		}

		//passive skill
		mPassiveSkillIds = new List< int >();
		mPassiveSkillLevels = new List< int >();
		foreach( KeyValuePair<int,int> pair in passiveSkillIdDict )
		{
			mPassiveSkillIds.Add( pair.Key );
			mPassiveSkillLevels.Add( pair.Value );
		}
	}

	/// <summary>
	/// Builds an enemy from its master row at the given position, with realHp equal to the master
	/// status hp. All four skill lists are parsed from the master's id and level strings.
	/// </summary>
	public StatusManagerBuildSet(int positionId, EnemyMasterData status)
	{
		MyDatabase myDb = MyDatabase.Instance;
		mName = MyLib.TextManager.Get( myDb.GetTextMasterTable().SelectFromPrimaryKey( status.nameId ).define );
		mRaceId = status.raceId;
		mJobId = status.jobId;
		mImageId = status.iconId;
		mSexId = -1;
		mLevel = -1;
		mSp = -1;

		mOrgStatus = new Status();
		mOrgStatus.Copy( status );

		mRealStatusCapture = new BattleStatusCaptureData();
		mRealStatusCapture.realHp = mOrgStatus.hp;
		mRealStatusCapture.id = status.id;
		mRealStatusCapture.side = (int)POWER_SIDE.ENEMY;
		mRealStatusCapture.orgPositionId = positionId;
		mRealStatusCapture.realPositionId = positionId;

		//active skill
		mActiveSkillIds = StatusUtil.ParseIdsTextToInt( status.activeSkillIds );
		mActiveSkillLevels = StatusUtil.ParseIdsTextToInt( status.activeSkillLevels );

		//passive skill
		mPassiveSkillIds = StatusUtil.ParseIdsTextToInt( status.passiveSkillIds );
		mPassiveSkillLevels = StatusUtil.ParseIdsTextToInt( status.passiveSkillLevels );
	}

	/// <summary>
	/// Builds a party member shown on the enemy side. The party constructor runs first, and then
	/// this constructor overrides the image id and side and fills the equipment list.
	/// </summary>
	public StatusManagerBuildSet( PartyCaptureData partyCapture, int dummy ) : this( partyCapture )
	{
		// Race id 3 with sex id 1 gives image id 31.
		mImageId = GetRaceId() * 10 + GetSexId();

		mRealStatusCapture.side = (int)POWER_SIDE.PLAYER_ENEMY;

		MyDatabase myDb = MyDatabase.Instance;
		ItemMasterTable itemMasterTable = myDb.GetItemMasterTable();
		ItemCaptureTable itemCaptureTable = myDb.GetItemCaptureTable();
		// The slots are read in the fixed order weapon, shield, head, body, accessory, so
		// mEquipItemInfos ends with five entries and each slot's index follows that order.
		int[] equipIds = new int[]{ 
			(int)MyLib.Define.EquipId.WEAPON ,
			(int)MyLib.Define.EquipId.SHIELD ,
			(int)MyLib.Define.EquipId.HEAD ,
			(int)MyLib.Define.EquipId.BODY ,
			(int)MyLib.Define.EquipId.ASSESSORIE
		};
		
		// This is the only constructor that fills mEquipItemInfos. The others leave it as an empty
		// list.
		for( int index = 0 ; index < equipIds.Length ; index ++ )
		{
			ItemCaptureData itemCapture = itemCaptureTable.SelectFromEquipmentIds( partyCapture.id, equipIds[ index ] );
			int itemId = 0;
			int itemLevel = 0;
			string enchantIds = string.Empty;
			string enchantLevels = string.Empty;

			if( itemCapture != null ) {
				itemId = itemCapture.itemId;
				itemLevel = itemCapture.level;
				enchantIds = itemCapture.enchantIds;
				enchantLevels = itemCapture.enchantLevels;
			}

			mEquipItemInfos.Add(
				new EquipItemInfo()
				{
					mMasterId = itemId,
					mLevel = itemLevel,
					mEnchantIds = enchantIds,
					mEnchantLevels = enchantLevels
				}
			);
		}
	}

	/// <summary>
	/// The skill loops index the level list by the id list's count, so each id is logged with the
	/// level at the same index. Every value is followed by ", ".
	/// </summary>
	public void DebugPrint()
	{
		Debug.Log( "StatusManagerBuildSet DebugPrint start" );

		Debug.Log( "=== Base info ===" );
		Debug.Log( "mName=" + mName + ", mSexId=" + mSexId + ", mLevel=" + mLevel + ", mSp=" + mSp + ", mRaceId=" + mRaceId + ", mJobId=" + mJobId + ", mImageId=" + mImageId
		          + ", mWeaponItemKindFlgs[0]=" + mWeaponItemKindFlgs[0] + ", mWeaponItemKindFlgs[1]=" + mWeaponItemKindFlgs[1] );

		Debug.Log( "=== mActiveSkillIds ===" );
		string idsText = string.Empty;
		string levelsText = string.Empty;
		for( int i = 0 ; i < mActiveSkillIds.Count ; i ++ )
		{
			idsText += mActiveSkillIds[i];
			levelsText += mActiveSkillLevels[i];
			idsText += ", ";
			levelsText += ", ";
		}
		Debug.Log( idsText );
		Debug.Log( "=== mActiveSkillLevels ===" );
		Debug.Log( levelsText );

		Debug.Log( "=== mPassiveSkillIds ===" );
		idsText = string.Empty;
		levelsText = string.Empty;
		for( int i = 0 ; i < mPassiveSkillIds.Count ; i ++ )
		{
			idsText += mPassiveSkillIds[i];
			levelsText += mPassiveSkillLevels[i];
			idsText += ", ";
			levelsText += ", ";
		}
		Debug.Log( idsText );
		Debug.Log( "=== mPassiveSkillLevels ===" );
		Debug.Log( levelsText );

		Debug.Log( "=== mActiveBuffs ===" );
		foreach( Buff data in mActiveBuffs )
		{
			data.DebugPrint();
		}

		Debug.Log( "=== mPassiveBuffs ===" );
		foreach( Buff data in mPassiveBuffs )
		{
			data.DebugPrint();
		}

		Debug.Log( "=== mRealStatusCapture ===" );
		mRealStatusCapture.DebugPrint();
		Debug.Log( "=== mOrgStatus ===" );
		mOrgStatus.DebugPrint();

		Debug.Log( "=== mEquipItemInfos ===" );
		// Any exception while printing equipment is caught here, so the end marker is still
		// logged.
		try{
			foreach( EquipItemInfo data in mEquipItemInfos )
			{
				data.DebugPrint();
			}
		}
		catch{}
		Debug.Log( "StatusManagerBuildSet DebugPrint end" );
	}

	//Bufリスト復元
	private void RestoreBuffList( BattleStatusCaptureData data )
	{
		// The six capture strings are parallel lists, and entry i of each describes one buff. The
		// loop runs over the kinds list, so the other five must have at least as many entries.
		// NONE entries are skipped. A flag of 1 means true and any other number means false. A
		// buff of any kind other than passive or active is built but not kept.
		List<int> buffKinds = MyLib.StringUtil.ParseNumsArrayStringToIntList( data.realBuffKinds );
		List<int> buffIds = MyLib.StringUtil.ParseNumsArrayStringToIntList( data.realBuffIds );
		List<int> addStateIds = MyLib.StringUtil.ParseNumsArrayStringToIntList( data.realBuffAddStateIds );
		List<int> flgs = MyLib.StringUtil.ParseNumsArrayStringToIntList( data.realBuffFlags );
		List<int> maxTurns = MyLib.StringUtil.ParseNumsArrayStringToIntList( data.realBuffMaxTurns );
		List<int> elapsedTurns = MyLib.StringUtil.ParseNumsArrayStringToIntList( data.realBuffElapsedTurns );

		for( int i = 0 ; i < buffKinds.Count; i ++ )
		{
			int buffKind = buffKinds[i];

			if( buffKind == (int)BuffKind.NONE ) {
				continue;
			}

			Buff tempBuff = new Buff( buffIds[i], addStateIds[i], ( flgs[i] == 1 ) ? true : false, maxTurns[i], elapsedTurns[i] );
			if( buffKind == (int)BuffKind.PASSIVE_BUFF )
			{
				mPassiveBuffs.Add( tempBuff );
			}
			else if( buffKind == (int)BuffKind.ACTIVE_BUFF )
			{
				mActiveBuffs.Add( tempBuff );
			}
		}
	}

	//装備したアイテムからスキルを取得
	private Dictionary< int, int > GetItemActiveSkillIdAndLevelDict( int partyCaptureId ) {
		
		// Collects active skills from every item the party member has equipped. Each item holds
		// period-separated id and level strings, which are read pairwise by index, and ids at or
		// below the invalid primary id are skipped. When several items give the same skill, the
		// highest level wins: levels 2 and 5 for one id give 5. int.Parse throws on any
		// non-numeric piece.
		MyDatabase myDb = MyDatabase.Instance;
		Dictionary< int, int > result = new Dictionary< int, int >();

		List<ItemCaptureDataWithSpec> itemCaptures = myDb.GetItemCaptureTable().SelectFromEquipmentIdWithSpec( partyCaptureId );

		foreach( ItemCaptureDataWithSpec itemCapture in itemCaptures )
		{
			string[] idTexts = itemCapture.activeSkillIds.Split( MyLib.Define.CHAR_PERIOD );
			string[] levelTexts = itemCapture.activeSkillLevels.Split( MyLib.Define.CHAR_PERIOD );

			for( int index = 0 ; index < idTexts.Length ; index ++ )
			{
				int skillId = int.Parse( idTexts[ index ] );
				if( skillId <= DbDefine.DB_INVALID_PRIMARY_ID ) {
					continue;
				}

				int skillLevel = int.Parse( levelTexts[ index ] );

				if( result.ContainsKey( skillId ) ) {
					//より大きいものを保持
					if( result[ skillId ] < skillLevel ) {
						result[ skillId ] = skillLevel;
					}
				}else {
					result.Add( skillId, skillLevel );
				}
			}
		}

		return result;
	}

	//party表示用
	public int GetId() {		return mRealStatusCapture.id;	}
	public string GetName() {	return mName;									}
	public int GetSexId() {	return mSexId;									}
	public int GetLevel() {	return mLevel;									}
	public int GetSp() {	return mSp;									}
	public int GetRaceId() {	return mRaceId;									}
	public int GetJobId() {	return mJobId;									}

	//戦闘箇所で使用
	public int[] GetWeaponItemKindFlgs() { return mWeaponItemKindFlgs; }
	public POWER_SIDE GetSide() { return (POWER_SIDE)mRealStatusCapture.side; }

	public int GetOrgPositionId() { return mRealStatusCapture.orgPositionId; }

	/// <summary>
	/// Only this setter checks mRealStatusCapture for null. The getters read it directly.
	/// </summary>
	public void SetRealPositionId( int posId ) { 
		if( mRealStatusCapture!=null ) mRealStatusCapture.realPositionId = posId;
	}

	public int GetRealPositionId() {	return mRealStatusCapture.realPositionId; }

	public Status GetOrgStatus() { return mOrgStatus; }
	/// <summary>
	/// Returns a new Status filled from the original status with hp replaced by realHp. The current
	/// hp therefore comes from the battle capture, while every other value is the base one.
	/// </summary>
	public Status GetRealStatus() { 
		Status currentStatus = new Status();
		currentStatus.Copy( GetOrgStatus() );
		currentStatus.hp = mRealStatusCapture.realHp;
		return currentStatus;
	}

	public List<Buff> GetPassiveBuffs() {	return mPassiveBuffs;	}
	public List<Buff> GetActiveBuffs() {	return mActiveBuffs;	}
	public List<int> GetActiveSkillIds() {	return mActiveSkillIds;	}
	public List<int> GetActiveSkillLevels() {	return mActiveSkillLevels;	}
	public List<int> GetPassiveSkillds() {	return mPassiveSkillIds;	}
	public List<int> GetPassiveSkillLevels() {	return mPassiveSkillLevels;	}
	public int GetImageId() {	return mImageId;	}

	public List<EquipItemInfo> GetEquipItemInfos() { return mEquipItemInfos; }

	/// <summary>
	/// Holds the live battle values: id, side, original and current position, current hp, and the
	/// buff strings read on restore. Every constructor assigns it.
	/// </summary>
	public BattleStatusCaptureData mRealStatusCapture;//save

	//表示用
	string mName;
	int mSexId;
	int mLevel;
	int mSp;
	int mRaceId;
	int mJobId;
	Status mOrgStatus;
	int mImageId = 0;
	
	//buff
	List<Buff> mPassiveBuffs = new List<Buff>();
	List< Buff > mActiveBuffs = new List< Buff >();
	
	//武器カテゴリ（キャラクター）
	int[] mWeaponItemKindFlgs = new int[ 2 ];
	
	//skill(アクティブ)
	List<int> mActiveSkillIds;
	List<int> mActiveSkillLevels;
	
	//skill(パッシブ)
	List< int > mPassiveSkillIds;
	List< int > mPassiveSkillLevels;

	//装備品（Status画面編集用）
	List< EquipItemInfo > mEquipItemInfos = new List< EquipItemInfo>();
	
}
