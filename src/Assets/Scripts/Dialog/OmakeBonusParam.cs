/// <summary>
/// おまけボーナスの1レベルあたりの値
/// </summary>
public static class OmakeBonusParam {
	/// <summary>残りターン</summary>
	public const int TURN = 1;
	/// <summary>休憩回数</summary>
	public const int REST = 1;
	/// <summary>はじめの回復（%）</summary>
	public const int HEAL = 5;
	/// <summary>敵のHP（%）</summary>
	public const int ENEMY_HP = 2;
	/// <summary>戻ってくる経験値（%）</summary>
	public const int RETURN_EXP = 10;
	/// <summary>ステータス</summary>
	public const int STATUS = 1;
	/// <summary>耐性</summary>
	public const int RESIST = 1;
}
