/*
 * Stores a skill id and level, then Show instantiates the SkillSpecDialog prefab under a parent,
 * restores the prefab's rect layout and hands both values to the controller. If SetSkillSpec is
 * not called before Show, both values stay 0.
 */
using UnityEngine;

/// <summary>
/// スキルスペックダイアログを組み立てる
/// </summary>
public class SkillSpecDialogBuilder
{
	private int mSkillId;
	private int mSkillLevel;

	public SkillSpecDialogController Show(GameObject parent)
	{
		var _prefab = Resources.Load("Prefabs/SkillSpecDialog") as GameObject;
		var _dialog = Object.Instantiate(_prefab) as GameObject;
		var _transform = _dialog.transform as RectTransform;
		_transform.SetParent(parent.transform);

		_transform.offsetMin = _prefab.GetComponent<RectTransform>().offsetMin;
		_transform.offsetMax = _prefab.GetComponent<RectTransform>().offsetMax;
		_transform.localScale = _prefab.transform.localScale;
		_transform.localPosition = _prefab.transform.localPosition;

		var _controller = _dialog.GetComponent<SkillSpecDialogController>();
		_controller.SetBase(_dialog);
		_controller.SetSkillSpec(mSkillId, mSkillLevel);

		return _controller;
	}

	public void SetSkillSpec(int skillId, int skillLevel)
	{
		mSkillId = skillId;
		mSkillLevel = skillLevel;
	}
}
