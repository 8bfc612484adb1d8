/*
 * Defines a two-column id/level record and its table, SkillLearnableJobCapture. Update writes both
 * values with REPLACE INTO and PutData reads them back. MargeData copies rows from an older
 * database through Update but leaves out any row whose level is 0.
 */
using System.Text;
using UnityEngine;
using System.Data;

public class SkillLearnableJobCaptureData : AbstractData
{
	public int id;
	public int level;
		
	public SkillLearnableJobCaptureData()
	{}

	public void DebugPrint()
	{
		Debug.Log("SkillLearnableJobCaptureData id=" + id + ", level=" + level);
	}
}

public class SkillLearnableJobCaptureTable : AbstractDbTable<SkillLearnableJobCaptureData>
{
	public SkillLearnableJobCaptureTable(ref SqliteDatabase db) : base(ref db) { }

	static readonly string COL_ID = "id";
	static readonly string COL_LEVEL = "level";

	protected override string TableName { get { return "SkillLearnableJobCapture"; } }

	public override void MargeData(int oldDbVersion, int newDbVersion, ref SqliteDatabase oldDb)
	{
		var table = new SkillLearnableJobCaptureTable(ref oldDb);
		var datas = table.SelectAll();
		foreach (var data in datas) {
			// Rows with level 0 are not copied, so after a merge they are absent rather than
			// stored with level 0.
			if (data.level != 0) {
				Update(data);
			}
		}
	}

	public override void Update(SkillLearnableJobCaptureData data)
	{

		// Ids at or below the invalid-id marker are skipped; otherwise e.g. id 7, level 2 is
		// written as "VALUES(7,2)".
		if (data.id <= DbDefine.DB_INVALID_PRIMARY_ID) { return; }

		var sb = new StringBuilder();
		sb.Append("REPLACE INTO "); sb.Append(TableName);
		sb.Append(" VALUES(");
		sb.Append(data.id);
		sb.Append(","); sb.Append(data.level);
		sb.Append(");");
		mDb.ExecuteNonQuery(sb.ToString());

	}

	protected override SkillLearnableJobCaptureData PutData(DataRow row)
	{
		var ret = new SkillLearnableJobCaptureData(){
			id = GetIntValue(row, "id"),
			level = GetIntValue(row, "level"),
		};
		return ret;
	}
}
