/*
 * Shows one party member's details: portrait, name, sex, level, SP, race and job, computed status
 * and resistances, five equipment slots and affinity text, all read from the party capture table
 * row chosen by the static sSelectedMemberId. Start wires the buttons, lights the NEW highlights
 * and draws the member through SetStatus, which the cursor handlers and OnLevelUp call again
 * whenever the member or its level changes. The level-up button checks the level cap and owned
 * experience, then opens a multiple level-up dialog with this controller as listener, which calls
 * back GetNeedExp and OnLevelUp. Skill set and equipment buttons copy the member id into the next
 * screen's static field before loading that scene.
 */
using MyLib;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 世界メニュー：ステータス詳細コントローラ
/// </summary>
public class GlobalMenuStatusDetailController : AbstractReturnButtonController, MultipleLevelUpDialogEventListener
{
    [SerializeField]
    private GameObject mOtherPanel;
    [SerializeField]
    private GameObject mStatusPanel;
    [SerializeField]
    private GameObject mEquipmentPanel;
    [SerializeField]
    private GameObject mCharacteristicsPanel;
    [SerializeField]
    private Button mLeftCursorButton;
    [SerializeField]
    private Button mRightCursorButton;
    [SerializeField]
    private Button mPageOneButton;
    [SerializeField]
    private Button mPageTwoButton;
    [SerializeField]
    private Button mPageThreeButton;
    [SerializeField]
    private Button mLevelUpButton;
    [SerializeField]
    private Button mSkillSetButton;
    [SerializeField]
    private Button mEquipmentButton;
    [SerializeField]
    private Button mReturnButton;
    [SerializeField]
    private Image mIcon;
    [SerializeField]
    private Image mPositionNum;
    [SerializeField]
    private Image mCharacter;
    [SerializeField]
    private Text mName;
    [SerializeField]
    private Text mSex;
    [SerializeField]
    private Text mLevel;
    [SerializeField]
    private Text mSp;
    [SerializeField]
    private Text mRace;
    [SerializeField]
    private Text mJob;
    [SerializeField]
    private Text mHp;
    [SerializeField]
    private Text mStr;
    [SerializeField]
    private Text mVit;
    [SerializeField]
    private Text mInt;
    [SerializeField]
    private Text mAgi;
    [SerializeField]
    private Text mDex;
    [SerializeField]
    private Text mLuk;
    [SerializeField]
    private Text mE1;
    [SerializeField]
    private Text mE2;
    [SerializeField]
    private Text mE3;
    [SerializeField]
    private Text mE4;
    [SerializeField]
    private Text mE5;
    [SerializeField]
    private Text mE6;
    [SerializeField]
    private Text mE7;
    [SerializeField]
    private Text mA1;
    [SerializeField]
    private Text mA2;
    [SerializeField]
    private Text mA3;
    [SerializeField]
    private Text mA4;
    [SerializeField]
    private Text mA5;
    [SerializeField]
    private Text mA6;
    [SerializeField]
    private Text mA7;
    [SerializeField]
    private Image mEquip1Icon;
    [SerializeField]
    private Image mEquip2Icon;
    [SerializeField]
    private Image mEquip3Icon;
    [SerializeField]
    private Image mEquip4Icon;
    [SerializeField]
    private Image mEquip5Icon;
    [SerializeField]
    private Text mEquip1;
    [SerializeField]
    private Text mEquip2;
    [SerializeField]
    private Text mEquip3;
    [SerializeField]
    private Text mEquip4;
    [SerializeField]
    private Text mEquip5;
    [SerializeField]
    private Text Characteristics;

    /// <summary>
    /// Opacity of the character image as set up in the scene; page three forces full opacity and
    /// ResetCharacterImage restores this value.
    /// </summary>
    private float mDefaultCharacterColorAlpha;

    /// <summary>
    /// 選択されたキャラクターID
    /// </summary>
    public static int sSelectedMemberId = 0;

