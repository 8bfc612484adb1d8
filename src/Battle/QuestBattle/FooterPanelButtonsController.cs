/*
 * Drives the battle footer. Awake fills each button label from TextManager, wires each click to a
 * handler and paints the initial state. The three next-action buttons share one selection
 * (mAction), two enable flags and a one-way final-floor lock, and each change goes through
 * UpdateNextActionButtons so interactability and highlight are recomputed together. Clicks play a
 * sound and are forwarded to an optional listener. The pause highlight follows the listener's
 * return value, and the speed button receives the same listener object through a cast.
 */
using MyLib;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 戦闘画面のフッター（次の行動・速度・一時停止・ステータス・お宝ボタン）のController
/// </summary>
public class FooterPanelButtonsController : MonoBehaviour
{
	#region 変数(SerializeField)
	[SerializeField] protected Text mNextActionLabel;
	[SerializeField] protected Button mAdvanceButton;
	[SerializeField] protected Button mRestButton;
	[SerializeField] protected Button mRetreatButton;
	[SerializeField] protected SpeedButtonController mSpeedButton;
	[SerializeField] protected Button mPauseButton;
	[SerializeField] protected Button mPartyStatusButton;
	[SerializeField] protected Button mEnemyStatusButton;
	[SerializeField] protected Button mTreasureButton;
	#endregion

	#region メンバ変数
	/**
	 * 選択中の次の行動
	 */
	private QUEST_NEXT_ACTION mAction = QUEST_NEXT_ACTION.ADVANCE;

	/**
	 * 一時停止中か
	 */
	private bool mIsPause;

	/**
	 * 次の行動ボタンを使用不可にしたか（最終階層）
	 */
	private bool mIsDisableNextActionButtons;

	/// <summary>
	/// Takes effect only while mIsDisableNextActionButtons is false; UpdateNextActionButtons ANDs
	/// the two flags.
	/// </summary>
	private bool mIsEnableRestButton = true;

	private bool mIsEnableRetreatButton = true;

	/// <summary>
	/// Optional; each click handler null-checks it, and SetAction updates its own state even when
	/// no listener is set.
	/// </summary>
	private OnFooterPanelButtonsEventListener mListener;

	private static readonly Color SELECTED_COLOR = Color.white;

	/// <summary>
	/// Mid-gray tint for unselected buttons, against white for the selected one; both are written
	/// to the button's Image color.
	/// </summary>
	private static readonly Color NOT_SELECTED_COLOR = new Color(0.5f, 0.5f, 0.5f, 1f);
	#endregion

	#region Monobehaviourのメソッドのover
	private void Awake()
	{
		// ラベル
		mNextActionLabel.text = TextManager.Get(TextManager.KEY.LABEL_NEXT_ACTION);
		GetButtonText(mAdvanceButton).text = TextManager.Get(TextManager.KEY.LABEL_ADVANCE);
		GetButtonText(mRestButton).text = TextManager.Get(TextManager.KEY.LABEL_REST);
		GetButtonText(mRetreatButton).text = TextManager.Get(TextManager.KEY.LABEL_RETREAT);
		GetButtonText(mPartyStatusButton).text = TextManager.Get(TextManager.KEY.LABEL_PARTY_STATUS);
		GetButtonText(mEnemyStatusButton).text = TextManager.Get(TextManager.KEY.LABEL_ENEMY_STATUS);
		GetButtonText(mTreasureButton).text = TextManager.Get(TextManager.KEY.LABEL_CHECK_TREASURE);

		// ボタン
		mAdvanceButton.onClick.AddListener(() => { OnClickNextActionButton(QUEST_NEXT_ACTION.ADVANCE); });
		mRestButton.onClick.AddListener(() => { OnClickNextActionButton(QUEST_NEXT_ACTION.REST); });
		mRetreatButton.onClick.AddListener(() => { OnClickNextActionButton(QUEST_NEXT_ACTION.RETREAT); });
		mPauseButton.onClick.AddListener(OnClickPauseButton);
		mPartyStatusButton.onClick.AddListener(OnClickPartyStatusButton);
		mEnemyStatusButton.onClick.AddListener(OnClickEnemyStatusButton);
		mTreasureButton.onClick.AddListener(OnClickTreasureButton);

		// Called after wiring so the initial highlights show the default ADVANCE selection and the
		// unpaused state.
		UpdateNextActionButtons();
		UpdatePauseButton();
	}
	#endregion

	#region 公開メソッド
	public void SetOnFooterPanelButtonsEventListener(OnFooterPanelButtonsEventListener listener)
	{
		mListener = listener;
		// The cast yields null when the listener does not also implement
		// OnChangeAnimationSpeedListener, and that null is what the speed button then receives.
		mSpeedButton.SetOnChangeAnimationSpeedListener(listener as OnChangeAnimationSpeedListener);
	}

