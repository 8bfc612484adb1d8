/*
 * Collects height, title and message through setters, then Show instantiates the button-less
 * dialog prefab under the parent and restores the prefab's offsets, scale and position after
 * reparenting. It then passes the stored values to the controller. Setters must be called before
 * Show, because unset values reach the controller as 0 or null.
 */
using UnityEngine;

public class NoButtonDialogBuilder {

	private int mHeight;
	private string mTitle;
	private string mMessage;

	public NoButtonDialogController Show(GameObject parent)
	{
		var prefab = Resources.Load("Prefabs/NoButtonDialog") as GameObject;
		var dialog = Object.Instantiate(prefab) as GameObject;

		var t = dialog.transform as RectTransform;
		t.SetParent(parent.transform);

		t.offsetMin = prefab.GetComponent<RectTransform>().offsetMin;
		t.offsetMax = prefab.GetComponent<RectTransform>().offsetMax;
		t.localScale = prefab.transform.localScale;
		t.localPosition = prefab.transform.localPosition;

		var controller = dialog.GetComponent<NoButtonDialogController>();
		controller.SetBase (dialog);
		controller.SetHeight (mHeight);
		controller.SetTitle (mTitle);
		controller.SetMessage (mMessage);

		return controller;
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
}
