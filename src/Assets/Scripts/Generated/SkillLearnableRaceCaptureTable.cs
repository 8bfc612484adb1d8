/*
 * Defines an id/level record and the table class for SkillLearnableRaceCapture. Update writes both
 * values with REPLACE INTO and PutData reads them back. MargeData moves rows from an older
 * database into the current one but skips any row whose level is 0, so such rows do not exist
 * after a merge.
 */
using System.Text;
using UnityEngine;
using System.Data;

public class SkillLearnableRaceCaptureData : AbstractData
{
	public int id;
	public int level;
		
	public SkillLearnableRaceCaptureData()
	{}

	public void DebugPrint()
	{
		Debug.Log("SkillLearnableRaceCaptureData id=" + id + ", level=" + level);
	}
}

public class SkillLearnableRaceCaptureTable : AbstractDbTable<SkillLearnableRaceCaptureData>
{
	public SkillLearnableRaceCaptureTable(ref SqliteDatabase db) : base(ref db) { }

	static readonly string COL_ID = "id";
	static readonly string COL_LEVEL = "level";

	protected override string TableName { get { return "SkillLearnableRaceCapture"; } }

	public override void MargeData(int oldDbVersion, int newDbVersion, ref SqliteDatabase oldDb)
	{
		// A table object over oldDb reads the rows, and Update on this object writes them into the
		// current database; the version numbers are not used.
		var table = new SkillLearnableRaceCaptureTable(ref oldDb);
		var datas = table.SelectAll();
		foreach (var data in datas) {
			if (data.level != 0) {
				Update(data);
			}
		}
	}

	public override void Update(SkillLearnableRaceCaptureData data)
	{

		// Ids at or below the invalid-id marker are skipped without writing.
		if (data.id <= DbDefine.DB_INVALID_PRIMARY_ID) { return; }

		var sb = new StringBuilder();
		sb.Append("REPLACE INTO "); sb.Append(TableName);
		sb.Append(" VALUES(");
		sb.Append(data.id);
		sb.Append(","); sb.Append(data.level);
		sb.Append(");");
		mDb.ExecuteNonQuery(sb.ToString());

	}

	protected override SkillLearnableRaceCaptureData PutData(DataRow row)
	{
		var ret = new SkillLearnableRaceCaptureData(){
			id = GetIntValue(row, "id"),
			level = GetIntValue(row, "level"),
		};
		return ret;
	}
}
