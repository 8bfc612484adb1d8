/*
 * Holds a serializable snapshot of one combatant in battle: side, original and current position,
 * current HP, and its buffs and active skills packed as period-separated strings. The class has no
 * logic beyond an empty constructor and a one-line debug dump, so whatever writes and reads these
 * strings must agree on the period separator.
 */
using UnityEngine;

/**
キャラクターステータスキャプチャデータクラス.
PvPデータとしてシリアライズされる.
*/
[System.Serializable]
public class BattleStatusCaptureData : AbstractData {
	public int id;										//ID（味方:PartyCapture.id、敵:EnemyMaster.id）
	public int side;									//陣営（POWER_SIDE）
	public int orgPositionId;							//元の位置ID
	public int realPositionId;							//現在の位置ID
	public int realHp;									//現在のHP
	/// <summary>
	/// Defaults to string.Empty rather than null so the packed fields never start out null;
	/// StringUtil.ParseNumsArrayStringToIntList returns an empty list for such a value.
	/// </summary>
	public string realBuffKinds = string.Empty;			//バフ種類（.区切り）
	public string realBuffIds = string.Empty;			//バフID（.区切り）
	public string realBuffAddStateIds = string.Empty;	//バフ状態異常ID（.区切り）
	public string realBuffFlags = string.Empty;			//バフフラグ（.区切り）
	public string realBuffMaxTurns = string.Empty;		//バフ最大ターン（.区切り）
	public string realBuffElapsedTurns = string.Empty;	//バフ経過ターン（.区切り）
	public string activeSkillIds = string.Empty;		//アクティブスキルID（.区切り）
	public string activeSkillLevels = string.Empty;		//アクティブスキルレベル（.区切り）

	/** コンストラクタ.*/
	public BattleStatusCaptureData() { }

	/** デバッグ用のプリント出力.*/
	public void DebugPrint() {
		Debug.Log("BattleStatusCaptureData id=" + id + 
										", side=" + side + 
										", orgPositionId=" + orgPositionId + 
										", realPositionId=" + realPositionId + 
										", realHp=" + realHp + 
										", realBuffKinds=" + realBuffKinds + 
										", realBuffIds=" + realBuffIds + 
										", realBuffAddStateIds=" + realBuffAddStateIds + 
										", realBuffFlags=" + realBuffFlags + 
										", realBuffMaxTurns=" + realBuffMaxTurns + 
										", realBuffElapsedTurns=" + realBuffElapsedTurns + 
										", activeSkillIds=" + activeSkillIds + 
										", activeSkillLevels=" + activeSkillLevels
										);
	}

}
