/*
 * Adds a level to the skill row; SelectAllSkillFromRaceId fills it from the capture table's level
 * column.
 */
using UnityEngine;

public class SkillMasterDataWithLevel : SkillMasterData
{
	/// <summary>
	/// レベル
	/// </summary>
	public int level;

	public SkillMasterDataWithLevel()
	{

	}


	/// <summary>
	/// This method hides the base DebugPrint rather than overriding it, so a call through a
	/// SkillMasterData reference omits level.
	/// </summary>
	public void DebugPrint()
	{
		Debug.Log("SkillMasterDataWithLevel " 
			+ "id=" + id
			+ ", nameId=" + nameId
			+ ", descriptionId=" + descriptionId
			+ ", kindFlg=" + kindFlg
			+ ", timingFlg=" + timingFlg
			+ ", multipleFlg=" + (multipleFlg ? "true" : "false")
			+ ", itemKindFlgs=" + itemKindFlgs
			+ ", level=" + level
			);
	}
}
