/**
データベース初期化のリスナー.
*/
public interface MyDatabaseListener {
	/** 初期化が終わったときに呼ばれる.*/
	void OnDatabaseInit(int oldDbVersion, int newDbVersion);

	/** データ移行を始めるときに呼ばれる.*/
	void OnDatabaseMargeStart(int max);

	/** データ移行を始めてよいか.*/
	bool IsMargeStartable();

	/** データ移行の進捗.*/
	void OnDatabaseMargeProgress(int progress, int max);
}
