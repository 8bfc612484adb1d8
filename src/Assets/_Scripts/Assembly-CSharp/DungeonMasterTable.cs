/*
 * Reads and writes dungeon master rows in the DungeonMaster table and builds a joined view that
 * combines each dungeon with its progress and its name text. Update and PutData map a whole row to
 * and from DungeonMasterData, quoting the two string columns through Escape.
 * SelectDungeonInfoFromKindId joins this table with DungeonCapture and TextMaster and fills
 * DungeonInfoData objects. MargeData copies nothing from an older database.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

/**
ダンジョンマスターテーブルクラス.
*/
public class DungeonMasterTable : AbstractDbTable<DungeonMasterData> {
	
	private static readonly string COL_ID = "id"; 
	private static readonly string COL_KINDID = "kindId"; 
	private static readonly string COL_NAMEID = "nameId"; 
	private static readonly string COL_DESCRIPTIONID = "descriptionId"; 
	private static readonly string COL_BGMID = "bgmId"; 
	private static readonly string COL_FLOORNUM = "floorNum"; 
	private static readonly string COL_RESTNUM = "restNum"; 
	private static readonly string COL_DROPITEMRANKS = "dropItemRanks"; 
	private static readonly string COL_DROPITEMRATE = "dropItemRate"; 
	private static readonly string COL_DROPITEMLEVELRANGE = "dropItemLevelRange"; 

	/** コンストラクタ.*/
	public DungeonMasterTable(ref SqliteDatabase db) : base(ref db) { }
	
	/** テーブル名を返す.*/
	protected override string TableName { get { return "DungeonMaster"; } }

	/** 文字列リテラル用にエスケープする.*/
	private static string Escape(string value) {
		// Doubles single quotes so the value fits inside a '...' literal; a null value appends
		// nothing, so it is stored as an empty string.
		return (value == null) ? value : value.Replace("'", "''");
	}

	/** 旧バージョンのデータベースからデータを引き継ぐ.*/
	public override void MargeData(int oldDbVersion, int newDbVersion, ref SqliteDatabase oldDb) {
	}

	/** 更新する.*/
	public override void Update(DungeonMasterData data) {
		if(data.id <= DbDefine.DB_INVALID_PRIMARY_ID) {
			return;
		}

		//SQLにして投げる
		StringBuilder builder = new StringBuilder();
		// REPLACE INTO covers both insert and overwrite in one statement; the ten values are
		// positional and must follow the table's column order.
		builder.Append("REPLACE INTO ");
		builder.Append(TableName);
		builder.Append(" VALUES(");
		builder.Append(data.id);										//id
		builder.Append(",");
		builder.Append(data.kindId);									//kindId
		builder.Append(",");
		builder.Append(data.nameId);									//nameId
		builder.Append(",");
		builder.Append(data.descriptionId);								//descriptionId
		builder.Append(",");
		builder.Append(data.bgmId);										//bgmId
		builder.Append(",");
		builder.Append(data.floorNum);									//floorNum
		builder.Append(",");
		builder.Append(data.restNum);									//restNum
		builder.Append(",");
		// Only the two string columns are quoted; the rest are written as bare integers.
		builder.Append("'");
		builder.Append(Escape(data.dropItemRanks));						//dropItemRanks
		builder.Append("'");
		builder.Append(",");
		builder.Append(data.dropItemRate);								//dropItemRate
		builder.Append(",");
		builder.Append("'");
		builder.Append(Escape(data.dropItemLevelRange));				//dropItemLevelRange
		builder.Append("'");
		builder.Append(");");
		mDb.ExecuteNonQuery(builder.ToString());
	}

	/** データを取り出す.*/
	protected override DungeonMasterData PutData(DataRow row) {
		return new DungeonMasterData {
			id = GetIntValue(row, "id"), 
			kindId = GetIntValue(row, "kindId"), 
			nameId = GetIntValue(row, "nameId"), 
			descriptionId = GetIntValue(row, "descriptionId"), 
			bgmId = GetIntValue(row, "bgmId"), 
			floorNum = GetIntValue(row, "floorNum"), 
			restNum = GetIntValue(row, "restNum"), 
			dropItemRanks = GetStringValue(row, "dropItemRanks"), 
			dropItemRate = GetIntValue(row, "dropItemRate"), 
			dropItemLevelRange = GetStringValue(row, "dropItemLevelRange")
			}; 
	}

