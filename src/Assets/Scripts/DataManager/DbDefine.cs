/// <summary>
/// データベースの定数
/// </summary>
public static class DbDefine {
	/// <summary>無効な主キー（これ以下のIDは無効）</summary>
	public const int DB_INVALID_PRIMARY_ID = 0;

	/// <summary>真の値</summary>
	public const int DB_VALUE_TRUE = 1;

	/// <summary>偽の値</summary>
	public const int DB_VALUE_FALSE = 0;
}
