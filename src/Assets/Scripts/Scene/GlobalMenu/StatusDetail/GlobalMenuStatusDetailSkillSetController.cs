/*
 * Lets the player choose which skill fills each active skill slot of one party member, with one
 * tab per slot. The member row is loaded once by the static id and cached; OnUpdateItemList builds
 * the list for the selected tab from race- and job-learnable skills and then skills granted by
 * equipped items. The slot's current skill goes on top marked as in use, and a skill already set
 * in another slot is left out unless its multipleFlg is set. The decide button writes the chosen
 * skill into the member's period-separated activeSkillIds at the tab's position, saves, and
 * rebuilds the list.
 */
using MyLib;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ステータス詳細：スキル設定コントローラ
/// </summary>
public class GlobalMenuStatusDetailSkillSetController : AbstractSkillSetController
{
    [SerializeField]
    private Button mPositiveButton;
    [SerializeField]
    private Button mNaturalButton;
    [SerializeField]
    private Button mNegativeButton;

    /// <summary>
    /// 選択されたキャラクターID
    /// </summary>
    public static int sSelectedMemberId = 0;

    /// <summary>
    /// Cached member row; OnClickPositiveButton edits and saves this same object, so later list
    /// rebuilds see the new skill ids without a reload.
    /// </summary>
    private PartyCaptureData mMemberData;

    // Use this for initialization
    protected override void Start()
    {
        base.Start();

        // ナビゲーションラベルを設定する
        StringBuilder sb = new StringBuilder();
        // First use of GetMemberData, which loads and caches the row from the static id.
        sb.Append(GetMemberData().name);
        sb.Append(Define.ENTER);
        sb.Append(TextManager.Get(TextManager.KEY.LABEL_SKILL_SET));
        SetHeaderNaviLabel(sb.ToString());

        // ボタン
        mPositiveButton.transform.FindChild("Text").gameObject.GetComponent<Text>().text = TextManager.Get(TextManager.KEY.LABEL_DECIDE);
        mPositiveButton.onClick.AddListener(OnClickPositiveButton);
        mNaturalButton.transform.FindChild("Text").gameObject.GetComponent<Text>().text = TextManager.Get(TextManager.KEY.LABEL_LEARN);
        mNaturalButton.onClick.AddListener(OnClickNaturalButton);
        mNegativeButton.transform.FindChild("Text").gameObject.GetComponent<Text>().text = TextManager.Get(TextManager.KEY.LABEL_RETURN);
        // The return button reuses the inherited OnClickReturnButton handler.
        mNegativeButton.onClick.AddListener(OnClickReturnButton);

        // スキル習得：NEWが必要か
        if (isNeedNoticeSkillLearnAction())
        {
            // NEWを光らせる
            mNaturalButton.GetComponent<FadeHighlightController>().SetFadeHighlight(true);
        }

        UpdateItemList();

        // Three tabs; tab index i is matched against entry i of activeSkillIds both when listing
        // and when saving.
        string[] tabNames = new string[] {
            TextManager.Get(TextManager.KEY.LABEL_SKILL_1),
            TextManager.Get(TextManager.KEY.LABEL_SKILL_2),
            TextManager.Get(TextManager.KEY.LABEL_SKILL_3),
        };

        SetTabButtons(tabNames);
    }

