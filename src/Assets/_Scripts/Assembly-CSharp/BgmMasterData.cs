/*
 * Holds one BGM master row: integer text ids for the name, the credit and the file name, plus a
 * loop flag; DebugPrint writes every field to the Unity log on one line.
 */
using UnityEngine;

/**
BGMマスターデータクラス.
*/
public class BgmMasterData : AbstractData {
	public int id;										//ID
	public int nameId;									//名前文字列ID
	public int creditId;								//クレジット文字列ID
	public int bgmNameId;								//プレハブ名/ファイル名にあたるテキストのID
	public bool loopFlg;								//ループフラグ

	/** コンストラクタ.*/
	public BgmMasterData() { }

	/** デバッグ用のプリント出力.*/
	public void DebugPrint() {
		Debug.Log("BgmMasterData id=" + id + 
										", nameId=" + nameId + 
										", creditId=" + creditId + 
										", bgmNameId=" + bgmNameId + 
										", loopFlg=" + (loopFlg ? "true" : "false")
										);
	}

}
