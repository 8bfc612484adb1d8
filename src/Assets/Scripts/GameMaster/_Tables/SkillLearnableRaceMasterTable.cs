/// <summary>
/// Reads and writes the SkillLearnableRaceMaster table. Each row of that table links a race id to a
/// skill id, together with a max level and two prerequisite strings. Update writes one row with a
/// REPLACE statement, and PutData maps a result row back to a data object.
/// SelectFromRaceIdAndSkillId looks up a race and skill pair, using race 0 as a shared fallback.
/// The active and passive list methods both pass a kind value to SelectAllSkillFromRaceId, which
/// joins this table with SkillLearnableRaceCapture and SkillMaster. Every query runs on the
/// database passed to the constructor.
/// </summary>
public class SkillLearnableRaceMasterTable : AbstractDbTable<SkillLearnableRaceMasterData>
{
	public SkillLearnableRaceMasterTable( ref SqliteDatabase db ) : base( ref db )
	{

	}

	// Columns name
	private static readonly string COL_ID = "id";
	private static readonly string COL_RACEID = "raceId";
	private static readonly string COL_SKILLID = "skillId";
	private static readonly string COL_MAXLEVEL = "maxLevel";
	private static readonly string COL_PREREQUISITEIDS = "prerequisiteIds";
	private static readonly string COL_PREREQUISITESKILLLEVELS = "prerequisiteSkillLevels";

	protected override string TableName
	{
		get { return "SkillLearnableRaceMaster"; }
	}

	// 新DBのバージョン値に合わせてマスタを更新
	public override void MargeData( int oldDbVersion,
									int newDbVersion,
									ref SqliteDatabase oldDb )
	{
		// 新しいマスタのみなので、空を作成しておくだけ
	}

	// データを更新する
	public override void Update( SkillLearnableRaceMasterData data )
	{
		// Ids at or below DB_INVALID_PRIMARY_ID return silently, so nothing is written and no
		// error is raised.
		if(DbDefine.DB_INVALID_PRIMARY_ID >= data.id)
		{
			return;
		}

		System.Text.StringBuilder builder = new System.Text.StringBuilder();

		// REPLACE INTO with a bare VALUES list gives no column names, so the six values must
		// follow the table's own column order; a row that conflicts on a unique key is replaced
		// rather than rejected.
		builder.Append( "REPLACE INTO ");
		builder.Append( TableName );
		builder.Append( " VALUES(" );
		builder.Append( data.id );
		builder.Append( "," );
		builder.Append( data.raceId );
		builder.Append( "," );
		builder.Append( data.skillId );
		builder.Append( "," );
		builder.Append( data.maxLevel );
		builder.Append( "," );
		builder.Append( "'" );
		// Single quotes are doubled so the text stays inside the SQL literal; a null string
		// appends nothing and is therefore stored as ''.
		builder.Append( null == data.prerequisiteIds ? null : data.prerequisiteIds.Replace( "'", "''" ) );
		builder.Append( "'" );
		builder.Append( "," );
		builder.Append( "'" );
		builder.Append( null == data.prerequisiteSkillLevels ? null : data.prerequisiteSkillLevels.Replace( "'", "''" ) );
		builder.Append( "'" );
		builder.Append( ");" );

		mDb.ExecuteNonQuery( builder.ToString() );

	}

	// DataRowからデータ作成
	protected override SkillLearnableRaceMasterData PutData( DataRow row )
	{
		SkillLearnableRaceMasterData data = new SkillLearnableRaceMasterData();

		data.id = GetIntValue( row, "id" );
		data.raceId = GetIntValue( row, "raceId" );
		data.skillId = GetIntValue( row, "skillId" );
		data.maxLevel = GetIntValue( row, "maxLevel" );
		data.prerequisiteIds = GetStringValue( row, "prerequisiteIds" );
		data.prerequisiteSkillLevels = GetStringValue( row, "prerequisiteSkillLevels" );

		return data;
	}

	// 種族IDとスキルIDからデータ作成
	public SkillLearnableRaceMasterData SelectFromRaceIdAndSkillId( int raceId, int skillId )
	{
		// まずは該当の種族IDを検索
		SkillLearnableRaceMasterData data = SelectFromPrimaryAndSecondaryKey( COL_RACEID, COL_SKILLID, raceId, skillId );

		// On a miss for the exact race, the race-0 row for the same skill is tried; null comes
		// back only if both are missing. For race 3 and skill 10, the row (3,10) wins over (0,10)
		// when both exist.
		if(null == data)
		{
			//無かった場合共通の種族を検索
			data = SelectFromPrimaryAndSecondaryKey( COL_RACEID, COL_SKILLID, 0, skillId );
		}

		return data;
	}

	/// <summary>
	/// Selects all the active skill level.
	/// </summary>
	/// <returns>The all active skill level.</returns>
	/// <param name="raceId">Race identifier.</param>
	public System.Collections.Generic.List<SkillMasterDataWithLevel> SelectAllActiveSkillFromRaceId( int raceId )
	{
		// Kind 0 limits the join to SkillMaster rows whose kindFlg is 0.
		return SelectAllSkillFromRaceId( raceId, 0 );
	}

