/// <summary>
/// 探索結果のイベントリスナー
/// </summary>
public interface ExploreManagerResultEventListener {
	/// <summary>
	/// 探索結果を受け取ったときに呼ばれる
	/// </summary>
	void OnExploreResult(TreasureBag bag);

	/// <summary>
	/// 探索結果を作れなかったときに呼ばれる
	/// </summary>
	void OnExploreException();
}
