/*
 * Holds one element master row: an id, text ids for the name and description, and an icon id;
 * DebugPrint logs all four on one line.
 */
using UnityEngine;

/**
属性マスターデータクラス.
*/
public class ElementsMasterData : AbstractData {
	public int id;										//ID
	public int nameId;									//名前文字列ID
	public int descriptionId;							//説明文字列ID
	public int iconId;									//アイコンID

	/** コンストラクタ.*/
	public ElementsMasterData() { }

	/** デバッグ用のプリント出力.*/
	public void DebugPrint() {
		Debug.Log("ElementsMasterData id=" + id + 
										", nameId=" + nameId + 
										", descriptionId=" + descriptionId + 
										", iconId=" + iconId
										);
	}

}
