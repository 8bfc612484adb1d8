/*
 * Instantiates the power-up dialog prefab under a parent, restores its layout after reparenting,
 * and gives the controller the dialog root and the listener. SetListener must come before Show,
 * since Show passes whatever listener is stored at that moment, or null if none.
 */
using UnityEngine;

public class OmakeBonusPowerUpDialogBuilder
{
	private OmakeBonusPowerUpDialogEventListener mListener;

	public OmakeBonusPowerUpDialogController Show(GameObject parent)
	{
		var prefab = Resources.Load("Prefabs/OmakeBonusPowerUpDialog") as GameObject;
		var dialog = Object.Instantiate(prefab) as GameObject;

		var t = dialog.transform as RectTransform;
		t.SetParent(parent.transform);

		t.offsetMin = prefab.GetComponent<RectTransform>().offsetMin;
		t.offsetMax = prefab.GetComponent<RectTransform>().offsetMax;
		t.localScale = prefab.transform.localScale;
		t.localPosition = prefab.transform.localPosition; //重要

		var controller = dialog.GetComponent<OmakeBonusPowerUpDialogController>();
		controller.SetDialog (dialog, mListener);
		return controller;
	}

	public void SetListener(OmakeBonusPowerUpDialogEventListener listener)
	{
		mListener = listener;
	}
}
