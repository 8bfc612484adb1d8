/// <summary>
/// ゲームデータ取得のリスナー
/// </summary>
public interface GetGameDataEventListener {
	/// <summary>
	/// ゲームデータを取得したときに呼ばれる
	/// </summary>
	void OnFinishGetGameData();

	/// <summary>
	/// ゲームデータの取得に失敗したときに呼ばれる
	/// </summary>
	void OnErrorGetGameData();
}
