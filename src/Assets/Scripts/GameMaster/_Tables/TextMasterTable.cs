/// <summary>
/// Reads and writes the TextMaster table. Update stores an id and its define text with REPLACE
/// INTO, and PutData maps a result row back to a TextMasterData.
/// </summary>
public class TextMasterTable : AbstractDbTable<TextMasterData>
{

	public TextMasterTable( ref SqliteDatabase db ) : base( ref db )
	{

	}

	// Columns name
	private static readonly string COL_ID = "id";
	private static readonly string COL_DEFINE = "define";

	protected override string TableName
	{
		get { return "TextMaster"; }
	}

	// 新DBのバージョン値に合わせてマスタを更新
	public override void MargeData( int oldDbVersion,
									int newDbVersion,
									ref SqliteDatabase oldDb )
	{
		// 新しいマスタのみなので、空を作成しておくだけ
	}

	// データを更新する
	public override void Update( TextMasterData data )
	{
		// Ids at or below DB_INVALID_PRIMARY_ID are skipped without writing.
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
		builder.Append( "'" );
		// Quotes in define are doubled to fit the SQL literal, so text such as it's is stored
		// intact; a null define is saved as ''.
		builder.Append( null == data.define ? null : data.define.Replace( "'", "''" ) );
		builder.Append( "'" );
		builder.Append( ");" );

		mDb.ExecuteNonQuery( builder.ToString() );

	}

	// DataRowからデータ作成
	protected override TextMasterData PutData( DataRow row )
	{
		TextMasterData data = new TextMasterData();

		data.id = GetIntValue( row, "id" );
		data.define = GetStringValue( row, "define" );

		return data;
	}
}
