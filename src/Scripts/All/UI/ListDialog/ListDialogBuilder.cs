/*
 * Collects list-dialog settings through setters, then Show instantiates the ListDialog prefab
 * under a parent. Show applies the prefab's offsets, scale and local position again after
 * reparenting, and passes the instance and every stored setting to the controller in one SetDialog
 * call. The setters can run in any order before Show; any setting left unset reaches the
 * controller as null, 0 or false.
 */
using UnityEngine;

public class ListDialogBuilder {
	private int mHeight;
	private int mTag;
	private string mTitle;
	private string mMessage;
	private string[] mItemArray;
	private string mCancelButtonText;
	private bool mIsCancelable;
	private ListDialogEventListener mListener;

	public ListDialogController Show(GameObject parent) {
		GameObject baseCanvas = Resources.Load("Prefabs/ListDialog") as GameObject;
		GameObject instance = GameObject.Instantiate(baseCanvas);

		RectTransform myTransform = instance.transform as RectTransform;
		myTransform.SetParent(parent.transform);
		myTransform.offsetMin = baseCanvas.GetComponent<RectTransform>().offsetMin;
		myTransform.offsetMax = baseCanvas.GetComponent<RectTransform>().offsetMax;
		myTransform.localScale = baseCanvas.transform.localScale;
		myTransform.localPosition = baseCanvas.transform.localPosition;

		ListDialogController controller = instance.GetComponent<ListDialogController>();
		controller.SetDialog(instance, mTag, mTitle, mMessage, mHeight, mItemArray, mListener, mCancelButtonText, mIsCancelable);

		return controller;
	}

	public void SetTag(int tag) {
		mTag = tag;
	}

	public void SetTitle(string title) {
		mTitle = title;
	}

	/// <summary>
	/// The message and its height are stored together, so the height is 0 until a message is set.
	/// </summary>
	public void SetMessage(string message, int height) {
		mMessage = message;
		mHeight = height;
	}

	/// <summary>
	/// With params, callers can pass items one by one or as an array; a passed array is stored by
	/// reference.
	/// </summary>
	public void SetListItemArray(params string[] itemArray) {
		mItemArray = itemArray;
	}

	public void SetCancelButton(string text, bool isCancelable) {
		mCancelButtonText = text;
		mIsCancelable = isCancelable;
	}

	public void SetListDialogEventListener(ListDialogEventListener listener) {
		mListener = listener;
	}
}
