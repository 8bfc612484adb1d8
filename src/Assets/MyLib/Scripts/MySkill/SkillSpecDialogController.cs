/*
 * Shows a skill's spec through the embedded spec window and wires a close button that plays the
 * cancel sound and dismisses the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using MyLib;

/// <summary>
/// スキルスペックダイアログ（SkillSpecWindowと閉じるボタン）
/// </summary>
public class SkillSpecDialogController : AbstractDialogController
{
	[SerializeField] private SkillSpecWindowController mSkillSpecWindow;
	[SerializeField] private Button mCloseButton;

	public void SetSkillSpec(int skillId, int skillLevel)
	{
		mSkillSpecWindow.SetSkillSpec(skillId, skillLevel);

		// Listeners are cleared first, so repeated SetSkillSpec calls do not stack close handlers.
		mCloseButton.onClick.RemoveAllListeners();
		mCloseButton.onClick.AddListener(() => {
			BgmManager.PlaySound(Define.SOUND_CANCEL);
			Dismiss();
		});
		mCloseButton.transform.FindChild("Text").gameObject.GetComponent<Text>().text = TextManager.Get(TextManager.KEY.LABEL_CLOSE);
	}
}
