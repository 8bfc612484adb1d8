/*
 * Runs a dialog that picks how many levels to raise at once, from 1 up to a maximum. Plus and
 * minus buttons step the count by 1 or 10, clamp it, and toggle which buttons can be pressed;
 * after each step the cost is asked again from the listener. The confirm button dismisses the
 * dialog and then reports the id and final count to the listener, while the close button only
 * dismisses.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using MyLib;

public class MultipleLevelUpDialogController : AbstractDialogController
{
	private const int PLUS_BUTTON_ID = 0;
	private const int MINUS_BUTTON_ID = 1;
	[SerializeField] private Text mTitle;
	[SerializeField] private Text mTargetName;
	[SerializeField] private Text mNumLabel;
	[SerializeField] private Text mNum;
	[SerializeField] private Text mPriceLabel;
	[SerializeField] private Text mPrice;
	[SerializeField] private Button mPlusButton;
	[SerializeField] private Button mMinusButton;
	[SerializeField] private Button mPlusTenButton;
	[SerializeField] private Button mMinusTenButton;
	[SerializeField] private Button mPositiveButton;
	[SerializeField] private Button mNegativeButton;
	/// <summary>
	/// Selected count; it starts at 1, which is also its lower bound.
	/// </summary>
	private int mUpNum = 1;
	private int mId;
	private int mMaxUpNum;
	private int mBasePrice;
	private MultipleLevelUpDialogEventListener mListener;

	public virtual void SetDialog(string targetName, int id, long needExp, int maxUpNum, MultipleLevelUpDialogEventListener listener) 
	{
		mId = id;
		mTitle.text = TextManager.Get (TextManager.KEY.DIALOG_TITLE_LEVELUP_CONFIRM);
		mPriceLabel.text = TextManager.Get (TextManager.KEY.LABEL_NEED_EXP);
		mNumLabel.text = TextManager.Get (TextManager.KEY.LABEL_UP_NUM);
		mListener = listener;
		mMaxUpNum = maxUpNum;
		mTargetName.text = targetName;
		mNum.text = GetNumText(mUpNum, mMaxUpNum);
		// The caller's cost is shown as-is until the first count change.
		mPrice.text = needExp.ToString ();

		// When the maximum equals the starting 1, no step listeners are attached, so the count
		// cannot change.
		if(mMaxUpNum != mUpNum)
		{
			mPlusButton.interactable = true;
			mPlusTenButton.interactable = true;
			mPlusButton.onClick.AddListener (() => {
				OnItemNumChange(PLUS_BUTTON_ID,1);
			});
			mMinusButton.onClick.AddListener (() => {
				OnItemNumChange(MINUS_BUTTON_ID,1);
			});
			mPlusTenButton.onClick.AddListener (() => {
				OnItemNumChange(PLUS_BUTTON_ID,10);
			});
			mMinusTenButton.onClick.AddListener (() => {
				OnItemNumChange(MINUS_BUTTON_ID,10);
			});
		}

		mPositiveButton.transform.FindChild ("Text").gameObject.GetComponent<Text> ().text = TextManager.Get (TextManager.KEY.LABEL_LEVEL_UP);
		// Dismisses before notifying, and sends the count held at the moment of the click.
		mPositiveButton.onClick.AddListener (() => {
			BgmManager.PlaySound (Define.SOUND_BUTTON);
			BgmManager.PlaySound (Define.SOUND_TREASURE);
			Dismiss();
			OnLevelUp(id, listener);
		});

		mNegativeButton.transform.FindChild ("Text").gameObject.GetComponent<Text> ().text = TextManager.Get (TextManager.KEY.LABEL_CLOSE);
		mNegativeButton.onClick.AddListener (() => {
			BgmManager.PlaySound (Define.SOUND_CANCEL);
			Dismiss();
		});
	}

	/// <summary>
	/// Example with maximum 25: from 1, +10 gives 11, then 21, then 31, which is clamped to 25 and
	/// disables both plus buttons. From 5, -10 gives -5, which is clamped to 1 and disables both
	/// minus buttons. Any step re-enables the opposite pair.
	/// </summary>
	private void OnItemNumChange(int id, int num)
	{
		BgmManager.PlaySound (Define.SOUND_BUTTON);
		switch (id){
		//数量増加
		case PLUS_BUTTON_ID:
			mUpNum += num;
			if(mUpNum >= mMaxUpNum){
				mUpNum = mMaxUpNum;
				mPlusButton.interactable = false;
				mPlusTenButton.interactable = false;
			}
			mMinusButton.interactable = true;
			mMinusTenButton.interactable = true;
			break;
			//数量減少
		case MINUS_BUTTON_ID:
			mUpNum -= num;
			if(mUpNum <= 1){
				mUpNum = 1;
				mMinusButton.interactable = false;
				mMinusTenButton.interactable = false;
			}
			mPlusButton.interactable = true;
			mPlusTenButton.interactable = true;
			break;
		default:
			break;
		}

		mNum.text = GetNumText(mUpNum, mMaxUpNum);
		mPrice.text = mListener.GetNeedExp(mId, mUpNum).ToString();
	}

	private void OnLevelUp(int id, MultipleLevelUpDialogEventListener listener)
	{
		listener.OnLevelUp (id, mUpNum);
	}

	/// <summary>
	/// Formats as selected count followed by the maximum in brackets, e.g. 3 and 25 give "3 (25)".
	/// </summary>
	private string GetNumText(int selectedNum, int maxNum)
	{
		return new StringBuilder().Append(selectedNum).Append(" (").Append(maxNum).Append(")").ToString();
	}
}
