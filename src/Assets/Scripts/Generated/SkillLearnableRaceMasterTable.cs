/*
 * Declares SkillLearnableRaceMasterData, a record linking a race id to a skill id with a maximum
 * level and two prerequisite text fields that start as empty strings; DebugPrint logs every field
 * on one line.
 */
using UnityEngine;

public class SkillLearnableRaceMasterData : AbstractData
{
	public int id;
	public int raceId;
	public int skillId;
	public int maxLevel;
	public string prerequisiteIds = string.Empty;
	public string prerequisiteSkillLevels = string.Empty;
		
	public SkillLearnableRaceMasterData()
	{}

	public void DebugPrint()
	{
		Debug.Log("SkillLearnableRaceMasterData id=" + id + ", raceId=" + raceId + ", skillId=" + skillId + ", maxLevel=" + maxLevel + ", prerequisiteIds=" + prerequisiteIds + ", prerequisiteSkillLevels=" + prerequisiteSkillLevels);
	}
}
