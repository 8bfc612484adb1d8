/*
 * Collects the dialog's height, title, message, normal/rare kind and button through its setters,
 * then Show loads the TBoxDialog prefab from Resources, parents a copy under the given object and
 * pushes every stored value into its TBoxDialogController. The setters can run in any order before
 * Show, and values set after Show do not reach a dialog already shown.
 */
using UnityEngine;
using UnityEngine.Events;
using MyLib;

/// <summary>
/// 宝箱（ガチャ結果）ダイアログを組み立てる
/// </summary>
public class TBoxDialogBuilder
{
	private int mHeight;
	private string mTitle;
	private string mMessage;
	private bool mIsNormal = true;
	private string mPositiveButtonText;
	private UnityAction mPositiveButtonClickEvent = () => {};

	public TBoxDialogController Show(GameObject parent)
	{
		var _prefab = Resources.Load("Prefabs/TBoxDialog") as GameObject;
		var _dialog = Object.Instantiate(_prefab) as GameObject;
		var _transform = _dialog.transform as RectTransform;
		_transform.SetParent(parent.transform);

		// The default SetParent keeps the world position, so the prefab's offsets, scale and local
		// position are copied again afterwards to restore its layout under the new parent.
		_transform.offsetMin = _prefab.GetComponent<RectTransform>().offsetMin;
		_transform.offsetMax = _prefab.GetComponent<RectTransform>().offsetMax;
		_transform.localScale = _prefab.transform.localScale;
		_transform.localPosition = _prefab.transform.localPosition;

		var _controller = _dialog.GetComponent<TBoxDialogController>();
		_controller.SetBase(_dialog);
		_controller.SetHeight(mHeight);
		_controller.SetTitle(mTitle);
		_controller.SetMessage(mMessage);
		_controller.SetKind(mIsNormal);
		// The dialog always gets one button, and no negative button can be configured here.
		_controller.SetSingleButton(true);
		_controller.SetPositiveButton(mPositiveButtonText, Define.SOUND_BUTTON, mPositiveButtonClickEvent);

		return _controller;
	}

	public void SetHeight(int height)
	{
		mHeight = height;
	}

	public void SetTitle(string title)
	{
		mTitle = title;
	}

	public void SetMessage(string message)
	{
		mMessage = message;
	}

	public void SetKind(bool isNormal)
	{
		mIsNormal = isNormal;
	}

	public void SetPositiveButton(string text, UnityAction clickEvent)
	{
		mPositiveButtonText = text;
		// A null clickEvent keeps the earlier handler, which starts as the no-op.
		if (clickEvent != null) {
			mPositiveButtonClickEvent = clickEvent;
		}
	}
}