    // Use this for initialization
    protected override void Start()
    {
        Log.I("GlobalMenuStatusDetailController#Start");
        base.Start();

        // キャラクターイメージを元に戻すために、デフォルトのキャラクター色を保存しておく
        Color col = mCharacter.color;
        // Read before any page button can run, so the saved value is the scene's own alpha and not
        // the 1.0 that page three writes.
        mDefaultCharacterColorAlpha = col.a;

        // ナビゲーションラベルを設定する
        StringBuilder sb = new StringBuilder();
        sb.Append(TextManager.Get(TextManager.KEY.MENU_STATUS));
        sb.Append(Define.ENTER);
        sb.Append(TextManager.Get(TextManager.KEY.MENU_STATUS_DETAIL));
        // Header text is the status menu label, Define.ENTER, then the detail label.
        SetHeaderNaviLabel(sb.ToString());

        // ボタン
        mLeftCursorButton.onClick.AddListener(OnClickLeftCursor);
        mRightCursorButton.onClick.AddListener(OnClickRightCursor);
        mPageOneButton.onClick.AddListener(OnClickPageOneButton);
        mPageTwoButton.onClick.AddListener(OnClickPageTwoButton);
        mPageThreeButton.onClick.AddListener(OnClickPageThreeButton);
        // Each button's caption is set on a child object named "Text", so every button here needs
        // such a child with a Text component.
        mLevelUpButton.transform.FindChild("Text").gameObject.GetComponent<Text>().text = TextManager.Get(TextManager.KEY.LABEL_LEVEL_UP);
        mLevelUpButton.onClick.AddListener(OnClickLevelUpButton);
        mSkillSetButton.transform.FindChild("Text").gameObject.GetComponent<Text>().text = TextManager.Get(TextManager.KEY.LABEL_SKILL_SET);
        mSkillSetButton.onClick.AddListener(OnClickSkillSetButton);
        mEquipmentButton.transform.FindChild("Text").gameObject.GetComponent<Text>().text = TextManager.Get(TextManager.KEY.LABEL_CHANGE_EQUIP);
        mEquipmentButton.onClick.AddListener(OnClickEquipmentButton);
        mReturnButton.transform.FindChild("Text").gameObject.GetComponent<Text>().text = TextManager.Get(TextManager.KEY.LABEL_RETURN);
        mReturnButton.onClick.AddListener(OnClickReturnButton);

        // レベルアップ：NEWが必要か
        if (isNeedNoticeLevelUpAction())
        {
            // NEWを光らせる
            mLevelUpButton.GetComponent<FadeHighlightController>().SetFadeHighlight(true);
        }

        // スキル習得：NEWが必要か
        if (isNeedNoticeSkillLearnAction())
        {
            // NEWを光らせる
            mSkillSetButton.GetComponent<FadeHighlightController>().SetFadeHighlight(true);
        }

        // 表示するキャラクターのデータ
        PartyCaptureData memberData = MyDatabase.Instance.GetPartyCaptureTable().SelectFromPrimaryKey(sSelectedMemberId);
        // The same static id is later moved by the cursor buttons and by OnLevelUp, so it always
        // names the member currently drawn.
        SetStatus(memberData);
    }

    // ------------------------------------------------------
    // プライベートメソッド
    // ------------------------------------------------------

