/*
 * Holds one enchant master row: text and icon ids plus an integer weight that SumWeight in the
 * table adds up; DebugPrint logs every field on one line.
 */
using UnityEngine;

/**
エンチャントマスターデータクラス.
*/
public class EnchantMasterData : AbstractData {
	public int id;										//ID
	public int nameId;									//名前文字列ID
	public int descriptionId;							//説明文字列ID
	public int iconId;									//アイコンID
	public int weight;									//出現係数

	/** コンストラクタ.*/
	public EnchantMasterData() { }

	/** デバッグ用のプリント出力.*/
	public void DebugPrint() {
		Debug.Log("EnchantMasterData id=" + id + 
										", nameId=" + nameId + 
										", descriptionId=" + descriptionId + 
										", iconId=" + iconId + 
										", weight=" + weight
										);
	}

}
