/*
 * Holds one dungeon master row: text ids, kind, BGM id, floor counts, item drop settings kept as
 * strings, and a drop rate given in percent; DebugPrint logs every field on one line.
 */
using UnityEngine;

/**
ダンジョンマスターデータクラス.
*/
public class DungeonMasterData : AbstractData {
	public int id;										//ID
	public int kindId;									//種類ID
	public int nameId;									//名前文字列ID
	public int descriptionId;							//説明文字列ID
	public int bgmId;									//BGM ID
	public int floorNum;								//フロア数
	public int restNum;									//休憩できるフロア数
	/// <summary>
	/// Defaults to an empty string rather than null, as dropItemLevelRange does.
	/// </summary>
	public string dropItemRanks = string.Empty;			//出現アイテムのランク一覧
	public int dropItemRate;							//ドロップ確率（％で指定）
	public string dropItemLevelRange = string.Empty;	//出現アイテムの適正Lv範囲

	/** コンストラクタ.*/
	public DungeonMasterData() { }

	/** デバッグ用のプリント出力.*/
	public void DebugPrint() {
		Debug.Log("DungeonMasterData id=" + id + 
										", kindId=" + kindId + 
										", nameId=" + nameId + 
										", descriptionId=" + descriptionId + 
										", bgmId=" + bgmId + 
										", floorNum=" + floorNum + 
										", restNum=" + restNum + 
										", dropItemRanks=" + dropItemRanks + 
										", dropItemRate=" + dropItemRate + 
										", dropItemLevelRange=" + dropItemLevelRange
										);
	}

}
