/*
 * Holds one special dungeon setting as an id and an integer value; DebugPrint logs both on one
 * line.
 */
using UnityEngine;

/**
ダンジョン特殊情報マスターデータクラス.
*/
public class DungeonSpecialMasterData : AbstractData {
	public int id;										//ID
	public int value;									//値

	/** コンストラクタ.*/
	public DungeonSpecialMasterData() { }

	/** デバッグ用のプリント出力.*/
	public void DebugPrint() {
		Debug.Log("DungeonSpecialMasterData id=" + id + 
										", value=" + value
										);
	}

}
