/*
 * Fills a level-up confirmation dialog with the localized title and labels, the target name and
 * the experience needed. Confirming plays two sounds, reports the id and level to the listener,
 * then dismisses. Closing plays a cancel sound and dismisses.
 */
using UnityEngine;
using UnityEngine.UI;
using MyLib;

public class LevelUpDialogController : AbstractDialogController {
	[SerializeField]
	private Text mTitle;

	[SerializeField]
	private Text mTargetName;

	[SerializeField]
	private Text mPriceLabel;

	[SerializeField]
	private Text mPrice;

	[SerializeField]
	private Button mPositiveButton;

	[SerializeField]
	private Button mNegativeButton;

	/// <summary>
	/// Each call adds more click listeners and keeps the old ones, so call it once per instance, as
	/// LevelUpDialogBuilder does.
	/// </summary>
	public virtual void SetDialog(string targetName, int id, int level, long needExp, LevelUpDialogEventListener listener) {
		mTitle.text = TextManager.Get(TextManager.KEY.DIALOG_TITLE_LEVELUP_CONFIRM);

		mPriceLabel.text = TextManager.Get(TextManager.KEY.LABEL_NEED_EXP);

		mTargetName.text = targetName;

		mPrice.text = needExp.ToString();

		mPositiveButton.transform.FindChild("Text").gameObject.GetComponent<Text>().text = TextManager.Get(TextManager.KEY.LABEL_LEVEL_UP);
		mPositiveButton.onClick.AddListener(
			() => {
				BgmManager.PlaySound( Define.SOUND_BUTTON );
				BgmManager.PlaySound(Define.SOUND_TREASURE);
				OnLevelUp(id, level, listener);
			});

		mNegativeButton.transform.FindChild("Text").gameObject.GetComponent<Text>().text = TextManager.Get(TextManager.KEY.LABEL_CLOSE);
		mNegativeButton.onClick.AddListener(
			() => {
				BgmManager.PlaySound( Define.SOUND_CANCEL );
				Dismiss();
			});
	}

	/// <summary>
	/// The listener is called before Dismiss, so it runs while the dialog still exists.
	/// </summary>
	private void OnLevelUp(int id, int level, LevelUpDialogEventListener listener) {
		listener.OnLevelUp(id, level);
		Dismiss();
	}
}
