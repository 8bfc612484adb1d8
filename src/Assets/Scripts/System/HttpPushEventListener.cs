/// <summary>
/// HTTP送信のリスナー
/// </summary>
public interface HttpPushEventListener {
	/// <summary>
	/// 送信が終わったときに呼ばれる
	/// </summary>
	void OnFinishPushData(bool isError, string data);
}
