/*
 * Holds one enemy's release level by id; DebugPrint logs both fields on one line.
 */
using UnityEngine;

/**
敵キャプチャデータクラス.
*/
public class EnemyCaptureData : AbstractData {
	public int id;										//ID
	public int releaseLevel;							//開放されるLv

	/** コンストラクタ.*/
	public EnemyCaptureData() { }

	/** デバッグ用のプリント出力.*/
	public void DebugPrint() {
		Debug.Log("EnemyCaptureData id=" + id + 
										", releaseLevel=" + releaseLevel
										);
	}

}
