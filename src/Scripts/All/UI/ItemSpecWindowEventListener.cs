using System.Collections.Generic;

/// <summary>
/// アイテム詳細ウィンドウのイベントリスナー
/// </summary>
public interface ItemSpecWindowEventListener {
	/// <summary>
	/// ロックボタンが押されたときに呼ばれる
	/// </summary>
	void OnClickLockButton(int tag);

	/// <summary>
	/// スキルボタンが押されたときに呼ばれる
	/// </summary>
	void OnClickSkillButton(int tag, List<int> skillIds, List<int> skillLevels);
}
