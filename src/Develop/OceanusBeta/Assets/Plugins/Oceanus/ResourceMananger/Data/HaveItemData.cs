/*
 * Holds one held-item record. It inherits the item master fields and adds the item id, level,
 * count, equipment ids, lock flag and enchant strings, and its DebugPrint override logs both sets
 * of fields in one Unity console line.
 */
using UnityEngine;

public class HaveItemData : ItemMasterData
{
	public int itemId;
	public int level;
	public int num;
	public int equipmentId;
	public int equipmentPartsId;
	public bool lockFlg;
	/// <summary>
	/// Both enchant strings start out empty rather than null.
	/// </summary>
	public string enchantIds = string.Empty;
	public string enchantLevels = string.Empty;

	/// <summary>
	/// Overrides the base log and appends the held-item fields after the inherited master fields,
	/// all in a single Debug.Log call.
	/// </summary>
	public override void DebugPrint(){
		Debug.Log("SellInfoData"
		          + " id=" + id
		          + ", nameId=" + nameId
		          + ", descriptionId=" + descriptionId
		          + ", iconId=" + iconId
		          + ", rank=" + rank
		          + ", maxLevel=" + maxLevel
		          + ", partsId=" + partsId
		          + ", itemKindFlg=" + itemKindFlg
		          + ", value=" + value
		          + ", sellableFlg=" + (sellableFlg ? "true" : "false")
		          + ", refineableFlg=" + (refineableFlg ? "true" : "false")
		          + ", weightFlg=" + weightFlg
		          + ", twoHandedFlag=" + (twoHandedFlag ? "true" : "false")
		          + ", itemId=" + itemId
		          + ", level=" + level
		          + ", num=" + num
		          + ", equipmentId=" + equipmentId
		          + ", equipmentPartsId=" + equipmentPartsId
		          + ", enchantIds=" + enchantIds
		          + ", enchantLevels=" + enchantLevels
		          + ", lockFlg=" + (lockFlg ? "true" : "false")
		          );
	}
}
