/*
 * Holds one job row: ids for name, description and icon, five text fields for equipable item
 * kinds, and stat fields such as hp and str that come from its Status base. DeepCopy fills this
 * object from another one. DebugPrint and GetValueString render all the fields as text.
 */
using UnityEngine;
using MyLib;


/// <summary>
/// ジョブテーブル.
/// </summary>
public class JobMasterData : Status, AbstractData
{
	/// <summary>
	/// ジョブマスタID.
	/// </summary>
	public int id = 0;

	/// <summary>
	/// 名前ID.
	/// </summary>
	public int nameId = 0;

	/// <summary>
	/// 説明ID.
	/// </summary>
	public int descriptionId = 0;

	/// <summary>
	/// アイコンID.
	/// </summary>
	public int iconId = 0;

	/// <summary>
	/// 装備できるアイテムの種類1.
	/// </summary>
	public string equipableItemKindIds1 = string.Empty;

	/// <summary>
	/// 装備できるアイテムの種類2.
	/// </summary>
	public string equipableItemKindIds2 = string.Empty;

	/// <summary>
	/// 装備できるアイテムの種類3.
	/// </summary>
	public string equipableItemKindIds3 = string.Empty;

	/// <summary>
	/// 装備できるアイテムの種類4.
	/// </summary>
	public string equipableItemKindIds4 = string.Empty;

	/// <summary>
	/// 装備できるアイテムの種類5.
	/// </summary>
	public string equipableItemKindIds5 = string.Empty;


	public JobMasterData()
	{}

	/// <summary>
	/// データのディープコピーを行います.
	/// </summary>
	/// <param name="org">元データ.</param>
	public void DeepCopy(JobMasterData org)
	{
		// Copy(org) runs before the fields declared in this class are assigned.
		Copy(org);
		id = org.id;
		nameId = org.nameId;
		descriptionId = org.descriptionId;
		iconId = org.iconId;
		// string.Copy throws ArgumentNullException on null, so all five equipable fields of org
		// must be non-null. They start as string.Empty.
		equipableItemKindIds1 = string.Copy(org.equipableItemKindIds1);
		equipableItemKindIds2 = string.Copy(org.equipableItemKindIds2);
		equipableItemKindIds3 = string.Copy(org.equipableItemKindIds3);
		equipableItemKindIds4 = string.Copy(org.equipableItemKindIds4);
		equipableItemKindIds5 = string.Copy(org.equipableItemKindIds5);
	}

	/// <summary>
	/// デバッグ出力.
	/// </summary>
	public void DebugPrint()
	{
		// Logs every field as name=value pairs in a single Debug.Log call.
		Debug.Log("JobMasterData id=" + id + ", nameId="  + nameId + ", descriptionId=" + descriptionId + ", iconId=" + iconId + ", hp=" + hp + ", str=" + str + ", vit=" + vit + ", intl=" + intl + ", agi=" + agi + ", dex=" + dex + ", luk=" + luk + ", fireRes=" + fireRes + ", waterRes=" + waterRes + ", thunderRes=" + thunderRes + ", windRes=" + windRes + ", earthRes=" + earthRes + ", lightRes=" + lightRes + ", darkRes=" + darkRes + ", poisonRes=" + poisonRes + ", paralysisRes=" + paralysisRes + ", blindRes=" + blindRes + ", sleepRes=" + sleepRes + ", panicRes=" + panicRes + ", silentRes=" + silentRes + ", deathRes=" + deathRes + ", avoidRate=" + avoidRate + ", counterRate=" + counterRate + ", magicAvoidRate=" + magicAvoidRate + ", magicCounterRate=" + magicCounterRate + ", criticalRate=" + criticalRate + ", equipableItemKindIds1=" + equipableItemKindIds1 + ", equipableItemKindIds2=" + equipableItemKindIds2 + ", equipableItemKindIds3=" + equipableItemKindIds3 + ", equipableItemKindIds4=" + equipableItemKindIds4 + ", equipableItemKindIds5=" + equipableItemKindIds5);
	}

	/// <summary>
	/// 値を文字列で返します.
	/// </summary>
	/// <returns>値.</returns>
	public string GetValueString()
	{
		// The leading string.Empty makes every + a string concatenation. Without it the first
		// integers would be added, so id 1 and nameId 2 would give 3 instead of 12. The values are
		// joined with no separator between them.
		return string.Empty + id + nameId + descriptionId + iconId + hp + str + vit + intl + agi + dex + luk + fireRes + waterRes + thunderRes + windRes + earthRes + lightRes + darkRes + poisonRes + paralysisRes + blindRes + sleepRes + panicRes + silentRes + deathRes + avoidRate + counterRate + magicAvoidRate + magicCounterRate + criticalRate + equipableItemKindIds1 + equipableItemKindIds2 + equipableItemKindIds3 + equipableItemKindIds4 + equipableItemKindIds5;
	}
}
