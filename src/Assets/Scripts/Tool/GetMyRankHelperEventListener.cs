/// <summary>
/// 自分の順位取得のリスナー
/// </summary>
public interface GetMyRankHelperEventListener {
	/// <summary>
	/// 順位を取得したときに呼ばれる
	/// </summary>
	void OnGetMyRank(string rank);

	/// <summary>
	/// 順位の取得に失敗したときに呼ばれる
	/// </summary>
	void OnErrorGetMyRank(string error);
}
