/*
 * Defines RareShopMasterData with four integer columns and the table class that stores it in
 * RareShopMaster. Update writes id, level, num and value in that column order with REPLACE INTO,
 * and PutData reads a row back. MargeData is empty, so no rows from an older database are kept.
 */
using System.Text;
using UnityEngine;
using System.Data;

public class RareShopMasterData : AbstractData
{
	public int id;
	public int level;
	public int num;
	public int value;
		
	public RareShopMasterData()
	{}

	public void DebugPrint()
	{
		Debug.Log("RareShopMasterData id=" + id + ", level=" + level + ", num=" + num + ", value=" + value);
	}
}

public class RareShopMasterTable : AbstractDbTable<RareShopMasterData>
{
	public RareShopMasterTable(ref SqliteDatabase db) : base(ref db) { }

	static readonly string COL_ID = "id";
	static readonly string COL_LEVEL = "level";
	static readonly string COL_NUM = "num";
	static readonly string COL_VALUE = "value";

	protected override string TableName { get { return "RareShopMaster"; } }

	public override void MargeData(int oldDbVersion, int newDbVersion, ref SqliteDatabase oldDb)
	{
	}

	public override void Update(RareShopMasterData data)
	{

		// Update skips ids at or below the invalid-id marker. Because all four columns are
		// numbers, the statement needs no quoting; e.g. id 2, level 1, num 5, value 300 gives
		// "REPLACE INTO RareShopMaster VALUES(2,1,5,300);".
		if (data.id <= DbDefine.DB_INVALID_PRIMARY_ID) { return; }

		var sb = new StringBuilder();
		sb.Append("REPLACE INTO "); sb.Append(TableName);
		sb.Append(" VALUES(");
		sb.Append(data.id);
		sb.Append(","); sb.Append(data.level);
		sb.Append(","); sb.Append(data.num);
		sb.Append(","); sb.Append(data.value);
		sb.Append(");");
		mDb.ExecuteNonQuery(sb.ToString());

	}

	protected override RareShopMasterData PutData(DataRow row)
	{
		var ret = new RareShopMasterData(){
			id = GetIntValue(row, "id"),
			level = GetIntValue(row, "level"),
			num = GetIntValue(row, "num"),
			value = GetIntValue(row, "value"),
		};
		return ret;
	}
}
