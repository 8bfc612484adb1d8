/*
 * Holds one enemy master row: text, icon, race and job ids, skill lists and an experience value,
 * on top of the battle stats that come with its Status base. DebugPrint logs these fields,
 * together with the inherited hp, attribute, resistance and rate values, on one line.
 */
using UnityEngine;

/**
敵マスターデータクラス.
battleParam設定を継承している.
*/
public class EnemyMasterData : Status, AbstractData {
	public int id;										//ID
	public int nameId;									//名前文字列ID
	public int descriptionId;							//説明文字列ID
	public int iconId;									//アイコンID
	public int raceId;									//種族ID
	public int jobId;									//職業ID
	/// <summary>
	/// Active and passive skills each use an id string and a level string, and all four default to
	/// an empty string rather than null.
	/// </summary>
	public string activeSkillIds = string.Empty;		//アクティブスキルID
	public string activeSkillLevels = string.Empty;		//アクティブスキルレベル
	public string passiveSkillIds = string.Empty;		//パッシブスキルID
	public string passiveSkillLevels = string.Empty;	//パッシブスキルレベル
	public int haveExp;									//経験値

	/** コンストラクタ.*/
	public EnemyMasterData() { }

	/** デバッグ用のプリント出力.*/
	public void DebugPrint() {
		// hp through criticalRate are not declared in this class; they come from its base types.
		Debug.Log("EnemyMasterData id=" + id + 
										", nameId=" + nameId + 
										", descriptionId=" + descriptionId + 
										", iconId=" + iconId + 
										", raceId=" + raceId + 
										", jobId=" + jobId + 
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
										", passiveSkillIds=" + passiveSkillIds + 
										", passiveSkillLevels=" + passiveSkillLevels + 
										", haveExp=" + haveExp
										);
	}
}
