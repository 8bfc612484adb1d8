using System.Collections.Generic;

/// <summary>
/// ランキング取得のリスナー
/// </summary>
public interface GetRankingHelperEventListener {
	/// <summary>
	/// ランキングを取得したときに呼ばれる
	/// </summary>
	void OnGetRankingData(List<RankingData> datas);

	/// <summary>
	/// ランキングの取得に失敗したときに呼ばれる
	/// </summary>
	void OnErrorGetRankingData();
}
