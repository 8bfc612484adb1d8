/*
 * A fluent builder in which each setter stores one value and returns the builder. Show loads the
 * SimpleDialog prefab under a parent, restores the prefab's rect layout on the copy and passes
 * every stored value to SimpleDialogController. Both buttons are always configured, and
 * SetSingleButton(true) only makes the controller hide the negative one. The buttons default to
 * the button and cancel sounds and to no-op handlers.
 */
using UnityEngine;
using UnityEngine.Events;
using MyLib;

/// <summary>
/// SimpleDialogを組み立てる
/// </summary>
public class SimpleDialogBuilder
{
	/// <summary>
	/// The height is kept as a float but truncated by the int cast in Show, so 320.7 becomes 320.
	/// </summary>
	private float mHeight;
	private string mTitle;
	private string mMessage;
	private string mPositiveButtonText;
	private string mNegativeButtonText;
	private string mPositiveButtonSound = Define.SOUND_BUTTON;
	private string mNegativeButtonSound = Define.SOUND_CANCEL;
	private bool mIsSingle;
	/// <summary>
	/// The no-op defaults mean a button set up without a handler still has a non-null action.
	/// </summary>
	private UnityAction mPositiveButtonClickEvent = () => {};
	private UnityAction mNegativeButtonClickEvent = () => {};

	public SimpleDialogController Show(GameObject parent)
	{
		var _prefab = Resources.Load("Prefabs/SimpleDialog") as GameObject;
		var _dialog = Object.Instantiate(_prefab) as GameObject;
		var _transform = _dialog.transform as RectTransform;
		_transform.SetParent(parent.transform);

		_transform.offsetMin = _prefab.GetComponent<RectTransform>().offsetMin;
		_transform.offsetMax = _prefab.GetComponent<RectTransform>().offsetMax;
		_transform.localScale = _prefab.transform.localScale;
		_transform.localPosition = _prefab.transform.localPosition;

		var _controller = _dialog.GetComponent<SimpleDialogController>();
		_controller.SetBase(_dialog);
		_controller.SetHeight((int)mHeight);
		_controller.SetTitle(mTitle);
		_controller.SetMessage(mMessage);
		_controller.SetSingleButton(mIsSingle);
		_controller.SetPositiveButton(mPositiveButtonText, mPositiveButtonSound, mPositiveButtonClickEvent);
		_controller.SetNegativeButton(mNegativeButtonText, mNegativeButtonSound, mNegativeButtonClickEvent);

		return _controller;
	}

	public SimpleDialogBuilder SetHeight(float height)
	{
		mHeight = height;
		return this;
	}

	public SimpleDialogBuilder SetTitle(string title)
	{
		mTitle = title;
		return this;
	}

	public SimpleDialogBuilder SetMessage(string message)
	{
		mMessage = message;
		return this;
	}

	public SimpleDialogBuilder SetPositiveButton(string text, UnityAction clickEvent = null)
	{
		mPositiveButtonText = text;
		// A null handler keeps the one set earlier, so passing null never clears a handler.
		if (clickEvent != null) {
			mPositiveButtonClickEvent = clickEvent;
		}
		return this;
	}

	public SimpleDialogBuilder SetNegativeButton(string text, UnityAction clickEvent = null)
	{
		mNegativeButtonText = text;
		if (clickEvent != null) {
			mNegativeButtonClickEvent = clickEvent;
		}
		return this;
	}

	/// <summary>
	/// Stores the sound, then calls the two-argument overload, so a null clickEvent keeps the old
	/// handler here too.
	/// </summary>
	public SimpleDialogBuilder SetPositiveButton(string text, string soundName, UnityAction clickEvent)
	{
		mPositiveButtonSound = soundName;
		return SetPositiveButton(text, clickEvent);
	}

	public SimpleDialogBuilder SetNegativeButton(string text, string soundName, UnityAction clickEvent)
	{
		mNegativeButtonSound = soundName;
		return SetNegativeButton(text, clickEvent);
	}

	public SimpleDialogBuilder SetSingleButton(bool isSingle)
	{
		mIsSingle = isSingle;
		return this;
	}
}
