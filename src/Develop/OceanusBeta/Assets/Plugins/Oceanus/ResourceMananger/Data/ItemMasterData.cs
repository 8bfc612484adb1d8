/*
 * Holds one item master record as plain public fields: ids for the name, description and icon,
 * rank, level cap, parts, kind, value and several flags. DebugPrint writes all of them to the
 * Unity console.
 */
using UnityEngine;

/// <summary>
/// アイテムマスタ
/// </summary>
public class ItemMasterData : AbstractData
{
	public int id;
	public int nameId;
	public int descriptionId;
	public int iconId;
	public int rank;
	public int maxLevel;
	public int partsId;
	public int itemKindFlg;
	public int value;
	public bool sellableFlg;
	public bool refineableFlg;
	public int weightFlg;
	public bool twoHandedFlag;
	public bool rareFlg;

	/// <summary>
	/// Virtual so that subclasses such as HaveItemData can extend the log line; booleans are
	/// printed as the words true or false.
	/// </summary>
	public virtual void DebugPrint(){
		Debug.Log("ItemMasterData"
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
		          + ", rareFlg=" + (rareFlg ? "true" : "false")
		);
	}
}
