/*
 * Declares the data shapes for captured items: a plain record of item id, level, count, equipment
 * ids, enchant strings and a lock flag, plus two variants that combine capture fields with item
 * spec data or with rank and item-kind values. Apart from these fields, the classes only provide
 * debug output. DebugPrintDetail reaches the item and text master tables through
 * MyDatabase.Instance to resolve the item's display name.
 */
using UnityEngine;
using System.Text;
using MyLib;

/// <summary>
/// アイテム取得マスターデータ.
/// </summary>
public class ItemCaptureData : AbstractData
{
	public int				id;
	public int				itemId;
	public int				level;
	public int				num;
	public int				equipmentId;
	public int				equipmentPartsId;
	/// <summary>
	/// The enchant ids and levels are kept as strings that default to empty rather than null; their
	/// format is not interpreted in this file.
	/// </summary>
	public string			enchantIds = string.Empty;
	public string			enchantLevels = string.Empty;
	/// <summary>
	/// Stored as a bool in the object; DebugPrint shows it as true or false.
	/// </summary>
	public bool				lockFlg;	// 鍵.

	public ItemCaptureData()
	{
	}

	public void DebugPrint()
	{
		UnityEngine.Debug.Log(
			"ItemCaptureData" + 
			" id=" + id +
			", itemId=" + itemId +
			", level=" + level +
			", num=" + num +
			", equipmentId=" + equipmentId +
			", equipmentPartsId=" + equipmentPartsId + 
			", enchantIds=" + enchantIds + 
			", enchantLevels=" + enchantLevels + 
			", lockFlg=" + (lockFlg ? "true" : "false")
		);
	}

	public void DebugPrintDetail()
	{
		MyDatabase db = MyDatabase.Instance;
		// Expects itemId to exist in the item master table, because the nameId of the result is
		// read directly on the next lines.
		ItemMasterData itemMaster	= db.GetItemMasterTable().SelectFromPrimaryKey(this.itemId);

		StringBuilder sb = new StringBuilder();
		sb.Append("ItemCaptureData").Append(" ");
		sb.Append("id=").Append(this.id).Append(", ");
		sb.Append("itemId=").Append(this.itemId).Append(", ");
		// The name is resolved in two steps: the item's nameId selects a text master row, and that
		// row's define key is passed to TextManager.Get.
		sb.Append("itemName=").Append(TextManager.Get(db.GetTextMasterTable().SelectFromPrimaryKey(itemMaster.nameId).define)).Append(", ");
		sb.Append("level=").Append(this.level).Append(", ");
		sb.Append("num=").Append(this.num).Append(", ");
		sb.Append("equipmentId=").Append(this.equipmentId).Append(", ");
		sb.Append("equipmentPartsId=").Append(this.equipmentPartsId);
		Log.I(sb.ToString());
	}
}

/// <summary>
/// アイテム取得マスターデータスペック. 
/// </summary>
public class ItemCaptureDataWithSpec : ItemSpecMasterData
{
	/// <summary>
	/// Fields taken over from a capture record; the spec values such as stats, resistances and
	/// skills come from ItemSpecMasterData.
	/// </summary>
	public int				itemId;
	public int				num;
	public int				equipmentId;
	public int				equipmentPartsId;
	public string			enchantIds = string.Empty;
	public string			enchantLevels = string.Empty;

	public ItemCaptureDataWithSpec():base()
	{
	}
	
	public void DebugPrint()
	{
		// Prints the capture fields followed by every inherited spec field on a single line.
		UnityEngine.Debug.Log(
			"ItemCaptureDataWithSpec" + 
			" id=" + id +
			", itemId=" + itemId +
			", level=" + level +
			", num=" + num +
			", equipmentId=" + equipmentId +
			", equipmentPartsId=" + equipmentPartsId + 
			", enchantIds=" + enchantIds + 
			", enchantLevels=" + enchantLevels + 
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
			", specialTargetCoefThree=" + specialTargetCoefThree
			);
	}
}

/// <summary>
/// アイテム名とマスターテーブル情報を含んだ情報.
/// </summary>
public class ItemCaptureDataWithMaster : ItemCaptureData
{
	/// <summary>
	/// Extra values alongside the inherited capture fields; nothing in this file fills them.
	/// </summary>
	public int				rank;
	public int				itemKindFlg;

	public ItemCaptureDataWithMaster():base()
	{
	}
	
	/// <summary>
	/// Hides the non-virtual base DebugPrint, so this version runs only when it is called through
	/// an ItemCaptureDataWithMaster reference; through an ItemCaptureData reference the base output
	/// without rank and itemKindFlg is printed.
	/// </summary>
	public void DebugPrint()
	{
		UnityEngine.Debug.Log(
			"ItemCaptureDataWithMaster" + 
			" id=" + id +
			", itemId=" + itemId +
			", level=" + level +
			", num=" + num +
			", equipmentId=" + equipmentId +
			", equipmentPartsId=" + equipmentPartsId + 
			", enchantIds=" + enchantIds + 
			", enchantLevels=" + enchantLevels + 
			", lockFlg=" + (lockFlg ? "true" : "false") + 
			", rank=" + rank + 
			", itemKindFlg=" + itemKindFlg
			);
	}
}
