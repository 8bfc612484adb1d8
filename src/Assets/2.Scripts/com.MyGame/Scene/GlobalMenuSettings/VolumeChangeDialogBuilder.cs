/*
 * Instantiates the VolumeChangeDialog prefab under a parent, restores the prefab's rect layout on
 * the copy, and lets the controller fill in its own content at a fixed height. It needs no
 * settings before Show.
 */
using UnityEngine;

/// <summary>
/// 音量調整ダイアログを組み立てる
/// </summary>
public class VolumeChangeDialogBuilder
{
	/// <summary>
	/// Passed to SetHeight, so every volume dialog has the same height.
	/// </summary>
	private static readonly int HEIGHT = 480;

	public VolumeChangeDialogController Show(GameObject parent)
	{
		var _prefab = Resources.Load("Prefabs/VolumeChangeDialog") as GameObject;
		var _dialog = Object.Instantiate(_prefab) as GameObject;
		var _transform = _dialog.transform as RectTransform;
		_transform.SetParent(parent.transform);

		_transform.offsetMin = _prefab.GetComponent<RectTransform>().offsetMin;
		_transform.offsetMax = _prefab.GetComponent<RectTransform>().offsetMax;
		_transform.localScale = _prefab.transform.localScale;
		_transform.localPosition = _prefab.transform.localPosition;

		var _controller = _dialog.GetComponent<VolumeChangeDialogController>();
		_controller.SetBase(_dialog);
		_controller.SetHeight(HEIGHT);
		_controller.SetDialog();

		return _controller;
	}
}
