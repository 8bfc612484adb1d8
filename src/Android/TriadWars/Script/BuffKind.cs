/// <summary>
/// バフの種類（BattleStatusCaptureのrealBuffKinds）
/// </summary>
public enum BuffKind {
	NONE = 0,
	PASSIVE_BUFF = 1,
	ACTIVE_BUFF = 2,
}
