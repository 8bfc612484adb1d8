using UnityEngine;

/// <summary>
/// 休憩イベントのリスナー
/// </summary>
public interface QuestRestEventListener {
	/// <summary>
	/// 背景を返す
	/// </summary>
	GameObject GetBackground();

	/// <summary>
	/// 経験値を得たときに呼ばれる
	/// </summary>
	void OnAddExp(int exp);

	/// <summary>
	/// アイテムを得たときに呼ばれる
	/// </summary>
	void OnAddItem(int itemId, int level);

	/// <summary>
	/// イベントが終わったときに呼ばれる
	/// </summary>
	void OnFinishEvent(RestInfo info);

	/// <summary>
	/// ログを出すときに呼ばれる
	/// </summary>
	void OnPutLog(string text);

	/// <summary>
	/// 襲撃の危険が上がったときに呼ばれる
	/// </summary>
	void OnRaidRiskUp();
}
