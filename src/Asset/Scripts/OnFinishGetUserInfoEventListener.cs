/// <summary>
/// ユーザー情報取得のリスナー
/// </summary>
public interface OnFinishGetUserInfoEventListener {
	/// <summary>
	/// ユーザー情報を取得したときに呼ばれる
	/// </summary>
	void OnFinishGetUserInfo(string uid, string userName, string pvId);

	/// <summary>
	/// ユーザー情報の取得に失敗したときに呼ばれる
	/// </summary>
	void OnErrorGetUserInfo(string error);
}
