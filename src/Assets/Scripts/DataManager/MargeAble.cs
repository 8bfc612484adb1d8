/**
旧バージョンのデータベースからデータを引き継げるテーブルのインターフェース.
*/
public interface MargeAble {
	/// <summary>
	/// AbstractDbTable declares this abstract, so every concrete table supplies it.
	/// </summary>
	void MargeData(int oldDbVersion, int newDbVersion, ref SqliteDatabase oldDb);
}
