/*
 * Holds one dungeon's progress row: whether it is released and how many times it has been cleared
 * and failed; DebugPrint logs every field on one line.
 */
using UnityEngine;

/**
ダンジョンキャプチャデータクラス.
*/
public class DungeonCaptureData : AbstractData {
	public int id;										//ID
	public bool releaseFlg;								//開放されているか
	public int clearNum;								//クリア回数
	public int failedNum;								//失敗回数

	/** コンストラクタ.*/
	public DungeonCaptureData() { }

	/** デバッグ用のプリント出力.*/
	public void DebugPrint() {
		Debug.Log("DungeonCaptureData id=" + id + 
										", releaseFlg=" + (releaseFlg ? "true" : "false") + 
										", clearNum=" + clearNum + 
										", failedNum=" + failedNum
										);
	}

}
