/// <summary>
/// テキストロールのイベントリスナー
/// </summary>
public interface TextRoleEventListener {
	/// <summary>
	/// テキストロールが終わったときに呼ばれる
	/// </summary>
	void OnTextRoleFinish();
}