    /// <summary>
    /// UIコレクションを更新する
    /// </summary>
    /// <param name="tabIndex">選択されているタブIndex</param>
    protected override void OnUpdateItemList(int tabIndex)
    {
        MyDatabase db = MyDatabase.Instance;

        // キャラクター
        PartyCaptureData memberData = GetMemberData();

        // キャラクターのスキルIDを分解する
        string[] activeSkillIdArray = memberData.activeSkillIds.Split(Define.CHAR_PERIOD);

        // スキル0と1とスキル2で取得できるスキルが変わるため、
        // 選択されていないスキルを保持するリストを作成する
        // 選択されているスキルは、後で一番上に表示するために他のリストに保持しておく
        int thisUseSkillId = 0;
        // For activeSkillIds "10.20.30" and tab 1, thisUseSkillId becomes 20 and otherUseSkillIds
        // [10, 30]; if the tab index is past the last entry, thisUseSkillId stays 0. Every entry
        // must parse as an int.
        List<int> otherUseSkillIds = new List<int>();
        for (int i=0; i<activeSkillIdArray.Length; i++)
        {
            int skillId = int.Parse(activeSkillIdArray[i]);
            if(i == tabIndex)
            {
                thisUseSkillId = skillId;
                continue;
            }

            otherUseSkillIds.Add(skillId);
        }

        // テーブルからCOMMANDタイプのスキルを取得する
        List<SkillMasterDataWithLevel> dataList = new List<SkillMasterDataWithLevel>();
        // Race-learnable skills are added before job-learnable ones, which sets their order in the
        // list.
        dataList.AddRange(db.GetSkillLearnableRaceMasterTable().SelectAllActiveSkillFromRaceId(memberData.raceId));
        dataList.AddRange(db.GetSkillLearnableJobMasterTable().SelectAllActiveSkillFromJobId(memberData.jobId));
        TextMasterTable tt = db.GetTextMasterTable();

        for(int i=0; i<dataList.Count; i++)
        {
            SkillMasterDataWithLevel skill = dataList[i];

            // スキルLvが0以下は設定できないため、条件から外す
            if(skill == null || skill.level <= 0) {
                // Entries that are null or have a level of 0 or less cannot be set and are
                // skipped.
                continue;
            }

            // 今選択中のスキルの場合は最上位に表示する
            if (skill.id == thisUseSkillId)
            {
                // The slot's current skill goes to the top with the "now used" label, and its spec
                // is shown as the selected one.
                AddTopItemData(skill.id, TextManager.Get(tt.SelectFromPrimaryKey(skill.nameId).define), skill.level, TextManager.Get(TextManager.KEY.LABEL_NOW_USED));
                SetSkillSpec(skill.id, skill.level);
                continue;
            }

            // 既に使用中のスキルか
            bool isUnused = true;
            foreach(int otherUseSkillId in otherUseSkillIds)
            {
                // 同じスキルの場合は使えないので一覧には出さない
                // ただし、複数回使用できるスキルであれば次スキルにも出るようにする
                if (skill.id == otherUseSkillId && skill.multipleFlg == false)
                {
                    // Excluded only when another slot holds the same id and the skill is not
                    // marked multiple.
                    isUnused = false;
                    break;
                }
            }

            // 一覧に追加する
            if(isUnused)
            {
                // 文言
                AddItemData(skill.id, TextManager.Get(tt.SelectFromPrimaryKey(skill.nameId).define), skill.level, string.Empty);
            }
        }

        // 装備アイテムに装備できるアクティブスキルを一覧に追加していく
        AddEquipItemsActiveSkill(thisUseSkillId, otherUseSkillIds);
    }

    // ------------------------------------------------------
    // プライベートメソッド
    // ------------------------------------------------------

    /// <summary>
    /// 装備アイテムに装備できるアクティブスキルを一覧に追加していく
    /// </summary>
    /// <param name="thisUseSkillId">今使用中のスキルID</param>
    /// <param name="otherUseSkillIds">別スキルに登録されているスキルIDリスト</param>
    private void AddEquipItemsActiveSkill(int thisUseSkillId, List<int> otherUseSkillIds)
    {
        // Merges active skills from all of the member's equipped items, keeping the highest level
        // per skill; two items giving skill 7 at Lv2 and Lv4 store Lv4.
        MyDatabase db = MyDatabase.Instance;

        // スキルID、スキルLvのリスト
        Dictionary<int, int> skillIdLvDic = new Dictionary<int, int>();

        // 装備アイテムを取得
        List<ItemCaptureDataWithSpec> dataList = db.GetItemCaptureTable().SelectFromEquipmentIdWithSpec(sSelectedMemberId);
        foreach (ItemCaptureDataWithSpec data in dataList)
        {
            // スキルID、スキルLvを繰り返す
            // なお、IDとLvは要素数が一致するものとする
            string[] skillIdArray = data.activeSkillIds.Split(Define.CHAR_PERIOD);
            // Ids and levels are parallel period-separated lists; index j of one pairs with index
            // j of the other.
            string[] skillLvArray = data.activeSkillLevels.Split(Define.CHAR_PERIOD);
            for (int j = 0; j < skillIdArray.Length; j++)
            {
                // Ids at or below DbDefine.DB_INVALID_PRIMARY_ID mean an empty entry, and their
                // level is never parsed.
                int skillId = int.Parse(skillIdArray[j]);

                // IDがあれば登録する
                if (DbDefine.DB_INVALID_PRIMARY_ID < skillId)
                {
                    int skillLv = int.Parse(skillLvArray[j]);

                    // 既にアクティブスキルに登録されている場合はLvの高い方を登録する
                    if (skillIdLvDic.ContainsKey(skillId))
                    {
                        if (skillIdLvDic[skillId] < skillLv)
                        {
                            skillIdLvDic[skillId] = skillLv;
                        }
                        continue;
                    }

                    // Dicに登録する
                    skillIdLvDic.Add(skillId, skillLv);
                }
            }
        }

        TextMasterTable tt = db.GetTextMasterTable();
        SkillMasterTable st = db.GetSkillMasterTable();

        // 一覧に追加する
        foreach (int key in skillIdLvDic.Keys)
        {
            int level = skillIdLvDic[key];

            // スキルデータを取得
            SkillMasterData skill = st.SelectFromPrimaryKey(key);
            // Ids with no skill master row are dropped from the list.
            if (skill == null)
            {
                continue;
            }

            // 名前文字列を作成
            StringBuilder nameSb = new StringBuilder();
            // Equipment skills get square brackets around the name, setting them apart from race
            // and job skills in the list.
            nameSb.Append(Define.SQUARE_BRACKET_OPEN);
            nameSb.Append(TextManager.Get(tt.SelectFromPrimaryKey(skill.nameId).define));
            nameSb.Append(Define.SQUARE_BRACKET_CLOSE);

            // 今選択中のスキルの場合は最上位に表示する
            if (skill.id == thisUseSkillId)
            {
                // Same rule as for learned skills: the slot's current skill is placed on top and
                // its spec shown.
                AddTopItemData(skill.id, nameSb.ToString(), level, TextManager.Get(TextManager.KEY.LABEL_NOW_USED));
                SetSkillSpec(skill.id, level);
                continue;
            }

            // 既に使用中のスキルか
            bool isUnused = true;
            foreach (int otherUseSkillId in otherUseSkillIds)
            {
                // 同じスキルの場合は使えないので一覧には出さない
                // ただし、複数回使用できるスキルであれば次スキルにも出るようにする
                if (skill.id == otherUseSkillId && skill.multipleFlg == false)
                {
                    isUnused = false;
                    break;
                }
            }

            // 一覧に追加する
            if (isUnused)
            {
                // 文言
                AddItemData(skill.id, nameSb.ToString(), level, string.Empty);
            }
        }
    }

