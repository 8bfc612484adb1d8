using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// 対戦報酬ダイアログのイベントリスナー
/// </summary>
public interface PvRewardDialogEventListener {
	/// <summary>
	/// 報酬を受け取ったときに呼ばれる
	/// </summary>
	void OnGetPvReward(ObscuredInt reward);
}
