/// <summary>
/// ゲームデータ送信のリスナー
/// </summary>
public interface PostGameDataEventListener {
	/// <summary>
	/// ゲームデータを送信したときに呼ばれる
	/// </summary>
	void OnFinishPostGameData();

	/// <summary>
	/// ゲームデータの送信に失敗したときに呼ばれる
	/// </summary>
	void OnErrorPostGameData();
}
