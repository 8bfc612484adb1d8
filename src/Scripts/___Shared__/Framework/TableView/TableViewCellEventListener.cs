using UnityEngine.Events;

/// <summary>
/// テーブルビューのセルからのクリックを受けるリスナー
/// </summary>
public interface TableViewCellEventListener {
	/// <summary>
	/// クリックのイベントを予約する
	/// </summary>
	void OnClickReserve(UnityAction clickEvent);

	/// <summary>
	/// 予約されたクリックのイベントをinvokeする
	/// </summary>
	void OnClickInquiry();
}
