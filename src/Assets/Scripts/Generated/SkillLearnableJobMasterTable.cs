/*
 * Defines SkillLearnableJobMasterData, which links a job id to a skill id with a maximum level and
 * two prerequisite text fields, and the table class for SkillLearnableJobMaster. Update and
 * PutData write and read single rows. SelectFromJobIdAndSkillId looks up one link and falls back
 * to job id 0 when the given job has none. SelectAllSkillFromJobId joins this table with
 * SkillLearnableJobCapture and SkillMaster to list the skills of one kind for a job, together with
 * their captured level. MargeData does nothing.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using System;
using System.Data;

public class SkillLearnableJobMasterData : AbstractData
{
	public int id;
	public int jobId;
	public int skillId;
	public int maxLevel;
	public string prerequisiteIds = string.Empty;
	public string prerequisiteSkillLevels = string.Empty;
		
	public SkillLearnableJobMasterData()
	{}

	public void DebugPrint()
	{
		Debug.Log("SkillLearnableJobMasterData id=" + id + ", jobId=" + jobId + ", skillId=" + skillId + ", maxLevel=" + maxLevel + ", prerequisiteIds=" + prerequisiteIds + ", prerequisiteSkillLevels=" + prerequisiteSkillLevels);
	}

}

public class SkillLearnableJobMasterTable : AbstractDbTable<SkillLearnableJobMasterData>
{
	public SkillLearnableJobMasterTable(ref SqliteDatabase db) : base(ref db) { }

	static readonly string COL_ID = "id";
	static readonly string COL_JOBID = "jobId";
	static readonly string COL_SKILLID = "skillId";
	static readonly string COL_MAXLEVEL = "maxLevel";
	static readonly string COL_PREREQUISITEIDS = "prerequisiteIds";
	static readonly string COL_PREREQUISITESKILLLEVELS = "prerequisiteSkillLevels";

	protected override string TableName { get { return "SkillLearnableJobMaster"; } }

	static string EscapeText(string value)
	{
		return value == null ? null : value.Replace("'", "''");
	}

	public override void MargeData(int oldDbVersion, int newDbVersion, ref SqliteDatabase oldDb)
	{
	}

	public override void Update(SkillLearnableJobMasterData data)
	{

		// Ids at or below the invalid-id marker make Update return without writing.
		if (data.id <= DbDefine.DB_INVALID_PRIMARY_ID) { return; }

		var sb = new StringBuilder();
		sb.Append("REPLACE INTO "); sb.Append(TableName);
		sb.Append(" VALUES(");
		sb.Append(data.id);
		sb.Append(","); sb.Append(data.jobId);
		sb.Append(","); sb.Append(data.skillId);
		sb.Append(","); sb.Append(data.maxLevel);
		// Both prerequisite fields are text, so each is escaped and quoted; they are stored
		// exactly as given, without any parsing.
		sb.Append(","); sb.Append("'"); sb.Append(EscapeText(data.prerequisiteIds)); sb.Append("'");
		sb.Append(","); sb.Append("'"); sb.Append(EscapeText(data.prerequisiteSkillLevels)); sb.Append("'");
		sb.Append(");");
		mDb.ExecuteNonQuery(sb.ToString());

	}

	protected override SkillLearnableJobMasterData PutData(DataRow row)
	{
		var ret = new SkillLearnableJobMasterData(){
			id = GetIntValue(row, "id"),
			jobId = GetIntValue(row, "jobId"),
			skillId = GetIntValue(row, "skillId"),
			maxLevel = GetIntValue(row, "maxLevel"),
			prerequisiteIds = GetStringValue(row, "prerequisiteIds"),
			prerequisiteSkillLevels = GetStringValue(row, "prerequisiteSkillLevels"),
		};
		return ret;
	}

	/// <summary>
	/// Tries the exact job first and, if nothing is found, retries with job id 0, so a job-0 row
	/// serves every job that lacks its own row. If the second lookup also yields null, null is
	/// returned.
	/// </summary>
	public SkillLearnableJobMasterData SelectFromJobIdAndSkillId(int jobId, int skillId)
	{
		var ret = SelectFromPrimaryAndSecondaryKey(COL_JOBID, COL_SKILLID, jobId, skillId);
		if (ret == null)
		{
			ret = SelectFromPrimaryAndSecondaryKey(COL_JOBID, COL_SKILLID, 0, skillId);
		}
		return ret;
	}

	/// <summary>
	/// kindFlg 0 selects active skills and 1 selects passive ones; the shared query compares it
	/// with SkillMaster.kindFlg.
	/// </summary>
	public List<SkillMasterDataWithLevel> SelectAllActiveSkillFromJobId(int jobId)
	{
		return SelectAllSkillFromJobId(jobId, 0);
	}

	public List<SkillMasterDataWithLevel> SelectAllPassivekillFromJobId(int jobId)
	{
		return SelectAllSkillFromJobId(jobId, 1);
	}

	List<SkillMasterDataWithLevel> SelectAllSkillFromJobId(int jobId, int kindFlg)
	{
		// The names of the two joined tables are written as literals, so they must match those
		// tables' names in the database.
		var tjsc = "SkillLearnableJobCapture";
		var tsm = "SkillMaster";

		var ret = new List<SkillMasterDataWithLevel>();

		var sb = new StringBuilder();
		sb.Append("SELECT ");
		sb.Append(tsm).Append(".id").Append(", ");
		sb.Append(tsm).Append(".nameId").Append(", ");
		sb.Append(tsm).Append(".descriptionId").Append(", ");
		sb.Append(tsm).Append(".kindFlg").Append(", ");
		sb.Append(tsm).Append(".timingFlg").Append(", ");
		sb.Append(tsm).Append(".multipleFlg").Append(", ");
		sb.Append(tsm).Append(".itemKindFlgs").Append(", ");

		// level is the only column taken from the capture table. The rest come from SkillMaster,
		// so id in each result is the skill id, not this table's id.
		sb.Append(tjsc).Append(".level");

		sb.Append(" FROM ");
		sb.Append("(");
		sb.Append(TableName); // SkillLearnableJobMaster
		// Inner joins mean a skill appears only when this table has a row for it, the capture
		// table has a row with the same id, and SkillMaster holds the skill. A link with no
		// capture row is left out.
		sb.Append(" INNER JOIN ");
		sb.Append(tjsc);
		sb.Append(" ON ");
		sb.Append(TableName).Append(".id");
		sb.Append("=");
		sb.Append(tjsc).Append(".id");
		sb.Append(")");
		sb.Append(" INNER JOIN ");
		sb.Append(tsm);
		sb.Append(" ON ");
		sb.Append(TableName).Append(".skillId");
		sb.Append("=");
		sb.Append(tsm).Append(".id");
		sb.Append(" WHERE ");
		// The parentheses keep the OR inside the job test, so the kind filter applies to both job
		// branches; e.g. jobId 4 and kindFlg 1 give "(jobId=4 OR jobId=0) AND kindFlg=1". Rows for
		// both the job and job 0 are all returned.
		sb.Append("(");
		sb.Append(TableName).Append(".jobId");
		sb.Append("=");
		sb.Append(jobId);
		sb.Append(" OR ");
		sb.Append(TableName).Append(".jobId");
		sb.Append("=");
		sb.Append(0);
		sb.Append(")");
		sb.Append(" AND ");
		sb.Append(tsm).Append(".kindFlg");
		sb.Append("=");
		sb.Append(kindFlg);
		// Results are ordered by this table's id, not by skill id.
		sb.Append(" ORDER BY ");
		sb.Append(TableName).Append(".id");
		sb.Append(";");
		var dataTable = mDb.ExecuteQuery(sb.ToString());
		// Fields are read by bare column name, which works because the SELECT names each column
		// once.
		foreach (DataRow row in dataTable.Rows)
		{
			var data = new SkillMasterDataWithLevel();
			data.id = GetIntValue(row, "id");
			data.nameId = GetIntValue(row, "nameId");
			data.descriptionId = GetIntValue(row, "descriptionId");
			data.kindFlg = GetIntValue(row, "kindFlg");
			data.timingFlg = GetIntValue(row, "timingFlg");
			data.multipleFlg = GetBoolValue(row, "multipleFlg");
			data.itemKindFlgs = GetStringValue(row, "itemKindFlgs");
			data.level = GetIntValue(row, "level");
			ret.Add(data);
		}
		return ret;
	}
}
