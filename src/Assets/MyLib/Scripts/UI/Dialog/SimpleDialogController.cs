/*
 * A dialog whose positive and negative buttons get their text, sound and handler through the base
 * SetButton, plus a layout switch between one and two buttons.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// タイトル・メッセージ・ボタン（1つか2つ）だけのダイアログ
/// </summary>
public class SimpleDialogController : AlertDialogController
{
	[SerializeField] private Button mPositiveButton;
	[SerializeField] private Button mNegativeButton;

	public void SetPositiveButton(string text, string soundName, UnityAction clickEvent)
	{
		SetButton(ref mPositiveButton, text, soundName, clickEvent);
	}

	public void SetNegativeButton(string text, string soundName, UnityAction clickEvent)
	{
		SetButton(ref mNegativeButton, text, soundName, clickEvent);
	}

	public void SetPositiveButtonInteractable(bool interactable)
	{
		mPositiveButton.interactable = interactable;
	}

	public void SetSingleButton(bool isSingle)
	{
		var _negativeGameObject = mNegativeButton.gameObject;
		var _positiveRectTransform = mPositiveButton.GetComponent<RectTransform>();

		// With one button, the negative button is hidden and the positive one gets anchorMax.x 1
		// with sizeDelta.x -180. With two buttons, the negative is shown again and the positive
		// gets anchorMax.x 0.5 with -35. Each branch sets all three values, so the dialog can
		// switch either way.
		if (isSingle){
			_negativeGameObject.SetActive(false);
			_positiveRectTransform.anchoredPosition = new Vector2(0, 30);
			_positiveRectTransform.anchorMax = new Vector2(1, 0);
			_positiveRectTransform.sizeDelta = new Vector2(-180, 80);
		} else {
			_negativeGameObject.SetActive(true);
			_positiveRectTransform.anchoredPosition = new Vector2(12.5f, 30);
			_positiveRectTransform.anchorMax = new Vector2(0.5f, 0);
			_positiveRectTransform.sizeDelta = new Vector2(-35, 80);
		}
	}
}
