/*
 * Runs the character-creation screen of the pub menu, from picking a character's traits to saving
 * the new party member. Start wires every button, fills the race and job dropdowns from master
 * tables and seeds a random name. Every later change (name, sex, race, job) funnels into
 * SetStatus, which derives the final race and job ids, level, soul points and all displayed stats
 * from the dropdown indexes and shared fields. OnClickOkButton writes those shared fields out as a
 * new PartyCaptureData row, and CheckReload then either reloads this scene or goes back. The
 * description buttons open list dialogs whose clicks return through the ListDialogEventListener
 * callbacks, told apart by tag.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

///<summary>
///メニュー : アダス・パブ : キャラメイクシーンコントローラー
/// </summary>
public class MenuAdasPubCharaMakeController : AbstractReturnButtonController, ListDialogEventListener
{
	/// <summary>
	/// Tags handed to ListDialogBuilder and compared in OnClickListDialogItemButton to tell the
	/// race list from the job list; the two values must stay distinct.
	/// </summary>
	private static readonly int LIST_DIALOG_TAG_RACE   = 0;
	private static readonly int LIST_DIALOG_TAG_JOB    = 1;

	[SerializeField]
	private GameObject           mOtherPanel;		    // その他パネル

	[SerializeField]
	private GameObject           mStatusPanel;		    // ステータスパネル

	[SerializeField]
	private GameObject           mEquipmentPanel;	    // 装備パネル

	[SerializeField]
	private GameObject           mCharacteristicsPanel; // 特性パネル

	[SerializeField]
	private Button               mPageOneButton;        // 1ページボタン

	[SerializeField]
	private Button               mPageTwoButton;        // 2ページボタン

	[SerializeField]
	private Button               mPageThreeButton;      // 3ページボタン

	[SerializeField]
	private Button               mRaceDescButton;       // 種族説明ボタン

	[SerializeField]
	private Button               mJobDescButton;        // 職業説明ボタン

	[SerializeField]
	private Button               mOkButton;             // OKボタン

	[SerializeField]
	private Button               mCancelButton;         // CANCELボタン

	[SerializeField]
	private Image                mIcon;                 // アイコンイメージ

	[SerializeField]
	private Image                mCharacter;            // キャラクターイメージ

	[SerializeField]
	private InputField           mNameInputField;       // 名前入力フィールド

	[SerializeField]
	private Button               mSexToggleButton;      // 性別トグルボタン

	[SerializeField]
	private Text                 mLevel;                // レベルテキスト

	[SerializeField]
	private Text                 mSp;                   // SP

	[SerializeField]
	private Dropdown             mRaceDropdown;         // 種族ドロップダウン

	[SerializeField]
	private Dropdown             mJobDropdown;          // 職業ドロップダウン

	[SerializeField]
	private Text                 mHp;                   // HPテキスト

	[SerializeField]
	private Text                 mStr;                  // STRテキスト

	[SerializeField]
	private Text                 mVit;                  // VITテキスト

	[SerializeField]
	private Text                 mInt;                  // INTテキスト

	[SerializeField]
	private Text                 mAgi;                  // AGIテキスト

	[SerializeField]
	private Text                 mDex;                  // DEXテキスト

	[SerializeField]
	private Text                 mLuk;                  // LUKテキスト

	[SerializeField]
	private Text                 mE1;                   // 属性耐性1テキスト 火

	[SerializeField]
	private Text                 mE2;                   // 属性耐性2テキスト 水

	[SerializeField]
	private Text                 mE3;                   // 属性耐性3テキスト 雷

	[SerializeField]
	private Text                 mE4;                   // 属性耐性4テキスト 風

	[SerializeField]
	private Text                 mE5;                   // 属性耐性5テキスト 地

	[SerializeField]
	private Text                 mE6;                   // 属性耐性6テキスト 光

	[SerializeField]
	private Text                 mE7;                   // 属性耐性7テキスト 闇

	[SerializeField]
	private Text                 mA1;                   // 状態異常耐性1テキスト 毒

	[SerializeField]
	private Text                 mA2;                   // 状態異常耐性2テキスト 麻痺

	[SerializeField]
	private Text                 mA3;                   // 状態異常耐性3テキスト 盲目

	[SerializeField]
	private Text                 mA4;                   // 状態異常耐性4テキスト 気絶

	[SerializeField]
	private Text                 mA5;                   // 状態異常耐性5テキスト 狂気

	[SerializeField]
	private Text                 mA6;                   // 状態異常耐性6テキスト 沈黙

	[SerializeField]
	private Text                 mA7;                   // 状態異常耐性7テキスト 死

	[SerializeField]
	private Image                mEquip1Icon;           // 装備1アイコンイメージ

	[SerializeField]
	private Image                mEquip2Icon;           // 装備2アイコンイメージ

	[SerializeField]
	private Image                mEquip3Icon;           // 装備3アイコンイメージ

	[SerializeField]
	private Image                mEquip4Icon;           // 装備4アイコンイメージ

	[SerializeField]
	private Image                mEquip5Icon;           // 装備5アイコンイメージ

	[SerializeField]
	private Text                 mEquip1;               // 装備1テキスト

	[SerializeField]
	private Text                 mEquip2;               // 装備2テキスト

	[SerializeField]
	private Text                 mEquip3;               // 装備3テキスト

	[SerializeField]
	private Text                 mEquip4;               // 装備4テキスト

	[SerializeField]
	private Text                 mEquip5;               // 装備5テキスト

	[SerializeField]
	private Text                 Characteristics;       // 特性テキスト

	/// <summary>
	/// Starting values only; SetStatus overwrites race and job from the dropdown selections, while
	/// mSexId is changed only by the sex button and the race handler.
	/// </summary>
	private int                  mRaceId           = MyLib.Define.DB_RACE_ID_HUMAN;
	private int                  mJobId            = MyLib.Define.DB_JOB_ID_WARRIOR;
	private int                  mSexId            = MyLib.Define.DB_SEX_ID_MALE;
	private int                  mLevelVal         = 1;
	/// <summary>
	/// Static fields are initialised before any instance, so this reads 9 even though
	/// DEFAULT_SP_VAL is declared below.
	/// </summary>
	private int                  mSpVal            = DEFAULT_SP_VAL;
	private string               mName;
	private static int           DEFAULT_SP_VAL    = 9;
	/// <summary>
	/// Index-aligned with the dropdown options: option i of a dropdown stands for entry i of its
	/// list, which SetStatus relies on when it reads dropdown.value.
	/// </summary>
	private List<RaceMasterData> mRaceMasterDataList;
	/// <summary>
	/// Replaced by OnRaceDropdownValueChanged when moving into or out of the Homunculus/Antique
	/// races, so it can hold either the normal or the Homunculus job set.
	/// </summary>
	private List<JobMasterData>  mJobMasterDataList;
	/// <summary>
	/// Recomputed from scratch on every SetStatus pass; true only while all of the
	/// special-character conditions hold at once.
	/// </summary>
	private bool                 mIsEliza          = false;
	/// <summary>
	/// Captured in Start so ResetCharacterImage can undo the full opacity that page three sets.
	/// </summary>
	private float                mDefaultCharacterColorAlpha;

	/// <summary>
	/// 初期化が呼ばれるのはここを通る
	/// </summary>
	protected override void Start() {
		MyLib.Log.I( "MenuAdasPubCharaMakeController#Start");

		// Base setup runs first because mBackground and the header label used below belong to the
		// base controller.
		base.Start();

		// キャラクターの画像の不透明度
		var colorDefault = mCharacter.color;
		// Read before any page button can change the alpha, so this is the scene's designed
		// opacity.
		this.mDefaultCharacterColorAlpha = colorDefault.a;

		// ヘッダーのナビラベルテキスト : アダス・パブ, キャラメーク
		var navigationLabel = new StringBuilder();
		navigationLabel.Append( MyLib.TextManager.Get( MyLib.TextManager.KEY.MENU_ADAS_PUB));
		navigationLabel.Append( MyLib.Define.ENTER);
		navigationLabel.Append( MyLib.TextManager.Get( MyLib.TextManager.KEY.MENU_CHARACTER_MAKE));
		SetHeaderNaviLabel( navigationLabel.ToString());

		// 性別トグルボタン
		mSexToggleButton.onClick.AddListener( OnClickSexButton);
		// The caption reflects the default sex until the toggle or a race change updates it.
		mSexToggleButton.transform.FindChild( "Text").gameObject.GetComponent<Text>().text = StatusUtil.GetSexText( mSexId);

		// 1ページボタン, 2ページボタン, 3ページボタン
		mPageOneButton.onClick.AddListener( OnClickPageOneButton);
		mPageTwoButton.onClick.AddListener( OnClickPageTwoButton);
		mPageThreeButton.onClick.AddListener( OnClickPageThreeButton);

		// 種族説明ボタン
		mRaceDescButton.transform.FindChild( "Text").gameObject.GetComponent<Text>().text = MyLib.TextManager.Get( MyLib.TextManager.KEY.LABEL_RACE_DESCRIPTION); // 種族説明
		mRaceDescButton.onClick.AddListener( OnClickRaceDescButton);

		// 職業説明ボタン
		mJobDescButton.transform.FindChild( "Text").gameObject.GetComponent<Text>().text = MyLib.TextManager.Get( MyLib.TextManager.KEY.LABEL_JOB_DESCRIPTION); // 職業説明
		mJobDescButton.onClick.AddListener( OnClickJobDescButton);

		// OKボタン, キャンセルボタン
		mOkButton.transform.FindChild( "Text").gameObject.GetComponent<Text>().text = MyLib.TextManager.Get( MyLib.TextManager.KEY.LABEL_DECIDE); // 決定
		mOkButton.onClick.AddListener( OnClickOkButton);
		mCancelButton.transform.FindChild( "Text").gameObject.GetComponent<Text>().text = MyLib.TextManager.Get( MyLib.TextManager.KEY.LABEL_CANCEL); // キャンセル
		mCancelButton.onClick.AddListener( OnClickReturnButton);

		// 種族ドロップダウン
		var database = MyDatabase.Instance;
		// Options are appended in list order, keeping dropdown index and list index aligned.
		mRaceMasterDataList = database.GetRaceMasterTable().SelectAllForCharaMake();
		for ( int i = 0; i < mRaceMasterDataList.Count; i++) {
		    var textMasterData = database.GetTextMasterTable().SelectFromPrimaryKey( mRaceMasterDataList[i].nameId);
		    string raceName = MyLib.TextManager.Get( textMasterData.define);
		    mRaceDropdown.options.Add( new Dropdown.OptionData( raceName));
		    if ( i == 0) {
		        // The visible caption is written directly for entry 0, matching the dropdown value
		        // of 0 that SetStatus reads on its first pass.
		        mRaceDropdown.transform.FindChild( "Label").gameObject.GetComponent<Text>().text = raceName;
		    }
		}
		mRaceDropdown.onValueChanged.AddListener( OnRaceDropdownValueChanged);

		// 職業ドロップダウン
		mJobMasterDataList = database.GetJobMasterTable().SelectAllForCharaMake();
		for ( int i = 0; i < mJobMasterDataList.Count; i++) {
			var textMasterData = database.GetTextMasterTable().SelectFromPrimaryKey( mJobMasterDataList[i].nameId);
			string jobName = MyLib.TextManager.Get( textMasterData.define);
			mJobDropdown.options.Add( new Dropdown.OptionData( jobName));
			if( i == 0) {
			    mJobDropdown.transform.FindChild( "Label").gameObject.GetComponent<Text>().text = jobName;
			}
		}
		// The job handler only re-runs SetStatus; race changes go through a larger handler that
		// can rebuild this dropdown.
		mJobDropdown.onValueChanged.AddListener( OnJobDropdownValueChanged);

		// 名前入力フィールド
		mNameInputField.text = StatusUtil.GetRandomName( mSexId);
		mNameInputField.onValueChanged.AddListener( OnNameInputFieldValurChanged);
		// Typed characters that are not letters or digits are replaced by '\0', which the input
		// field treats as no character; typing "A1 " keeps "A1" and drops the space.
		mNameInputField.onValidateInput += delegate(string input, int charIndex, char addedChar) {
			if (Char.IsLetterOrDigit(addedChar)) {
				return addedChar;
			} else {
				return '\0';
			}
		};

		// ステータス表示
		SetStatus();

        // ハイライト
        if (!UserData.CharaMakeSceneAlreadyNoticeFlg)
        {
            // The first visit highlights the four editable controls; the saved flag keeps this
            // from repeating on later visits or reloads.
            mNameInputField.GetComponent<FadeHighlightController>().SetFadeHighlight(true);
            mSexToggleButton.GetComponent<FadeHighlightController>().SetFadeHighlight(true);
            mRaceDropdown.GetComponent<FadeHighlightController>().SetFadeHighlight(true);
            mJobDropdown.GetComponent<FadeHighlightController>().SetFadeHighlight(true);
            UserData.CharaMakeSceneAlreadyNoticeFlg = true;
            UserData.Save();

            // Clears the same four highlights once the 2f delay passes.
            PostDeley(
                delegate
                {
                    mNameInputField.GetComponent<FadeHighlightController>().SetFadeHighlight(false);
                    mSexToggleButton.GetComponent<FadeHighlightController>().SetFadeHighlight(false);
                    mRaceDropdown.GetComponent<FadeHighlightController>().SetFadeHighlight(false);
                    mJobDropdown.GetComponent<FadeHighlightController>().SetFadeHighlight(false);
                }, 2f);
        }
    }

    /// <summary>
    /// ステータスを表示する
    /// </summary>
    private void SetStatus() {
		// Central recompute: reads the current UI selections, resolves the special-character case,
		// then refreshes every label, icon and panel from the final ids.
		MyLib.Log.I( "MenuAdasPubCharaMakeController#SetStatus");

		// Reset so a previous special match does not survive a change that breaks one of its
		// conditions.
		mIsEliza = false;
		mName = mNameInputField.text;
		// Race and job always come from the current dropdown index into the aligned master lists,
		// undoing any special ids set on a previous pass.
		mRaceId = mRaceMasterDataList[mRaceDropdown.value].id;
		mJobId = mJobMasterDataList[mJobDropdown.value].id;
		var database = MyDatabase.Instance;
		// A non-null result from this item lookup is one of the conditions for the special
		// character below.
		var itemCaptureData = database.GetItemCaptureTable().SelectFromItemIdAndLevelWhereNoEquip( MyLib.Define.DB_SPECIAL_ITEM_ID_ELIZA, 1);
		// All must hold: the typed name equals the unique text, race is human, job is wizard,
		// mSexId equals 1, the item lookup succeeded, and no party member already has the special
		// race and job pair.
		if( MyLib.TextManager.Get( MyLib.TextManager.KEY.UNIQUE_NAME_ELIZA).Equals( mNameInputField.text) && mRaceId == MyLib.Define.DB_RACE_ID_HUMAN && mJobId == MyLib.Define.DB_JOB_ID_WIZARD && mSexId == 1 && itemCaptureData != null && database.GetPartyCaptureTable().SelectFromRaceIdAndJobId( MyLib.Define.DB_RACE_ID_ELIZA, MyLib.Define.DB_JOB_ID_ELIZA).Count == 0) {
			mIsEliza = true;
		}
		if( mIsEliza) {
			// From here on icon, stats, characteristics and the saved record all use the special
			// ids instead of the dropdown ones.
			mRaceId = MyLib.Define.DB_RACE_ID_ELIZA;
			mJobId = MyLib.Define.DB_JOB_ID_ELIZA;
		}
		mIcon.sprite = StatusUtil.GetCharactersIcon( mRaceId, mSexId);
		mCharacter.sprite = StatusUtil.GetCharactersImage( mRaceId, mSexId);
		if( mIsEliza) {
			var partySpecialCaptureData = database.GetPartySpecialCaptureTable().SelectFromPrimaryKey( MyLib.Define.DB_SPECIAL_PARTY_CAPTURE_ID_ELIZA);
			// The special character takes its level from its special capture record; every other
			// combination starts at level 1.
			mLevelVal = partySpecialCaptureData.level;
		} else {
			mLevelVal = 1;
		}
		mLevel.text = mLevelVal.ToString();

		// ソウルポイント
		if ( mRaceId == MyLib.Define.DB_RACE_ID_ANTIQUE) {
			mSpVal = 1;
		} else {
			mSpVal = DEFAULT_SP_VAL;
		}
		mSp.text = mSpVal.ToString();

		// ステータス
		var partyCaptureData = new PartyCaptureData();
		// A throwaway record with id -1, built only to compute default stats and never written to
		// the table.
		partyCaptureData.id = -1;
		partyCaptureData.raceId = mRaceId;
		partyCaptureData.jobId = mJobId;
		partyCaptureData.level = mLevelVal;
		partyCaptureData.soulPoint = mSpVal;
		var status = StatusUtil.GetDefaultStatus( partyCaptureData, null);
		mHp.text = status.hp.ToString();
		mStr.text = status.str.ToString();
		mVit.text = status.vit.ToString();
		mInt.text = status.intl.ToString();
		mAgi.text = status.agi.ToString();
		mDex.text = status.dex.ToString();
		mLuk.text = status.luk.ToString();
		mE1.text = status.fireRes.ToString();
		mE2.text = status.waterRes.ToString();
		mE3.text = status.thunderRes.ToString();
		mE4.text = status.windRes.ToString();
		mE5.text = status.earthRes.ToString();
		mE6.text = status.lightRes.ToString();
		mE7.text = status.darkRes.ToString();
		mA1.text = status.poisonRes.ToString();
		mA2.text = status.paralysisRes.ToString();
		mA3.text = status.blindRes.ToString();
		mA4.text = status.sleepRes.ToString();
		mA5.text = status.panicRes.ToString();
		mA6.text = status.silentRes.ToString();
		mA7.text = status.deathRes.ToString();

		// 装備の表示
		var equipIcons = new Image[] { mEquip1Icon, mEquip2Icon, mEquip3Icon, mEquip4Icon, mEquip5Icon };
		var equipNames = new Text[]  { mEquip1,     mEquip2,     mEquip3,     mEquip4,     mEquip5     };
		// Each of the five slots is looked up by this array's entry; a null lookup hides that
		// slot's icon and shows the "none" label.
		var defaultEquipment = new int[5];
		for( int i = 0; i < defaultEquipment.Length; i++) {
			var itemMasterData = database.GetItemMasterTable().SelectFromPrimaryKey( defaultEquipment[i]);
			if( itemMasterData == null) {
				equipIcons[i].gameObject.SetActive( false);
				equipNames[i].text = MyLib.TextManager.Get( MyLib.TextManager.KEY.LABEL_EQUIP_NONE); // なし
			} else {
				equipIcons[i].gameObject.SetActive( true);
				equipIcons[i].sprite = StatusUtil.GetItemIcon( itemMasterData.iconId);
				var textMasterData = database.GetTextMasterTable().SelectFromPrimaryKey( itemMasterData.nameId);
				equipNames[i].text = MyLib.TextManager.Get( textMasterData.define);
			}
		}

		// 特性
		Characteristics.text = StatusUtil.GetCharacteristicsText( mRaceId, mJobId);
	}

	/// <summary>
	/// 名前入力フィールドの値が変更された
	/// </summary>
	private void OnNameInputFieldValurChanged( String value) {
		// Only a name that crosses into or out of the unique special name can change ids and
		// stats, so only that case pays for a full SetStatus.
		MyLib.Log.I( "MenuAdasPubCharaMakeController#OnNameInputFieldValurChanged value=" + value);
		string uniqueNameEliza = MyLib.TextManager.Get( MyLib.TextManager.KEY.UNIQUE_NAME_ELIZA);
		// Example: a human wizard typing the unique name triggers SetStatus, which may switch to
		// the special ids; erasing a letter while in the special race triggers it again to switch
		// back. Other edits just store the name.
		if ( ( mRaceId != MyLib.Define.DB_RACE_ID_ELIZA &&     uniqueNameEliza.Equals( value)) ||
		     ( mRaceId == MyLib.Define.DB_RACE_ID_ELIZA && ! uniqueNameEliza.Equals( value))
		    ) {
			SetStatus();
		} else {
			// SetStatus also copies the field into mName, so both branches keep mName current.
			mName = value;
		}
	}

    /// <summary>
    /// 種族の値が変更された
    /// </summary>
    private void OnRaceDropdownValueChanged(int index)
    {
        MyLib.Log.I("MenuAdasPubCharaMakeController#OnRaceDropdownValueChanged index=" + index);
        // The sound plays on every race change, including the same index being re-selected if the
        // dropdown fires for it.
        BgmManager.PlaySound(MyLib.Define.SOUND_BUTTON);

        // Disabled first and re-enabled only in the branch where the race leaves sex free, so
        // fixed-sex races lock the toggle.
        mSexToggleButton.interactable = false;
        // Kept to detect whether the race forced a different sex, which decides the label and name
        // refresh below.
        int sexIdSave = mSexId;
        if (mRaceMasterDataList[index].id == MyLib.Define.DB_RACE_ID_FAIRY ||
            mRaceMasterDataList[index].id == MyLib.Define.DB_RACE_ID_HOMUNCULUS) // 性別が女性に限定される場合
        {
            mSexId = MyLib.Define.DB_SEX_ID_FEMALE;
        }
        else if (mRaceMasterDataList[index].id == MyLib.Define.DB_RACE_ID_ANTIQUE) // 性別が男性に限定される場合
        {
            mSexId = MyLib.Define.DB_SEX_ID_MALE;
        }
        else
        {
            mSexToggleButton.interactable = true;
        }
        // Assigning the name field fires OnNameInputFieldValurChanged, which may already run
        // SetStatus before the job list is rebuilt below.
        if (sexIdSave != mSexId)
        {
            mSexToggleButton.transform.FindChild("Text").gameObject.GetComponent<Text>().text = StatusUtil.GetSexText(mSexId);
            mNameInputField.text = StatusUtil.GetRandomName(mSexId);
        }

        MyDatabase database = MyDatabase.Instance;
        bool isChangeJob = false;
        // mRaceId still holds the previous race here because SetStatus has not run yet; the
        // comparison is old race against new race.
        if (mRaceId == MyLib.Define.DB_RACE_ID_HOMUNCULUS || mRaceId == MyLib.Define.DB_RACE_ID_ANTIQUE)
        {
            // ホムンクルスから通常種族へ変更
            if (mRaceMasterDataList[index].id != MyLib.Define.DB_RACE_ID_HOMUNCULUS && mRaceMasterDataList[index].id != MyLib.Define.DB_RACE_ID_ANTIQUE)
            {
                isChangeJob = true;
                mJobMasterDataList = database.GetJobMasterTable().SelectAllForCharaMake();
            }
        }
        else
        {
            // 通常種族からホムンクルスへ変更
            if (mRaceMasterDataList[index].id == MyLib.Define.DB_RACE_ID_HOMUNCULUS || mRaceMasterDataList[index].id == MyLib.Define.DB_RACE_ID_ANTIQUE)
            {
                isChangeJob = true;
                // Moving from a normal race to Homunculus/Antique narrows the job list; a priest
                // or priest-warrior selection is changed to warrior so that the kept job exists in
                // the new list.
                mJobMasterDataList = database.GetJobMasterTable().SelectAllForHomunculus();
                if (mJobId == MyLib.Define.DB_JOB_ID_PRIEST || mJobId == MyLib.Define.DB_JOB_ID_PRIEST_WARRIOR)
                {
                    mJobId = MyLib.Define.DB_JOB_ID_WARRIOR;
                }
            }
        }
        if (isChangeJob)
        {
            // Listeners are removed so that setting the value during the rebuild does not call
            // OnJobDropdownValueChanged against a half-built option list.
            mJobDropdown.onValueChanged.RemoveAllListeners();
            mJobDropdown.options.Clear();
            for (int i = 0; i < mJobMasterDataList.Count; i++)
            {
                var textMasterData = database.GetTextMasterTable().SelectFromPrimaryKey(mJobMasterDataList[i].nameId);
                string jobName = MyLib.TextManager.Get(textMasterData.define);
                mJobDropdown.options.Add(new Dropdown.OptionData(jobName));
                if (mJobMasterDataList[i].id == mJobId)
                {
                    // Puts the dropdown on the position of the kept job, so SetStatus re-reads the
                    // same job from the new list.
                    mJobDropdown.value = i;
                    mJobDropdown.transform.FindChild("Label").gameObject.GetComponent<Text>().text = jobName;
                }
            }
            // Re-registered after the rebuild, restoring the single job listener that Start added.
            mJobDropdown.onValueChanged.AddListener(OnJobDropdownValueChanged);
        }
        // Reads the possibly rebuilt job list by dropdown value, so it must come after the
        // rebuild.
        SetStatus();
    }

    /// <summary>
    /// 職業の値が変更された
    /// </summary>
    private void OnJobDropdownValueChanged( int index) {
		MyLib.Log.I( "MenuAdasPubCharaMakeController#OnJobDropdownValueChanged index=" + index);
		BgmManager.PlaySound( MyLib.Define.SOUND_BUTTON);
		// A job change can change the special-character match, stats and characteristics, so
		// everything is recomputed.
		SetStatus();
	}

	/// <summary>
	/// 性別ボタン
	/// </summary>
	private void OnClickSexButton() {
		MyLib.Log.I( "MenuAdasPubCharaMakeController#OnClickSexButton");
		BgmManager.PlaySound( MyLib.Define.SOUND_BUTTON);
		// Toggles strictly between male and female; the button is only clickable for races that
		// leave sex free.
		if ( mSexId == MyLib.Define.DB_SEX_ID_MALE) {
			mSexId = MyLib.Define.DB_SEX_ID_FEMALE;
		} else {
			mSexId = MyLib.Define.DB_SEX_ID_MALE;
		}
		mSexToggleButton.transform.FindChild( "Text").gameObject.GetComponent<Text>().text = StatusUtil.GetSexText( mSexId);
		// A new name suited to the new sex replaces the typed one, and setting it fires the name
		// listener before SetStatus runs.
		mNameInputField.text = StatusUtil.GetRandomName( mSexId);
		SetStatus();
	}

	/// <summary>
	/// 1ページボタン : ステータス
	/// </summary>
	private void OnClickPageOneButton() {
		MyLib.Log.I( "MenuAdasPubCharaMakeController#OnClickPageOneButton");
		BgmManager.PlaySound( MyLib.Define.SOUND_BUTTON);
		// Page one shows status, equipment and the shared panel and hides characteristics.
		mCharacteristicsPanel.SetActive( false);
		mStatusPanel.SetActive( true);
		mEquipmentPanel.SetActive( true);
		mOtherPanel.SetActive( true);
		// Undoes the full opacity page three may have set.
		ResetCharacterImage();
	}

	/// <summary>
	/// 2ページボタン : 特性
	/// </summary>
	private void OnClickPageTwoButton() {
		MyLib.Log.I( "MenuAdasPubCharaMakeController#OnClickPageTwoButton");
		BgmManager.PlaySound( MyLib.Define.SOUND_BUTTON);
		// Page two swaps the status and equipment panels for the characteristics panel.
		mStatusPanel.SetActive( false);
		mEquipmentPanel.SetActive( false);
		mCharacteristicsPanel.SetActive( true);
		mOtherPanel.SetActive( true);
		ResetCharacterImage();
	}

	/// <summary>
	/// 3ページボタン : キャラクターのみ
	/// </summary>
	private void OnClickPageThreeButton() {
		MyLib.Log.I( "MenuAdasPubCharaMakeController#OnClickPageThreeButton");
		BgmManager.PlaySound( MyLib.Define.SOUND_BUTTON);
		// Only the shared panel is hidden here; the other panels keep whatever state the last page
		// left.
		mOtherPanel.SetActive( false);
		var color = mCharacter.color;
		// Full opacity shows the character image on its own; ResetCharacterImage restores the
		// captured value.
		color.a = 1;
		mCharacter.color = color;
	}

	/// <summary>
	/// キャラクター画像をリセットする
	/// </summary>
	private void ResetCharacterImage() {
		var color = mCharacter.color;
		// Restores the alpha captured in Start, whatever page was shown before.
		color.a = mDefaultCharacterColorAlpha;
		mCharacter.color = color;
	}

	/// <summary>
	/// 種族説明ボタン
	/// </summary>
	private void OnClickRaceDescButton() {
		MyLib.Log.I( "MenuAdasPubCharaMakeController#OnClickRaceDescButton");
		BgmManager.PlaySound( MyLib.Define.SOUND_BUTTON);

		// 一覧ダイアログを開く
		var builder = new ListDialogBuilder();
		builder.SetTag( LIST_DIALOG_TAG_RACE);				// タグ
		builder.SetTitle( MyLib.TextManager.Get( MyLib.TextManager.KEY.LABEL_RACE_DESCRIPTION));	// タイトル : 種族説明
		// A fixed list of seven text keys, not built from mRaceMasterDataList; its order must
		// match the title and description arrays in OnClickListDialogItemButton.
		builder.SetListItemArray( new string[] {
			MyLib.TextManager.Get( MyLib.TextManager.KEY.NAME_RACE_1),
			MyLib.TextManager.Get( MyLib.TextManager.KEY.NAME_RACE_2),
			MyLib.TextManager.Get( MyLib.TextManager.KEY.NAME_RACE_3),
			MyLib.TextManager.Get( MyLib.TextManager.KEY.NAME_RACE_4),
			MyLib.TextManager.Get( MyLib.TextManager.KEY.NAME_RACE_5),
			MyLib.TextManager.Get( MyLib.TextManager.KEY.NAME_RACE_6),
			MyLib.TextManager.Get( MyLib.TextManager.KEY.NAME_RACE_7),
		});
		builder.SetListDialogEventListener( this);
		builder.SetCancelButton( MyLib.TextManager.Get( MyLib.TextManager.KEY.LABEL_CLOSE), true);
		// mBackground is the inherited field the dialog is shown on.
		builder.Show( mBackground);

	}

	/// <summary>
	/// 職業説明ボタン
	/// </summary>
	private void OnClickJobDescButton() {
		MyLib.Log.I( "MenuAdasPubCharaMakeController#OnClickJobDescButton");
		BgmManager.PlaySound( MyLib.Define.SOUND_BUTTON);

		// 一覧ダイアログを開く
		var builder = new ListDialogBuilder();
		builder.SetTag( LIST_DIALOG_TAG_JOB);				// タグ
		builder.SetTitle( MyLib.TextManager.Get( MyLib.TextManager.KEY.LABEL_JOB_DESCRIPTION));	// タイトル : 職業説明
		// Eight fixed job entries whose order must match the job arrays in
		// OnClickListDialogItemButton.
		builder.SetListItemArray( new string[] {
			MyLib.TextManager.Get( MyLib.TextManager.KEY.NAME_JOB_1),
			MyLib.TextManager.Get( MyLib.TextManager.KEY.NAME_JOB_2),
			MyLib.TextManager.Get( MyLib.TextManager.KEY.NAME_JOB_3),
			MyLib.TextManager.Get( MyLib.TextManager.KEY.NAME_JOB_4),
			MyLib.TextManager.Get( MyLib.TextManager.KEY.NAME_JOB_5),
			MyLib.TextManager.Get( MyLib.TextManager.KEY.NAME_JOB_6),
			MyLib.TextManager.Get( MyLib.TextManager.KEY.NAME_JOB_7),
			MyLib.TextManager.Get( MyLib.TextManager.KEY.NAME_JOB_8),
		});
		builder.SetListDialogEventListener( this);
		builder.SetCancelButton( MyLib.TextManager.Get( MyLib.TextManager.KEY.LABEL_CLOSE), true);
		builder.Show( mBackground);
	}

	/// <summary>
	/// OKボタン
	/// </summary>
	private void OnClickOkButton() {
		MyLib.Log.I( "MenuAdasPubCharaMakeController#OnClickLevelUpButton");
		BgmManager.PlaySound( MyLib.Define.SOUND_BUTTON);
		// Both sounds are requested together on confirming.
		BgmManager.PlaySound( MyLib.Define.SOUND_TREASURE);

		// キャラクター作成
		var database = MyDatabase.Instance;
		var partyCaptureTable = database.GetPartyCaptureTable();
		var partyCaptureData = new PartyCaptureData();
		// The new id is the current row count plus one; with 3 rows saved the new member gets id
		// 4.
		partyCaptureData.id = partyCaptureTable.SelectAll().Count + 1;
		// Every value comes from the fields SetStatus last computed, so the saved record matches
		// what is on screen.
		partyCaptureData.name = mName;
		partyCaptureData.sexId = mSexId;
		partyCaptureData.raceId = mRaceId;
		partyCaptureData.jobId = mJobId;
		partyCaptureData.level = mLevelVal;
		partyCaptureData.soulPoint = mSpVal;
		partyCaptureData.positionId = 0;
		partyCaptureData.deadFlg = false;
		if ( mIsEliza) {
			// The special character takes its active skills from its special capture record;
			// everyone else gets the fixed "1.1.1" string.
			partyCaptureData.activeSkillIds = database.GetPartySpecialCaptureTable().SelectFromPrimaryKey( MyLib.Define.DB_SPECIAL_PARTY_CAPTURE_ID_ELIZA).activeSkillIds;
		} else {
			partyCaptureData.activeSkillIds = "1.1.1"; 
		}
		// The record is written before the dialog opens, so CheckReload's count already includes
		// it.
		partyCaptureTable.Update( partyCaptureData);

		// 作成完了ダイアログを開く
		var builder = new SimpleDialogBuilder();
		builder.SetTitle( MyLib.TextManager.Get( MyLib.TextManager.KEY.DIALOG_TITLE_CONFIRM));				// タイトル : 確認
		builder.SetMessage( MyLib.TextManager.Get( MyLib.TextManager.KEY.DIALOG_MESSAGE_ADDED_NEW_FACE));	// メッセージ : 新しい仲間が増えた
		builder.SetPositiveButton( MyLib.TextManager.Get( MyLib.TextManager.KEY.LABEL_OK),
		                           delegate() {
		                                          // Closing the confirmation is the only path to
		                                          // CheckReload.
		                                          CheckReload();
		                                      });			// OKボタン
		builder.SetSingleButton( true);
		builder.Show( mBackground);
	}



	/// <summary>
	/// 戻るボタン
	/// </summary>
	override protected void OnClickReturnButton() {
		MyLib.Log.I( "MenuAdasPubCharaMakeController#OnClickSkillSetButton");
		BgmManager.PlaySound( MyLib.Define.SOUND_CANCEL);
		// Leaves without saving; nothing has been written to the table unless OK was pressed.
		MyLib.LoadSceneManager.BackScene();
	}
	
	private void CheckReload(){
		// Compares the count after insertion with MAX_MEMBER plus extension slots; if that sum is
		// 6, a count of 5 reloads this scene for another fresh character and a count of 6 goes
		// back.
		if( MyDatabase.Instance.GetPartyCaptureTable().SelectAll().Count < MyLib.Define.MAX_MEMBER + UserData.ExtensionPartyNum)
		{
			// Reloading starts the scene over, so every field returns to its initial value.
			MyLib.LoadSceneManager.LoadScene( MyLib.Define.SCENE_MENU_ADAS_PUB_CHARA_MAKE);
		}
		else
		{
			MyLib.LoadSceneManager.BackScene();
		}
	}

	/// <summary>
	/// リストダイアログが表示した状態でリスト項目がクリックされた時
	/// </summary>
	public void OnClickListDialogItemButton( int tag, int index) {
		// index is the position clicked in the list built by the matching description button, so
		// it indexes the arrays below directly.
		MyLib.Log.I( "MenuAdasPubCharaMakeController#OnClickListDialogItemButton tag=" + tag + ", index=" + index);
		MyLib.TextManager.KEY title;
		MyLib.TextManager.KEY description;
		// Race arrays have seven entries and job arrays eight, the same lengths as the lists the
		// description buttons show.
		if ( tag == LIST_DIALOG_TAG_RACE) {
			var titles = new MyLib.TextManager.KEY[] {
				MyLib.TextManager.KEY.NAME_RACE_1,
				MyLib.TextManager.KEY.NAME_RACE_2,
				MyLib.TextManager.KEY.NAME_RACE_3,
				MyLib.TextManager.KEY.NAME_RACE_4,
				MyLib.TextManager.KEY.NAME_RACE_5,
				MyLib.TextManager.KEY.NAME_RACE_6,
				MyLib.TextManager.KEY.NAME_RACE_7,
			};
			var descriptions = new MyLib.TextManager.KEY[] {
				MyLib.TextManager.KEY.DESC_RACE_1,
				MyLib.TextManager.KEY.DESC_RACE_2,
				MyLib.TextManager.KEY.DESC_RACE_3,
				MyLib.TextManager.KEY.DESC_RACE_4,
				MyLib.TextManager.KEY.DESC_RACE_5,
				MyLib.TextManager.KEY.DESC_RACE_6,
				MyLib.TextManager.KEY.DESC_RACE_7,
			};
			description = descriptions[index];
			title = titles[index];
		} else if ( tag == LIST_DIALOG_TAG_JOB) {
			var titles = new MyLib.TextManager.KEY[] {
				MyLib.TextManager.KEY.NAME_JOB_1,
				MyLib.TextManager.KEY.NAME_JOB_2,
				MyLib.TextManager.KEY.NAME_JOB_3,
				MyLib.TextManager.KEY.NAME_JOB_4,
				MyLib.TextManager.KEY.NAME_JOB_5,
				MyLib.TextManager.KEY.NAME_JOB_6,
				MyLib.TextManager.KEY.NAME_JOB_7,
				MyLib.TextManager.KEY.NAME_JOB_8,
			};
			var descriptions = new MyLib.TextManager.KEY[] {
				MyLib.TextManager.KEY.DESC_JOB_1,
				MyLib.TextManager.KEY.DESC_JOB_2,
				MyLib.TextManager.KEY.DESC_JOB_3,
				MyLib.TextManager.KEY.DESC_JOB_4,
				MyLib.TextManager.KEY.DESC_JOB_5,
				MyLib.TextManager.KEY.DESC_JOB_6,
				MyLib.TextManager.KEY.DESC_JOB_7,
				MyLib.TextManager.KEY.DESC_JOB_8,
			};
			title = titles[index];
			description = descriptions[index];
		} else {
			// A tag this controller did not issue opens no dialog.
			return;
		}
		var builder = new SimpleDialogBuilder();
		// A fixed dialog height of 560 is set for the description text.
		builder.SetHeight( 560);
		builder.SetTitle( MyLib.TextManager.Get( title));																// タイトル : ヒューマン
		builder.SetMessage( MyLib.TextManager.Get( description));														// メッセージ : 〜〜だ！
		builder.SetPositiveButton( MyLib.TextManager.Get( MyLib.TextManager.KEY.LABEL_CLOSE), null);	// 閉じるボタン
		builder.SetSingleButton( true);
		builder.Show( mBackground);
	}

	/// <summary>
	/// リストダイアログが表示した状態で戻るボタンがクリックされた時
	/// </summary>
	public void OnClickListDialogReturnButton( int tag) {
		// Only logs; closing the list needs no other work here.
		MyLib.Log.I( "MenuAdasPubCharaMakeController#OnClickListDialogReturnButton tag=" + tag);
	}
}
