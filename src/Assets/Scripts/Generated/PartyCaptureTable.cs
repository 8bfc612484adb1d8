/*
 * Maps the PartyCapture SQLite table to PartyCaptureData objects. It builds SQL text with a
 * StringBuilder and runs it through the base class's mDb. Update writes one full row with REPLACE
 * INTO, and PutData turns each DataRow back into an object. The Select methods filter by race and
 * job, by position, by dead flag or by a single position. MargeData carries rows from an older
 * database into the current one: a second table object bound to the old database reads them, and
 * each row is passed to Update.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using System;
using System.Data;

public class PartyCaptureTable : AbstractDbTable<PartyCaptureData>
{
	public PartyCaptureTable(ref SqliteDatabase db) : base(ref db) { }

	static readonly string COL_ID = "id";
	static readonly string COL_NAME = "name";
	static readonly string COL_SEXID = "sexId";
	static readonly string COL_RACEID = "raceId";
	static readonly string COL_JOBID = "jobId";
	static readonly string COL_LEVEL = "level";
	static readonly string COL_SOULPOINT = "soulPoint";
	static readonly string COL_POSITIONID = "positionId";
	static readonly string COL_DEADFLG = "deadFlg";
	static readonly string COL_ACTIVESKILLIDS = "activeSkillIds";

	protected override string TableName { get { return "PartyCapture"; } }

	/// <summary>
	/// Doubles each single quote so a text value can sit inside a '...' SQL literal; for example
	/// it's becomes it''s. A null input stays null.
	/// </summary>
	static string EscapeText(string value)
	{
		return value == null ? null : value.Replace("'", "''");
	}

	public override void MargeData(int oldDbVersion, int newDbVersion, ref SqliteDatabase oldDb)
	{
		// A second instance bound to oldDb reads the old rows, while Update on this instance
		// writes into the current database; the two version numbers are not consulted.
		var table = new PartyCaptureTable(ref oldDb);
		var datas = table.SelectAll();
		foreach (var data in datas) {
			Update(data);
		}
	}

	public override void Update(PartyCaptureData data)
	{

		// Rows whose id is at or below the invalid-id marker are skipped silently, so nothing is
		// written and no error is raised.
		if (data.id <= DbDefine.DB_INVALID_PRIMARY_ID) { return; }

		// REPLACE INTO with a positional VALUES list inserts a row or overwrites the one with the
		// same key, so the appended values must follow the table's column order exactly: id, name,
		// sexId, raceId, jobId, level, soulPoint, positionId, deadFlg, activeSkillIds.
		var sb = new StringBuilder();
		sb.Append("REPLACE INTO "); sb.Append(TableName);
		sb.Append(" VALUES(");
		sb.Append(data.id);
		// Text fields are escaped and then wrapped in single quotes; a null name appends nothing
		// between the quotes, so it is stored as the empty literal ''.
		sb.Append(","); sb.Append("'"); sb.Append(EscapeText(data.name)); sb.Append("'");
		sb.Append(","); sb.Append(data.sexId);
		sb.Append(","); sb.Append(data.raceId);
		sb.Append(","); sb.Append(data.jobId);
		sb.Append(","); sb.Append(data.level);
		sb.Append(","); sb.Append(data.soulPoint);
		sb.Append(","); sb.Append(data.positionId);
		// The boolean is written as the database's true/false value constants rather than as C#
		// bool text.
		sb.Append(","); sb.Append(data.deadFlg ? DbDefine.DB_VALUE_TRUE : DbDefine.DB_VALUE_FALSE);
		sb.Append(","); sb.Append("'"); sb.Append(EscapeText(data.activeSkillIds)); sb.Append("'");
		sb.Append(");");
		mDb.ExecuteNonQuery(sb.ToString());

	}

	/// <summary>
	/// Column names here are spelled out as literals, so they must match the COL_ constants and the
	/// table schema.
	/// </summary>
	protected override PartyCaptureData PutData(DataRow row)
	{
		var ret = new PartyCaptureData(){
			id = GetIntValue(row, "id"),
			name = GetStringValue(row, "name"),
			sexId = GetIntValue(row, "sexId"),
			raceId = GetIntValue(row, "raceId"),
			jobId = GetIntValue(row, "jobId"),
			level = GetIntValue(row, "level"),
			soulPoint = GetIntValue(row, "soulPoint"),
			positionId = GetIntValue(row, "positionId"),
			deadFlg = GetBoolValue(row, "deadFlg"),
			activeSkillIds = GetStringValue(row, "activeSkillIds"),
		};
		return ret;
	}

	public List<PartyCaptureData> SelectFromRaceIdAndJobId(int raceId, int jobId)
	{
		var ret = new List<PartyCaptureData>();

		var sb = new StringBuilder();
		sb.Append("SELECT * FROM "); sb.Append(TableName);
		sb.Append(" WHERE ");
		// Both ids are appended as numbers, so the WHERE clause needs no quoting; e.g. raceId 3
		// and jobId 5 give "WHERE raceId=3 AND jobId=5".
		sb.Append(COL_RACEID); sb.Append("="); sb.Append(raceId);
		sb.Append(" AND ");
		sb.Append(COL_JOBID); sb.Append("="); sb.Append(jobId);
		sb.Append(";");
		var dataTable = mDb.ExecuteQuery(sb.ToString());
		foreach (DataRow row in dataTable.Rows)
		{
			ret.Add(PutData(row));
		}
		return ret;
	}

	public List<PartyCaptureData> SelectAllOrderByPositionId()
	{
		var ret = new List<PartyCaptureData>();

		var sb = new StringBuilder();
		sb.Append("SELECT * FROM "); sb.Append(TableName);
		sb.Append(" WHERE ");
		// Only rows with a positive positionId are returned, in ascending order, so a row with
		// positionId 0 or below never appears in this list.
		sb.Append(COL_POSITIONID); sb.Append(">"); sb.Append(0);
		sb.Append(" ORDER BY ");
		sb.Append(COL_POSITIONID); sb.Append(" ASC");
		sb.Append(";");
		var dataTable = mDb.ExecuteQuery(sb.ToString());
		foreach (DataRow row in dataTable.Rows)
		{
			ret.Add(PutData(row));
		}
		return ret;
	}

	/// <summary>
	/// Alive and dead rows are told apart by the query comparing deadFlg with 0 and 1.
	/// </summary>
	public List<PartyCaptureData> SelectAllOnlyAlive()
	{
		return SelectFromDeadFlg(0);
	}

	public List<PartyCaptureData> SelectAllOnlyDead()
	{
		return SelectFromDeadFlg(1);
	}

	List<PartyCaptureData> SelectFromDeadFlg(int deadFlg)
	{
		var ret = new List<PartyCaptureData>();

		var sb = new StringBuilder();
		sb.Append("SELECT * FROM "); sb.Append(TableName);
		sb.Append(" WHERE ");
		sb.Append(COL_DEADFLG); sb.Append("="); sb.Append(deadFlg);
		sb.Append(";");
		var dataTable = mDb.ExecuteQuery(sb.ToString());
		foreach (DataRow row in dataTable.Rows)
		{
			ret.Add(PutData(row));
		}
		return ret;
	}

	public PartyCaptureData SelectFromPositionId(int positionId)
	{
		// A position at or below the invalid-id marker returns null without querying; if several
		// rows share the position, only the first row returned is used, and no match also gives
		// null.
		if (positionId > DbDefine.DB_INVALID_PRIMARY_ID)
		{
			var sb = new StringBuilder();
			sb.Append("SELECT * FROM "); sb.Append(TableName);
			sb.Append(" WHERE ");
			sb.Append(COL_POSITIONID); sb.Append("="); sb.Append(positionId);
			sb.Append(";");
			var dataTable = mDb.ExecuteQuery(sb.ToString());
			if (dataTable.Rows.Count > 0)
			{
				return PutData(dataTable[0]);
			}
		}
		return null;
	}

}
