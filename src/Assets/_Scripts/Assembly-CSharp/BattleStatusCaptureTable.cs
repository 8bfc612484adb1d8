/*
 * Stores per-position battle state snapshots in the BattleStatusCapture table of a SQLite
 * database, with rows looked up by the pair of side and realPositionId. Update looks that pair up
 * through SelectFromPrimaryKey, then sends either an INSERT or an UPDATE built as literal SQL,
 * quoting the string columns through Escape. PutData turns a query row back into a
 * BattleStatusCaptureData. MargeData reads every row of an older database through a second table
 * instance bound to that database and passes each one to Update on this instance.
 */
using UnityEngine;
using System.Text;


/**
キャラクターステータスキャプチャテーブルクラス.
*/
public class BattleStatusCaptureTable : AbstractDbTable<BattleStatusCaptureData> {

	/// <summary>
	/// Column names used to build the UPDATE and SELECT statements; they must match the table
	/// schema and the keys that PutData reads.
	/// </summary>
	private static readonly string COL_ID = "id"; 
	private static readonly string COL_SIDE = "side"; 
	private static readonly string COL_ORGPOSITIONID = "orgPositionId"; 
	private static readonly string COL_REALPOSITIONID = "realPositionId"; 
	private static readonly string COL_REALHP = "realHp"; 
	private static readonly string COL_REALBUFFKINDS = "realBuffKinds"; 
	private static readonly string COL_REALBUFFIDS = "realBuffIds"; 
	private static readonly string COL_REALBUFFADDSTATEIDS = "realBuffAddStateIds"; 
	private static readonly string COL_REALBUFFFLAGS = "realBuffFlags"; 
	private static readonly string COL_REALBUFFMAXTURNS = "realBuffMaxTurns"; 
	private static readonly string COL_REALBUFFELAPSEDTURNS = "realBuffElapsedTurns"; 
	private static readonly string COL_ACTIVESKILLIDS = "activeSkillIds"; 
	private static readonly string COL_ACTIVESKILLLEVELS = "activeSkillLevels"; 

	/** コンストラクタ.*/
	public BattleStatusCaptureTable(ref SqliteDatabase db) : base(ref db) { }
	
	/** テーブル名を返す.*/
	protected override string TableName { get { return "BattleStatusCapture"; } }

	/** 文字列リテラル用にエスケープする.*/
	private static string Escape(string value) {
		// Doubles each single quote so the value can sit inside a '...' SQL literal, e.g. it's
		// becomes it''s; null passes through, and appending null to a StringBuilder adds nothing,
		// so a null field is stored as an empty string.
		return (value == null) ? value : value.Replace("'", "''");
	}

	/** 旧バージョンのデータベースからデータを引き継ぐ.*/
	public override void MargeData(int oldDbVersion, int newDbVersion, ref SqliteDatabase oldDb) {
		// A second table object bound to the old database, so SelectAll reads old rows while
		// Update on this instance writes to the new database.
		BattleStatusCaptureTable oldTable = new BattleStatusCaptureTable(ref oldDb);
		// Every old row is passed on with no filter; Update still drops rows whose id is at or
		// below the invalid id.
		foreach(BattleStatusCaptureData data in oldTable.SelectAll()) {
			//新しいバージョンのデータベースにINSERTする
			Update(data);
		}
	}

