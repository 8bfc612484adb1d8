/*
 * Stores a release level per enemy id in the EnemyCapture table. Update writes rows with REPLACE
 * INTO and PutData maps them back. MargeData copies rows from an older database, skipping those
 * with a release level of -1. Two queries return the rows with a release level of zero or more,
 * split at id 1001.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

/**
敵キャプチャテーブルクラス.
*/
public class EnemyCaptureTable : AbstractDbTable<EnemyCaptureData> {
	
	private static readonly string COL_ID = "id"; 
	private static readonly string COL_RELEASELEVEL = "releaseLevel"; 

	/** コンストラクタ.*/
	public EnemyCaptureTable(ref SqliteDatabase db) : base(ref db) { }
	
	/** テーブル名を返す.*/
	protected override string TableName { get { return "EnemyCapture"; } }

	/** 旧バージョンのデータベースからデータを引き継ぐ.*/
	public override void MargeData(int oldDbVersion, int newDbVersion, ref SqliteDatabase oldDb) {
		//古いデータベースにカラムが無い可能性がある現在は回避しておく
		try{
			// Any SqliteException raised while reading the old table or writing rows ends the copy
			// without an error; rows written before it stay in the new database.
			EnemyCaptureTable oldTable = new EnemyCaptureTable(ref oldDb);
			foreach(EnemyCaptureData data in oldTable.SelectAll()) {
				//新しいバージョンのデータベースにINSERTする
				if(data.releaseLevel != -1) {
					// Only rows with a release level of -1 are skipped; every other level, 0
					// included, is copied.
					Update(data);
				}
			}
		} catch(SqliteException) {
		}
	}

	/** 更新する.*/
	public override void Update(EnemyCaptureData data) {
		if(data.id <= DbDefine.DB_INVALID_PRIMARY_ID) {
			return;
		}

		//SQLにして投げる
		StringBuilder builder = new StringBuilder();
		// REPLACE INTO inserts or overwrites in one statement; id comes first, then releaseLevel,
		// following the table's column order.
		builder.Append("REPLACE INTO ");
		builder.Append(TableName);
		builder.Append(" VALUES(");
		builder.Append(data.id);										//id
		builder.Append(",");
		builder.Append(data.releaseLevel);								//releaseLevel
		builder.Append(");");
		mDb.ExecuteNonQuery(builder.ToString());
	}

	/** データを取り出す.*/
	protected override EnemyCaptureData PutData(DataRow row) {
		return new EnemyCaptureData {
			id = GetIntValue(row, "id"), 
			releaseLevel = GetIntValue(row, "releaseLevel")
			}; 
	}

	/** 開放されているレコードを取得する.*/
	public List<EnemyCaptureData> SelectAlreadyReleased() {
		List<EnemyCaptureData> list = new List<EnemyCaptureData>();
		StringBuilder builder = new StringBuilder();
		builder.Append("SELECT * FROM ");
		builder.Append(TableName);
		builder.Append(" WHERE ");
		builder.Append(COL_RELEASELEVEL);
		builder.Append(">=");
		builder.Append(0);
		builder.Append(" AND ");
		builder.Append(COL_ID);
		// Only ids below 1001: id 1000 with level 0 is returned here, id 1001 is not.
		builder.Append("<");
		builder.Append(1001);
		builder.Append(";");
		DataTable table = mDb.ExecuteQuery(builder.ToString());
		foreach(DataRow row in table.Rows) {
			list.Add(PutData(row));
		}
		return list;
	}

	/** おまけダンジョン用に開放されているレコードを取得する.*/
	public List<EnemyCaptureData> SelectAlreadyReleasedInOmakeDungeon() {
		List<EnemyCaptureData> list = new List<EnemyCaptureData>();
		StringBuilder builder = new StringBuilder();
		builder.Append("SELECT * FROM ");
		builder.Append(TableName);
		builder.Append(" WHERE ");
		builder.Append(COL_RELEASELEVEL);
		builder.Append(">=");
		builder.Append(0);
		builder.Append(" AND ");
		builder.Append(COL_ID);
		// This is the other side of the id filter in SelectAlreadyReleased, so a row with id 1001
		// or above and a level of zero or more lands here.
		builder.Append(">=");
		builder.Append(1001);
		builder.Append(";");
		DataTable table = mDb.ExecuteQuery(builder.ToString());
		foreach(DataRow row in table.Rows) {
			list.Add(PutData(row));
		}
		return list;
	}
}
