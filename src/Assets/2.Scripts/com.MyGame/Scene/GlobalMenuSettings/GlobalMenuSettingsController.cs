/*
 * Builds the global menu's settings list and sends each tapped row to a dialog, a scene change or
 * a network flow. Start adds rows 0–5, and adds more as UserData.GameClearFlg, OmakeEpilogue1Flg
 * and OmakeEpilogue2Flg unlock them. It adds ids 50–52 only when a user id exists and ids 100–101
 * only for Japanese. OnClickMenuButton switches on those same ids, so the two must stay in step.
 * Renaming and data takeover run through helper objects that call back through the listener
 * interfaces this class implements. mNoButtonDialog holds the blocking wait dialog that those
 * callbacks dismiss.
 */
using MyLib;
using UnityEngine;
using UnityEngine.UI;

/**
 * グローバルメニューの設定画面のコントローラクラスです.
 */
public class GlobalMenuSettingsController : AbstractSimpleItemTableViewController, StartTakeoverEventListener, FinishTakeoverEventListener, PostGameDataEventListener, OnFinishUpdateUserNameEventListener
{
    /// <summary>
    /// Both values begin with a space; GetOnOffString returns one of them.
    /// </summary>
    private static readonly string _ON = " ON";
    private static readonly string _OFF = " OFF";

    /// <summary>
    /// Wait dialog shown while a rename or takeover request is running; it stays null until the
    /// first request, and DismissNoButtonDialog closes the one shown most recently.
    /// </summary>
    private NoButtonDialogController mNoButtonDialog;
    /// <summary>
    /// Kept so UserNameInputFinish can read the typed text when the OK button fires.
    /// </summary>
    private InputTextDialogController mUserNameInputDialog;
    /// <summary>
    /// Created when the user confirms a takeover and reused by the later start and finish steps,
    /// which call it without a null check.
    /// </summary>
    private DataTakeoverHelper mTakeoverHelper;

