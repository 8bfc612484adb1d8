/// <summary>
/// 引き継ぎ終了のリスナー
/// </summary>
public interface FinishTakeoverEventListener {
	/// <summary>
	/// 引き継ぎを終了したときに呼ばれる
	/// </summary>
	void OnFinishTakeover();

	/// <summary>
	/// すでに引き継がれていたときに呼ばれる
	/// </summary>
	void OnAlreadyFinished();

	/// <summary>
	/// 引き継ぎの終了に失敗したときに呼ばれる
	/// </summary>
	void OnErrorFinishTakeover();
}
