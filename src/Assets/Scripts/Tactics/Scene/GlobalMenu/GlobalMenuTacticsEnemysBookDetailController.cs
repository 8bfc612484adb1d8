/*
 * Shows one enemy's bestiary entry and lets the player step through the list with the left and
 * right cursors. Start picks the list from sKind, sets the starting index from sSelectedIndex,
 * wires the buttons, and draws the entry once. ShowStatus reads master data for the entry at an
 * index and fills every label and skill button. How much can be viewed depends on the entry's
 * releaseLevel. Locked panels stay covered by blind buttons, and those buttons open a dialog with
 * a single OK button. The first visit also briefly highlights the blind and skill buttons.
 */
using MyLib;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// 敵データ図鑑表示コントローラ
/// </summary>
public class GlobalMenuTacticsEnemysBookDetailController : AbstractReturnButtonController
{
    [SerializeField]
    private Button mStatusBlindButton;

    [SerializeField]
    private Button mElementBlindButton;

    [SerializeField]
    private Button mResistBlindButton;

    [SerializeField]
    private Button mSkillOneButton;

    [SerializeField]
    private Button mSkillTwoButton;

    [SerializeField]
    private Button mSkillThreeButton;

    [SerializeField]
    private Button mLeftCursorButton;

    [SerializeField]
    private Button mRightCursorButton;

    [SerializeField]
    private Button mReturnButton;

    [SerializeField]
    private Image mIcon;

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

    /// <summary>
    /// mE1 to mE7 show the fire, water, thunder, wind, earth, light and dark resistances, in that
    /// order (see ShowStatus).
    /// </summary>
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

    /// <summary>
    /// mA1 to mA7 show the poison, paralysis, blind, sleep, panic, silence and instant-death
    /// resistances, in that order.
    /// </summary>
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

    /// <summary>
    /// Read only once, in Start, so it must be set before this scene starts: 0 picks the released
    /// list, and any other value picks the released list for the omake dungeon.
    /// </summary>
    public static int sKind;
    /// <summary>
    /// Starting position in the chosen list, copied into mSelectedIndex in Start. It must be a
    /// valid index into that list, because ShowStatus indexes the list directly.
    /// </summary>
    public static int sSelectedIndex;

    /// <summary>
    /// 現在の選択インデックス.
    /// </summary>
    private int mSelectedIndex;

    /// <summary>
    /// キャプチャ済みリスト.
    /// </summary>
    private List<EnemyCaptureData> mDataList;

    /// <summary>
    /// Calls base.Start first, then wires the buttons before the first ShowStatus, so the entry on
    /// screen is never left without its handlers.
    /// </summary>
    protected override void Start()
    {
        Log.I("GlobalMenuTacticsEnemysBookDetailController#Start");

        base.Start();

        // ヘッダーラベル.
        var builder = new StringBuilder();
        // The header is the bestiary label and the status-detail label, joined by
        // MyLib.Define.ENTER.
        builder.Append(TextManager.Get(TextManager.KEY.MENU_ENEMYS_BOOK));
        builder.Append(MyLib.Define.ENTER);
        builder.Append(TextManager.Get(TextManager.KEY.MENU_STATUS_DETAIL));
        SetHeaderNaviLabel(builder.ToString());

        // 左カーソルイベント.
        mLeftCursorButton.onClick.AddListener(OnClickLeftCursor);

        // 右カーソルイベント.
        mRightCursorButton.onClick.AddListener(OnClickRightCursor);

        // 閉じるボタン.
        mReturnButton.transform.FindChild("Text").gameObject.GetComponent<Text>().text = MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_RETURN);
        mReturnButton.onClick.AddListener(OnClickReturnButton);

        // ステータス閲覧ボタン.
        mStatusBlindButton.onClick.AddListener(OnClickStatusBlindButton);

        // 属性閲覧ボタン.
        mElementBlindButton.onClick.AddListener(OnClickElementBlindButton);

        // 耐性閲覧ボタン.
        mResistBlindButton.onClick.AddListener(OnClickElementBlindButton);

        // indexを控えておく
        mSelectedIndex = sSelectedIndex;
        // The list is fetched once per scene, and both cursors wrap within its Count.
        if(sKind == 0)
        {
            // リストを取得.
            mDataList = MyDatabase.Instance.GetEnemyCaptureTable().SelectAlreadyReleased();
        }
        else
        {
            // リストを取得.
            mDataList = MyDatabase.Instance.GetEnemyCaptureTable().SelectAlreadyReleasedInOmakeDungeon();
        }

