/*
 * Holds one row of the AddStateMaster table as public fields. AddStateMasterTable.PutData fills
 * it, and DebugPrint logs every field.
 */
using UnityEngine;

/**
状態異常マスターデータクラス.
*/
public class AddStateMasterData : AbstractData {
	public int id;										//ID
	public int nameId;									//名前文字列ID
	public int iconId;									//アイコンID
	public bool isBuff;									//バフかどうか

	/** コンストラクタ.*/
	public AddStateMasterData() { }

	/** デバッグ用のプリント出力.*/
	public void DebugPrint() {
		Debug.Log("AddStateMasterData id=" + id + 
										", nameId=" + nameId + 
										", iconId=" + iconId + 
										", isBuff=" + isBuff
										);
	}

}
