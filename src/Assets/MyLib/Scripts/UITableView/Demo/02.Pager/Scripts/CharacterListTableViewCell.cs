/*
 * Shows one CharacterListTableData row. Start fills the fixed level and SP labels, and
 * UpdateContent redraws every field on each call. The row's click action is kept so the button
 * press can invoke it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

[RequireComponent(typeof(Button))]
public class CharacterListTableViewCell : TableViewCell<CharacterListTableData>
{
    [SerializeField]
    Image mIcon;
    [SerializeField]
    private Text mLvLabel;
    [SerializeField]
    private Text mSpLabel;
    [SerializeField]
    Image mPositionNum;
    [SerializeField]
    Text mName;
    [SerializeField]
    Text mSex;
    [SerializeField]
    Text mLevel;
    [SerializeField]
    Text mSp;
    [SerializeField]
    Text mRace;
    [SerializeField]
    Text mJob;
    
    public UnityAction mClickEvent;

    void Start()
    {
        mLvLabel.text = MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_LEVEL);
        mSpLabel.text = MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_SP);
    }

    public override void UpdateContent(CharacterListTableData itemData)
    {
        // The highlight component is optional; without it isHighlight is ignored.
        FadeHighlightController fhc = GetComponent<FadeHighlightController>();    
        if (fhc != null){
            fhc.SetFadeHighlight(itemData.isHighlight);
        }
        
        mIcon.sprite = StatusUtil.GetCharactersIcon (itemData.mRaceId, itemData.mSex);

        mName.text = itemData.mName;
        mSex.text = StatusUtil.GetSexText(itemData.mSex);
        mLevel.text = itemData.mLevel.ToString();
        mSp.text = itemData.mSp.ToString();

        // A position number above 0 shows its number icon; 0 or less hides the image.
        if (itemData.mPositionNum > 0) {
            mPositionNum.gameObject.SetActive(true);
            mPositionNum.sprite = StatusUtil.GetNumIcon(itemData.mPositionNum);
        }
        else {
            mPositionNum.gameObject.SetActive(false);
        }

        string raceText, jobText;
        StatusUtil.GetRaceTextAndJobText(itemData.mRaceId, itemData.mJobId, out raceText, out jobText);
        mRace.text = raceText;
        mJob.text = jobText;

        // Replaced on every update, so a click runs the action of the row shown last.
        mClickEvent = itemData.mClickEvent;
    }

    /// <summary>
    /// Does nothing when the row has no click action.
    /// </summary>
    protected override void OnClickInvoke()
    {
		if (mClickEvent != null) {
			mClickEvent ();
		}
    }
}
