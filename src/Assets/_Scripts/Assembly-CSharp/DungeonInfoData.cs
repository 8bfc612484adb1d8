/*
 * Extends a dungeon master row with its progress fields and the define string of its name text,
 * defaulting to not released, zero counts and an empty define.
 */
using UnityEngine;

/**
ダンジョンマスター情報データクラス.
*/
public class DungeonInfoData : DungeonMasterData {
	public bool releaseFlg = false;						//開放されているか
	public int clearNum = 0;							//クリア回数
	public int failedNum = 0;							//失敗回数
	public string nameDefine = string.Empty;			//名前定義

	public DungeonInfoData() : base() { }
}
