/// <summary>
/// Reads and writes the SkillSpecMaster table, with two caches in front of its lookups:
/// mPrimaryDictionary by row id and mSkillIdAndLevelDictionary by a key built from skill id and
/// level. Both lookups follow one pattern. On a hit they return a DeepCopy of the cached row; on a
/// miss they query through the base class, cache only a non-null result and return a copy of it.
/// The two caches fill independently, so one row can sit in both. Update writes one row with
/// REPLACE INTO, and PutData maps a DataRow to a data object.
/// </summary>
public class SkillSpecMasterTable : AbstractDbTable<SkillSpecMasterData>
{
	/// <summary>
	/// Cache keyed by row id, read and filled only by SelectFromPrimaryKey.
	/// </summary>
	MyLib.CachedDictionary<int, SkillSpecMasterData> mPrimaryDictionary = new MyLib.CachedDictionary<int, SkillSpecMasterData>();

	// スキルレベル用キー値->データのマッピングテーブル
	MyLib.CachedDictionary<int, SkillSpecMasterData> mSkillIdAndLevelDictionary = new MyLib.CachedDictionary<int, SkillSpecMasterData>();


	public SkillSpecMasterTable( ref SqliteDatabase db ) : base( ref db )
	{

	}

	// Columns name
	private static readonly string COL_ID = "id";
	private static readonly string COL_SKILLID = "skillId";
	private static readonly string COL_LEVEL = "level";
	private static readonly string COL_NEXTEXP = "nextExp";
	private static readonly string COL_RANDOMSELECTIDS = "randomSelectIds";
	private static readonly string COL_TARGETID = "targetId";
	private static readonly string COL_DAMAGEID = "damageId";
	private static readonly string COL_EFFECTIDS = "effectIds";
	private static readonly string COL_EFFECTINVOKERATES = "effectInvokeRates";

	protected override string TableName
	{
		get { return "SkillSpecMaster"; }
	}

	public override void MargeData( int oldDbVersion,
									int newDbVersion,
									ref SqliteDatabase oldDb )
	{

	}


	/// <summary>
	/// A lookup that finds nothing leaves the cache unchanged, so the next call for that id queries
	/// again; callers always get a copy, never the cached instance.
	/// </summary>
	public override SkillSpecMasterData SelectFromPrimaryKey( int id )
	{
		SkillSpecMasterData data = null;

		// キャッシュにあるか
		if(mPrimaryDictionary.ContainsKey(id))
		{
			data = new SkillSpecMasterData();
			data.DeepCopy( mPrimaryDictionary.Get(id) );
		}
		else
		{
			// キャッシュにない場合はDBから探す.結果のみキャッシュに入れる.
			SkillSpecMasterData orgData = base.SelectFromPrimaryKey( id );
			if(null != orgData)
			{
				data = new SkillSpecMasterData();
				data.DeepCopy( orgData );
				mPrimaryDictionary.Add( id, orgData);
			}
		}

		return data;
	}


	/// <summary>
	/// Selects from skill identifier and level.
	/// </summary>
	/// <returns>The from skill identifier and level.</returns>
	/// <param name="skillId">Skill identifier.</param>
	/// <param name="level">Level.</param>
	public SkillSpecMasterData SelectFromSkillIdAndLevel( int skillId, int level )
	{
		// まずキャッシュテーブルから検索して、無かったらDBからキャッシュに入れる
		int simpleKeyValue = skillId*100 + level;

		SkillSpecMasterData resultData = null;
		// The cache key is skillId*100 + level; for example, skill 12 at level 3 gives 1203.
		if(mSkillIdAndLevelDictionary.ContainsKey(simpleKeyValue))
		{
			resultData = new SkillSpecMasterData();
			resultData.DeepCopy( mSkillIdAndLevelDictionary.Get(simpleKeyValue) );
		}
		else
		{
			// This query matches on the skillId and level columns rather than on the row id.
			SkillSpecMasterData orgData = SelectFromPrimaryAndSecondaryKey( COL_SKILLID, COL_LEVEL, skillId, level );

			if(null != orgData)
			{
				resultData = new SkillSpecMasterData();
				resultData.DeepCopy( orgData );
				// The cache keeps orgData, while the caller receives the copy made just before.
				mSkillIdAndLevelDictionary.Add( simpleKeyValue, orgData );
			}
		}

		return resultData;
	}

	// データを更新する
	public override void Update( SkillSpecMasterData data )
	{
		// Ids at or below DB_INVALID_PRIMARY_ID return without writing.
		if(DbDefine.DB_INVALID_PRIMARY_ID >= data.id)
		{
			return;
		}

		System.Text.StringBuilder builder = new System.Text.StringBuilder();

		// The nine values are positional, so they must follow the table's column order. Here
		// randomSelectIds sits between nextExp and targetId, unlike the field order in
		// SkillSpecMasterData.
		builder.Append( "REPLACE INTO ");
		builder.Append( TableName );
		builder.Append( " VALUES(" );
		builder.Append( data.id );
		builder.Append( "," );
		builder.Append( data.skillId );
		builder.Append( "," );
		builder.Append( data.level );
		builder.Append( "," );
		builder.Append( data.nextExp );
		builder.Append( "," );
		builder.Append( "'" );
		// Each string has its single quotes doubled; a null string appends nothing and is saved as
		// ''.
		builder.Append( null == data.randomSelectIds ? null : data.randomSelectIds.Replace( "'", "''" ) );
		builder.Append( "'" );
		builder.Append( "," );
		builder.Append( data.targetId );
		builder.Append( "," );
		builder.Append( data.damageId );
		builder.Append( "," );
		builder.Append( "'" );
		builder.Append( null == data.effectIds ? null : data.effectIds.Replace( "'", "''" ) );
		builder.Append( "'" );
		builder.Append( "," );
		builder.Append( "'" );
		builder.Append( null == data.effectInvokeRates ? null : data.effectInvokeRates.Replace( "'", "''" ) );
		builder.Append( "'" );
		builder.Append( ");" );

		mDb.ExecuteNonQuery( builder.ToString() );
	}

	// DataRowからデータ作成
	protected override SkillSpecMasterData PutData( DataRow row )
	{
		SkillSpecMasterData data = new SkillSpecMasterData();

		data.id = GetIntValue( row, "id" );
		data.skillId = GetIntValue( row, "skillId" );
		data.level = GetIntValue( row, "level" );
		data.nextExp = GetIntValue( row, "nextExp" );
		data.randomSelectIds = GetStringValue( row, "randomSelectIds" );
		data.targetId = GetIntValue( row, "targetId" );
		data.damageId = GetIntValue( row, "damageId" );
		data.effectIds = GetStringValue( row, "effectIds" );
		data.effectInvokeRates = GetStringValue( row, "effectInvokeRates" );

		return data;
	}
}
