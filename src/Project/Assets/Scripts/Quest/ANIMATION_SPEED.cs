/// <summary>
/// 戦闘のアニメーション速度（UserData.BattleSpeedに保存される）
/// </summary>
public enum ANIMATION_SPEED {
	/// <summary>通常</summary>
	NORMAL = 0,
	/// <summary>初期値（通常と同じ）</summary>
	DEFAULT = NORMAL,
	/// <summary>速い</summary>
	SPEEDY = 1,
	/// <summary>即時</summary>
	IMMEDIATELY = 2,
}