    /// <summary>
    /// ステータスをセットする
    /// </summary>
    /// <param name="partyCapturedata">表示するキャラクターのデータ</param>
    private void SetStatus(PartyCaptureData partyCapturedata)
    {
        // Every label, icon, slot and the affinity text is overwritten on each call, so moving to
        // another member leaves no values from the previous one; only the character alpha is left
        // as it was.
        Log.I("GlobalMenuStatusDetailController#SetStatus id=" + partyCapturedata.id);

        // アイコン
        mIcon.sprite = StatusUtil.GetCharactersIcon(partyCapturedata.raceId, partyCapturedata.sexId);

        // ポジション
        int positionId = partyCapturedata.positionId;
        // A position id of 0 or less hides the number badge; for example 3 shows the sprite from
        // ResourceManager.GetNumIcon(3).
        if (0 < positionId)
        {
            mPositionNum.gameObject.SetActive(true);
            mPositionNum.sprite = ResourceManager.GetNumIcon(positionId);
        }
        else
        {
            mPositionNum.gameObject.SetActive(false);
        }

        // キャラクター画像
        mCharacter.sprite = StatusUtil.GetCharactersImage(partyCapturedata.raceId, partyCapturedata.sexId);

        // 名前
        mName.text = partyCapturedata.name;

        // 性別
        mSex.text = StatusUtil.GetSexText(partyCapturedata.sexId);

        // レベル
        mLevel.text = partyCapturedata.level.ToString();

        // SP
        mSp.text = partyCapturedata.soulPoint.ToString();

        // 種族名
        string raceText;

        // 職名
        string jobText;

        // 種族・職名の取得
        StatusUtil.GetRaceTextAndJobText(partyCapturedata.raceId, partyCapturedata.jobId, out raceText, out jobText);

        // 種族
        mRace.text = raceText;

        // 職
        mJob.text = jobText;

        // ステータス
        Status status = StatusUtil.GetDefaultStatus(partyCapturedata, null);

        // HP
        mHp.text = status.hp.ToString();

        // 力
        mStr.text = status.str.ToString();

        // 体力
        mVit.text = status.vit.ToString();

        // 知力
        mInt.text = status.intl.ToString();

        // 精神
        mAgi.text = status.agi.ToString();

        // 技術
        mDex.text = status.dex.ToString();

        // 運命
        mLuk.text = status.luk.ToString();

        // 火耐性
        mE1.text = status.fireRes.ToString();

        // 水耐性
        mE2.text = status.waterRes.ToString();

        // 雷耐性
        mE3.text = status.thunderRes.ToString();

        // 風耐性
        mE4.text = status.windRes.ToString();

        // 土耐性
        mE5.text = status.earthRes.ToString();

        // 光耐性
        mE6.text = status.lightRes.ToString();

        // 闇耐性
        mE7.text = status.darkRes.ToString();

        // 毒耐性
        mA1.text = status.poisonRes.ToString();

        // 麻痺耐性
        mA2.text = status.paralysisRes.ToString();

        // 盲目耐性
        mA3.text = status.blindRes.ToString();

        // 眠り耐性
        mA4.text = status.sleepRes.ToString();

        // 混乱耐性
        mA5.text = status.panicRes.ToString();

        // 沈黙耐性
        mA6.text = status.silentRes.ToString();

        // 即死耐性
        mA7.text = status.deathRes.ToString();

        // 装備アイテム
        MyDatabase db = MyDatabase.Instance;
        // Equipment slots are numbered 1 to 5, so loop index i asks for slot i+1 of this member.
        ItemCaptureTable itemCapTable = db.GetItemCaptureTable();
        List<ItemCaptureData> equipItemDataList = new List<ItemCaptureData>();
        for (int i = 0; i < 5; i++)
        {
            ItemCaptureData equipItemData = itemCapTable.SelectFromEquipmentIds(partyCapturedata.id, i+1);
            if(equipItemData == null)
            {
                // A placeholder keeps list index i matched to slot i+1 even when the slot is
                // empty; the master lookup below decides whether it shows as none.
                equipItemData = new ItemCaptureData();
            }

            equipItemDataList.Add(equipItemData);
        }

        // Icon and text arrays are in slot order, so index i of both lines up with index i of
        // equipItemDataList.
        Image[] equipIconImgList = new Image[] {
            mEquip1Icon, mEquip2Icon, mEquip3Icon, mEquip4Icon, mEquip5Icon,
        };

        Text[] equipTextList = new Text[] {
            mEquip1, mEquip2, mEquip3, mEquip4, mEquip5,
        };

        for (int i = 0; i < equipItemDataList.Count; i++)
        {
            ItemMasterData itemData = db.GetItemMasterTable().SelectFromPrimaryKey(equipItemDataList[i].itemId);
            // No master item for the slot's item id: the icon is hidden and the "no equipment"
            // label is shown instead of a name.
            if(itemData == null)
            {
                equipIconImgList[i].gameObject.SetActive(false);
                equipTextList[i].text = TextManager.Get(TextManager.KEY.LABEL_EQUIP_NONE);

                continue;
            }

            equipIconImgList[i].gameObject.SetActive(true);
            equipIconImgList[i].sprite = StatusUtil.GetItemIcon(itemData.iconId);

            StringBuilder sb = new StringBuilder();
            // The name comes in two steps: the item's nameId selects a text master row, whose
            // define key is then resolved by TextManager.
            sb.Append(TextManager.Get(db.GetTextMasterTable().SelectFromPrimaryKey(itemData.nameId).define));
            equipTextList[i].text = sb.ToString();
        }

        // 相性
        Characteristics.text = StatusUtil.GetCharacteristicsText(partyCapturedata.raceId, partyCapturedata.jobId);
    }

