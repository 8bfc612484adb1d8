/*
 * Defines PartySpecialCaptureData (id, level and a skill-id text field) and the table class that
 * stores it in PartySpecialCapture. Update writes the three fields with REPLACE INTO in column
 * order, and PutData reads a row back. MargeData copies every row from an older database into the
 * current one through Update.
 */
using System.Text;
using UnityEngine;
using System;
using System.Data;

public class PartySpecialCaptureData : AbstractData
{
	public int id;
	public int level;
	/// <summary>
	/// Starts as an empty string, so an unset value is written as '' and is not null.
	/// </summary>
	public string activeSkillIds = string.Empty;
		
	public PartySpecialCaptureData()
	{}

	public void DebugPrint()
	{
		Debug.Log("PartySpecialCaptureData id=" + id + ", level=" + level + ", activeSkillIds=" + activeSkillIds);
	}
}

public class PartySpecialCaptureTable : AbstractDbTable<PartySpecialCaptureData>
{
	public PartySpecialCaptureTable(ref SqliteDatabase db) : base(ref db) { }

	static readonly string COL_ID = "id";
	static readonly string COL_LEVEL = "level";
	static readonly string COL_ACTIVESKILLIDS = "activeSkillIds";

	protected override string TableName { get { return "PartySpecialCapture"; } }

	static string EscapeText(string value)
	{
		return value == null ? null : value.Replace("'", "''");
	}

	public override void MargeData(int oldDbVersion, int newDbVersion, ref SqliteDatabase oldDb)
	{
		var table = new PartySpecialCaptureTable(ref oldDb);
		var datas = table.SelectAll();
		foreach (var data in datas) {
			Update(data);
		}
	}

	public override void Update(PartySpecialCaptureData data)
	{

		// Ids at or below the invalid-id marker are dropped without writing.
		if (data.id <= DbDefine.DB_INVALID_PRIMARY_ID) { return; }

		var sb = new StringBuilder();
		sb.Append("REPLACE INTO "); sb.Append(TableName);
		sb.Append(" VALUES(");
		sb.Append(data.id);
		sb.Append(","); sb.Append(data.level);
		// The text column is escaped and quoted last, matching its position as the third column.
		sb.Append(","); sb.Append("'"); sb.Append(EscapeText(data.activeSkillIds)); sb.Append("'");
		sb.Append(");");
		mDb.ExecuteNonQuery(sb.ToString());

	}

	protected override PartySpecialCaptureData PutData(DataRow row)
	{
		var ret = new PartySpecialCaptureData(){
			id = GetIntValue(row, "id"),
			level = GetIntValue(row, "level"),
			activeSkillIds = GetStringValue(row, "activeSkillIds"),
		};
		return ret;
	}
}
