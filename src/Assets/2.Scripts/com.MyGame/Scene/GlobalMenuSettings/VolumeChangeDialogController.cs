/*
 * Binds the BGM and SE rows of the dialog to UserData. Each toggle writes its enable flag, saves
 * and tells BgmManager. Each -/+ button moves the stored volume by one 0.1 step, saves, reapplies
 * the volumes and refreshes the percentage labels. SetDialog does all of this wiring, and the
 * private methods are reached only from the handlers it registers.
 */
using UnityEngine;
using UnityEngine.UI;
using MyLib;

/// <summary>
/// 音量調整ダイアログ（BGM・SEの有効/無効と音量）
/// </summary>
public class VolumeChangeDialogController : AlertDialogController
{
	private static readonly float VOLUME_STEP = 0.1f;

	[SerializeField] private Toggle mBgmToggle;
	[SerializeField] private Text mBgmVolume;
	[SerializeField] private Button mBgmDownButton;
	[SerializeField] private Button mBgmUpButton;
	[SerializeField] private Toggle mSoundToggle;
	[SerializeField] private Text mSoundVolume;
	[SerializeField] private Button mSoundDownButton;
	[SerializeField] private Button mSoundUpButton;
	[SerializeField] private Button mCloseButton;

	public void SetDialog()
	{
		SetTitle(TextManager.Get(TextManager.KEY.MENU_VOLUME_CONTROL));

		// BGM
		mBgmToggle.transform.FindChild("Label").gameObject.GetComponent<Text>().text = "BGM";
		// The stored flag is assigned before the listener is attached, so setting the initial
		// state does not trigger a save.
		mBgmToggle.isOn = UserData.EnableBgmFlg;
		mBgmToggle.onValueChanged.AddListener((bool isOn) => {
			UserData.EnableBgmFlg = isOn;
			UserData.Save();
			BgmManager.EnableBgm(isOn);
		});
		// Down and up differ only in the sign of the step passed to the shared change method.
		SetVolumeButton(mBgmDownButton, "-", () => ChangeBgmVolume(-VOLUME_STEP));
		SetVolumeButton(mBgmUpButton, "+", () => ChangeBgmVolume(VOLUME_STEP));

		// SE
		mSoundToggle.transform.FindChild("Label").gameObject.GetComponent<Text>().text = "SE";
		mSoundToggle.isOn = UserData.EnableSoundFlg;
		mSoundToggle.onValueChanged.AddListener((bool isOn) => {
			UserData.EnableSoundFlg = isOn;
			UserData.Save();
			BgmManager.EnableSound(isOn);
		});
		SetVolumeButton(mSoundDownButton, "-", () => ChangeSoundVolume(-VOLUME_STEP));
		SetVolumeButton(mSoundUpButton, "+", () => ChangeSoundVolume(VOLUME_STEP));

		UpdateVolumeLabels();

		// An empty action is passed, so the close button runs no code of this dialog's own beyond
		// what SetButton does.
		SetButton(ref mCloseButton, TextManager.Get(TextManager.KEY.LABEL_CLOSE), Define.SOUND_CANCEL, () => {
		});
	}

	private void SetVolumeButton(Button button, string text, UnityEngine.Events.UnityAction clickEvent)
	{
		// Existing listeners are cleared first, so calling SetDialog again replaces the handler
		// instead of adding a second one.
		button.onClick.RemoveAllListeners();
		button.onClick.AddListener(clickEvent);
		button.transform.FindChild("Text").gameObject.GetComponent<Text>().text = text;
	}

	private void ChangeBgmVolume(float diff)
	{
		UserData.BgmVolume = GetNextVolume(UserData.BgmVolume, diff);
		UserData.Save();
		BgmManager.ApplyVolume();
		UpdateVolumeLabels();
	}

	private void ChangeSoundVolume(float diff)
	{
		UserData.SoundVolume = GetNextVolume(UserData.SoundVolume, diff);
		UserData.Save();
		BgmManager.ApplyVolume();
		UpdateVolumeLabels();
		// 変更後の音量で鳴らす
		BgmManager.PlaySound(Define.SOUND_BUTTON);
	}

	/// <summary>
	/// The sum is rounded to tenths to absorb float drift, then clamped. For example 0.2 + 0.1
	/// gives 0.3, 1.0 + 0.1 stays 1.0, and 0.0 - 0.1 stays 0.0.
	/// </summary>
	private float GetNextVolume(float volume, float diff)
	{
		// 0.1刻みで0.0-1.0の範囲に収める
		float next = Mathf.Round((volume + diff) * 10f) / 10f;
		return Mathf.Min(1f, Mathf.Max(0f, next));
	}

	private void UpdateVolumeLabels()
	{
		// Volume 0.3 is shown as 30 followed by Define.PERCENT, rounded to the nearest whole
		// percent.
		mBgmVolume.text = (int)Mathf.Round(UserData.BgmVolume * 100f) + Define.PERCENT;
		mSoundVolume.text = (int)Mathf.Round(UserData.SoundVolume * 100f) + Define.PERCENT;
	}
}
