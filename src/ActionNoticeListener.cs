using System.Collections.Generic;

/// <summary>
/// ステータス管理からの行動通知リスナー
/// </summary>
public interface ActionNoticeListener {
	/// <summary>
	/// ボス戦か
	/// </summary>
	bool IsBossBattle();

	/// <summary>
	/// 隠れることができるか
	/// </summary>
	bool IsHideable();

	/// <summary>
	/// 状態異常が付いたときに呼ばれる
	/// </summary>
	void OnAddState(POWER_SIDE side, int positionId, List<AddStateMasterData> addStateList);

	/// <summary>
	/// 回避したときに呼ばれる
	/// </summary>
	void OnAvoid(POWER_SIDE side, int positionId);

	/// <summary>
	/// 反撃したときに呼ばれる
	/// </summary>
	void OnCounter(POWER_SIDE side, int positionId);

	/// <summary>
	/// ダメージを受けたときに呼ばれる
	/// </summary>
	void OnDamage(POWER_SIDE side, int positionId, int damage, int elementsId, bool critical);

	/// <summary>
	/// SPが減るときに呼ばれる（残りSPを返す）
	/// </summary>
	int OnDamageSp(POWER_SIDE side, int positionId);

	/// <summary>
	/// 死んだときに呼ばれる
	/// </summary>
	void OnDead(POWER_SIDE side, int positionId, bool isExpDouble);

	/// <summary>
	/// 回復したときに呼ばれる
	/// </summary>
	void OnHeal(POWER_SIDE side, int positionId, int healPoint);

	/// <summary>
	/// 隠れたときに呼ばれる
	/// </summary>
	void OnHide(POWER_SIDE side, int positionId);

	/// <summary>
	/// 状態異常が消えたときに呼ばれる
	/// </summary>
	void OnRemoveState(POWER_SIDE side, int positionId, List<int> removeStateIds);
}
