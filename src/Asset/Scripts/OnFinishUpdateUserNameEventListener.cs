/// <summary>
/// ユーザー名更新のリスナー
/// </summary>
public interface OnFinishUpdateUserNameEventListener {
	/// <summary>
	/// ユーザー名を更新したときに呼ばれる
	/// </summary>
	void OnFinishUpdateUserName(string userName);

	/// <summary>
	/// ユーザー名の更新に失敗したときに呼ばれる
	/// </summary>
	void OnErrorUpdateUserName(string error);
}
