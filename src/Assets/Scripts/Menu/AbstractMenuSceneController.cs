/*
 * Builds the shared frame of every menu scene. On Start it instantiates the header bar and the
 * footer menu under mBackground, fills the header with experience and Sc values from UserData,
 * shows the tweet button, and picks the BGM and the footer state from the opening and game-clear
 * flags. Footer buttons are looked up by name in a fixed order. That array position is the index
 * OnClickFooterMenu switches on to load a menu scene, open the exit dialog or return to town.
 * Subclasses override Start and call it first, and they can override IsExitable to show the exit
 * button instead of the town button.
 */
using MyLib;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Menu系シーンコントローラーの基底抽象クラス
/// </summary>
public abstract class AbstractMenuSceneController : BaseMonoBehaviour
{
    /// <summary>背景オブジェクト</summary>
    [SerializeField]
    protected UnityEngine.GameObject mBackground;

    /// <summary>ヘッダーバーPrefab</summary>
    [SerializeField]
    protected UnityEngine.GameObject mPrefabHeaderBar;
    /// <summary>フッターメニューPrefab</summary>
    [SerializeField]
    protected UnityEngine.GameObject mPrefabFooterMenu;

    /// <summary>ナビゲーションラベル</summary>
    private Text mNaviLabel;
    /// <summary>経験値ラベル</summary>
    private Text mExpLabel;
    /// <summary>Scラベル</summary>
    private Text mScLabel;

    /// <summary>フッターメニューアイコンボタンのリスト</summary>
    private List<Button> mFooterMenuIconButtonList = new List<Button>();

    /// <summary>アプリ終了ボタン</summary>
    private Button mExitButton;
    /// <summary>街へ戻るボタン</summary>
    private Button mTownButton;

    /// <summary>ステータスボタンのハイライト</summary>
    private FadeHighlightController mStatusButtonHighlight;

    /// <summary>
    /// Subclasses in this document override Start and call base.Start() first, so the header and
    /// footer exist before their own setup runs.
    /// </summary>
    protected virtual void Start()
    {
        GC.Collect();

        // Must run before the label setters below, because they write to the Text fields this call
        // looks up. SetFooterMenu fills the button list and the exit and town references that the
        // branches below rely on.
        SetHeaderBar();
        SetFooterMenu();

        //ヘッダーの経験値ラベルを更新
        SetHeaderExpLabel(UserData.GetHaveExp());
        //ヘッダーのScラベルを更新
        SetHeaderScLabel(UserData.GetHaveGold());

        TweetCanvasController.SetVisibleTweetButton(TweetCanvasController.Size.LARGE);
        TweetCanvasController.SetEnableTweetButton(true);

        // During the opening the footer stays locked and ToggleExitButton is not called here.
        // SetEnableFooterMenuIconButton(true) applies the exit and town visibility later, when the
        // buttons are unlocked.
        if (UserData.OpeningFlg)
        {
            // オープン曲消去
            BgmManager.Stop();

            // 初回タップまで操作不可
            SetEnableFooterMenuIconButton(false);
        }
        else
        {
            //終了ボタンの表示を切り替え
            ToggleExitButton();

            // While a game clear is still waiting to be noticed, the BGM is stopped instead of
            // starting the town track.
            if (isShowGameClearNotice())
            {
                // ゲームクリアBGM消去
                BgmManager.Stop();
            }
            else
            {
                //町BGM開始
                BgmManager.PlayBgm(Define.BGM_TOWN);
            }
        }
    }

    protected bool isShowGameClearNotice()
    {
        // True only when the game has been cleared and that clear has not yet been noticed.
        return UserData.GameClearFlg && ! UserData.GameClearAlreadyNoticeFlg;
    }