    /// <summary>
    /// 左カーソルをクリックした場合の処理
    /// </summary>
    private void OnClickLeftCursor()
    {
        Log.I("GlobalMenuStatusDetailController#OnClickLeftCursor");
        BgmManager.PlaySound(Define.SOUND_BUTTON);

        // １つ前のIDを探す
        int targetId = sSelectedMemberId - 1;
        // Looks for the id exactly one below the current one and, if there is none, wraps to the
        // last row; with ids 1, 2, 3 and 1 selected, 0 is not found and 3 is shown. The table must
        // hold at least one row for the wrap to index into.
        PartyCaptureData memberData = null;
        PartyCaptureTable pt = MyDatabase.Instance.GetPartyCaptureTable();
        List<PartyCaptureData> allData = pt.SelectAll();
        foreach (PartyCaptureData data in allData)
        {
            if(data.id == targetId)
            {
                memberData = data;
                break;
            }
        }

        // ループするために存在しない場合は、最後を取得する
        if(memberData == null)
        {
            // "Last" is the last element in the order SelectAll returns.
            memberData = allData[allData.Count-1];
        }

        // Updating the static id keeps level-up and the scene transitions aimed at the member now
        // on screen.
        sSelectedMemberId = memberData.id;

        SetStatus(memberData);
    }

    /// <summary>
    /// 右カーソルをクリックした場合の処理
    /// </summary>
    private void OnClickRightCursor()
    {
        Log.I("GlobalMenuStatusDetailController#OnClickRightCursor");
        BgmManager.PlaySound(Define.SOUND_BUTTON);

        // １つ後のIDを探す
        int targetId = sSelectedMemberId + 1;
        // Mirror of the left cursor: looks for the id one above and wraps to the first row; with
        // ids 1, 2, 3 and 3 selected, 4 is not found and 1 is shown.
        PartyCaptureData memberData = null;
        PartyCaptureTable pt = MyDatabase.Instance.GetPartyCaptureTable();
        List<PartyCaptureData> allData = pt.SelectAll();
        foreach (PartyCaptureData data in allData)
        {
            if (data.id == targetId)
            {
                memberData = data;
                break;
            }
        }

        // ループするために存在しない場合は、先頭を取得する
        if (memberData == null)
        {
            memberData = allData[0];
        }

        sSelectedMemberId = memberData.id;

        SetStatus(memberData);
    }

    /// <summary>
    /// ページ1ボタンをクリックした場合の処理
    /// </summary>
    private void OnClickPageOneButton()
    {
        // Page one shows the status, equipment and other panels, hides the affinity panel and
        // restores the character alpha that page three may have raised.
        Log.I("GlobalMenuStatusDetailController#OnClickPageOneButton");
        BgmManager.PlaySound(Define.SOUND_BUTTON);

        // 相性パネルを非表示にする
        mCharacteristicsPanel.SetActive(false);

        // ステータスパネルを表示する
        mStatusPanel.SetActive(true);

        // 装備パネルを表示する
        mEquipmentPanel.SetActive(true);

        // その他パネルを表示する
        mOtherPanel.SetActive(true);

        // キャラクター画像を初期状態にする
        ResetCharacterImage();
    }

    /// <summary>
    /// ページ2ボタンをクリックした場合の処理
    /// </summary>
    private void OnClickPageTwoButton()
    {
        // Page two swaps the status and equipment panels for the affinity panel, keeps the other
        // panel, and restores the character alpha.
        Log.I("GlobalMenuStatusDetailController#OnClickPageTwoButton");
        BgmManager.PlaySound(Define.SOUND_BUTTON);

        // ステータスパネルを非表示にする
        mStatusPanel.SetActive(false);

        // 装備パネルを非表示にする
        mEquipmentPanel.SetActive(false);

        // 相性パネルを表示する
        mCharacteristicsPanel.SetActive(true);

        // その他パネルを表示する
        mOtherPanel.SetActive(true);

        // キャラクター画像を初期状態にする
        ResetCharacterImage();
    }

    /// <summary>
    /// ページ3ボタンをクリックした場合の処理
    /// </summary>
    private void OnClickPageThreeButton()
    {
        // Page three hides only the other panel and leaves the status, equipment and affinity
        // panels in whatever state pages one or two left them.
        Log.I("MenuAdasPubCharaMakeController#OnClickPageThreeButton");
        BgmManager.PlaySound(Define.SOUND_BUTTON);

        // その他パネルを非表示にする
        mOtherPanel.SetActive(false);

        // キャラクターを見やすいように、不透明度を上げる
        Color col = mCharacter.color;
        // Full opacity lasts until page one or two calls ResetCharacterImage.
        col.a = 1.0f;
        mCharacter.color = col;
    }

