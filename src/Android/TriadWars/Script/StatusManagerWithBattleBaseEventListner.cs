using System.Collections.Generic;

/// <summary>
/// 戦闘キャラクターのイベントリスナー
/// </summary>
public interface StatusManagerWithBattleBaseEventListner {
	/// <summary>
	/// ボス戦か
	/// </summary>
	bool IsBossBattle();

	/// <summary>
	/// 隠れることができるか
	/// </summary>
	bool IsHideable();

	/// <summary>
	/// HPが変わったときに呼ばれる
	/// </summary>
	void OnChangeHp(POWER_SIDE side, int positionId, int hp);

	/// <summary>
	/// 状態異常が変わったときに呼ばれる
	/// </summary>
	void OnChangeState(POWER_SIDE side, int positionId, List<AddStateMasterData> addStateList);

	/// <summary>
	/// キャラクターが押されたときに呼ばれる
	/// </summary>
	void OnClick(POWER_SIDE side, int positionId);

	/// <summary>
	/// SPが減るときに呼ばれる（残りSPを返す）
	/// </summary>
	int OnDamageSp(POWER_SIDE side, int positionId);

	/// <summary>
	/// 死んだときに呼ばれる
	/// </summary>
	void OnDead(POWER_SIDE side, int positionId, bool isExpDouble);
}
