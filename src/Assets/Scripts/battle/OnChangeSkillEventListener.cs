/// <summary>
/// スキル変更のイベントリスナー
/// </summary>
public interface OnChangeSkillEventListener {
	/// <summary>
	/// スキルが変わったときに呼ばれる
	/// </summary>
	void OnSkillChanged();
}
