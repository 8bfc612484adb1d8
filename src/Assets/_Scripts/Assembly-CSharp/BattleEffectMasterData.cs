/*
 * Holds one BattleEffectMaster row: four effect fields of its own on top of the stat fields it
 * inherits from Status.
 */
using UnityEngine;

/**
戦闘効果マスターデータクラス.
ステータスの各値はStatusから引き継ぐ.
*/
public class BattleEffectMasterData : Status, AbstractData {
	public int id;										//ID
	public bool kindFlg;								//種類（true:パッシブ、false:アクティブ）
	public int addStateId;								//状態異常ID
	public int effectTrun;								//効果ターン数

	/** コンストラクタ.*/
	public BattleEffectMasterData() { }

	/** デバッグ用のプリント出力.*/
	public new void DebugPrint() {
		Debug.Log("BattleEffectMasterData id=" + id + 
										", kindFlg=" + kindFlg + 
										", addStateId=" + addStateId + 
										", effectTrun=" + effectTrun
										);
		// Prints the inherited fields after its own. Because this method hides rather than
		// overrides, a call through a Status reference runs only the base version.
		base.DebugPrint();
	}

}
