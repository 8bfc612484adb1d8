/// <summary>
/// HTTP取得のリスナー
/// </summary>
public interface HttpManagerListener {
	/// <summary>
	/// テキストを取得したときに呼ばれる
	/// </summary>
	void OnHttpGetAsciiData(string data);

	/// <summary>
	/// バイナリを取得したときに呼ばれる
	/// </summary>
	void OnHttpGetBinaryData(byte[] data);
}
