/*
 * Reads and writes id and value pairs in the DungeonSpecialMaster table. Update writes a whole row
 * with REPLACE INTO, PutData maps a row back, and MargeData copies nothing from an older database.
 */
using UnityEngine;
using System.Text;

/**
ダンジョン特殊情報マスターテーブルクラス.
*/
public class DungeonSpecialMasterTable : AbstractDbTable<DungeonSpecialMasterData> {
	
	private static readonly string COL_ID = "id"; 
	private static readonly string COL_VALUE = "value"; 

	/** コンストラクタ.*/
	public DungeonSpecialMasterTable(ref SqliteDatabase db) : base(ref db) { }
	
	/** テーブル名を返す.*/
	protected override string TableName { get { return "DungeonSpecialMaster"; } }

	/** 旧バージョンのデータベースからデータを引き継ぐ.*/
	public override void MargeData(int oldDbVersion, int newDbVersion, ref SqliteDatabase oldDb) {
	}

	/** 更新する.*/
	public override void Update(DungeonSpecialMasterData data) {
		// Ids at or below the invalid marker are skipped with no write.
		if(data.id <= DbDefine.DB_INVALID_PRIMARY_ID) {
			return;
		}

		//SQLにして投げる
		StringBuilder builder = new StringBuilder();
		// REPLACE INTO inserts or overwrites in one statement; id comes first, then value,
		// following the table's column order.
		builder.Append("REPLACE INTO ");
		builder.Append(TableName);
		builder.Append(" VALUES(");
		builder.Append(data.id);										//id
		builder.Append(",");
		builder.Append(data.value);										//value
		builder.Append(");");
		mDb.ExecuteNonQuery(builder.ToString());
	}

	/** データを取り出す.*/
	protected override DungeonSpecialMasterData PutData(DataRow row) {
		return new DungeonSpecialMasterData {
			id = GetIntValue(row, "id"), 
			value = GetIntValue(row, "value")
			}; 
	}
}
