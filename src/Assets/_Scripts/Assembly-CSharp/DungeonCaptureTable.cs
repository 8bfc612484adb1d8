/*
 * Stores per-dungeon progress in the DungeonCapture table. Update writes a full row with REPLACE
 * INTO, and PutData rebuilds a query row into a DungeonCaptureData. MargeData carries over from an
 * older database only the rows that show some progress. SelectFromAlreadyClear lists the dungeons
 * cleared at least once.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

/**
ダンジョンキャプチャテーブルクラス.
*/
public class DungeonCaptureTable : AbstractDbTable<DungeonCaptureData> {
	
	private static readonly string COL_ID = "id"; 
	private static readonly string COL_RELEASEFLG = "releaseFlg"; 
	private static readonly string COL_CLEARNUM = "clearNum"; 
	private static readonly string COL_FAILEDNUM = "failedNum"; 

	/** コンストラクタ.*/
	public DungeonCaptureTable(ref SqliteDatabase db) : base(ref db) { }
	
	/** テーブル名を返す.*/
	protected override string TableName { get { return "DungeonCapture"; } }

	/** 旧バージョンのデータベースからデータを引き継ぐ.*/
	public override void MargeData(int oldDbVersion, int newDbVersion, ref SqliteDatabase oldDb) {
		DungeonCaptureTable oldTable = new DungeonCaptureTable(ref oldDb);
		foreach(DungeonCaptureData data in oldTable.SelectAll()) {
			//新しいバージョンのデータベースにINSERTする
			if(data.releaseFlg == true ||
					data.clearNum != 0 ||
					data.failedNum != 0) {
				// Only rows that show progress are copied: a row that is not released and has zero
				// clears and zero failures is skipped, while one with releaseFlg false but
				// failedNum 2 is kept.
				Update(data);
			}
		}
	}

	/** 更新する.*/
	public override void Update(DungeonCaptureData data) {
		if(data.id <= DbDefine.DB_INVALID_PRIMARY_ID) {
			return;
		}

		//SQLにして投げる
		StringBuilder builder = new StringBuilder();
		// Values are positional (id, release flag, clear count, failed count) and must follow the
		// table's column order.
		builder.Append("REPLACE INTO ");
		builder.Append(TableName);
		builder.Append(" VALUES(");
		builder.Append(data.id);										//id
		builder.Append(",");
		builder.Append((data.releaseFlg == true) ? DbDefine.DB_VALUE_TRUE : DbDefine.DB_VALUE_FALSE);		//releaseFlg
		builder.Append(",");
		builder.Append(data.clearNum);									//clearNum
		builder.Append(",");
		builder.Append(data.failedNum);									//failedNum
		builder.Append(");");
		mDb.ExecuteNonQuery(builder.ToString());
	}

	/** データを取り出す.*/
	protected override DungeonCaptureData PutData(DataRow row) {
		return new DungeonCaptureData {
			id = GetIntValue(row, "id"), 
			releaseFlg = GetBoolValue(row, "releaseFlg"), 
			clearNum = GetIntValue(row, "clearNum"), 
			failedNum = GetIntValue(row, "failedNum")
			}; 
	}

	/** 攻略済みのレコードを取得する.*/
	public List<DungeonCaptureData> SelectFromAlreadyClear() {
		List<DungeonCaptureData> list = new List<DungeonCaptureData>();
		StringBuilder builder = new StringBuilder();
		builder.Append("SELECT * FROM ");
		builder.Append(TableName);
		builder.Append(" WHERE ");
		builder.Append(COL_CLEARNUM);
		// With clearNum > 0, a dungeon with one clear is returned and one with zero clears is not;
		// the result is an empty list when nothing matches.
		builder.Append(">");
		builder.Append(0);
		builder.Append(";");
		DataTable table = mDb.ExecuteQuery(builder.ToString());
		foreach(DataRow row in table.Rows) {
			list.Add(PutData(row));
		}
		return list;
	}
}
