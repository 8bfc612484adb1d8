/// <summary>
/// 戦闘キャラクターの土台のイベントリスナー
/// </summary>
public interface BattleBaseEventListener {
	/// <summary>
	/// 攻撃アニメーションが終わったときに呼ばれる
	/// </summary>
	void OnFinishAnimationAttack();

	/// <summary>
	/// 死亡アニメーションが終わったときに呼ばれる
	/// </summary>
	void OnFinishAnimationDead();

	/// <summary>
	/// エフェクトアニメーションが終わったときに呼ばれる
	/// </summary>
	void OnFinishAnimationEffect();

	/// <summary>
	/// 隠れるアニメーションが終わったときに呼ばれる
	/// </summary>
	void OnFinishAnimationHide();
}