    /// <summary>
    /// ヘッダーバーのインスタンス生成
    /// </summary>
    protected void SetHeaderBar()
    {
        // Without a background or a header prefab nothing is created and the three labels stay
        // null, so the header label setters depend on this having succeeded.
        if (mBackground == null || mPrefabHeaderBar == null) return;

        //インスタンス生成
        GameObject go = Instantiate(mPrefabHeaderBar);

        Transform goTransform = go.transform;
        goTransform.SetParent(mBackground.transform);
        goTransform.localScale = mPrefabHeaderBar.transform.localScale;
        goTransform.localPosition = mPrefabHeaderBar.transform.localPosition;

        //各オブジェクトを取得
        Transform baseTransform = goTransform.FindChild("Background").gameObject.transform;
        // The labels are found by child name under the instance's Background child, so renaming
        // them in the prefab breaks these lookups.
        mNaviLabel = baseTransform.FindChild("NaviLabel").gameObject.GetComponent<Text>();
        mExpLabel = baseTransform.FindChild("ExpLabel").gameObject.GetComponent<Text>();
        mScLabel = baseTransform.FindChild("ScLabel").gameObject.GetComponent<Text>();
    }

    /// <summary>
    /// フッターメニューのインスタンス生成
    /// </summary>
    protected void SetFooterMenu()
    {
        if (mBackground == null || mPrefabFooterMenu == null) return;

        //インスタンス生成
        GameObject go = Instantiate(mPrefabFooterMenu);

        Transform goTransform = go.transform;
        goTransform.SetParent(mBackground.transform);
        goTransform.localScale = mPrefabFooterMenu.transform.localScale;
        goTransform.localPosition = mPrefabFooterMenu.transform.position;

        // Each name's array position is the index passed to OnClickFooterMenu, so this order must
        // match the switch cases there: 0 is status and 6 is town.
        string[] names = new string[] { "StatusButton", "TacticsButton", "ItemButton", "ShopButton", "SettingButton", "ExitButton", "TownButton" };
        for (int i = 0; i < names.Length; i++)
        {
            //各ボタンオブジェクトを取得
            Button button = goTransform.FindChild(names[i]).gameObject.GetComponent<Button>();

            // Index 0 keeps the status button's highlight component, and indexes 5 and 6 keep the
            // exit and town buttons for ToggleExitButton.
            if (i == 0)
            {
                mStatusButtonHighlight = button.GetComponent<FadeHighlightController>();
            }
            else if (i == 5)
            {
                mExitButton = button;
            }
            else if (i == 6)
            {
                mTownButton = button;
            }

            //タッチイベント登録
            int buttonIndex = i;
            // buttonIndex is a fresh copy on each pass, so every listener captures its own index
            // rather than the shared loop variable.
            button.onClick.AddListener(() => OnClickFooterMenu(buttonIndex));

            mFooterMenuIconButtonList.Add(button);
        }

        // The status button is highlighted while either notice is still pending.
        if (isNeedNoticeLevelUpAction() || isNeedNoticeSkillLearnAction()) {
            SetStatusButtonHighlight(true);
        }
    }

    protected bool isNeedNoticeLevelUpAction() {
        {
            // Pending until noticed once held experience reaches 10. With the flag unset, 9 gives
            // false and 10 gives true.
            return !UserData.LevelUpActionAlreadyNoticeFlg && UserData.GetHaveExp() >= 10;
        }
    }
    protected bool isNeedNoticeSkillLearnAction()
    {
        {
            // Same rule as the level-up check, with a threshold of 53.
            return !UserData.SkillLearnActionAlreadyNoticeFlg && UserData.GetHaveExp() >= 53;
        }
    }

    protected void SetStatusButtonHighlight(bool enable)
    {
        if (mStatusButtonHighlight != null)
        {
            mStatusButtonHighlight.SetFadeHighlight(enable);
        }
    }

    /// <summary>
    /// Sets interactable on every footer button and shows or hides each button's child named Image.
    /// Enabling also reapplies the exit and town visibility, which Start skips during the opening.
    /// </summary>
    protected void SetEnableFooterMenuIconButton(bool enable)
    {
        foreach (Button button in mFooterMenuIconButtonList)
        {
            button.interactable = enable;
            button.transform.FindChild("Image").gameObject.GetComponent<Image>().gameObject.SetActive(enable);
        }

        if (enable) {
            ToggleExitButton();
        }
    }

    /// <summary>
    /// NaviLabelに文字列をセットする
    /// </summary>
    /// <param name="text"></param>
    protected void SetHeaderNaviLabel(string text)
    {
        mNaviLabel.text = text;
    }

