/*
 * Maps MedalShopMaster rows to MedalShopMasterData objects and back. Update writes an object as
 * one REPLACE statement, with its values in the order id, level, num, value. PutData builds an
 * object from a DataRow by column name.
 */
using System.Text;
using System.Data;
using MyLib;


/// <summary>
/// メダルショップマスター.
/// </summary>
public class MedalShopMasterTable : AbstractDbTable<MedalShopMasterData>
{
	public MedalShopMasterTable(ref SqliteDatabase db) : base(ref db)
	{}

	private static readonly string COL_ID			= "id";
	private static readonly string COL_LEVEL		= "level";
	private static readonly string COL_NUM			= "num";
	private static readonly string COL_VALUE		= "value";

	protected override string TableName
	{
		get { return "MedalShopMaster"; }
	}

	public override void MargeData(int oldDbVersion, int newDbVersion, ref SqliteDatabase oldDb)
	{}

	public override void Update(MedalShopMasterData data)
	{
		// Ids at or below DbDefine.DB_INVALID_PRIMARY_ID are skipped silently, and no statement
		// runs.
		if( data.id <= DbDefine.DB_INVALID_PRIMARY_ID )
		{
			return;
		}

		StringBuilder query = new StringBuilder();
		// REPLACE INTO has no column list here, so the four values must match the table's column
		// order.
		query.Append("REPLACE INTO ");
		query.Append(TableName);
		query.Append(" VALUES(");
		query.Append(data.id);
		query.Append(",");
		query.Append(data.level);
		query.Append(",");
		query.Append(data.num);
		query.Append(",");
		query.Append(data.value);
		query.Append(");");
		mDb.ExecuteNonQuery(query.ToString());
	}

	protected override MedalShopMasterData PutData(DataRow row)
	{
		return new MedalShopMasterData()
		{
			id = GetIntValue(row, "id"),
			level = GetIntValue(row, "level"),
			num = GetIntValue(row, "num"),
			value = GetIntValue(row, "value")
		};
	}
}