	/// <summary>
	/// 次の行動を設定する（リスナーにも通知する）
	/// </summary>
	public void SetAction(QUEST_NEXT_ACTION action)
	{
		// The listener is notified even when the action is unchanged, as on a repeat click of the
		// selected button.
		mAction = action;
		UpdateNextActionButtons();
		if (mListener != null)
		{
			mListener.OnChangeNextAction(mAction);
		}
	}

	public QUEST_NEXT_ACTION GetAction()
	{
		return mAction;
	}

	public void SetAnimationSpeed(ANIMATION_SPEED speed)
	{
		mSpeedButton.SetAnimationSpeed(speed);
	}

	public ANIMATION_SPEED GetAnimationSpeed()
	{
		return mSpeedButton.GetAnimationSpeed();
	}

	/// <summary>
	/// 一時停止ボタンの表示を設定する
	/// </summary>
	public void SetPause(bool pause)
	{
		mIsPause = pause;
		UpdatePauseButton();
	}

	/// <summary>
	/// 次の行動ボタンをすべて使用不可にする（最終階層）
	/// </summary>
	public void SetDisableNextActionButtons()
	{
		// Nothing in this class sets the flag back to false, so the lock lasts for the
		// controller's lifetime; mAction and its highlight are left unchanged.
		mIsDisableNextActionButtons = true;
		UpdateNextActionButtons();
	}

	public void SetEnableRestButton(bool enable)
	{
		mIsEnableRestButton = enable;
		UpdateNextActionButtons();
	}

	public void SetEnableRetreatButton(bool enable)
	{
		mIsEnableRetreatButton = enable;
		UpdateNextActionButtons();
	}

	public void SetTreasureButtonText(string text)
	{
		GetButtonText(mTreasureButton).text = text;
	}
	#endregion

	#region 内部メソッド
	private Text GetButtonText(Button button)
	{
		// Each button needs a direct child named Text carrying a Text component; otherwise this
		// line throws.
		return button.transform.FindChild("Text").gameObject.GetComponent<Text>();
	}

	private void UpdateNextActionButtons()
	{
		mAdvanceButton.interactable = !mIsDisableNextActionButtons;
		// Example: with the lock off and mIsEnableRestButton false, rest is not interactable while
		// advance stays usable.
		mRestButton.interactable = !mIsDisableNextActionButtons && mIsEnableRestButton;
		mRetreatButton.interactable = !mIsDisableNextActionButtons && mIsEnableRetreatButton;

		mAdvanceButton.GetComponent<Image>().color = mAction == QUEST_NEXT_ACTION.ADVANCE ? SELECTED_COLOR : NOT_SELECTED_COLOR;
		mRestButton.GetComponent<Image>().color = mAction == QUEST_NEXT_ACTION.REST ? SELECTED_COLOR : NOT_SELECTED_COLOR;
		mRetreatButton.GetComponent<Image>().color = mAction == QUEST_NEXT_ACTION.RETREAT ? SELECTED_COLOR : NOT_SELECTED_COLOR;
	}

	private void UpdatePauseButton()
	{
		mPauseButton.GetComponent<Image>().color = mIsPause ? SELECTED_COLOR : NOT_SELECTED_COLOR;
	}

	private void OnClickNextActionButton(QUEST_NEXT_ACTION action)
	{
		Log.I("FooterPanelButtonsController#OnClickNextActionButton action=" + action);
		BgmManager.PlaySound(Define.SOUND_BUTTON);
		SetAction(action);
	}

	private void OnClickPauseButton()
	{
		Log.I("FooterPanelButtonsController#OnClickPauseButton");
		BgmManager.PlaySound(Define.SOUND_BUTTON);
		if (mListener != null)
		{
			// The listener reports the new pause state and the highlight follows it; with no
			// listener, the click only plays the sound.
			SetPause(mListener.OnCliskPauseButton());
		}
	}

	private void OnClickPartyStatusButton()
	{
		BgmManager.PlaySound(Define.SOUND_BUTTON);
		if (mListener != null)
		{
			mListener.OnClickPartyStatusButton();
		}
	}

	private void OnClickEnemyStatusButton()
	{
		BgmManager.PlaySound(Define.SOUND_BUTTON);
		if (mListener != null)
		{
			mListener.OnClickEnemyStatusButton();
		}
	}

	private void OnClickTreasureButton()
	{
		BgmManager.PlaySound(Define.SOUND_BUTTON);
		if (mListener != null)
		{
			mListener.OnClickTreasureButton();
		}
	}
	#endregion
}