    /// <summary>
    /// キャラクターイメージを初期状態に戻す
    /// </summary>
    private void ResetCharacterImage()
    {
        // 不透明度を初期状態に戻す
        Color col = mCharacter.color;
        // Only alpha is replaced; the colour's RGB stays as the image currently has it.
        col.a = mDefaultCharacterColorAlpha;
        mCharacter.color = col;
    }

    /// <summary>
    /// レベルアップボタンが押された時の処理
    /// </summary>
    private void OnClickLevelUpButton()
    {
        // The NEW notice is marked done and saved before any check, so pressing the button clears
        // the highlight for good even when the level-up is refused below.
        Log.I("GlobalMenuStatusDetailController#OnClickLevelUpButton");
        BgmManager.PlaySound(Define.SOUND_BUTTON);

        // レベルアップ：NEWが必要か
        if (isNeedNoticeLevelUpAction())
        {
            // NEWを光らせない
            mLevelUpButton.GetComponent<FadeHighlightController>().SetFadeHighlight(false);

            // レベルアップ：NEW：通知済み
            UserData.LevelUpActionAlreadyNoticeFlg = true;

            // 保存
            UserData.Save();
        }

        // 選択キャラのデータを取得する
        PartyCaptureData memberData = MyDatabase.Instance.GetPartyCaptureTable().SelectFromPrimaryKey(sSelectedMemberId);

        // 現レベル
        int currLevel = memberData.level;

        // 次のレベルまでに必要な経験値
        long needExp = LevelManager.GetNextLevelExp(currLevel);

        // レベルが最大なら
        if (LevelManager.MAX <= currLevel)
        {
            // Checked first, so a member at or above LevelManager.MAX gets the max-level message
            // even though needExp was already computed.
            SimpleDialogBuilder sdb = new SimpleDialogBuilder();
            sdb.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_CONFIRM));
            sdb.SetMessage(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_ALREADY_LEVEL_MAX));
            sdb.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_OK), null);
            sdb.SetSingleButton(true);
            sdb.Show(mBackground);
        }
        // 経験値が足りない場合
        else if (UserData.GetHaveExp() < needExp)
        {
            // Not enough owned experience for one level: the message appends the needed amount,
            // e.g. "(label : 1200)" when needExp is 1200.
            SimpleDialogBuilder sdb = new SimpleDialogBuilder();
            sdb.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_CONFIRM));
            sdb.SetMessage(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_NOT_ENOUGH_EXP) + "\n(" + TextManager.Get(TextManager.KEY.LABEL_NEED_EXP) + " : " + needExp + ")");
            sdb.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_OK), null);
            sdb.SetSingleButton(true);
            sdb.Show(mBackground);
        }
        else
        {
            // 複数レベルアップダイアログを表示する
            StringBuilder sb = new StringBuilder();
            // Dialog caption is name, space, level label and current level, e.g. a member named
            // Ann at level 5 gives "Ann" + space + level label + "5".
            sb.Append(memberData.name);
            sb.Append(Define.SPACE);
            sb.Append(TextManager.Get(TextManager.KEY.LABEL_LEVEL));
            sb.Append(currLevel);
            string value = sb.ToString();

            MultipleLevelUpDialogBuilder mudb = new MultipleLevelUpDialogBuilder();
            // The dialog gets the exp for one level and the highest number of levels owned
            // experience allows from this level; passing this lets it call GetNeedExp and
            // OnLevelUp.
            mudb.Show(mBackground, value, memberData.id, needExp,
                    LevelManager.GetCanLevelUpMaxNum(currLevel, UserData.GetHaveExp()), this);
        }
    }

    /// <summary>
    /// スキルセットボタンが押された時の処理
    /// </summary>
    private void OnClickSkillSetButton()
    {
        // The member id is copied into the skill set screen's static field because that screen
        // reads the member from its own static id after the scene loads.
        Log.I("GlobalMenuStatusDetailController#OnClickSkillSetButton");
        BgmManager.PlaySound(Define.SOUND_BUTTON);

        // 遷移先でメンバーデータにアクセスするためにID保存
        GlobalMenuStatusDetailSkillSetController.sSelectedMemberId = sSelectedMemberId;

        // 画面遷移
        LoadSceneManager.LoadScene(Define.SCENE_GLOBAL_MENU_STATUS_DETAIL_SKILL_SET);
    }

    /// <summary>
    /// 装備ボタンが押された時の処理
    /// </summary>
    private void OnClickEquipmentButton()
    {
        // Same hand-over as the skill set button, into the equipment change screen's static id.
        Log.I("GlobalMenuStatusDetailController#OnClickEquipmentButton");
        BgmManager.PlaySound(Define.SOUND_BUTTON);

        // 遷移先でメンバーデータにアクセスするためにID保存
        GlobalMenuStatusDetailChangeEquipController.sSelectedMemberId = sSelectedMemberId;

        // 画面遷移
        LoadSceneManager.LoadScene(Define.SCENE_GLOBAL_MENU_STATUS_DETAIL_CANGE_EQUIP);
    }

    /// <summary>
    /// 戻るボタンが押された時の処理
    /// </summary>
    protected override void OnClickReturnButton()
    {
        // Plays the cancel sound rather than the button sound before going back a scene.
        Log.I("GlobalMenuStatusDetailController#OnClickReturnButton");
        BgmManager.PlaySound(Define.SOUND_CANCEL);

        // 一つ前の画面に戻る
        LoadSceneManager.BackScene();
    }

    /// <summary>
    /// 必要な経験値を取得する
    /// </summary>
    /// <param name="id">キャラクターID</param>
    /// <param name="upNum">レベルアップする数</param>
    /// <returns>必要な経験値</returns>
    public long GetNeedExp(int id, int upNum)
    {
        // 選択キャラのデータを取得する
        int currLevel = MyDatabase.Instance.GetPartyCaptureTable().SelectFromPrimaryKey(id).level;

        // 現在のレベルから、レベルアップする数を足したレベルまでに必要な経験値を取得する
        long needExp =  LevelManager.GetExpBetweenLevels(currLevel, currLevel + upNum);

        // Exp covers going from the stored level to that level plus upNum; for level 5 and upNum 3
        // it asks GetExpBetweenLevels(5, 8). The level is read from the table on each call.
        Log.I("GlobalMenuStatusDetailController#GetNeedExp from=" + currLevel + ", to=" + (currLevel + upNum) + ",ret=" + needExp);

        return needExp;
    }

    /// <summary>
    /// レベルアップ通知
    /// </summary>
    /// <param name="id">キャラクターID</param>
    /// <param name="upNum">レベルアップした数</param>
    public void OnLevelUp(int id, int upNum)
    {
        // Applies a level-up chosen in the dialog: raises the level, saves the row, spends and
        // saves experience, refreshes the header exp, redraws and confirms.
        Log.I("GlobalMenuStatusDetailController#OnLevelUp upNum=" + upNum);

        // キャラクターデータを取得する
        PartyCaptureTable partyCapturetable = MyDatabase.Instance.GetPartyCaptureTable();
        // GetNeedExp runs before the level is raised and written back, so the cost is measured
        // from the old level, not the new one.
        PartyCaptureData memberData = partyCapturetable.SelectFromPrimaryKey(id);

        // 必要経験値を取得する
        long needExp = GetNeedExp(id, upNum);

        // レベルを上げる
        memberData.level += upNum;

        // 上げたキャラクターレベルを保存する
        partyCapturetable.Update(memberData);

        // 経験値を消費する
        UserData.UseExp(needExp);

        // 経験値も保存する
        UserData.Save();

        // 経験値表示を更新する
        SetHeaderExpLabel(UserData.GetHaveExp());

        // 選択キャラIDを保存する
        sSelectedMemberId = id;

        // ステータスを再描画する
        SetStatus(memberData);

        // レベルアップしたダイアログを表示する
        SimpleDialogBuilder sdb = new SimpleDialogBuilder();
        // Shown after the redraw, so the new level is already on screen behind a single OK button
        // whose handler is null.
        sdb.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_CONFIRM));
        sdb.SetMessage(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_LEVELUP));
        sdb.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_OK), null);
        sdb.SetSingleButton(true);
        sdb.Show(mBackground);
    }
}
