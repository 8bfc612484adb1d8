/// <summary>
/// クエストで戦闘の次にする行動
/// </summary>
public enum QUEST_NEXT_ACTION {
	/// <summary>進む</summary>
	ADVANCE,
	/// <summary>休憩</summary>
	REST,
	/// <summary>撤退</summary>
	RETREAT,
}
