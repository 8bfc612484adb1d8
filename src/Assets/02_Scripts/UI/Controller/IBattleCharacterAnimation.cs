/// <summary>
/// 戦闘キャラクターのアニメーション
/// </summary>
public interface IBattleCharacterAnimation {
	void AnimationIdle();
	void AnimationWalk();
	void AnimationAttack();
	void AnimationDamage();
	/// <summary>
	/// Damage has one general member and one member per element, so an implementer supplies all
	/// eight damage animations.
	/// </summary>
	void AnimationDamageFire();
	void AnimationDamageWater();
	void AnimationDamageThunder();
	void AnimationDamageWind();
	void AnimationDamageEarth();
	void AnimationDamageLight();
	void AnimationDamageDark();
	void AnimationCounter();
	void AnimationHeal();
	void AnimationHide();
	void AnimationDead();
}
