/// <summary>
/// 戦闘の陣営（BattleStatusCaptureのsideに保存される）
/// </summary>
public enum POWER_SIDE {
	/// <summary>パーティ</summary>
	PARTY = 0,
	/// <summary>敵</summary>
	ENEMY = 1,
	/// <summary>宝箱</summary>
	TREASURE = 2,
	/// <summary>対戦相手のプレイヤー</summary>
	PLAYER_ENEMY = 3,
	/// <summary>プレイヤー（パーティと同じ）</summary>
	PLAYER = PARTY,
	/// <summary>主人公側（パーティと同じ）</summary>
	PLAYER_HERO = PARTY,
}