    /// <summary>
    /// 現在選択中のメンバーデータを取得する
    /// </summary>
    /// <returns>現在選択中のメンバーデータ</returns>
    private PartyCaptureData GetMemberData()
    {
        // Loaded once per scene from the static id; later calls return the cached row.
        if (mMemberData == null)
        {
            mMemberData = MyDatabase.Instance.GetPartyCaptureTable().SelectFromPrimaryKey(GlobalMenuStatusDetailSkillSetController.sSelectedMemberId);
        }

        return mMemberData;
    }

    /// <summary>
    /// 決定ボタンが押された時の処理
    /// </summary>
    private void OnClickPositiveButton()
    {
        Log.I("GlobalMenuStatusDetailSkillSetController#OnClickPositiveButton");
        BgmManager.PlaySound(Define.SOUND_DECISION);

        // 選択中のスキルを登録する
        PartyCaptureData memberData = GetMemberData();

        StringBuilder sb = new StringBuilder();
        // Rebuilds the id string, replacing only the selected tab's entry; "10.20.30" with tab 2
        // and chosen skill 45 becomes "10.20.45". Splits on CHAR_PERIOD and joins with PERIOD,
        // with no separator after the last entry.
        string[] activeSkillIdArray = memberData.activeSkillIds.Split(Define.CHAR_PERIOD);
        for (int i = 0; i < activeSkillIdArray.Length; i++)
        {
            if (i == GetSelectedTabIndex())
            {
                sb.Append(GetSelectedSkillId());
            }
            else
            {
                sb.Append(activeSkillIdArray[i]);
            }

            if (i < activeSkillIdArray.Length - 1)
            {
                sb.Append(Define.PERIOD);
            }
        }

        memberData.activeSkillIds = sb.ToString();

        if (Define.DEBUG)
        {
            memberData.DebugPrint();
        }

        // Saves the edited row; UpdateItemList then rebuilds the list from the same cached object.
        MyDatabase.Instance.GetPartyCaptureTable().Update(memberData);

        // スキルの一覧表示を更新する
        UpdateItemList();
    }

    /// <summary>
    /// スキル習得ボタンが押された時の処理
    /// </summary>
    private void OnClickNaturalButton()
    {
        // Marks the skill learn notice done and saves it only while the notice is still pending,
        // then passes the member id to the learn screen's static field before loading that scene.
        Log.I("GlobalMenuStatusDetailSkillSetController#OnClickPositiveButton");
        BgmManager.PlaySound(Define.SOUND_BUTTON);

        // スキル習得：NEWが必要か
        if (isNeedNoticeSkillLearnAction())
        {
            // スキル習得：NEW：通知済み
            UserData.SkillLearnActionAlreadyNoticeFlg = true;

            // 保存
            UserData.Save();
        }

        // 画面遷移前に選択されているキャラクターを保存する
        GlobalMenuStatusDetailSkillSetLearnController.sSelectedMemberId = GlobalMenuStatusDetailSkillSetController.sSelectedMemberId;

        // 画面遷移
        LoadSceneManager.LoadScene(Define.SCENE_GLOBAL_MENU_STATUS_DETAIL_SKILL_SET_LEARN);
    }
}
