/*
 * Drives the town's main menu screen, and Start picks one of four states: a pending opening that
 * moves on to the pub scene, an exploration in progress that puts a countdown button where the
 * menu buttons would be, a one-time game-clear notice, or a prompt for the extra-scenario talk.
 * During exploration, LoopToLeftFinish refreshes the countdown every half second until
 * LeftTimeKeeper reports no time left. After that, pressing the button asks ExploreManager for the
 * result while a dialog with no buttons animates its title. OnExploreResult or OnExploreException
 * stops that animation, dismisses the waiting dialog and shows a dialog whose OK calls LeftFinish,
 * which ends exploration and rebuilds the menu buttons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using MyLib;

public class MenuMainController : AbstractNormalMenuController, ExploreManagerResultEventListener
{
    /// <summary>
    /// Countdown/result button created by SetTimeDispButton in the first menu-button slot; it stays
    /// null until then, and that null check also stops a second copy being created.
    /// </summary>
    private Button mLeftCheckButton;
    private Text mLeftCheckButtonText;
    /// <summary>
    /// Set by LoopToLeftFinish once the remaining time reaches zero; it switches
    /// OnClickTimeDispButton from the cancel-confirmation dialog to fetching the result.
    /// </summary>
    private bool mIsAlreadyLeftGone = false;
    /// <summary>
    /// Built on the first countdown tick from the localized label plus an h:mm:ss pattern, so the
    /// label is looked up only once.
    /// </summary>
    private string mLeftCheckButtonTextFormat = null;

    /// <summary>
    /// Waiting dialog shown while the result is fetched; both result callbacks dismiss it.
    /// </summary>
    private NoButtonDialogController mNoButtonDialog = null;
    /// <summary>
    /// Keeps NoButtonDialogTitleAnimation cycling; the result callbacks clear it so the coroutine
    /// exits on its next half-second tick.
    /// </summary>
    private bool mIsAnimationDialogTitle = false;

    protected override void Start()
    {
        Log.I("MenuMainController#Start");
        base.Start();

        StringBuilder sb = new StringBuilder();
        sb.Append(TextManager.Get(TextManager.KEY.TOWN_NAME));
        sb.Append(Define.ENTER);
        sb.Append(TextManager.Get(TextManager.KEY.MENU_MAIN));
        base.SetHeaderNaviLabel(sb.ToString());

        // During the opening nothing else is set up: GetMenuButtonTextTags gives no buttons, and
        // after 1.3 s the scene fades over 1 s to the pub.
        if(UserData.OpeningFlg)
        {
            PostDeley(delegate()
            {
                FadeManager.Instance.LoadLevel(Define.SCENE_MENU_ADAS_PUB, 1.0f);
            }, 1.3f);
        }
        else
        {
            if(UserData.LeftStateFlg)
            {
                // 探索時間だったら
                SetTimeDispButton();
                StartCoroutine(LoopToLeftFinish());
            }
            else if(this.isShowGameClearNotice())
            {
                // The flags are saved before the dialog appears, so the notice is not shown again;
                // setting OmakeScenarioFlg1 to 1 lets IsAbleOmakeScenario return true on later
                // visits when the language is 1 or 2.
                UserData.GameClearAlreadyNoticeFlg = true;
                UserData.OmakeScenarioFlg1 = 1;
                UserData.Save();

                var builder = new SimpleDialogBuilder();
                builder.SetHeight(900);
                builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_GAMECLEAR));
                builder.SetMessage(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_GAMECLEAR));
                builder.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_OK), delegate()
                {
                    NativeLauncher.Instance.OpenWebPage(Define.APP_STORE_URL);
                });
                builder.SetNegativeButton(TextManager.Get(TextManager.KEY.LABEL_REFUSE), null);
                builder.Show(mBackground);

                // The fanfare plays first, and the town BGM is restored 7 s later.
                BgmManager.PlaySound(Define.SOUND_FANFARE);

                PostDeley(delegate()
                {
                    BgmManager.PlayBgm(Define.BGM_TOWN);
                }, 7.0f);
            }
            else if(IsAbleOmakeScenario())
            {
                // 特に何もなく、おまけシナリオの会話可能だったら
                SetTalkButtonHighLight(true);
            }
            else
            {
                // 特に何もなかったら
            }

            // These posts run in every non-opening branch, including during exploration; each is
            // sent only while its AlreadyPost flag is still false, with this controller passed to
            // the call.
            if(!UserData.GameClearAlreadyPostFlg && UserData.GameClearFlg)
            {
                // ゲームクリアフラグ送信
                GameFlgManager.PostGameClearFlg(this);
            }
            if(!UserData.ElizaClearAlreadyPostFlg && UserData.ElizaAlreadyNoticeFlg)
            {
                // エリザクリアフラグ送信
                GameFlgManager.PostElizaClearFlg(this);
            }
            if(!UserData.OmakeClearAlreadyPostFlg && UserData.OmakeEpilogue1Flg)
            {
                // オマケクリアフラグ送信
                GameFlgManager.PostOmakeClearFlg(this);
            }
        }
    }

    protected override TextManager.KEY[] GetMenuButtonTextTags()
    {
        // Null means no menu buttons, both during the opening and during exploration, where the
        // countdown button takes the first slot; the order of the five keys must match the case
        // indices in OnClickMenuButton.
        TextManager.KEY[] buttons;
        if(UserData.OpeningFlg)
        {
            buttons = null;
        }
        else
        {
            if(UserData.LeftStateFlg)
            {
                // 探索時間だったら
                buttons = null;
            }
            else
            {
                // 通常は
                buttons = new TextManager.KEY[]{
                    TextManager.KEY.MENU_TOWN_GATE,
                    TextManager.KEY.MENU_LIGHT_TEMPLE,
                    TextManager.KEY.MENU_ADAS_PUB,
                    TextManager.KEY.MENU_UNICE_STORE,
                    TextManager.KEY.MENU_USER_BATTLE
                };
            }
        }
        return buttons;
    }
    protected override void OnClickMenuButton(int index)
    {
        // Clicks are ignored during the opening because the scene is already being replaced.
        if(UserData.OpeningFlg) { return; }

        Log.I("MenuMainController#OnClickMenuButton index=" + index);
        BgmManager.PlaySound(Define.SOUND_BUTTON);
        switch (index)
        {

        // Indices follow the key order in GetMenuButtonTextTags; for example, index 2 is the pub
        // key and loads the pub scene.
        case 0:
            LoadSceneManager.LoadScene(Define.SCENE_MENU_TOWN_GATE);
            break;
        case 1:
            LoadSceneManager.LoadScene(Define.SCENE_MENU_LIGHT_TEMPLE);
            break;
        case 2:
            LoadSceneManager.LoadScene(Define.SCENE_MENU_ADAS_PUB);
            break;
        case 3:
            LoadSceneManager.LoadScene(Define.SCENE_MENU_UNICE_STORE);
            break;
        case 4:
            LoadSceneManager.LoadScene(Define.SCENE_MENU_GAME_HALL_USER_BATTLE);
            break;
        default:
            break;
        }
    }
    protected override void OnClickReturnButton()
    {
        // 無効化
    }
    protected override void OnClickTalkButton()
    {
        // Same condition as GetWindowInfo, so talking only works while the unknown lady is shown.
        if(!UserData.LeftStateFlg && IsAbleOmakeScenario())
        {
            // 特に何もなく、おまけシナリオの会話可能だったら
            BgmManager.PlaySound(Define.SOUND_BUTTON);

            var builder = new SimpleDialogBuilder();
            builder.SetHeight(720);
            builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_TALKINK_UNKNOWN_LEDY));
            builder.SetMessage(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_UNKNOWN_LEDY));
            builder.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_OK), delegate()
            {
                // Moving OnceScenarioFlg1 to 2 makes IsAbleOmakeScenario false afterwards; the
                // main scene is then reloaded so it rebuilds from the new flags.
                UserData.OmakeScenarioFlg1 = 2;
                UserData.OmakeScenarioFlg2 = 1;
                UserData.Save();
                FadeManager.Instance.LoadLevel(Define.SCENE_MENU_MAIN, 1.0f);
            });
            builder.SetSingleButton(true);
            builder.Show(mBackground);
        }
        else
        {
            // 特に何もなかったら
        }
    }
    protected override void GetWindowInfo(out string npcName, out string npcImagePath, out string sceneImagePath)
    {
        // The NPC name and image are filled only under the talk condition; otherwise both are
        // empty strings, and the scene image is the same in every case.
        if(!UserData.LeftStateFlg && IsAbleOmakeScenario())
        {
            // 特に何もなく、おまけシナリオの会話可能だったら
            npcName = TextManager.Get(TextManager.KEY.NPC_MENU_UNKNOWN_LEDY);
            npcImagePath = "Images/npc_unknown_ledy";
        }
        else
        {
            // 特に何もなかったら
            npcName = string.Empty;
            npcImagePath = string.Empty;
        }
        sceneImagePath = "Images/scenewindow_menu_main";
    }

    private bool IsAbleOmakeScenario()
    {
        // Side effect: if the game-clear notice has been seen but the flag is still 0, it is
        // raised to 1 and saved before the check.
        if(UserData.OmakeScenarioFlg1 == 0 && UserData.GameClearAlreadyNoticeFlg)
        {
            UserData.OmakeScenarioFlg1 = 1;
            UserData.Save();
        }

        // True only for flag value 1 with UseLanguage 1 or 2; for example, after talking the flag
        // is 2 and this returns false.
        return UserData.OmakeScenarioFlg1 == 1 && (UserData.UseLanguage == 2 || UserData.UseLanguage == 1);
    }

    protected override bool IsExitable()
    {
        return true;
    }

    private void SetTimeDispButton()
    {
        // The early return keeps a single countdown button even if this is called again.
        if(null != mLeftCheckButton) { return; }

        // メニューボタンと同じ座標で
        int firstYpos = this.GetFirstYpos();
        mLeftCheckButton = GameObject.Instantiate<Button>(mPrefabMenuButton);
        Transform btn = mLeftCheckButton.transform;
        btn.SetParent(mBackground.transform);
        btn.localScale = mPrefabMenuButton.transform.localScale;
        // Takes the prefab's x/y/z and adds GetFirstYpos to y, so the clone lines up with where
        // the first menu button would be.
        btn.localPosition = new Vector3(mPrefabMenuButton.transform.position.x, mPrefabMenuButton.transform.position.y + firstYpos, mPrefabMenuButton.transform.position.z);
        // The child named "Text" receives the countdown and result labels.
        mLeftCheckButtonText = btn.FindChild("Text").gameObject.GetComponent<Text>();

        mLeftCheckButton.onClick.AddListener(OnClickTimeDispButton);
    }

    private IEnumerator LoopToLeftFinish()
    {
        // The loop also ends without the result label if LeftStateFlg turns false, for example
        // after LeftFinish.
        while(true == UserData.LeftStateFlg)
        {
            TimeSpan ts = LeftTimeKeeper.GetTimeToComplete();
            if(0 < ts.TotalSeconds)
            {
                // カウント中
                if(null == mLeftCheckButtonTextFormat)
                {
                    mLeftCheckButtonTextFormat = TextManager.Get(TextManager.KEY.LABEL_EXPLORE_FINISH_TIME) + " {0}:{1:D2}:{2:D2}";
                }
                // Example: 1 h 5 min 9 s remaining gives the label followed by " 1:05:09".
                mLeftCheckButtonText.text = String.Format(mLeftCheckButtonTextFormat, ts.Hours, ts.Minutes, ts.Seconds);
                yield return new WaitForSeconds(0.5f);
            }
            else
            {
                // カウント終了
                mLeftCheckButtonText.text = TextManager.Get(TextManager.KEY.LABEL_EXPLORE_RESULT);
                // Marks the result as ready, so the next click on the button fetches it instead of
                // offering to cancel.
                mIsAlreadyLeftGone = true;
                break;
            }
        }
    }
    private void LeftFinish()
    {
        // Used by the cancel confirmation and by both result dialogs. It hides the countdown
        // button and then rebuilds the menu buttons from GetMenuButtonTextTags.
        LeftTimeKeeper.LeftFinish();
        mLeftCheckButton.gameObject.SetActive(false);
        SetMenuButtons();
    }

    private void OnClickTimeDispButton()
    {
        Log.I("MenuMainControllerOnClickTimeDispButton");
        BgmManager.PlaySound(Define.SOUND_BUTTON);
        if(false == mIsAlreadyLeftGone)
        {
            // 探索中
            var builder = new SimpleDialogBuilder();
            builder.SetHeight(400);
            builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_CONFIRM));
            builder.SetMessage(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_BREAK_EXPLORE_MODE));
            // OK here abandons the running exploration through LeftFinish without fetching a
            // result.
            builder.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_OK), LeftFinish);
            builder.SetNegativeButton(TextManager.Get(TextManager.KEY.LABEL_CANCEL), null);
            builder.Show(mBackground);
        }
        else
        {
            // サーバーに問い合わせ
            new ExploreManager().GetExploreResult(this, this);

            // ダイアログテキストのアニメーション
            var builder = new NoButtonDialogBuilder();
            builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_NOW_AGGREGATE));
            builder.SetMessage(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_WAIT_A_MOMENT));
            // The dialog is kept so the callbacks can dismiss it; the flag is set before the
            // coroutine starts, so its first check sees true.
            mNoButtonDialog = builder.Show(mBackground);
            mIsAnimationDialogTitle = true;
            StartCoroutine(NoButtonDialogTitleAnimation());
        }
    }

    /// <summary>
    /// The initial title stays for 0.5 s. After that, each 0.5 s the title steps through the three
    /// numbered variants and then the base title, and repeats; the flag is checked after each wait,
    /// so clearing it stops the cycle before the next change.
    /// </summary>
    private IEnumerator NoButtonDialogTitleAnimation()
    {
        // 最初は集計中だけのやつを見せておく
        yield return new WaitForSeconds(0.5f);

        TextManager.KEY[] keys = new TextManager.KEY[]{
            TextManager.KEY.DIALOG_TITLE_NOW_AGGREGATE_1,
            TextManager.KEY.DIALOG_TITLE_NOW_AGGREGATE_2,
            TextManager.KEY.DIALOG_TITLE_NOW_AGGREGATE_3,
            TextManager.KEY.DIALOG_TITLE_NOW_AGGREGATE};
        int index = 0;

        while (true)
        {
            yield return new WaitForSeconds(0.5f);
            if(!mIsAnimationDialogTitle) { break; }

            mNoButtonDialog.SetTitle(TextManager.Get(keys[index++]));
            // Wraps around: after the fourth key, index becomes 4 and is reset to 0.
            if(keys.Length <= index)
            {
                index = 0;
            }
        }
    }

    /*
     * ExploreManagerResultEventListener
     */
    public void OnExploreResult(TreasureBag bag)
    {
        // Stops the title animation first, so it cannot change the dialog that is dismissed below.
        mIsAnimationDialogTitle = false;

        // 売却ランク
        int sellingRank = UserData.AutoSellingRank;

        // 入手Ｇ算出
        int gotG = 0;
        {
            ItemMasterTable imt = MyDatabase.Instance.GetItemMasterTable();
            List<Treasure> treasureList = bag.GetItemList();
            foreach(Treasure treasure in treasureList)
            {
                ItemMasterData im = imt.SelectFromPrimaryKey((int)treasure.itemId);
                // Items of the "other" kind are never sold; they are added once with their whole
                // count and no enchants.
                if(im.itemKindFlg == Define.DB_OTHER_ITEM_KIND_FLG)
                {
                    // 「その他」は売却しない
                    StatusUtil.CheckAndAddItem((int)treasure.itemId, (int)treasure.level, (int)treasure.num, im.itemKindFlg, string.Empty, string.Empty);
                    continue;
                }

                // Example: rank within AutoSellingRank, num 3 and a sell value of 50 add 150 to
                // gotG.
                if(im.rank <= sellingRank)
                {
                    // 売却ランク以下：セットされている個数分 入手G増加
                    gotG += ((int)treasure.num) * ItemValue.GetSellValue(im.value, (int)treasure.level);
                }
                else
                {
                    // 売却ランク以上：セットされている個数分、ランダム付与でアイテム入手
                    for(int i = 0; i < (int)treasure.num; i ++)
                    {
                        string leftEnchant;
                        string rightEnchant;
                        StatusUtil.GetRamdomEnchants(im.rank, (int)treasure.level, im.itemKindFlg, out leftEnchant, out rightEnchant);
                        StatusUtil.CheckAndAddItem((int)treasure.itemId, (int)treasure.level, 1, im.itemKindFlg, leftEnchant, rightEnchant);
                    }
                }
            }
        }
        // The gold from sales is added through AddExp as an absolute value, together with the
        // bag's exp, and saved at once.
        UserData.AddExp(bag.GetExp() + Mathf.Abs(gotG));
        UserData.Save();

        // 獲得Exp反映
        SetHeaderExpLabel(UserData.GetHaveExp());
        BgmManager.PlaySound(Define.SOUND_TREASURE);
        mNoButtonDialog.Dismiss();

        // 結果表示
        SimpleDialogBuilder builder2 = new SimpleDialogBuilder();
        string contents = BattleUtil.GetTreasureListText(bag);
        int lineNum = StringUtil.CountLine(contents);
        // 224 plus 38 per text line, capped at 900; for example, 10 lines give 604 and 19 lines
        // would give 946, which is cut to 900.
        int height = 224 + 38 * lineNum;
        if(900 < height)
        {
            // 最大値が900
            height = 900;
        }
        builder2.SetHeight(height);
        builder2.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_TREASURE_LIST));
        builder2.SetMessage(contents);
        // Confirming the result also ends exploration through LeftFinish.
        builder2.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_OK), LeftFinish);
        builder2.SetSingleButton(true);
        builder2.Show(mBackground);
    }
    public void OnExploreException()
    {
        mIsAnimationDialogTitle = false;
        // Same cleanup as a successful result; the error dialog's OK still calls LeftFinish, so
        // exploration ends even though no result was applied.
        mNoButtonDialog.Dismiss();

        // エラー
        SimpleDialogBuilder builder2 = new SimpleDialogBuilder();
        builder2.SetHeight(350);
        builder2.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_ERROR));
        builder2.SetMessage(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_ERROR_RESTORE_BATTLE_DATA));
        builder2.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_OK), LeftFinish);
        builder2.SetSingleButton(true);
        builder2.Show(mBackground);
    }
}
