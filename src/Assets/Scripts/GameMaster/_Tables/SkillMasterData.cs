/*
 * Holds one SkillMaster row as plain fields. DeepCopy copies each of its seven fields from another
 * instance, and DebugPrint logs them through Unity's Debug.Log.
 */
using UnityEngine;

public class SkillMasterData : AbstractData
{
	public int id;
	public int nameId;
	public int descriptionId;
	public int kindFlg;
	public int timingFlg;
	public bool multipleFlg;
	public string itemKindFlgs = string.Empty;

	public SkillMasterData()
	{

	}

	/// <summary>
	/// Deeps the copy.
	/// </summary>
	/// <param name="org">Org.</param>
	public void DeepCopy( SkillMasterData org )
	{
		id = org.id;
		nameId = org.nameId;
		descriptionId = org.descriptionId;
		kindFlg = org.kindFlg;
		timingFlg = org.timingFlg;
		multipleFlg = org.multipleFlg;
		// string.Copy throws ArgumentNullException on null, so org.itemKindFlgs must be non-null
		// when DeepCopy is called.
		itemKindFlgs = string.Copy( org.itemKindFlgs );
	}

	public void DebugPrint()
	{
		Debug.Log("SkillMasterData " 
			+ "id=" + id
			+ ", nameId=" + nameId
			+ ", descriptionId=" + descriptionId
			+ ", kindFlg=" + kindFlg
			+ ", timingFlg=" + timingFlg
			+ ", multipleFlg=" + (multipleFlg ? "true" : "false")
			+ ", itemKindFlgs=" + itemKindFlgs
			);
	}
}
