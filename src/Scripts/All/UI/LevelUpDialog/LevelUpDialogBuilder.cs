/*
 * Instantiates the LevelUpDialog prefab from Resources under a parent and returns its controller,
 * already given the instance and the level-up details.
 */
using UnityEngine;

public class LevelUpDialogBuilder {

	public LevelUpDialogController Show(GameObject parent, string targetName, int id, int level, long needExp, LevelUpDialogEventListener listener) {

		GameObject baseCanvas = Resources.Load("Prefabs/LevelUpDialog") as GameObject;
		GameObject instance = GameObject.Instantiate(baseCanvas);

		RectTransform myTransform = instance.transform as RectTransform;
		myTransform.SetParent(parent.transform);
		// SetParent keeps the world position by default, so the prefab's offsets, scale and local
		// position are applied again afterwards.
		myTransform.offsetMin = baseCanvas.GetComponent<RectTransform>().offsetMin;
		myTransform.offsetMax = baseCanvas.GetComponent<RectTransform>().offsetMax;
		myTransform.localScale = baseCanvas.transform.localScale;
		myTransform.localPosition = baseCanvas.transform.localPosition;

		LevelUpDialogController controller = instance.GetComponent<LevelUpDialogController>();
		controller.SetBase(instance);
		controller.SetDialog(targetName, id, level, needExp, listener);

		return controller;
	}
}