	protected override void Start()
	{
		Log.I("GlobalMenuSettingsController#Start");

		base.Start();

		// Header shows the global menu title, a Define.ENTER break, then the settings title.
		System.Text.StringBuilder builder = new System.Text.StringBuilder();
        builder.Append(TextManager.Get(TextManager.KEY.MENU_GLOBAL));
		builder.Append(Define.ENTER);
		builder.Append(TextManager.Get(TextManager.KEY.MENU_SETTINGS));
		
		SetHeaderNaviLabel(builder.ToString());
		
		MyDatabase db = MyDatabase.Instance;

		var dungeonInfoDataList = db.GetDungeonMasterTable().SelectDungeonInfoFromKindId(1);

		TextManager.KEY[] keyArray;
		// Rows unlock with progress: 6 before game clear (ids 0–5), 7 after clear, 8 once
		// OmakeEpilogue1Flg is set, and 9 with OmakeEpilogue2Flg. The second flag is checked
		// first, so it gives all 9 rows even if the first flag is false.
		if (UserData.GameClearFlg)
		{
			if (UserData.OmakeEpilogue2Flg)
			{
				keyArray = new TextManager.KEY[] { 
					TextManager.KEY.MENU_VOLUME_CONTROL, 
					TextManager.KEY.MENU_SELECT_LANGUAGE, 
					TextManager.KEY.MENU_SHARE, 
					TextManager.KEY.MENU_REVIEW, 
					TextManager.KEY.MENU_HELP, 
					TextManager.KEY.MENU_PROLOGUE, 
					TextManager.KEY.MENU_EPILOGUE, 
					TextManager.KEY.MENU_OMAKE_EPILOGUE1,
					TextManager.KEY.MENU_OMAKE_EPILOGUE2
				};
			}
			else if (UserData.OmakeEpilogue1Flg)
			{
				keyArray = new TextManager.KEY[] {
					TextManager.KEY.MENU_VOLUME_CONTROL,
					TextManager.KEY.MENU_SELECT_LANGUAGE,
					TextManager.KEY.MENU_SHARE,
                    TextManager.KEY.MENU_REVIEW,
					TextManager.KEY.MENU_HELP,
					TextManager.KEY.MENU_PROLOGUE,
					TextManager.KEY.MENU_EPILOGUE,
					TextManager.KEY.MENU_OMAKE_EPILOGUE1
				};
			}
			else
			{
				keyArray = new TextManager.KEY[] { 
					TextManager.KEY.MENU_VOLUME_CONTROL, 
					TextManager.KEY.MENU_SELECT_LANGUAGE, 
					TextManager.KEY.MENU_SHARE, 
                    TextManager.KEY.MENU_REVIEW, 
					TextManager.KEY.MENU_HELP, 
					TextManager.KEY.MENU_PROLOGUE, 
					TextManager.KEY.MENU_EPILOGUE 
				};
			}
		}
		else
		{
			keyArray = new TextManager.KEY[] { 
				TextManager.KEY.MENU_VOLUME_CONTROL, 
				TextManager.KEY.MENU_SELECT_LANGUAGE, 
				TextManager.KEY.MENU_SHARE, 
                TextManager.KEY.MENU_REVIEW, 
				TextManager.KEY.MENU_HELP, 
				TextManager.KEY.MENU_PROLOGUE 
			};
		}
		
		// Row id equals array position, so ids 0–8 match the case labels in OnClickMenuButton;
		// reordering an array would change what each row does.
		for (int i = 0; i < keyArray.Length; i++) 
		{
			
			AddItemData(i, TextManager.Get(keyArray[i]));
		}

        // 蘇生コードはログインしている場合のみ表示する
        if (!string.IsNullOrEmpty(UserData.UserId))
        {
            // Fixed ids 50–52 are separate from the 0–8 range, so they don't move when keyArray
            // grows.
            AddItemData(50, TextManager.Get(TextManager.KEY.MENU_SHOW_USER_ID));
            AddItemData(51, TextManager.Get(TextManager.KEY.MENU_UPDATE_USERNAME));
            AddItemData(52, TextManager.Get(TextManager.KEY.MENU_TAKEOVER_DATA));
        }

        // 日本語の場合は法律関連を表示
        if ((TextManager.LANGUAGE)UserData.UseLanguage == TextManager.LANGUAGE.JAPANESE)
        {
            // These labels are literal Japanese strings rather than TextManager keys, and they are
            // only added while the language is Japanese.
            AddItemData(100, "特定商取引法に基づく表記");
            AddItemData(101, "資金決済法に基づく表記");
        }

		// UpdateContents runs once, after every AddItemData call.
		UpdateContents();
	}
	
