/*
 * Loads the level-up count dialog prefab, instantiates it under the given parent, and hands name,
 * id, cost, maximum count and listener to its controller, which it returns.
 */
using UnityEngine;

public class MultipleLevelUpDialogBuilder
{
	public MultipleLevelUpDialogController Show(GameObject parent, string name, int id, long needExp, int maxUpNum, MultipleLevelUpDialogEventListener listener)
	{
		var prefab = Resources.Load("Prefabs/MultipleLevelUpDialog") as GameObject;
		var dialog = Object.Instantiate(prefab) as GameObject;

		var t = dialog.transform as RectTransform;
		t.SetParent(parent.transform);

		// Reparenting can change offsets and scale, so the prefab's values are copied back.
		t.offsetMin = prefab.GetComponent<RectTransform>().offsetMin;
		t.offsetMax = prefab.GetComponent<RectTransform>().offsetMax;
		t.localScale = prefab.transform.localScale;
		t.localPosition = prefab.transform.localPosition; //重要


		var controller = dialog.GetComponent<MultipleLevelUpDialogController>();
		controller.SetBase(dialog);
		controller.SetDialog (name, id, needExp, maxUpNum, listener);
		return controller;
	}
}