	/// <summary>
	/// 種族IDから獲得可能パッシブ一覧ゲット.
	/// </summary>
	/// <returns>パッシブスキル+レベル情報</returns>
	/// <param name="raceId">種族ID.</param>
	public System.Collections.Generic.List<SkillMasterDataWithLevel> SelectAllPassivekillFromRaceId( int raceId )
	{
		// Kind 1 limits the join to SkillMaster rows whose kindFlg is 1.
		return SelectAllSkillFromRaceId( raceId, 1 );
	}

	/// <summary>
	/// 種族ID指定からスキルマスターゲット
	/// </summary>
	/// <returns>スキル+レベル情報</returns>
	/// <param name="raceId">Race identifier.</param>
	/// <param name="kindFlg">0:アクティブ、1:パッシブ それ以外は両方</param>
	private System.Collections.Generic.List<SkillMasterDataWithLevel> SelectAllSkillFromRaceId( int raceId, int kindFlg )
	{
		// These two strings are table names, not column names; they qualify the joined columns in
		// the query.
		string COL_SKILLLEARNABLERACECAPTURE = "SkillLearnableRaceCapture" ;
		string COL_SKILLMASTER = "SkillMaster" ;
	
		System.Collections.Generic.List<SkillMasterDataWithLevel> list = new System.Collections.Generic.List<SkillMasterDataWithLevel> ();
		System.Text.StringBuilder builder = new System.Text.StringBuilder ();
		builder.Append ("SELECT ");
		builder.Append (COL_SKILLMASTER).Append (".id").Append (", ");
		builder.Append (COL_SKILLMASTER).Append (".nameId").Append (", ");
		builder.Append (COL_SKILLMASTER).Append (".descriptionId").Append (", ");
		builder.Append (COL_SKILLMASTER).Append (".kindFlg").Append (", ");
		builder.Append (COL_SKILLMASTER).Append (".timingFlg").Append (", ");
		builder.Append (COL_SKILLMASTER).Append (".multipleFlg").Append (", ");
		builder.Append (COL_SKILLMASTER).Append (".itemKindFlgs").Append (", ");
		// Level is the only selected column taken from the capture table, so the returned id is
		// SkillMaster's id, not this table's row id.
		builder.Append (COL_SKILLLEARNABLERACECAPTURE).Append (".level");
		builder.Append (" FROM ");
		builder.Append ("(");
		builder.Append (TableName);
		// Both joins are inner, so a row appears only if SkillLearnableRaceCapture has the same id
		// and SkillMaster has a row matching its skillId.
		builder.Append (" INNER JOIN ");
		builder.Append (COL_SKILLLEARNABLERACECAPTURE);
		builder.Append (" ON ");
		builder.Append (TableName).Append (".id");
		builder.Append ("=");
		builder.Append (COL_SKILLLEARNABLERACECAPTURE).Append (".id");
		builder.Append (")");
		builder.Append (" INNER JOIN ");
		builder.Append (COL_SKILLMASTER);
		builder.Append (" ON ");
		builder.Append (TableName).Append (".skillId");
		builder.Append ("=");
		builder.Append (COL_SKILLMASTER).Append (".id");
		builder.Append (" WHERE ");
		// Rows for the given race and for race 0 are both taken here, not used as a fallback. A
		// skill listed under both races, with capture rows for both, therefore comes back twice.
		builder.Append ("(");
		builder.Append (TableName).Append (".raceId");
		builder.Append ("=");
		builder.Append (raceId);
		builder.Append (" OR ");
		builder.Append (TableName).Append (".raceId");
		builder.Append ("=");
		builder.Append (0);
		builder.Append (")");
		// Any other kindFlg, for example 2, adds no filter, so both kinds are returned.
		if ((0 == kindFlg) || (1 == kindFlg))
		{
			builder.Append (" AND ");
			builder.Append (COL_SKILLMASTER).Append (".kindFlg");
			builder.Append ("=");
			builder.Append (kindFlg);
		}
		// Results are ordered by this table's row id, not by skill id.
		builder.Append (" ORDER BY ");
		builder.Append (TableName).Append (".id");
		builder.Append (";");

		DataTable dt = mDb.ExecuteQuery (builder.ToString ());
		foreach (DataRow row in dt.Rows)
		{
			SkillMasterDataWithLevel data = new SkillMasterDataWithLevel ();
			data.id = GetIntValue (row, "id");
			data.nameId = GetIntValue (row, "nameId");
			data.descriptionId = GetIntValue (row, "descriptionId");
			data.kindFlg = GetIntValue (row, "kindFlg");
			data.timingFlg = GetIntValue (row, "timingFlg");
			data.multipleFlg = GetBoolValue (row, "multipleFlg");
			data.itemKindFlgs = GetStringValue (row, "itemKindFlgs");
			data.level = GetIntValue (row, "level");

			list.Add (data);
		}

		return list;
	}

}
