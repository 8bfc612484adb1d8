/*
 * Holds one SkillSpecMaster row, a skill at one level. DeepCopy duplicates all nine fields, and
 * DebugPrint logs them through Debug.Log.
 */
using UnityEngine;

public class SkillSpecMasterData : AbstractData
{
	public int id;
	public int skillId;
	public int level;
	public int nextExp;
	public int targetId;
	public int damageId;
	public string randomSelectIds = string.Empty;
	public string effectIds = string.Empty;
	public string effectInvokeRates = string.Empty;

	public SkillSpecMasterData()
	{

	}

	/// <summary>
	/// Deeps the copy.
	/// </summary>
	/// <param name="org">Org.</param>
	public void DeepCopy( SkillSpecMasterData org )
	{
		id = org.id;
		skillId = org.skillId;
		level = org.level;
		nextExp = org.nextExp;
		// string.Copy throws on null, so randomSelectIds, effectIds and effectInvokeRates in org
		// must all be non-null; the fields' string.Empty defaults meet this.
		randomSelectIds = string.Copy( org.randomSelectIds );
		targetId = org.targetId;
		damageId = org.damageId;
		effectIds = string.Copy( org.effectIds );
		effectInvokeRates = string.Copy( org.effectInvokeRates );
	}

	public void DebugPrint()
	{
		Debug.Log("SkillSpecMasterData " 
			+ "id=" + id
			+ ", skillId=" + skillId
			+ ", level=" + level
			+ ", nextExp=" + nextExp
			+ ", randomSelectIds=" + randomSelectIds
			+ ", targetId=" + targetId
			+ ", damageId=" + damageId
			+ ", effectIds=" + effectIds
			+ ", effectInvokeRates=" + effectInvokeRates
			);
	}
}