	/** 更新する.*/
	public override void Update(BattleStatusCaptureData data) {
		// A row with an id at or below the invalid marker is ignored and nothing is written.
		if(data.id <= DbDefine.DB_INVALID_PRIMARY_ID) {
			return;
		}

		//存在チェック
		StringBuilder builder = new StringBuilder();
		// Existence is decided by side and realPositionId, not by id: if a row with side 1 and
		// realPositionId 3 is already stored, this call becomes an UPDATE of that row.
		BattleStatusCaptureData d = SelectFromPrimaryKey(data.side, data.realPositionId);
		if(d == null) {
			//SQLにして投げる
			builder.Append("INSERT INTO ");
			builder.Append(TableName);
			// VALUES has no column list, so the values are positional and must follow the table's
			// column order: five integers, then eight quoted strings.
			builder.Append(" VALUES(");
			builder.Append(data.id);										//id
			builder.Append(",");
			builder.Append(data.side);										//side
			builder.Append(",");
			builder.Append(data.orgPositionId);								//orgPositionId
			builder.Append(",");
			builder.Append(data.realPositionId);							//realPositionId
			builder.Append(",");
			builder.Append(data.realHp);									//realHp
			builder.Append(",");
			builder.Append("'");
			builder.Append(Escape(data.realBuffKinds));						//realBuffKinds
			builder.Append("'");
			builder.Append(",");
			builder.Append("'");
			builder.Append(Escape(data.realBuffIds));						//realBuffIds
			builder.Append("'");
			builder.Append(",");
			builder.Append("'");
			builder.Append(Escape(data.realBuffAddStateIds));				//realBuffAddStateIds
			builder.Append("'");
			builder.Append(",");
			builder.Append("'");
			builder.Append(Escape(data.realBuffFlags));						//realBuffFlags
			builder.Append("'");
			builder.Append(",");
			builder.Append("'");
			builder.Append(Escape(data.realBuffMaxTurns));					//realBuffMaxTurns
			builder.Append("'");
			builder.Append(",");
			builder.Append("'");
			builder.Append(Escape(data.realBuffElapsedTurns));				//realBuffElapsedTurns
			builder.Append("'");
			builder.Append(",");
			builder.Append("'");
			builder.Append(Escape(data.activeSkillIds));					//activeSkillIds
			builder.Append("'");
			builder.Append(",");
			builder.Append("'");
			builder.Append(Escape(data.activeSkillLevels));					//activeSkillLevels
			builder.Append("'");
			builder.Append(");");
		}else{
			//SQLにして投げる
			builder.Append("UPDATE ");
			builder.Append(TableName);
			builder.Append(" SET ");
			builder.Append(COL_SIDE);										//side
			builder.Append("=");
			builder.Append(data.side);
			builder.Append(",");
			builder.Append(COL_ORGPOSITIONID);								//orgPositionId
			builder.Append("=");
			builder.Append(data.orgPositionId);
			builder.Append(",");
			builder.Append(COL_REALPOSITIONID);								//realPositionId
			builder.Append("=");
			builder.Append(data.realPositionId);
			builder.Append(",");
			builder.Append(COL_REALHP);										//realHp
			builder.Append("=");
			builder.Append(data.realHp);
			builder.Append(",");
			builder.Append(COL_REALBUFFKINDS);								//realBuffKinds
			builder.Append("=");
			builder.Append("'");
			builder.Append(Escape(data.realBuffKinds));
			builder.Append("'");
			builder.Append(",");
			builder.Append(COL_REALBUFFIDS);								//realBuffIds
			builder.Append("=");
			builder.Append("'");
			builder.Append(Escape(data.realBuffIds));
			builder.Append("'");
			builder.Append(",");
			builder.Append(COL_REALBUFFADDSTATEIDS);						//realBuffAddStateIds
			builder.Append("=");
			builder.Append("'");
			builder.Append(Escape(data.realBuffAddStateIds));
			builder.Append("'");
			builder.Append(",");
			builder.Append(COL_REALBUFFFLAGS);								//realBuffFlags
			builder.Append("=");
			builder.Append("'");
			builder.Append(Escape(data.realBuffFlags));
			builder.Append("'");
			builder.Append(",");
			builder.Append(COL_REALBUFFMAXTURNS);							//realBuffMaxTurns
			builder.Append("=");
			builder.Append("'");
			builder.Append(Escape(data.realBuffMaxTurns));
			builder.Append("'");
			builder.Append(",");
			builder.Append(COL_REALBUFFELAPSEDTURNS);						//realBuffElapsedTurns
			builder.Append("=");
			builder.Append("'");
			builder.Append(Escape(data.realBuffElapsedTurns));
			builder.Append("'");
			builder.Append(",");
			builder.Append(COL_ACTIVESKILLIDS);								//activeSkillIds
			builder.Append("=");
			builder.Append("'");
			builder.Append(Escape(data.activeSkillIds));
			builder.Append("'");
			builder.Append(",");
			builder.Append(COL_ACTIVESKILLLEVELS);							//activeSkillLevels
			builder.Append("=");
			builder.Append("'");
			builder.Append(Escape(data.activeSkillLevels));
			builder.Append("'");
			// The WHERE clause uses the same side and realPositionId pair as the lookup above, so
			// it targets the rows that lookup matched.
			builder.Append(" WHERE ");
			builder.Append(COL_SIDE);
			builder.Append("=");
			builder.Append(data.side);
			builder.Append(" AND ");
			builder.Append(COL_REALPOSITIONID);
			builder.Append("=");
			builder.Append(data.realPositionId);
			builder.Append(";");
		}
		// Nothing here catches an exception thrown by ExecuteNonQuery, so it reaches the caller.
		mDb.ExecuteNonQuery(builder.ToString());
	}

	/** データを取り出す.*/
	protected override BattleStatusCaptureData PutData(DataRow row) {
		// Each column is read by its name; these keys must stay in step with the COL_ constants
		// and the schema.
		return new BattleStatusCaptureData {
			id = GetIntValue(row, "id"), 
			side = GetIntValue(row, "side"), 
			orgPositionId = GetIntValue(row, "orgPositionId"), 
			realPositionId = GetIntValue(row, "realPositionId"), 
			realHp = GetIntValue(row, "realHp"), 
			realBuffKinds = GetStringValue(row, "realBuffKinds"), 
			realBuffIds = GetStringValue(row, "realBuffIds"), 
			realBuffAddStateIds = GetStringValue(row, "realBuffAddStateIds"), 
			realBuffFlags = GetStringValue(row, "realBuffFlags"), 
			realBuffMaxTurns = GetStringValue(row, "realBuffMaxTurns"), 
			realBuffElapsedTurns = GetStringValue(row, "realBuffElapsedTurns"), 
			activeSkillIds = GetStringValue(row, "activeSkillIds"), 
			activeSkillLevels = GetStringValue(row, "activeSkillLevels")
			}; 
	}

	/** プライマリーキーより取得する.*/
	public BattleStatusCaptureData SelectFromPrimaryKey(int side, int realPosId) {
		// Builds a query on the side and realPositionId pair, with both integers written straight
		// into the SQL text.
		StringBuilder builder = new StringBuilder();
		builder.Append("SELECT * FROM ");
		builder.Append(TableName);
		builder.Append(" WHERE ");
		builder.Append(COL_SIDE);
		builder.Append("=");
		builder.Append(side);
		builder.Append(" AND ");
		builder.Append(COL_REALPOSITIONID);
		builder.Append("=");
		builder.Append(realPosId);
		builder.Append(";");
		DataTable table = mDb.ExecuteQuery(builder.ToString());
		// Only the first matching row is converted and returned; when the query yields no rows the
		// method returns null, which Update treats as absent.
		foreach(DataRow row in table.Rows) {
			return PutData(row);
		}
		return null;
	}
}
