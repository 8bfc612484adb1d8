/// <summary>
/// 審判のイベントリスナー
/// </summary>
public interface RefereeEventListener {
	/// <summary>
	/// 行動ターンが始まるときに呼ばれる（続けるならtrue）
	/// </summary>
	bool OnActionTurnStart(int actionSet, int actionTurn);

	/// <summary>
	/// 行動セットが終わったときに呼ばれる
	/// </summary>
	void OnActionSetEnd();

	/// <summary>
	/// パーティが全滅したときに呼ばれる
	/// </summary>
	void OnPartyGameover();

	/// <summary>
	/// 敵が全滅したときに呼ばれる
	/// </summary>
	void OnEnemyGameover();
}
