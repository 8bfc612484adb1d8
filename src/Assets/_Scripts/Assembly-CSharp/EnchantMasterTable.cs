/*
 * Reads and writes enchant rows in the EnchantMaster table and totals their weights. Update writes
 * a whole row with REPLACE INTO and PutData maps a row back. SumWeight asks SQLite for the sum of
 * the weight column, and MargeData copies nothing from an older database.
 */
using UnityEngine;
using System.Text;

/**
エンチャントマスターテーブルクラス.
*/
public class EnchantMasterTable : AbstractDbTable<EnchantMasterData> {
	
	private static readonly string COL_ID = "id"; 
	private static readonly string COL_NAMEID = "nameId"; 
	private static readonly string COL_DESCRIPTIONID = "descriptionId"; 
	private static readonly string COL_ICONID = "iconId"; 
	private static readonly string COL_WEIGHT = "weight"; 

	/** コンストラクタ.*/
	public EnchantMasterTable(ref SqliteDatabase db) : base(ref db) { }
	
	/** テーブル名を返す.*/
	protected override string TableName { get { return "EnchantMaster"; } }

	/** 旧バージョンのデータベースからデータを引き継ぐ.*/
	public override void MargeData(int oldDbVersion, int newDbVersion, ref SqliteDatabase oldDb) {
	}

	/** 更新する.*/
	public override void Update(EnchantMasterData data) {
		if(data.id <= DbDefine.DB_INVALID_PRIMARY_ID) {
			return;
		}

		//SQLにして投げる
		StringBuilder builder = new StringBuilder();
		// The five integers are positional and must follow the table's column order.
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
		builder.Append(",");
		builder.Append(data.weight);									//weight
		builder.Append(");");
		mDb.ExecuteNonQuery(builder.ToString());
	}

	/** データを取り出す.*/
	protected override EnchantMasterData PutData(DataRow row) {
		return new EnchantMasterData {
			id = GetIntValue(row, "id"), 
			nameId = GetIntValue(row, "nameId"), 
			descriptionId = GetIntValue(row, "descriptionId"), 
			iconId = GetIntValue(row, "iconId"), 
			weight = GetIntValue(row, "weight")
			}; 
	}

	/** 出現係数の合計値を取得する.*/
	public int SumWeight() {
		StringBuilder builder = new StringBuilder();
		// For weights 10, 30 and 60, the query yields one row holding 100.
		builder.Append("SELECT SUM(weight) FROM ");
		builder.Append(TableName);
		builder.Append(";");
		DataTable table = mDb.ExecuteQuery(builder.ToString());
		// The total is read under the key SUM(weight), the expression text of the query, so the
		// two must stay identical; if the result has no rows the method returns 0.
		foreach(DataRow row in table.Rows) {
			//一行しか無い
			return GetIntValue(row, "SUM(weight)");
		}
		return 0;
	}
}
