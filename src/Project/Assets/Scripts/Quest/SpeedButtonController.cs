/*
 * A button that cycles the animation speed through normal, speedy and immediate, swaps its icon to
 * match, and reports each change to a listener. A speed set before Start has found the icon, or
 * before a listener exists, is held and applied once both are present.
 */
using MyLib;
using UnityEngine;
using UnityEngine.UI;

public class SpeedButtonController : MonoBehaviour, IAnimationSpeed
{
	private ANIMATION_SPEED mSpeed;

	/// <summary>
	/// Only the latest speed request is held; an earlier held request is overwritten.
	/// </summary>
	private bool mIsExistReservedSpeed;

	private ANIMATION_SPEED mReservedSpeed;

	private OnChangeAnimationSpeedListener mListener;

	private Image mButtonImage;

	private void Start()
	{
		mSpeed = ANIMATION_SPEED.NORMAL;
		Button component = base.gameObject.GetComponent<Button>();
		component.onClick.AddListener(OnClickButton);
		mButtonImage = base.gameObject.transform.FindChild("Image").gameObject.GetComponent<Image>();
		CheckReservedSpeed();
	}

	public void SetOnChangeAnimationSpeedListener(OnChangeAnimationSpeedListener listener)
	{
		mListener = listener;
		CheckReservedSpeed();
	}

	public void SetAnimationSpeed(ANIMATION_SPEED speed)
	{
		// Applying a speed needs both the icon and the listener, so until then the request is only
		// stored.
		if (mButtonImage == null || mListener == null)
		{
			mIsExistReservedSpeed = true;
			mReservedSpeed = speed;
		}
		else
		{
			mSpeed = speed;
			OnChangeSpeed();
		}
	}

	public ANIMATION_SPEED GetAnimationSpeed()
	{
		return mSpeed;
	}

	private void CheckReservedSpeed()
	{
		if (mIsExistReservedSpeed)
		{
			// The flag is cleared before the retry, so SetAnimationSpeed can store the request
			// again if one of the two is still missing.
			mIsExistReservedSpeed = false;
			SetAnimationSpeed(mReservedSpeed);
		}
	}

	private void OnClickButton()
	{
		BgmManager.PlaySound(Define.SOUND_BUTTON);
		// Each click moves NORMAL to SPEEDY, SPEEDY to IMMEDIATELY, and IMMEDIATELY back to
		// NORMAL.
		switch (mSpeed)
		{
		case ANIMATION_SPEED.NORMAL:
			mSpeed = ANIMATION_SPEED.SPEEDY;
			break;
		case ANIMATION_SPEED.SPEEDY:
			mSpeed = ANIMATION_SPEED.IMMEDIATELY;
			break;
		case ANIMATION_SPEED.IMMEDIATELY:
			mSpeed = ANIMATION_SPEED.NORMAL;
			break;
		}
		OnChangeSpeed();
	}

	private void OnChangeSpeed()
	{
		// Each speed maps to icon id 1, 2 or 3, with 1 as the default for any other value; the
		// listener is told after the icon changes.
		int id = 1;
		switch (mSpeed)
		{
		case ANIMATION_SPEED.NORMAL:
			id = 1;
			break;
		case ANIMATION_SPEED.SPEEDY:
			id = 2;
			break;
		case ANIMATION_SPEED.IMMEDIATELY:
			id = 3;
			break;
		}
		mButtonImage.sprite = ResourceManager.GetPlaySpeedIcon(id);
		mListener.OnChangeSpeed(mSpeed);
	}
}
