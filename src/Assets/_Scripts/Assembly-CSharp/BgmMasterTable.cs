/*
 * Reads and writes BGM master rows in the BgmMaster SQLite table. Update writes a whole row with
 * REPLACE INTO, PutData maps a query row back to a BgmMasterData, and MargeData copies nothing
 * from an older database.
 */
using UnityEngine;
using System.Text;

/**
BGMマスターテーブルクラス.
*/
public class BgmMasterTable : AbstractDbTable<BgmMasterData> {
	
	private static readonly string COL_ID = "id"; 
	private static readonly string COL_NAMEID = "nameId"; 
	private static readonly string COL_CREDITID = "creditId"; 
	private static readonly string COL_BGMNAMEID = "bgmNameId"; 
	private static readonly string COL_LOOPFLG = "loopFlg"; 

	/** コンストラクタ.*/
	public BgmMasterTable(ref SqliteDatabase db) : base(ref db) { }
	
	/** テーブル名を返す.*/
	protected override string TableName { get { return "BgmMaster"; } }

	/** 旧バージョンのデータベースからデータを引き継ぐ.*/
	public override void MargeData(int oldDbVersion, int newDbVersion, ref SqliteDatabase oldDb) {
	}

	/** 更新する.*/
	public override void Update(BgmMasterData data) {
		if(data.id <= DbDefine.DB_INVALID_PRIMARY_ID) {
			return;
		}

		//SQLにして投げる
		StringBuilder builder = new StringBuilder();
		// REPLACE INTO inserts the row, or overwrites an existing row it clashes with on a unique
		// key, so one call covers both new and changed records; the values are positional and must
		// follow the table's column order.
		builder.Append("REPLACE INTO ");
		builder.Append(TableName);
		builder.Append(" VALUES(");
		builder.Append(data.id);										//id
		builder.Append(",");
		builder.Append(data.nameId);									//nameId
		builder.Append(",");
		builder.Append(data.creditId);									//creditId
		builder.Append(",");
		builder.Append(data.bgmNameId);									//bgmNameId
		builder.Append(",");
		// The flag is stored as the DbDefine true or false value, which GetBoolValue reads back in
		// PutData.
		builder.Append((data.loopFlg == true) ? DbDefine.DB_VALUE_TRUE : DbDefine.DB_VALUE_FALSE);		//loopFlg
		builder.Append(");");
		mDb.ExecuteNonQuery(builder.ToString());
	}

	/** データを取り出す.*/
	protected override BgmMasterData PutData(DataRow row) {
		return new BgmMasterData {
			id = GetIntValue(row, "id"), 
			nameId = GetIntValue(row, "nameId"), 
			creditId = GetIntValue(row, "creditId"), 
			bgmNameId = GetIntValue(row, "bgmNameId"), 
			loopFlg = GetBoolValue(row, "loopFlg")
			}; 
	}
}
