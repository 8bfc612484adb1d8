/// <summary>
/// 戦闘キャラクターのアニメーションのイベントリスナー
/// </summary>
public interface BattleCharacterAnimationEventListener {
	/// <summary>
	/// 攻撃アニメーションが終わったときに呼ばれる
	/// </summary>
	void OnFinishAnimationAttack();

	/// <summary>
	/// 死亡アニメーションが終わったときに呼ばれる
	/// </summary>
	void OnFinishAnimationDead();

	/// <summary>
	/// 隠れるアニメーションが終わったときに呼ばれる
	/// </summary>
	void OnFinishAnimationHide();
}