    /// <summary>
    /// ExpLabelに文字列をセットする
    /// </summary>
    /// <param name="exp"></param>
    protected void SetHeaderExpLabel(long exp)
    {
        SetHeaderExpLabel(exp.ToString());
    }

    protected void SetHeaderExpLabel(string exp)
    {
        mExpLabel.text = exp;
    }

    /// <summary>
    /// ScLabelに文字列をセットする
    /// </summary>
    /// <param name="sc"></param>
    protected void SetHeaderScLabel(long sc)
    {
        SetHeaderScLabel(sc.ToString());
    }

    protected void SetHeaderScLabel(string sc)
    {
        mScLabel.text = sc;
    }

    /// <summary>
    /// フッターメニューボタンをタッチ時に呼ばれます
    /// </summary>
    /// <param name="index"></param>
    protected virtual void OnClickFooterMenu(int index)
    {
        // Footer taps do nothing while the opening flag is set, even if the buttons are
        // interactable.
        if (UserData.OpeningFlg)
        {
            // オープニングなら無効
            return;
        }
        
        Log.I("MenuMainController#OnClickFooterMenu index=" + index);
        // The town button (6) plays the cancel sound, and every other index plays the button
        // sound.
        if (index != 6)
        {
            BgmManager.PlaySound(Define.SOUND_BUTTON);
        }
        else
        {
            BgmManager.PlaySound(Define.SOUND_CANCEL);
        }

        switch (index)
        {
            //ステータスボタン
            case 0:
                // Each menu destination runs RestorePoint, SavePoint and LoadScene in this order,
                // the same sequence OpenShopScene uses.
                LoadSceneManager.RestorePoint();
                LoadSceneManager.SavePoint();
                LoadSceneManager.LoadScene(Define.SCENE_GLOBAL_MENU_STATUS);
                break;
            //戦術ボタン
            case 1:
                LoadSceneManager.RestorePoint();
                LoadSceneManager.SavePoint();
                LoadSceneManager.LoadScene(Define.SCENE_GLOBAL_MENU_TACTICS);
                break;
            //アイテムボタン
            case 2:
                LoadSceneManager.RestorePoint();
                LoadSceneManager.SavePoint();
                LoadSceneManager.LoadScene(Define.SCENE_GLOBAL_MENU_ITEM);
                break;
            //お店ボタン
            case 3:
                LoadSceneManager.RestorePoint();
                LoadSceneManager.SavePoint();
                LoadSceneManager.LoadScene(Define.SCENE_GLOBAL_MENU_SHOP);
                break;
            //設定ボタン
            case 4:
                LoadSceneManager.RestorePoint();
                LoadSceneManager.SavePoint();
                LoadSceneManager.LoadScene(Define.SCENE_GLOBAL_MENU_SETTINGS);
                break;
            //アプリ終了ボタン
            case 5:
                // The exit button opens a dialog instead of changing scene, passing this
                // controller and the background.
                AppFinishDialogManager.Show(this, mBackground);
                break;
            //町へ戻るボタン
            case 6:
                // Returning to town removes the save point and restores the main menu scene before
                // loading it.
                LoadSceneManager.RemoveSavePoint();
                LoadSceneManager.RestoreScene(Define.SCENE_MENU_MAIN);
                LoadSceneManager.LoadScene(Define.SCENE_MENU_MAIN);
                break;
            default:
                break;
        }
    }

    protected void OpenShopScene()
    {
        LoadSceneManager.RestorePoint();
        LoadSceneManager.SavePoint();
        LoadSceneManager.LoadScene(Define.SCENE_GLOBAL_MENU_SHOP);
    }

    /* 終了ボタンを表示するか */
    protected virtual bool IsExitable()
    {
        // The default hides the exit button and shows the town button. An override returning true
        // reverses that.
        return false;
    }

    /* 終了ボタンの表示切替 */
    private void ToggleExitButton()
    {
        // Only mExitButton is checked, since both buttons are assigned in the same loop of
        // SetFooterMenu.
        if (mExitButton != null)
        {
            mExitButton.gameObject.SetActive(IsExitable());
            mTownButton.gameObject.SetActive(!IsExitable());
        }
    }
}
