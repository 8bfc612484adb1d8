/*
 * Reads and writes element rows in the ElementsMaster table. Update writes a whole row with
 * REPLACE INTO, PutData maps a query row back to an ElementsMasterData, and MargeData copies
 * nothing from an older database.
 */
using UnityEngine;
using System.Text;

/**
属性マスターテーブルクラス.
*/
public class ElementsMasterTable : AbstractDbTable<ElementsMasterData> {
	
	private static readonly string COL_ID = "id"; 
	private static readonly string COL_NAMEID = "nameId"; 
	private static readonly string COL_DESCRIPTIONID = "descriptionId"; 
	private static readonly string COL_ICONID = "iconId"; 

	/** コンストラクタ.*/
	public ElementsMasterTable(ref SqliteDatabase db) : base(ref db) { }
	
	/** テーブル名を返す.*/
	protected override string TableName { get { return "ElementsMaster"; } }

	/** 旧バージョンのデータベースからデータを引き継ぐ.*/
	public override void MargeData(int oldDbVersion, int newDbVersion, ref SqliteDatabase oldDb) {
	}

	/** 更新する.*/
	public override void Update(ElementsMasterData data) {
		// Ids at or below the invalid marker are dropped with no write.
		if(data.id <= DbDefine.DB_INVALID_PRIMARY_ID) {
			return;
		}

		//SQLにして投げる
		StringBuilder builder = new StringBuilder();
		// REPLACE INTO covers both insert and overwrite; the four integers are positional and must
		// follow the table's column order.
		builder.Append("REPLACE INTO ");
		builder.Append(TableName);
		builder.Append(" VALUES(");
		builder.Append(data.id);										//id
		builder.Append(",");
		builder.Append(data.nameId);									//nameId
		builder.Append(",");
		builder.Append(data.descriptionId);								//descriptionId
		builder.Append(",");
		builder.Append(data.iconId);									//iconId
		builder.Append(");");
		mDb.ExecuteNonQuery(builder.ToString());
	}

	/** データを取り出す.*/
	protected override ElementsMasterData PutData(DataRow row) {
		// Each column is read by name, so these keys must match the schema.
		return new ElementsMasterData {
			id = GetIntValue(row, "id"), 
			nameId = GetIntValue(row, "nameId"), 
			descriptionId = GetIntValue(row, "descriptionId"), 
			iconId = GetIntValue(row, "iconId")
			}; 
	}
}
