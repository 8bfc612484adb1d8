/*
 * Reads and writes the AddStateMaster SQLite table for AddStateMasterData. Update turns one record
 * into a single REPLACE INTO statement, and PutData builds a new record from a DataRow by looking
 * up column names. MargeData is empty, so nothing is carried over from an older database version.
 */
using UnityEngine;
using System.Text;

/**
状態異常マスターテーブルクラス.
*/
public class AddStateMasterTable : AbstractDbTable<AddStateMasterData> {
	
	private static readonly string COL_ID = "id"; 
	private static readonly string COL_NAMEID = "nameId"; 
	private static readonly string COL_ICONID = "iconId"; 
	private static readonly string COL_ISBUFF = "isBuff"; 

	/** コンストラクタ.*/
	public AddStateMasterTable(ref SqliteDatabase db) : base(ref db) { }
	
	/** テーブル名を返す.*/
	protected override string TableName { get { return "AddStateMaster"; } }

	/** 旧バージョンのデータベースからデータを引き継ぐ.*/
	public override void MargeData(int oldDbVersion, int newDbVersion, ref SqliteDatabase oldDb) {
	}

	/** 更新する.*/
	public override void Update(AddStateMasterData data) {
		// A record whose id is at or below DbDefine.DB_INVALID_PRIMARY_ID is silently not written.
		if(data.id <= DbDefine.DB_INVALID_PRIMARY_ID) {
			return;
		}

		//SQLにして投げる
		StringBuilder builder = new StringBuilder();
		builder.Append("REPLACE INTO ");
		builder.Append(TableName);
		// No column list is given, so the values must follow the table's column order: id, nameId,
		// iconId, isBuff. REPLACE inserts the row, or replaces any existing row that conflicts on
		// a unique key.
		builder.Append(" VALUES(");
		builder.Append(data.id);										//id
		builder.Append(",");
		builder.Append(data.nameId);									//nameId
		builder.Append(",");
		builder.Append(data.iconId);									//iconId
		builder.Append(",");
		// The bool is stored as DbDefine.DB_VALUE_TRUE or DbDefine.DB_VALUE_FALSE, not as the text
		// of the C# bool.
		builder.Append((data.isBuff == true) ? DbDefine.DB_VALUE_TRUE : DbDefine.DB_VALUE_FALSE);		//isBuff
		builder.Append(");");
		mDb.ExecuteNonQuery(builder.ToString());
	}

	/** データを取り出す.*/
	protected override AddStateMasterData PutData(DataRow row) {
		return new AddStateMasterData {
			id = GetIntValue(row, "id"), 
			nameId = GetIntValue(row, "nameId"), 
			iconId = GetIntValue(row, "iconId"), 
			isBuff = GetBoolValue(row, "isBuff")
			}; 
	}
}
