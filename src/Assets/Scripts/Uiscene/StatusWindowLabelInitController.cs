/*
 * Fills the status window's labels with text from TextManager when the component wakes, looking
 * each label up by its key. A serialized flag picks whether one shared slot reads as equipment or
 * as active skill. Labels left unassigned in the Inspector are skipped.
 */
using UnityEngine;
using UnityEngine.UI;
using MyLib;

public class StatusWindowLabelInitController : MonoBehaviour {

	[SerializeField]
	private Text mStatusLable;

	[SerializeField]
	private Text mEResLable;

	[SerializeField]
	private Text mAResLable;

	[SerializeField]
	private Text mEquipmentLable;

	[SerializeField]
	private Text mCharacteristicsLable;

	[SerializeField]
	private Text mLvLable;

	[SerializeField]
	private Text mSpLable;

	[SerializeField]
	private Text mHpLable;

	[SerializeField]
	private Text mStrLable;

	[SerializeField]
	private Text mVitLable;

	[SerializeField]
	private Text mIntLable;

	[SerializeField]
	private Text mAgiLable;

	[SerializeField]
	private Text mDexLable;

	[SerializeField]
	private Text mLukLable;

	/// <summary>
	/// Selects the text for the equipment slot: 0 gives the equipment label, 1 the active-skill
	/// label, and any other value leaves that label's text as set in the scene.
	/// </summary>
	[SerializeField]
	private int mFlag;


	// Use this for initialization
	void Awake () {
		SetText(ref mStatusLable,TextManager.KEY.LABEL_STATUS);
		SetText(ref mEResLable,TextManager.KEY.LABEL_E_RES);
		SetText(ref mAResLable,TextManager.KEY.LABEL_A_RES);

		if(mFlag == 0){
			SetText(ref mEquipmentLable,TextManager.KEY.LABEL_EQUIPMENT);
		}
		else if(mFlag == 1){
			SetText(ref mEquipmentLable,TextManager.KEY.LABEL_ACTIVE_SKILL);
		}

		SetText(ref mCharacteristicsLable,TextManager.KEY.LABEL_CHARACTERISTICS);
		SetText(ref mLvLable,TextManager.KEY.LABEL_LEVEL);
		SetText(ref mSpLable,TextManager.KEY.LABEL_SP);
		SetText(ref mHpLable,TextManager.KEY.LABEL_HP);
		SetText(ref mStrLable,TextManager.KEY.LABEL_STR);
		SetText(ref mVitLable,TextManager.KEY.LABEL_VIT);
		SetText(ref mIntLable,TextManager.KEY.LABEL_INT);
		SetText(ref mAgiLable,TextManager.KEY.LABEL_AGI);
		SetText(ref mDexLable,TextManager.KEY.LABEL_DEX);
		SetText(ref mLukLable,TextManager.KEY.LABEL_LUK);


	}

	/// <summary>
	/// The null check lets a window leave any label unassigned; a missing reference is skipped
	/// instead of throwing.
	/// </summary>
	private void SetText(ref Text obj,TextManager.KEY key){
		if(obj != null){
			obj.text = TextManager.Get(key);
		}
	}

}
