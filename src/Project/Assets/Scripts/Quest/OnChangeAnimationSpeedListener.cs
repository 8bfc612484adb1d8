/// <summary>
/// アニメーション速度の変更リスナー
/// </summary>
public interface OnChangeAnimationSpeedListener {
	/// <summary>
	/// 速度が変わったときに呼ばれる
	/// </summary>
	void OnChangeSpeed(ANIMATION_SPEED speed);
}