        // 表示.
        ShowStatus(mSelectedIndex);

        // 初回は閲覧ボタンとスキルボタンを光らせて告知する.
        if (!UserData.EnemyStatusSceneAlreadyNoticeFlg)
        {
            // highlight is shared with the delayed lambda below, which sets it to false and reuses
            // it to turn every highlight off.
            bool highlight = true;
            mStatusBlindButton.GetComponent<FadeHighlightController>().SetFadeHighlight(highlight);
            mElementBlindButton.GetComponent<FadeHighlightController>().SetFadeHighlight(highlight);
            mResistBlindButton.GetComponent<FadeHighlightController>().SetFadeHighlight(highlight);
            mSkillOneButton.GetComponent<FadeHighlightController>().SetFadeHighlight(highlight);
            mSkillTwoButton.GetComponent<FadeHighlightController>().SetFadeHighlight(highlight);
            mSkillThreeButton.GetComponent<FadeHighlightController>().SetFadeHighlight(highlight);
            // The flag is set and saved before the delay runs, so the notice shows only once, even
            // if the player leaves the scene within two seconds.
            UserData.EnemyStatusSceneAlreadyNoticeFlg = true;
            UserData.Save();
            // After 2.0 seconds, the same six buttons get SetFadeHighlight(false).
            PostDeley(() => {
                highlight = false;
                mStatusBlindButton.GetComponent<FadeHighlightController>().SetFadeHighlight(highlight);
                mElementBlindButton.GetComponent<FadeHighlightController>().SetFadeHighlight(highlight);
                mResistBlindButton.GetComponent<FadeHighlightController>().SetFadeHighlight(highlight);
                mSkillOneButton.GetComponent<FadeHighlightController>().SetFadeHighlight(highlight);
                mSkillTwoButton.GetComponent<FadeHighlightController>().SetFadeHighlight(highlight);
                mSkillThreeButton.GetComponent<FadeHighlightController>().SetFadeHighlight(highlight);
                }, 2.0f);
        }
    }

    /// <summary>
    /// 表示.
    /// </summary>
    /// <param name="index">インデックス.</param>
    private void ShowStatus(int index)
    {
        // Only the id is taken from the list entry. All displayed values come from the master
        // table, looked up by that id.
        var enemyId = mDataList[index].id;

        MyDatabase db = MyDatabase.Instance;

        // マスターデータ.
        EnemyMasterData enemyMasterData = db.GetEnemyMasterTable().SelectFromPrimaryKey(enemyId);

        // 解放状態.
        var releaseLevel = db.GetEnemyCaptureTable().SelectFromPrimaryKey(enemyMasterData.id).releaseLevel;

        // Names are resolved in two steps: a master record's nameId gives a text-table row, and
        // that row's define is passed to TextManager.Get.
        TextMasterTable textMasterTable = db.GetTextMasterTable();

        // 画像
        mIcon.sprite = ResourceManager.GetEnemyIcon(enemyMasterData.iconId);

        // 名前.
        mName.text = MyLib.TextManager.Get(textMasterTable.SelectFromPrimaryKey(enemyMasterData.nameId).define);

        // 性別.
        mSex.text = MyLib.Define.HYPHEN;

        // レベル.
        mLevel.text = MyLib.Define.HYPHEN;

        // Sp.
        mSp.text = MyLib.Define.HYPHEN;

        // 種族.
        string race;
        string job;
        // Race and job text both come from a single StatusUtil call, using out parameters.
        StatusUtil.GetRaceTextAndJobText(enemyMasterData.raceId, enemyMasterData.jobId, out race, out job);
        
        mRace.text = race;

        // 職業.
        mJob.text = job;

        // HP.
        mHp.text = enemyMasterData.hp.ToString();

        // Str.
        mStr.text = enemyMasterData.str.ToString();

        // Vit.
        mVit.text = enemyMasterData.vit.ToString();

        // Int.
        mInt.text = enemyMasterData.intl.ToString();

        // Agi.
        mAgi.text = enemyMasterData.agi.ToString();

        // Dex.
        mDex.text = enemyMasterData.dex.ToString();

        // Luk.
        mLuk.text = enemyMasterData.luk.ToString();

        // 火.
        mE1.text = enemyMasterData.fireRes.ToString();

        // 水.
        mE2.text = enemyMasterData.waterRes.ToString();

        // 電.
        mE3.text = enemyMasterData.thunderRes.ToString();

        // 風.
        mE4.text = enemyMasterData.windRes.ToString();

        // 地.
        mE5.text = enemyMasterData.earthRes.ToString();

        // 光.
        mE6.text = enemyMasterData.lightRes.ToString();

        // 闇.
        mE7.text = enemyMasterData.darkRes.ToString();

        // 毒.
        mA1.text = enemyMasterData.poisonRes.ToString();

        // 麻痺.
        mA2.text = enemyMasterData.paralysisRes.ToString();

        // 目眩.
        mA3.text = enemyMasterData.blindRes.ToString();

        // 睡眠.
        mA4.text = enemyMasterData.sleepRes.ToString();

        // 幻惑.
        mA5.text = enemyMasterData.panicRes.ToString();

        // 沈黙.
        mA6.text = enemyMasterData.silentRes.ToString();

        // 即死.
        mA7.text = enemyMasterData.deathRes.ToString();

        // アクティブスキル.
        SkillMasterTable skillMasterTable = db.GetSkillMasterTable();
        // There are three slots, so the loop below assumes an enemy has no more than three active
        // skills.
        Button[] skillButtons = new Button[] {
            mSkillOneButton,
            mSkillTwoButton,
            mSkillThreeButton
        };

        // スキルの取得
        var skillIds = StatusUtil.ParseIdsTextToInt(enemyMasterData.activeSkillIds);
        // Skill ids and levels are parsed from two separate text fields and paired by position:
        // level i belongs to skill i.
        var skilLevels = StatusUtil.ParseIdsTextToInt(enemyMasterData.activeSkillLevels);
        // ShowStatus runs again on every cursor move, so each button is reset and rewired here for
        // the current enemy.
        for (int i = 0; i < skillIds.Count; i++)
        {
            var skillId = skillIds[i];
            var skillLevel = skilLevels[i];
            skillButtons[i].transform.FindChild("Text").gameObject.GetComponent<Text>().text = MyLib.TextManager.Get(textMasterTable.SelectFromPrimaryKey(skillMasterTable.SelectFromPrimaryKey(skillId).nameId).define);

            // スキル詳細イベント
            skillButtons[i].onClick.RemoveAllListeners();
            // With releaseLevel 2 or more, a skill button opens its spec dialog. With releaseLevel
            // 0 or 1, it only shows the locked dialog.
            if (releaseLevel > 1)
            {
                // skillId and skillLevel are declared inside the loop body, so each lambda
                // captures its own pair rather than the last one.
                skillButtons[i].onClick.AddListener(() => OnClickSkillButton(skillId, skillLevel));
            }
            else
            {
                skillButtons[i].onClick.AddListener(OnClickSkillBlindButton);
            }
        }

        // Slots beyond the enemy's skill count get a hyphen and no listeners. For example, moving
        // from a three-skill enemy to a one-skill enemy clears slots 1 and 2, so they cannot open
        // the previous enemy's skills.
        for (int i = skillIds.Count; i < skillButtons.Length; i++)
        {
            skillButtons[i].transform.FindChild("Text").gameObject.GetComponent<Text>().text = MyLib.Define.HYPHEN;
            skillButtons[i].onClick.RemoveAllListeners();
        }

        // 開放状態でボタンを抑制.
        mStatusBlindButton.gameObject.SetActive(releaseLevel <= 0);
        // Element and resist blinds stay visible up to releaseLevel 2 and disappear from 3. The
        // status blind disappears from 1.
        mElementBlindButton.gameObject.SetActive(releaseLevel <= 2);
        mResistBlindButton.gameObject.SetActive(releaseLevel <= 2);
    }

    /// <summary>
    /// 左カーソルクリックイベント.
    /// </summary>
    private void OnClickLeftCursor()
    {
        BgmManager.PlaySound(MyLib.Define.SOUND_BUTTON);

        // Wraps backwards: with 5 entries, index 0 becomes 4.
        mSelectedIndex--;
        if(mSelectedIndex < 0)
        {
            // For an empty list this gives -1, which ShowStatus cannot index, so navigation needs
            // at least one entry.
            mSelectedIndex = mDataList.Count - 1;
        }
        ShowStatus(mSelectedIndex);
    }

    /// <summary>
    /// 右カーソルクリックイベント.
    /// </summary>
    private void OnClickRightCursor()
    {
        BgmManager.PlaySound(MyLib.Define.SOUND_BUTTON);

        mSelectedIndex++;
        // Wraps forwards: with 5 entries, index 4 becomes 0.
        if(mSelectedIndex >= mDataList.Count)
        {
            mSelectedIndex = 0;
        }
        ShowStatus(mSelectedIndex);
    }

    /// <summary>
    /// ステータス閲覧ボタンの消灯クリックイベント.
    /// </summary>
    private void OnClickStatusBlindButton()
    {
        Log.I("GlobalMenuTacticsEnemysBookDetailController#OnClickStatusBlindButton");

        BgmManager.PlaySound(MyLib.Define.SOUND_BUTTON);

        // The three blind-button dialogs differ only in the number appended to the message.
        SimpleDialogBuilder builder = new SimpleDialogBuilder();
        builder.SetHeight(350f);
        builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_CONFIRM));
        var message = new StringBuilder();
        message.Append(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_NEED_SPECIAL_SKILL_1));
        // 1 equals the smallest releaseLevel at which ShowStatus hides the status blind.
        message.Append(1);
        builder.SetMessage(message.ToString());
        builder.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_OK), () =>
            {       
            });
        builder.SetSingleButton(true);
        builder.Show(mBackground);
    }

    /// <summary>
    /// 属性閲覧ボタンの消灯クリックイベント.
    /// </summary>
    private void OnClickElementBlindButton()
    {
        Log.I("GlobalMenuTacticsEnemysBookDetailController#OnClickElementBlindButton");

        BgmManager.PlaySound(MyLib.Define.SOUND_BUTTON);

        SimpleDialogBuilder builder = new SimpleDialogBuilder();
        builder.SetHeight(350f);
        builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_CONFIRM));
        var message = new StringBuilder();
        message.Append(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_NEED_SPECIAL_SKILL_1));
        // 3 equals the smallest releaseLevel at which the element and resist blinds are hidden.
        // The resist blind is also wired to this handler in Start.
        message.Append(3);
        builder.SetMessage(message.ToString());
        builder.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_OK), () =>
            {       
            });
        builder.SetSingleButton(true);
        builder.Show(mBackground);
    }

    /// <summary>
    /// スキル閲覧ボタンの消灯クリックイベント.
    /// </summary>
    private void OnClickSkillBlindButton()
    {
        Log.I("GlobalMenuTacticsEnemysBookDetailController#OnClickSkillBlindButton");

        BgmManager.PlaySound(MyLib.Define.SOUND_BUTTON);

        SimpleDialogBuilder builder = new SimpleDialogBuilder();
        builder.SetHeight(350f);
        builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_CONFIRM));
        var message = new StringBuilder();
        message.Append(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_NEED_SPECIAL_SKILL_1));
        // 2 equals the smallest releaseLevel at which skill buttons open their spec dialog instead
        // of this one.
        message.Append(2);
        builder.SetMessage(message.ToString());
        builder.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_OK), () =>
            {       
            });
        builder.SetSingleButton(true);
        builder.Show(mBackground);
    }

    /// <summary>
    /// スキルボタンのクリックイベント.
    /// </summary>
    /// <param name="skillId">スキルID</param>
    private void OnClickSkillButton(int skillId, int skillLevel)
    {
        Log.I("GlobalMenuTacticsEnemysBookDetailController#OnClickSkillButton");

        BgmManager.PlaySound(MyLib.Define.SOUND_BUTTON);
        
        // スキル波及範囲とスキルレベル.
        SkillSpecDialogBuilder builder = new SkillSpecDialogBuilder();
        // The level passed here is the one parsed from activeSkillLevels for this skill slot, not
        // a player value.
        builder.SetSkillSpec(skillId, skillLevel);
        builder.Show(mBackground);
    }

    /// <summary>
    /// 戻るボタンクリック.
    /// </summary>
    protected override void OnClickReturnButton()
    {
        BgmManager.PlaySound(MyLib.Define.SOUND_CANCEL);
        // Plays the cancel sound and returns to the previous scene through LoadSceneManager.
        LoadSceneManager.BackScene();
    }
}
