/*
 * Holds one row of the BattleDamageMaster table as eleven public int fields, built by
 * BattleDamageMasterTable.PutData. DeepCopy overwrites every field of this object with the
 * source's values. Because every field is an int, the copy shares no state with the source.
 * DebugPrint logs all fields in one line.
 */
using UnityEngine;

/**
戦闘ダメージマスターデータクラス.
*/
public class BattleDamageMasterData : AbstractData {
	public int id;										//ID
	public int kindId;									//種類ID（物理、魔法、回復、魔法回復）
	public int elementsId;								//属性ID
	public int damageRate;								//ダメージ倍率
	public int fixDamage;								//固定ダメージ
	public int attackNum;								//攻撃回数
	public int addHitRate;								//命中率追加
	public int addCriticalRate;							//クリティカル率追加
	public int specialTargetCoefOne;					//対象指定効果1
	public int specialTargetCoefTwo;					//対象指定効果2
	public int specialTargetCoefThree;					//対象指定効果3

	/** コンストラクタ.*/
	public BattleDamageMasterData() { }

	/** ディープコピー.*/
	public void DeepCopy(BattleDamageMasterData src) {
		// Any field added to this class must also be copied here, or DeepCopy leaves that field
		// with its old value.
		id = src.id;
		kindId = src.kindId;
		elementsId = src.elementsId;
		damageRate = src.damageRate;
		fixDamage = src.fixDamage;
		attackNum = src.attackNum;
		addHitRate = src.addHitRate;
		addCriticalRate = src.addCriticalRate;
		specialTargetCoefOne = src.specialTargetCoefOne;
		specialTargetCoefTwo = src.specialTargetCoefTwo;
		specialTargetCoefThree = src.specialTargetCoefThree;
	}

	/** デバッグ用のプリント出力.*/
	public void DebugPrint() {
		Debug.Log("BattleDamageMasterData id=" + id + 
										", kindId=" + kindId + 
										", elementsId=" + elementsId + 
										", damageRate=" + damageRate + 
										", fixDamage=" + fixDamage + 
										", attackNum=" + attackNum + 
										", addHitRate=" + addHitRate + 
										", addCriticalRate=" + addCriticalRate + 
										", specialTargetCoefOne=" + specialTargetCoefOne + 
										", specialTargetCoefTwo=" + specialTargetCoefTwo + 
										", specialTargetCoefThree=" + specialTargetCoefThree
										);
	}

}
