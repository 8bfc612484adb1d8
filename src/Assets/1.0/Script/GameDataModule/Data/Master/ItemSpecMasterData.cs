/*
 * Holds one row of item spec data for an item at a given level: id, level, element id and the
 * skill id and level strings, plus the stat and resistance fields it inherits from Status.
 * DebugPrint writes every field to the Unity log, and GetValueString joins all of them into one
 * string.
 */
using UnityEngine;

/// <summary>
/// アイテムのスペックデータ.
/// </summary>
public class ItemSpecMasterData : Status , AbstractData
{
	/// <summary>
	/// ID.
	/// </summary>
	public int id;
	
	/// <summary>
	/// レベル.
	/// </summary>
	public int level;
	
	/// <summary>
	/// 属性ID
	/// </summary>
	public int elementsId;
	
	/// <summary>
	/// 発動スキルID
	/// </summary>
	public string activeSkillIds = string.Empty;
	
	/// <summary>
	/// 発動スキルレベル
	/// </summary>
	public string activeSkillLevels = string.Empty;
	
	/// <summary>
	/// 効果スキルID
	/// </summary>
	public string passiveSkilIds = string.Empty;
	
	/// <summary>
	/// 効果スキルレベル
	/// </summary>
	public string passiveSkilLevels = string.Empty;
	
	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public ItemSpecMasterData()
	{
	}

	/// <summary>
	/// デバッグ用プリント.
	/// </summary>
	public void DebugPrint()
	{
		// Every field is logged on one line as name=value pairs separated by commas, including the
		// stat fields declared in the base type.
		Debug.Log( "ItemSpecMasterData id=" + id + 
			", level=" + level + 
			", elementsId=" + elementsId + 
			", hp=" + hp + 
			", str=" + str + 
			", vit=" + vit + 
			", intl=" + intl + 
			", agi=" + agi + 
			", dex=" + dex + 
			", luk=" + luk + 
			
			", fireRes=" + fireRes + 
			", waterRes=" + waterRes + 
			", thunderRes=" + thunderRes + 
			", windRes=" + windRes + 
			", earthRes=" + earthRes + 
			", lightRes=" + lightRes + 
			", darkRes=" + darkRes + 
			
			", poisonRes=" + poisonRes + 
			", paralysisRes=" + paralysisRes + 
			", blindRes=" + blindRes + 
			", sleepRes=" + sleepRes + 
			", panicRes=" + panicRes + 
			", silentRes=" + silentRes + 
			", deathRes=" + deathRes + 

			", avoidRate=" + avoidRate + 
			", counterRate=" + counterRate + 
			", magicAvoidRate=" + magicAvoidRate + 
			", magicCounterRate=" + magicCounterRate + 
			", criticalRate=" + criticalRate + 
			
			", activeSkillIds=" + activeSkillIds + 
			", activeSkillLevels=" + activeSkillLevels + 
			", passiveSkilIds=" + passiveSkilIds + 
			", passiveSkilLevels=" + passiveSkilLevels + 
			
			", specialTargetCoefOne=" + specialTargetCoefOne + 
			", specialTargetCoefTwo=" + specialTargetCoefTwo + 
			", specialTargetCoefThree=" + specialTargetCoefThree + 
			"" );
	}
	
	/// <summary>
	/// 文字列取得.
	/// </summary>
	/// <returns>The value string.</returns>
	public string GetValueString()
	{
		// Because the first operand is a string, every later + appends text instead of adding
		// numbers; with id 2 and level 3 the string gains "23", not 5. No separators are inserted,
		// so reordering these terms changes the result.
		return activeSkillIds +
		activeSkillLevels +
		passiveSkilIds +
		passiveSkilLevels + 
		id + 
		level + 
		elementsId + 
		hp + 
		str + 
		vit + 
		intl + 
		agi + 
		dex + 
		luk +
	
		fireRes +
		waterRes +
		thunderRes +
		windRes +
		earthRes +
		lightRes +
		darkRes +
		
		poisonRes +
		paralysisRes +
		blindRes +
		sleepRes +
		panicRes +
		silentRes +
		deathRes +
		
		avoidRate +
		counterRate +
		magicAvoidRate +
		magicCounterRate +
		criticalRate +
		
		specialTargetCoefOne +
		specialTargetCoefTwo +
		specialTargetCoefThree;
	}
}
