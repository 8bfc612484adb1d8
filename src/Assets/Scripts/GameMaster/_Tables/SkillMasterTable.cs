/// <summary>
/// Reads and writes the SkillMaster table and keeps a per-id cache in front of primary-key lookups.
/// SelectFromPrimaryKey checks mDictionary first and only asks the base class on a miss, caching
/// only hits. Either way the caller gets a new object filled by DeepCopy, so the cached instance is
/// never handed out. Update writes a row with REPLACE INTO, and PutData maps a DataRow to a
/// SkillMasterData.
/// </summary>
public class SkillMasterTable : AbstractDbTable<SkillMasterData>
{

	public SkillMasterTable( ref SqliteDatabase db ) : base( ref db )
	{

	}

	// Columns name
	private static readonly string COL_ID = "id";
	private static readonly string COL_NAMEID = "nameId";
	private static readonly string COL_DESCRIPTIONID = "descriptionId";
	private static readonly string COL_KINDFLG = "kindFlg";
	private static readonly string COL_TIMINGFLG = "timingFlg";
	private static readonly string COL_MULTIPLEFLG = "multipleFlg";
	private static readonly string COL_ITEMKINDFLGS = "itemKindFlgs";

	MyLib.CachedDictionary<int, SkillMasterData> mDictionary = new MyLib.CachedDictionary<int, SkillMasterData>();

	protected override string TableName
	{
		get { return "SkillMaster"; }
	}

	// 新DBのバージョン値に合わせてマスタを更新
	public override void MargeData( int oldDbVersion,
									int newDbVersion,
									ref SqliteDatabase oldDb )
	{
		// 新しいマスタのみなので、空を作成しておくだけ
	}

	// データを更新する
	public override void Update( SkillMasterData data )
	{
		// Ids at or below DB_INVALID_PRIMARY_ID are ignored and nothing is written.
		if(DbDefine.DB_INVALID_PRIMARY_ID >= data.id)
		{
			return;
		}

		System.Text.StringBuilder builder = new System.Text.StringBuilder();

		builder.Append( "REPLACE INTO ");
		builder.Append( TableName );
		builder.Append( " VALUES(" );
		builder.Append( data.id );
		builder.Append( "," );
		builder.Append( data.nameId );
		builder.Append( "," );
		builder.Append( data.descriptionId );
		builder.Append( "," );
		builder.Append( data.kindFlg );
		builder.Append( "," );
		builder.Append( data.timingFlg );
		builder.Append( "," );
		// The bool is stored as DbDefine.DB_VALUE_TRUE or DB_VALUE_FALSE rather than as a C#
		// literal.
		builder.Append( ( true == data.multipleFlg ) ? DbDefine.DB_VALUE_TRUE : DbDefine.DB_VALUE_FALSE );
		builder.Append( "," );
		builder.Append( "'" );
		// Quotes are doubled for the SQL literal; a null string appends nothing and is stored as
		// ''.
		builder.Append( null == data.itemKindFlgs ? null : data.itemKindFlgs.Replace( "'", "''" ) );
		builder.Append( "'" );
		builder.Append( ");" );

		mDb.ExecuteNonQuery( builder.ToString() );
	}

	// DataRowからデータ作成
	protected override SkillMasterData PutData( DataRow row )
	{
		SkillMasterData data = new SkillMasterData();

		data.id = GetIntValue( row, "id" );
		data.nameId = GetIntValue( row, "nameId" );
		data.descriptionId = GetIntValue( row, "descriptionId" );
		data.kindFlg = GetIntValue( row, "kindFlg" );
		data.timingFlg = GetIntValue( row, "timingFlg" );
		data.multipleFlg = GetBoolValue( row, "multipleFlg" );
		data.itemKindFlgs = GetStringValue( row, "itemKindFlgs" );

		return data;
	}

	/// <summary>
	/// Selects from primary key.
	/// </summary>
	/// <returns>The from primary key.</returns>
	/// <param name="id">Identifier.</param>
	public override SkillMasterData SelectFromPrimaryKey( int id )
	{
		SkillMasterData data = null;

		// キャッシュにあるか
		if(mDictionary.ContainsKey(id))
		{
			data = new SkillMasterData();
			// Returning a copy keeps callers from changing the cached object through the reference
			// they get.
			data.DeepCopy( mDictionary.Get(id) );
		}
		else
		{
			// キャッシュにない場合はDBから探す.結果のみキャッシュに入れる.
			SkillMasterData orgData = base.SelectFromPrimaryKey( id );
			// A null result is not cached, so a missing id goes to the database on every call.
			if(null != orgData)
			{
				data = new SkillMasterData();
				data.DeepCopy( orgData );
				// The cache keeps orgData itself, which no caller holds, while data is the
				// separate copy that is returned.
				mDictionary.Add( id,orgData);
			}
		}

		return data;
	}

}
