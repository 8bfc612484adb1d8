/*
 * Defines PurchaseMasterData and the table class for PurchaseMaster rows of id, nameId, num,
 * balance and productId. Update inserts or overwrites a row with REPLACE INTO, with values in
 * column order, and PutData maps a DataRow back to an object. MargeData is empty, so nothing from
 * an older database is carried over for this table.
 */
using System.Text;
using UnityEngine;
using System;
using System.Data;

public class PurchaseMasterData : AbstractData
{
	public int id;
	public int nameId;
	public int num;
	public int balance;
	public string productId = string.Empty;
		
	public PurchaseMasterData()
	{}

	public void DebugPrint()
	{
		Debug.Log("PurchaseMasterData id=" + id + ", nameId=" + nameId + ", num=" + num + ", balance=" + balance + ", productId=" + productId);
	}
}

public class PurchaseMasterTable : AbstractDbTable<PurchaseMasterData>
{
	public PurchaseMasterTable(ref SqliteDatabase db) : base(ref db) { }

	static readonly string COL_ID = "id";
	static readonly string COL_NAMEID = "nameId";
	static readonly string COL_NUM = "num";
	static readonly string COL_BALANCE = "balance";
	static readonly string COL_PRODUCTID = "productId";

	protected override string TableName { get { return "PurchaseMaster"; } }

	static string EscapeText(string value)
	{
		return value == null ? null : value.Replace("'", "''");
	}

	public override void MargeData(int oldDbVersion, int newDbVersion, ref SqliteDatabase oldDb)
	{
	}

	public override void Update(PurchaseMasterData data)
	{

		// An id at or below the invalid-id marker makes Update return without writing anything.
		if (data.id <= DbDefine.DB_INVALID_PRIMARY_ID) { return; }

		var sb = new StringBuilder();
		sb.Append("REPLACE INTO "); sb.Append(TableName);
		sb.Append(" VALUES(");
		sb.Append(data.id);
		sb.Append(","); sb.Append(data.nameId);
		sb.Append(","); sb.Append(data.num);
		sb.Append(","); sb.Append(data.balance);
		// productId is the only text column, so it alone is quote-escaped and wrapped in single
		// quotes; the other four values are appended as bare numbers.
		sb.Append(","); sb.Append("'"); sb.Append(EscapeText(data.productId)); sb.Append("'");
		sb.Append(");");
		mDb.ExecuteNonQuery(sb.ToString());

	}

	protected override PurchaseMasterData PutData(DataRow row)
	{
		var ret = new PurchaseMasterData(){
			id = GetIntValue(row, "id"),
			nameId = GetIntValue(row, "nameId"),
			num = GetIntValue(row, "num"),
			balance = GetIntValue(row, "balance"),
			productId = GetStringValue(row, "productId"),
		};
		return ret;
	}
}