	/** 種類IDから該当する情報を取得する.*/
	public List<DungeonInfoData> SelectDungeonInfoFromKindId(int kindId) {
		List<DungeonInfoData> infoList = new List<DungeonInfoData>();
		StringBuilder builder = new StringBuilder();
		// These names go straight into the SQL, so they must match the names of the capture and
		// text tables; DungeonCaptureTable uses DungeonCapture.
		string captureTable = "DungeonCapture";
		string textTable = "TextMaster";
		builder.Append("SELECT ");
		builder.Append(TableName).Append(".id as uid, ");	//idは各テーブルごとに持つので、命名の衝突が起きる。そのためテーブル名を前置きしている
		builder.Append(TableName).Append(".kindId, ");
		builder.Append(TableName).Append(".nameId, ");
		builder.Append(TableName).Append(".descriptionId, ");
		builder.Append(TableName).Append(".bgmId, ");
		builder.Append(TableName).Append(".floorNum, ");
		builder.Append(TableName).Append(".restNum, ");
		builder.Append(TableName).Append(".dropItemRanks, ");
		builder.Append(TableName).Append(".dropItemRate, ");
		builder.Append(TableName).Append(".dropItemLevelRange, ");
		builder.Append(captureTable).Append(".releaseFlg, ");
		builder.Append(captureTable).Append(".clearNum, ");
		builder.Append(captureTable).Append(".failedNum, ");
		builder.Append(textTable).Append(".define ");
		builder.Append("FROM ");
		builder.Append("(");
		builder.Append(TableName);
		// Both joins are inner joins, so a dungeon with no DungeonCapture row of the same id, or
		// no TextMaster row for its nameId, is left out of the result.
		builder.Append(" INNER JOIN ");
		builder.Append(captureTable);
		builder.Append(" ON ");
		builder.Append(TableName).Append(".id");
		builder.Append("=");
		builder.Append(captureTable).Append(".id");
		builder.Append(")");
		builder.Append(" INNER JOIN ");
		builder.Append(textTable);
		builder.Append(" ON ");
		builder.Append(TableName).Append(".nameId");
		builder.Append("=");
		builder.Append(textTable).Append(".id");
		builder.Append(" WHERE ");
		// kindId is written into the SQL as an integer, so only dungeons of that kind come back;
		// no match gives an empty list.
		builder.Append(TableName).Append(".kindId=");
		builder.Append(kindId);
		builder.Append(";");
		DataTable table = mDb.ExecuteQuery(builder.ToString());
		// PutData is not used for these rows, because the id arrives under the alias uid and the
		// extra columns need the wider DungeonInfoData type.
		foreach(DataRow row in table.Rows) {
			DungeonInfoData d = new DungeonInfoData();
			// Reads the aliased id; the other columns come back under their plain names.
			d.id = GetIntValue(row, "uid");
			d.kindId = GetIntValue(row, "kindId");
			d.nameId = GetIntValue(row, "nameId");
			d.descriptionId = GetIntValue(row, "descriptionId");
			d.bgmId = GetIntValue(row, "bgmId");
			d.floorNum = GetIntValue(row, "floorNum");
			d.restNum = GetIntValue(row, "restNum");
			d.dropItemRanks = GetStringValue(row, "dropItemRanks");
			d.dropItemRate = GetIntValue(row, "dropItemRate");
			d.dropItemLevelRange = GetStringValue(row, "dropItemLevelRange");
			d.releaseFlg = GetBoolValue(row, "releaseFlg");
			d.clearNum = GetIntValue(row, "clearNum");
			d.failedNum = GetIntValue(row, "failedNum");
			d.nameDefine = GetStringValue(row, "define");
			infoList.Add(d);
		}
		return infoList;
	}
}
