/// <summary>
/// 自分の戦績取得のリスナー
/// </summary>
public interface GetMyRecordHelperEventListener {
	/// <summary>
	/// 戦績を取得したときに呼ばれる
	/// </summary>
	void OnGetMyRecord(string record);

	/// <summary>
	/// 戦績の取得に失敗したときに呼ばれる
	/// </summary>
	void OnErrorGetMyRecord(string error);
}
