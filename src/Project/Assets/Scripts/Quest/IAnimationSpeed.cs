/// <summary>
/// アニメーション速度を設定できるもの
/// </summary>
public interface IAnimationSpeed {
	/// <summary>
	/// アニメーション速度を設定する
	/// </summary>
	void SetAnimationSpeed(ANIMATION_SPEED speed);
}
