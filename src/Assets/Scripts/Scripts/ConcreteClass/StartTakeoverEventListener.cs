/// <summary>
/// 引き継ぎ開始のリスナー
/// </summary>
public interface StartTakeoverEventListener {
	/// <summary>
	/// 引き継ぎを開始したときに呼ばれる
	/// </summary>
	void OnStartTakeover();

	/// <summary>
	/// 引き継ぎの開始に失敗したときに呼ばれる
	/// </summary>
	void OnErrorStartTakeover();
}