	/**
	 * メニューボタンがクリックされた場合に呼ばれます.
	 * 
	 * @param index 選択された場所
	 */
	protected override void OnClickMenuButton(int index)
	{
		Log.I("GlobalMenuSettingsController#OnClickMenuButton index=" + index);

		// The click sound plays for every index, including ones that fall through to default.
		BgmManager.PlaySound(MyLib.Define.SOUND_BUTTON);
		
		switch (index) 
		{
		case 0:
			// 音量調整
            new VolumeChangeDialogBuilder().Show(mBackground);
			break;
		case 1:
			// 言語設定
            LoadSceneManager.LoadScene(Define.SCENE_GLOBAL_MENU_SETTINGS_SELECT_LANGUAGE);
			break;
        case 2:
            // シェア
            SocialConnector.SocialConnector.Share(TextManager.Get(TextManager.KEY.APP_NAME) + Define.SHARE_TEXT);
            break;
        case 3:
            // レビューしてプレゼント
            OnClickReviewButton();         
            break;
		case 4:
			// ヘルプ
			LoadSceneManager.LoadScene(Define.SCENE_GLOBAL_MENU_SETTINGS_HELP);
			break;
		case 5:
			// プロローグ
            BgmManager.PreloadAudioClip(Define.BGM_GAME_TITLE);
			// The static flag must be set before LoadScene so the prologue scene reads it on
			// start.
			PrologueController.sIsOnlyBack = true;	// 戻るボタン用の演出をさせるフラグ
            LoadSceneManager.LoadScene(Define.SCENE_PROLOGUE);
			break;
		case 6:
			// エピローグ
			BgmManager.PreloadAudioClip(Define.BGM_GAME_CLEAR);
			// Both static flags are read by the epilogue scene, so they are set before the scene
			// loads.
			EpilogueController.sIsOnlyBack = true;
			EpilogueController.sIsRestorePoint = false;
            LoadSceneManager.LoadScene(Define.SCENE_EPILOGUE);
			break;
		case 7:
            // おまけ1
			BgmManager.PreloadAudioClip(Define.BGM_OMAKE_EPILOGUE);
			OmakeEpilogue1Controller.sIsOnlyBack = true;
			// sIsOmake2 is set to false here so a value left in the static field from an earlier
			// visit does not carry into this scene.
			OmakeEpilogue1Controller.sIsOmake2 = false;
			OmakeEpilogue1Controller.sIsRestorePoint = false;
            LoadSceneManager.LoadScene(Define.SCENE_OMAKE_EPILOGUE1);
			break;
		case 8:
            // おまけ2
			BgmManager.PreloadAudioClip(Define.BGM_OMAKE_EPILOGUE);
			OmakeEpilogue2Controller.sIsOnlyBack = true;
			OmakeEpilogue2Controller.sIsRestorePoint = false;
            LoadSceneManager.LoadScene(Define.SCENE_OMAKE_EPILOGUE2);
			break;
        case 50:
            // 蘇生コード
            TweetCanvasController.SetEnableTweetButton(false);

            SimpleDialogBuilder builder1 = new SimpleDialogBuilder();
            // Japanese text gets a taller dialog: 568 instead of 500.
            builder1.SetHeight((TextManager.LANGUAGE)UserData.UseLanguage == TextManager.LANGUAGE.JAPANESE ? 568 : 500);
            builder1.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_YOUR_USER_ID));
            builder1.SetMessage(UserData.UserId + "\n\n" + TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_YOUR_USER_ID));
            builder1.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_OK), () => {
                TweetCanvasController.SetEnableTweetButton(true);
            });
            builder1.SetSingleButton(true);
            builder1.Show(mBackground);
            break;
        case 51:
            // 名前変更
            InputTextDialogBuilder builder3 = new InputTextDialogBuilder();
            builder3.SetHeight(426);
            builder3.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_USER_REGIST));
            builder3.SetMessage(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_USER_REGIST_2));
            builder3.SetDefaultInputText(UserData.UserName);
            builder3.SetContentType(InputField.ContentType.Name);
            // UserNameInputFinish reads the text through mUserNameInputDialog, which is assigned
            // from Show below before any button can be pressed.
            builder3.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_OK), UserNameInputFinish);
            // Cancel passes null, so the dialog just closes and the name is unchanged.
            builder3.SetNegativeButton(TextManager.Get(TextManager.KEY.LABEL_CANCEL), null);
            mUserNameInputDialog = builder3.Show(mBackground);
            break;
        case 52:
            // 引き継ぎ
            DataTakeover();
            break;
        case 100:
            // 特定商取引
            NativeLauncher.Instance.OpenWebPage(Define.LAW_1_URL);
            break;
        case 101:
            // 前払式支払手段
            NativeLauncher.Instance.OpenWebPage(Define.LAW_2_URL);
            break;
		default:
			break;
		}
	}

    private void UserNameInputFinish()
    {
        // Example: if the user keeps the default text, which is UserData.UserName, the names are
        // equal and no request or wait dialog is made.
        string newUserName = mUserNameInputDialog.GetInputText();
        Log.I("GlobalMenuSettingsController#UserNameInputFinish username=" + newUserName);

        if (!newUserName.Equals(UserData.UserName))
        {
            // this is passed both as the first argument and as the listener whose
            // OnFinishUpdateUserName or OnErrorUpdateUserName later dismisses the wait dialog
            // shown next.
            new UpdateUserNameHelper().UpdateUserName(this, UserData.UserId, newUserName, this);
            ShowNoButtonDialog();
        }
    }

    private void ShowNoButtonDialog()
    {
        NoButtonDialogBuilder builder = new NoButtonDialogBuilder();
        builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_CONNECTING));
        builder.SetMessage(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_PLEASE_WAIT));
        mNoButtonDialog = builder.Show(mBackground);
    }

    private void DismissNoButtonDialog()
    {
        // The null check covers a callback that arrives before any wait dialog was shown.
        if (mNoButtonDialog != null)
        {
            mNoButtonDialog.Dismiss();
        }
    }

    /// <summary>
    /// The local name is changed and saved only in this success callback, so a failed request
    /// leaves UserData.UserName as it was.
    /// </summary>
    public void OnFinishUpdateUserName(string userName)
    {
        UserData.UserName = userName;
        UserData.Save();

        DismissNoButtonDialog();

        SimpleDialogBuilder builder = new SimpleDialogBuilder();
        builder.SetHeight(400);
        builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_CONFIRM));
        builder.SetMessage(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_COMPLETE));
        builder.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_OK), null);
        builder.SetSingleButton(true);
        builder.Show(mBackground);
    }

    /// <summary>
    /// The helper's errorText is shown as is, unlike the other error dialogs here, which use the
    /// fixed network-error message.
    /// </summary>
    public void OnErrorUpdateUserName(string errorText)
    {
        DismissNoButtonDialog();

        SimpleDialogBuilder builder = new SimpleDialogBuilder();
        builder.SetHeight(400);
        builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_ERROR));
        builder.SetMessage(errorText);
        builder.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_OK), null);
        builder.SetSingleButton(true);
        builder.Show(mBackground);
    }

	/** 戻るボタンがクリックされた場合に呼ばれます. */
	protected override void OnClickReturnButton()
	{
		Log.I("GlobalMenuSettingsController#OnClickReturnButton");

		BgmManager.PlaySound(MyLib.Define.SOUND_CANCEL);
		
        LoadSceneManager.BackScene();
	}
	
    /**
	 * 引数に対応する On Off 文字列を返します.
	 * 
	 * @param enable 有効かどうか
	 * @return On Off 文字列
	 */
	private string GetOnOffString(bool enable)
	{
		return enable? _ON : _OFF;
	}

	/**
	 * BGM の設定を変更します.
	 * 
	 * @return 変更後の有効かどうか
	 */
	private bool TriggerBgmSetting()
	{
        // Flips the stored flag, saves it, then applies it to BgmManager. Example: true becomes
        // false, BGM is disabled and false is returned.
        bool isEnable = !UserData.EnableBgmFlg;
        UserData.EnableBgmFlg = isEnable;
		UserData.Save();

		// BGM 鳴動の有効の設定を行います
		BgmManager.EnableBgm(isEnable);
		
		return isEnable;
	}

	/**
	 * Sound の設定を変更します.
	 * 
	 * @return 変更後の有効かどうか
	 */
	private bool TriggerSoundSetting()
	{
        // Same steps as TriggerBgmSetting, applied to the sound-effect flag and
        // BgmManager.EnableSound.
        bool isEnable = !UserData.EnableSoundFlg;
        UserData.EnableSoundFlg = isEnable;
		UserData.Save();

		// Sound 鳴動の有効の設定を行います
		BgmManager.EnableSound(isEnable);
		
		return isEnable;
	}
	
	/**
     * レビューしてプレゼント をクリックした場合に呼ばれます.
	 */
    private void OnClickReviewButton()
    {
        SimpleDialogBuilder builder = new SimpleDialogBuilder();
        builder.SetHeight(420);
        builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_MESSAGE_FROM_DEVELOPER));
        builder.SetMessage(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_PLEASE_REVIEW_FIVESTAR));
        // The store page opens only on OK; Cancel passes null and only closes the dialog.
        builder.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_OK), () =>
        {
            NativeLauncher.Instance.OpenWebPage(Define.APP_STORE_URL);
        });
        builder.SetNegativeButton(TextManager.Get(TextManager.KEY.LABEL_CANCEL), null);
        builder.Show(mBackground);
    }

    /**
	 * ネットワークエラーダイアログを表示します.
	 */
	private void ShowNetworkErrorDialog()
	{
		SimpleDialogBuilder builder = new SimpleDialogBuilder();
		builder.SetHeight(400);
		builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_ERROR));
		builder.SetMessage(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_NETWORK_ERROR));
		builder.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_OK), null);
		builder.SetSingleButton(true);
		builder.Show(mBackground.gameObject);
	}

	#region 引き継ぎ

	/** データ引き継ぎ. */
	private void DataTakeover()
	{
		// A confirmation comes first; nothing is sent unless OK is pressed.
		SimpleDialogBuilder builder = new SimpleDialogBuilder();
		builder.SetHeight(900);
		builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_CONFIRM));
		builder.SetMessage(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_DATA_TAKEOVER_CONFIRM));
		builder.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_OK), () => {
			// The wait dialog opens before the helper starts, so the error and finish callbacks
			// have a dialog to dismiss.
			ShowNoButtonDialog();

			// A new helper is created on each confirmation and kept for the start and finish steps
			// that follow.
			mTakeoverHelper = new DataTakeoverHelper();
			// Passes the user id and the database file path; success leads to
			// OnFinishPostGameData, failure to OnErrorPostGameData.
			mTakeoverHelper.PostGameData(this, UserData.UserId, MyDatabase.GetDbFilePath(), this);
		});
		builder.SetNegativeButton(TextManager.Get(TextManager.KEY.LABEL_CANCEL), null);
		builder.Show(mBackground.gameObject);
	}
	
	public void OnFinishPostGameData()
	{
		// セーブフラグをオンにして登録を開始する
		UserData.IsDataTakeover = true;
		// The flag is saved before StartDataTakeover, so it is already stored as true if the OK
		// path in OnStartTakeover closes the app; only OnFinishTakeover sets it back to false.
		UserData.Save();

		// Next step of the chain; the result returns through OnStartTakeover or
		// OnErrorStartTakeover.
		mTakeoverHelper.StartDataTakeover(this, UserData.UserId, this);
	}
	
	public void OnErrorPostGameData()
	{
		// A failed post leaves IsDataTakeover unchanged, because it is only set after a successful
		// post.
		DismissNoButtonDialog();
		
		ShowNetworkErrorDialog();
	}

	#endregion

	public void OnStartTakeover()
	{
        // The wait dialog from DataTakeover is left open behind this one. OK closes the app while
        // IsDataTakeover is still true. Cancel re-enables the tweet button and calls
        // FinishDataTakeover, whose result comes back through OnFinishTakeover, OnAlreadyFinished
        // or OnErrorFinishTakeover.
        TweetCanvasController.SetEnableTweetButton(false);

        SimpleDialogBuilder builder = new SimpleDialogBuilder();
        // Same height rule as the user id dialog in OnClickMenuButton: 568 for Japanese, otherwise
        // 500.
        builder.SetHeight((TextManager.LANGUAGE)UserData.UseLanguage == TextManager.LANGUAGE.JAPANESE ? 568 : 500);
        builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_YOUR_USER_ID));
        builder.SetMessage(UserData.UserId + "\n\n" + TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_YOUR_USER_ID));
        builder.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_OK), () =>
        {
            AppFinishDialogManager.AppFinish(this, mBackground);
        });
        builder.SetNegativeButton(TextManager.Get(TextManager.KEY.LABEL_CANCEL), () => {
            TweetCanvasController.SetEnableTweetButton(true);

            mTakeoverHelper.FinishDataTakeover(this, UserData.UserId, this);
        });
        builder.Show(mBackground);
	}
	
	public void OnErrorStartTakeover()
	{
		// IsDataTakeover stays true here, since it was saved before StartDataTakeover.
		DismissNoButtonDialog();
		
		ShowNetworkErrorDialog();
	}
	
	public void OnFinishTakeover()
	{
		// セーブフラグをオフ
		UserData.IsDataTakeover = false;
		// Within this class, only this callback clears the flag that OnFinishPostGameData set.
		UserData.Save();

		DismissNoButtonDialog();
	}

	public void OnAlreadyFinished()
	{
		// When the helper reports the takeover as already finished, the app closes, as it does for
		// OK in OnStartTakeover.
		AppFinishDialogManager.AppFinish(this, mBackground);
	}

	public void OnErrorFinishTakeover()
	{
		SimpleDialogBuilder builder = new SimpleDialogBuilder();
		builder.SetHeight(400);
		builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_ERROR));
		builder.SetMessage(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_NETWORK_ERROR));
		// The only button is Retry, which calls FinishDataTakeover again with the same helper and
		// the same callbacks.
		builder.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_RETRY), () =>
		{
            mTakeoverHelper.FinishDataTakeover(this, UserData.UserId, this);
		});
		builder.SetSingleButton(true);
		builder.Show(mBackground.gameObject);
	}
}
