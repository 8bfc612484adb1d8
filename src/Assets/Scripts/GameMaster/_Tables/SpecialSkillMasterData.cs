using UnityEngine;

/// <summary>
/// The id lists hold ids separated by '.', the form that SelectFromPassiveSkillId searches.
/// passiveSkilIds keeps its spelling because it must match the column name.
/// </summary>
public class SpecialSkillMasterData : AbstractData
{
	/// <summary>
	/// 種族ID
	/// </summary>
	public int raceId;

	/// <summary>
	/// 職業ID
	/// </summary>
	public int jobId;

	/// <summary>
	/// 獲得可能スキル
	/// </summary>
	public string activeSkillIds = string.Empty;

	/// <summary>
	/// 獲得可能パッシブ
	/// </summary>
	public string passiveSkilIds = string.Empty;

	public SpecialSkillMasterData()
	{

	}

	public void DebugPrint()
	{
		Debug.Log("SpecialSkillMasterData "
			+ "raceId=" + raceId
			+ ", jobId=" + jobId
			+ ", activeSkillIds=" + activeSkillIds
			+ ", passiveSkilIds=" + passiveSkilIds
			);
	}
}
