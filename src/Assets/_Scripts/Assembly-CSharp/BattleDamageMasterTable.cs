/*
 * Reads and writes the BattleDamageMaster SQLite table for BattleDamageMasterData. PutData creates
 * a new object for each DataRow, so changing one returned record leaves other records and the
 * database untouched. Update writes a record back as one REPLACE INTO statement built from its
 * fields. MargeData is empty, so no data is carried over from an older database version.
 */
using UnityEngine;
using System.Text;

/**
戦闘ダメージマスターテーブルクラス.
取得したデータは戦闘中に書き換えられるので、取得ごとに新しいオブジェクトを返す.
*/
public class BattleDamageMasterTable : AbstractDbTable<BattleDamageMasterData> {
	
	private static readonly string COL_ID = "id"; 
	private static readonly string COL_KINDID = "kindId"; 
	private static readonly string COL_ELEMENTSID = "elementsId"; 
	private static readonly string COL_DAMAGERATE = "damageRate"; 
	private static readonly string COL_FIXDAMAGE = "fixDamage"; 
	private static readonly string COL_ATTACKNUM = "attackNum"; 
	private static readonly string COL_ADDHITRATE = "addHitRate"; 
	private static readonly string COL_ADDCRITICALRATE = "addCriticalRate"; 
	private static readonly string COL_SPECIALTARGETCOEFONE = "specialTargetCoefOne"; 
	private static readonly string COL_SPECIALTARGETCOEFTWO = "specialTargetCoefTwo"; 
	private static readonly string COL_SPECIALTARGETCOEFTHREE = "specialTargetCoefThree"; 

	/** コンストラクタ.*/
	public BattleDamageMasterTable(ref SqliteDatabase db) : base(ref db) { }
	
	/** テーブル名を返す.*/
	protected override string TableName { get { return "BattleDamageMaster"; } }

	/** 旧バージョンのデータベースからデータを引き継ぐ.*/
	public override void MargeData(int oldDbVersion, int newDbVersion, ref SqliteDatabase oldDb) {
	}

	/** 更新する.*/
	public override void Update(BattleDamageMasterData data) {
		// A record whose id is at or below DbDefine.DB_INVALID_PRIMARY_ID is silently skipped, and
		// nothing is written.
		if(data.id <= DbDefine.DB_INVALID_PRIMARY_ID) {
			return;
		}

		//SQLにして投げる
		StringBuilder builder = new StringBuilder();
		builder.Append("REPLACE INTO ");
		builder.Append(TableName);
		// The eleven values are listed without column names, so their order must match the table's
		// columns exactly: id, kindId, elementsId, damageRate, fixDamage, attackNum, addHitRate,
		// addCriticalRate, then specialTargetCoefOne to Three. Adding a field means changing the
		// table, this list and PutData together.
		builder.Append(" VALUES(");
		builder.Append(data.id);										//id
		builder.Append(",");
		builder.Append(data.kindId);									//kindId
		builder.Append(",");
		builder.Append(data.elementsId);								//elementsId
		builder.Append(",");
		builder.Append(data.damageRate);								//damageRate
		builder.Append(",");
		builder.Append(data.fixDamage);									//fixDamage
		builder.Append(",");
		builder.Append(data.attackNum);									//attackNum
		builder.Append(",");
		builder.Append(data.addHitRate);								//addHitRate
		builder.Append(",");
		builder.Append(data.addCriticalRate);							//addCriticalRate
		builder.Append(",");
		builder.Append(data.specialTargetCoefOne);						//specialTargetCoefOne
		builder.Append(",");
		builder.Append(data.specialTargetCoefTwo);						//specialTargetCoefTwo
		builder.Append(",");
		builder.Append(data.specialTargetCoefThree);					//specialTargetCoefThree
		builder.Append(");");
		// REPLACE inserts the row, or replaces any existing row that conflicts on a unique key, so
		// writing the same record twice still leaves one row.
		mDb.ExecuteNonQuery(builder.ToString());
	}

	/** データを取り出す.*/
	protected override BattleDamageMasterData PutData(DataRow row) {
		// Columns are looked up by plain string, so renaming a column in the table means changing
		// the matching string here.
		return new BattleDamageMasterData {
			id = GetIntValue(row, "id"), 
			kindId = GetIntValue(row, "kindId"), 
			elementsId = GetIntValue(row, "elementsId"), 
			damageRate = GetIntValue(row, "damageRate"), 
			fixDamage = GetIntValue(row, "fixDamage"), 
			attackNum = GetIntValue(row, "attackNum"), 
			addHitRate = GetIntValue(row, "addHitRate"), 
			addCriticalRate = GetIntValue(row, "addCriticalRate"), 
			specialTargetCoefOne = GetIntValue(row, "specialTargetCoefOne"), 
			specialTargetCoefTwo = GetIntValue(row, "specialTargetCoefTwo"), 
			specialTargetCoefThree = GetIntValue(row, "specialTargetCoefThree")
			}; 
	}
}
