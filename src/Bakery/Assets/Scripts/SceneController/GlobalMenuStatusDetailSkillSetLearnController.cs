/*
 * Drives the skill-learning screen for one party member chosen through the static
 * sSelectedMemberId. It lists the skills the member's race and job can learn on an active or a
 * passive tab, and shows what the next level of each costs in experience. Start fills the header
 * and buttons, then refreshes the list through the base class, which comes back into
 * OnUpdateItemList. The positive button runs a chain of checks: the level cap, prerequisites when
 * buying level 1, and held experience. Only after all of them pass does it open a level-up dialog
 * with this object as listener, so OnLevelUp is where capture data and experience actually change.
 */
using System.Collections.Generic;
using System.Text;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using MyLib;
using Master = MyDatabase;

/**
 * ステータス詳細画面のスキルセット＞スキル習得コントローラ
 */
public class GlobalMenuStatusDetailSkillSetLearnController : AbstractSkillSetController, LevelUpDialogEventListener
{
	/** [SerializeField] ポジティブボタン */
	[SerializeField]
	private Button mPositiveButton;
	/** [SerializeField] ネガティブボタン */
	[SerializeField]
	private Button mNegativeButton;

	/** 選択した一緒に戦う仲間のID */
	public static int sSelectedMemberId = 0;

	/** 一緒に戦う仲間データ */
	private PartyCaptureData mMemberData;

	/** ウィンドウ初期化フラグ */
	private bool mIsInitWindow;

	/**
	 * [Unity Event] Start
	 * <pre>
	 * 初回のみ1回呼び出される
	 * </pre>
	 */
	protected override void Start()
	{
		// 親クラス初期化
		base.Start();

		// フラグ初期化
		mIsInitWindow = true;

		/////////////////////////////
		// ヘッダー

		// ナビラベル
		StringBuilder navi = new StringBuilder();
		// The header shows the member's name and the learn label on two lines, and this call makes
		// the first load of the member record.
		navi.Append(GetMemberData().name).Append(Define.ENTER);
		navi.Append(TextManager.Get(TextManager.KEY.LABEL_SKILL_LEARN));
		SetHeaderNaviLabel(navi.ToString());

		/////////////////////////////
		// メニュー

		// ボタン（レベルアップ）
		this.mPositiveButton.transform.FindChild("Text").gameObject.GetComponent<Text>().text = TextManager.Get(TextManager.KEY.LABEL_LEVEL_UP);
		// The positive button only starts the checks in OnClickPositiveButton; no data changes
		// until the level-up dialog calls back into OnLevelUp.
		this.mPositiveButton.onClick.AddListener(() => OnClickPositiveButton());
		// ボタン（もどる）
		this.mNegativeButton.transform.FindChild("Text").gameObject.GetComponent<Text>().text = TextManager.Get(TextManager.KEY.LABEL_RETURN);
		this.mNegativeButton.onClick.AddListener(() => OnClickReturnButton());

		// 選択可能スキル情報を初期更新する
		UpdateItemList();

		// タブボタンを配置する
		string[] tabNames = new string[]
		{
			TextManager.Get(TextManager.KEY.LABEL_ACTIVE_SKILL),
			TextManager.Get(TextManager.KEY.LABEL_PASSIVE_SKILL),
		};
		// Tab order must match OnUpdateItemList and OnClickPositiveButton, which treat index 0 as
		// active skills and any other index as passive skills.
		SetTabButtons(tabNames);
	}

	/**
	 * 選択可能スキルリストの更新処理
	 * @param tabIndex タブインデックス
	 */
	protected override void OnUpdateItemList(int tabIndex)
	{
		// Builds one row per learnable skill for the given tab, race skills first and then job
		// skills, each with its current level, next level and the experience that next level
		// costs.
		Master master = Master.Instance;
		PartyCaptureData memberData = GetMemberData();
		int raceId = memberData.raceId;
		int jobId = memberData.jobId;

		List<SkillMasterDataWithLevel> skillMasterWithLevelList = new List<SkillMasterDataWithLevel>();
		SkillLearnableRaceMasterTable skillLearnableRaceMasterTable = master.GetSkillLearnableRaceMasterTable();
		SkillLearnableJobMasterTable skillLearnableJobMasterTable = master.GetSkillLearnableJobMasterTable();

		// アクティブスキルを取得する
		if (tabIndex == 0)
		{
			skillMasterWithLevelList.AddRange(skillLearnableRaceMasterTable.SelectAllActiveSkillFromRaceId(raceId));
			skillMasterWithLevelList.AddRange(skillLearnableJobMasterTable.SelectAllActiveSkillFromJobId(jobId));
		}
		// パッシブスキルを取得する
		else
		{
			skillMasterWithLevelList.AddRange(skillLearnableRaceMasterTable.SelectAllPassivekillFromRaceId(raceId));
			skillMasterWithLevelList.AddRange(skillLearnableJobMasterTable.SelectAllPassivekillFromJobId(jobId));
		}

		// 選択可能スキルを列挙
		TextMasterTable textMasterTable = master.GetTextMasterTable();
		SkillMasterTable skillMasterTable = master.GetSkillMasterTable();
		foreach (SkillMasterDataWithLevel dataWithLevel in skillMasterWithLevelList)
		{
			if (dataWithLevel != null)
			{
				int maxSkillLevel = GetMaxSkillLevel(raceId, jobId, dataWithLevel.id, skillLearnableRaceMasterTable, skillLearnableJobMasterTable);

				int skillLevel = dataWithLevel.level;
				// Next level equals the current one unless it is below the cap; e.g. level 2 with
				// cap 5 shows 2 to 3 with the cost from the level 3 spec row, while level 5 with
				// cap 5 stays 5 to 5 with cost 0.
				int nextSkillLevel = skillLevel;
				int nextExp = 0;

				// レベルアップできる場合
				if (dataWithLevel.level < maxSkillLevel)
				{
					++nextSkillLevel;
					// A spec row must exist for every level up to the cap, since the result is
					// used without a null check.
					nextExp = master.GetSkillSpecMasterTable().SelectFromSkillIdAndLevel(dataWithLevel.id, nextSkillLevel).nextExp;
				}

				// A zero cost, whether from reaching the cap or from a spec row that costs
				// nothing, is shown as a hyphen instead of an amount.
				string extxt = (nextExp == 0) ? Define.HYPHEN : (nextExp.ToString() + Define.LAVEL_EXP);

				// アイテムデータを追加
				AddItemData(dataWithLevel.id, TextManager.Get(textMasterTable.SelectFromPrimaryKey(dataWithLevel.nameId).define), skillLevel, nextSkillLevel, extxt);

				// リストの１つ目のみ
				if (mIsInitWindow)
				{
					// Cleared on the first non-null row so only that row fills the detail panel;
					// Start and OnChangeTab set it again so each freshly built list shows its own
					// first skill.
					mIsInitWindow = false;
					// スキル詳細を更新する
					SetSkillSpec(dataWithLevel.id, skillLevel, nextSkillLevel);
				}
			}
		}
	}

	/**
	 * 一緒に戦う仲間データを取得する
	 * @return 一緒に戦う仲間データ
	 */
	private PartyCaptureData GetMemberData()
	{
		// Loads the party row for sSelectedMemberId once and caches it, so later changes to that
		// static field do not affect this instance.
		if (mMemberData == null)
		{
			mMemberData = Master.Instance.GetPartyCaptureTable().SelectFromPrimaryKey(sSelectedMemberId);
		}
		return mMemberData;
	}

	/**
	 * スキルが取得できる最大レベルを取得する
	 * @param raceId       仲間のレースID
	 * @param jobId        仲間のジョブID
	 * @param skillId      取得しようとしているスキルID
	 * @param skillLearnableRaceMasterTable レースで習得可能なスキルのマスターデータテーブル
	 * @param skillLearnableJobMasterTable  ジョブで習得可能なスキルのマスターデータテーブル
	 * @return 取得できる最大レベル
	 */
	private int GetMaxSkillLevel(int raceId, int jobId, int skillId, SkillLearnableRaceMasterTable skillLearnableRaceMasterTable, SkillLearnableJobMasterTable skillLearnableJobMasterTable)
	{
		// Race data wins when a skill is learnable by both race and job; a skill found in neither
		// table gets a cap of 1.
		SkillLearnableRaceMasterData raceLearnableSkill = skillLearnableRaceMasterTable.SelectFromRaceIdAndSkillId(raceId, skillId);
		SkillLearnableJobMasterData jobLearnableSkill = skillLearnableJobMasterTable.SelectFromJobIdAndSkillId(jobId, skillId);

		int maxSkillLevel = 1;
		if (raceLearnableSkill != null)
		{
			maxSkillLevel = raceLearnableSkill.maxLevel;
		}
		else if (jobLearnableSkill != null)
		{
			maxSkillLevel = jobLearnableSkill.maxLevel;
		}
		return maxSkillLevel;
	}

	/**
	 * ポジティブボタン押下イベント
	 */
	private void OnClickPositiveButton()
	{
		Log.I("GlobalMenuStatusDetailSkillSetLearnController#OnClickPositiveButton");
		BgmManager.PlaySound(Define.SOUND_BUTTON);

		Master master = Master.Instance;
		// The selected level is treated as the level being bought: it drives the prerequisite
		// check, the cost lookup, the dialog title and the level handed to the dialog.
		int skillId = this.GetSelectedSkillId();
		int selectSkillLevel = this.GetSelectedSkillLevel();

		PartyCaptureData memberData = GetMemberData();
		int raceId = memberData.raceId;
		int jobId = memberData.jobId;

		// Rebuilds the same race-then-job list as OnUpdateItemList for the current tab, to read
		// the selected skill's current level.
		List<SkillMasterDataWithLevel> skillMasterWithLevelList = new List<SkillMasterDataWithLevel>();
		SkillLearnableRaceMasterTable skillLearnableRaceMasterTable = master.GetSkillLearnableRaceMasterTable();
		SkillLearnableJobMasterTable skillLearnableJobMasterTable = master.GetSkillLearnableJobMasterTable();

		// アクティブスキルを取得する
		if (GetSelectedTabIndex() == 0)
		{
			skillMasterWithLevelList.AddRange(skillLearnableRaceMasterTable.SelectAllActiveSkillFromRaceId(raceId));
			skillMasterWithLevelList.AddRange(skillLearnableJobMasterTable.SelectAllActiveSkillFromJobId(jobId));
		}
		// パッシブスキルを取得する
		else
		{
			skillMasterWithLevelList.AddRange(skillLearnableRaceMasterTable.SelectAllPassivekillFromRaceId(raceId));
			skillMasterWithLevelList.AddRange(skillLearnableJobMasterTable.SelectAllPassivekillFromJobId(jobId));
		}

		// すでにレベルMaxの場合
		foreach (SkillMasterDataWithLevel dataWithLevel in skillMasterWithLevelList)
		{
			// Stops at the first entry for this skill whose level already reaches its cap, e.g.
			// level 5 with cap 5, and shows a one-button notice instead of the level-up dialog.
			if (skillId == dataWithLevel.id && dataWithLevel.level >= GetMaxSkillLevel(raceId, jobId, skillId, skillLearnableRaceMasterTable, skillLearnableJobMasterTable))
			{
				// ダイアログ生成を生成する
				SimpleDialogBuilder builder = new SimpleDialogBuilder();
				builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_CONFIRM));
				builder.SetMessage(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_ALREADY_LEVEL_MAX));
				builder.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_OK));
				builder.SetSingleButton(true);
				// ダイアログを表示する
				builder.Show(this.mBackground);
				return;
			}
		}

		// レベル１の場合、習得前提スキルがあるか判定
		if (selectSkillLevel == 1)
		{
			// 習得可能スキルテーブルから取得する
			SkillLearnableRaceMasterData raceLearnableSkill = skillLearnableRaceMasterTable.SelectFromRaceIdAndSkillId(raceId, skillId);
			// Only buying level 1 checks prerequisites, and the race entry is checked in
			// preference to the job entry, as in GetMaxSkillLevel.
			SkillLearnableJobMasterData jobLearnableSkill = skillLearnableJobMasterTable.SelectFromJobIdAndSkillId(jobId, skillId);

			// KeyにスキルID、Valueにレベルを保持する
			Dictionary<int, int> needLearnedSkillMap = new Dictionary<int, int>();
			// Unmet prerequisites are collected as skill id to required level; Dictionary.Add
			// throws if two of them resolve to the same skill id.
			List<int> idList = new List<int>();
			List<int> levelList = new List<int>();
			// レースに習得対象のスキルがある場合
			if (raceLearnableSkill != null)
			{
				// The two fields are read as parallel lists: the i-th id is a learnable-row id
				// whose capture level must reach the i-th level.
				idList = StatusUtil.ParseIdsTextToInt(raceLearnableSkill.prerequisiteIds);
				levelList = StatusUtil.ParseIdsTextToInt(raceLearnableSkill.prerequisiteSkillLevels);

				SkillLearnableRaceCaptureTable skillLearnableCapture = Master.Instance.GetSkillLearnableRaceCaptureTable();
				// levelList must have at least as many entries as idList, since both are indexed
				// by the same i.
				for (int i = 0; i < idList.Count; i++)
				{
					int tempId = idList[i];
					int tempLevel = levelList[i];

					// Prerequisite ids key the capture table by learnable-row id, while the map
					// stores that row's skill id so the dialog can name the skill.
					SkillLearnableRaceCaptureData capture = skillLearnableCapture.SelectFromPrimaryKey(tempId);
					// レベルを満たしていない場合
					if (capture.level < tempLevel)
					{
						// スキルとレベルを保持する
						needLearnedSkillMap.Add(skillLearnableRaceMasterTable.SelectFromPrimaryKey(tempId).skillId, tempLevel);
					}
				}
			}
			// ジョブに習得対象のスキルがある場合
			else if (jobLearnableSkill != null)
			{
				// Same check against the job tables; this branch runs only when the race table has
				// no entry for this skill.
				idList = StatusUtil.ParseIdsTextToInt(jobLearnableSkill.prerequisiteIds);
				levelList = StatusUtil.ParseIdsTextToInt(jobLearnableSkill.prerequisiteSkillLevels);

				SkillLearnableJobCaptureTable skillLearnableCapture = Master.Instance.GetSkillLearnableJobCaptureTable();
				for (int i = 0; i < idList.Count; i++)
				{
					int tempId = idList[i];
					int tempLevel = levelList[i];

					SkillLearnableJobCaptureData capture = skillLearnableCapture.SelectFromPrimaryKey(tempId);
					// レベルを満たしていない場合
					if (capture.level < tempLevel)
					{
						// スキルとレベルを保持する
						needLearnedSkillMap.Add(skillLearnableJobMasterTable.SelectFromPrimaryKey(tempId).skillId, tempLevel);
					}
				}
			}

			// レベルを満たしていないスキルがある場合
			if (needLearnedSkillMap.Count > 0)
			{
				TextMasterTable textMasterTable = master.GetTextMasterTable();

				// ダイアログ生成を生成する
				SimpleDialogBuilder builder = new SimpleDialogBuilder();
				builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_CONFIRM));

				// メッセージを生成する
				StringBuilder b = new StringBuilder();
				// Dialog height grows with the list: 292 for the header plus 38 per missing skill,
				// so two unmet prerequisites give 292 + 76 = 368.
				int height = 292;
				b.Append(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_NEED_LEARN_THIS_SKILLS));
				b.Append(Define.ENTER);
				foreach (KeyValuePair<int, int> pair in needLearnedSkillMap)
				{
					height += 38;
					// Each missing skill goes on its own line as its name, a space, the level
					// label and the required level; the extra ENTER after the header leaves a
					// blank line before the first skill.
					b.Append(Define.ENTER);
					b.Append(TextManager.Get(textMasterTable.SelectFromPrimaryKey(master.GetSkillMasterTable().SelectFromPrimaryKey(pair.Key).nameId).define));
					b.Append(Define.SPACE).Append(Define.LEVEL).Append(pair.Value);
				}
				builder.SetHeight(height);
				builder.SetMessage(b.ToString());

				builder.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_OK));
				builder.SetSingleButton(true);
				// ダイアログを表示する
				builder.Show(this.mBackground);
				return;
			}
		}

		// 消費経験値を取得する
		SkillSpecMasterData spec = master.GetSkillSpecMasterTable().SelectFromSkillIdAndLevel(skillId, selectSkillLevel);
		// The cost comes from the spec row for the level being bought; if held experience is below
		// it, a notice is shown and nothing is spent.
		long nextExp = spec.nextExp;

		// 所持経験値が足りない場合
		if (UserData.GetHaveExp() < nextExp)
		{
			// ダイアログ生成を生成する
			SimpleDialogBuilder builder = new SimpleDialogBuilder();
			builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_CONFIRM));
			builder.SetMessage(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_NOT_ENOUGH_EXP));
			builder.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_OK));
			builder.SetSingleButton(true);
			// ダイアログを表示する
			builder.Show(this.mBackground);
			return;
		}

		SkillMasterData skill = master.GetSkillMasterTable().SelectFromPrimaryKey(skillId);
		// The dialog title reads as skill name, space, level label and target level.
		string title = new StringBuilder()
				.Append(TextManager.Get(master.GetTextMasterTable().SelectFromPrimaryKey(skill.nameId).define))
				.Append(Define.SPACE)
				.Append(TextManager.Get(TextManager.KEY.LABEL_LEVEL))
				.Append(selectSkillLevel)
				.ToString();
		// Passing this as the LevelUpDialogEventListener makes OnLevelUp the callback that applies
		// the change; this method itself changes no data.
		new LevelUpDialogBuilder().Show(this.mBackground, title, skillId, selectSkillLevel, nextExp, this);
	}

	/**
	 * @override 選択したスキルタブを切り替えた時のイベント.
	 */
	public override void OnChangeTab(int index)
	{
		// Re-arms the first-row flag before the base class handles the switch, so the detail panel
		// follows the first skill of the new tab.
		mIsInitWindow = true;
		base.OnChangeTab(index);
	}

	/**
	 * レベルアップボタンを押した時のイベント.
	 */
	public void OnLevelUp(int id, int level)
	{
		Log.I("GlobalMenuStatusDetailSkillSetLearnController#OnClickPositiveButton");

		/////////////////////////////
		// 値初期化

		Master master = Master.Instance;

		// level is stored as the skill's new level and also selects the spec row whose cost is
		// deducted.
		int skillId = id;
		int nextSkillLevel = level;

		SkillMasterData skill = master.GetSkillMasterTable().SelectFromPrimaryKey(skillId);
		SkillSpecMasterData spec = master.GetSkillSpecMasterTable().SelectFromSkillIdAndLevel(skillId, nextSkillLevel);
		long nextExp = spec.nextExp;

		PartyCaptureData memberData = GetMemberData();
		int raceId = memberData.raceId;
		int jobId = memberData.jobId;

		SkillLearnableRaceMasterTable skillLearnableRaceMasterTable = master.GetSkillLearnableRaceMasterTable();
		SkillLearnableJobMasterTable skillLearnableJobMasterTable = master.GetSkillLearnableJobMasterTable();
		// The capture row to update is keyed by the learnable row's id, with the race row
		// preferred over the job row.
		SkillLearnableRaceMasterData raceLearnableSkill = skillLearnableRaceMasterTable.SelectFromRaceIdAndSkillId(raceId, skillId);
		SkillLearnableJobMasterData jobLearnableSkill = skillLearnableJobMasterTable.SelectFromJobIdAndSkillId(jobId, skillId);

		/////////////////////////////
		// スキル習得

		// レースに習得対象のスキルがある場合
		if (raceLearnableSkill != null)
		{
			// DB更新
			SkillLearnableRaceCaptureTable skillRaceLearnableCapture = master.GetSkillLearnableRaceCaptureTable();
			SkillLearnableRaceCaptureData captureSkill = skillRaceLearnableCapture.SelectFromPrimaryKey(raceLearnableSkill.id);
			captureSkill.level = nextSkillLevel;
			// The capture row must exist for the learnable row, since it is modified without a
			// null check before Update writes it back.
			skillRaceLearnableCapture.Update(captureSkill);
		}
		// ジョブに習得対象のスキルがある場合
		else if (jobLearnableSkill != null)
		{
			// DB更新
			SkillLearnableJobCaptureTable skillJobLearnableCapture = master.GetSkillLearnableJobCaptureTable();
			SkillLearnableJobCaptureData captureSkill = skillJobLearnableCapture.SelectFromPrimaryKey(jobLearnableSkill.id);
			captureSkill.level = nextSkillLevel;
			skillJobLearnableCapture.Update(captureSkill);
		}

		// 所持経験値を減らす
		UserData.UseExp(nextExp);
		// Experience is spent and saved before the list is rebuilt, so the header shows the
		// reduced amount.
		UserData.Save();
		SetHeaderExpLabel(UserData.GetHaveExp());

		// 選択可能スキル情報を更新する
		UpdateItemList();

		// スキル詳細の次のレベルをアップデート
		++nextSkillLevel;
		// The detail panel previews one level above the new one, capped at the maximum; e.g. a
		// skill raised to 3 with cap 5 shows 3 to 4, while one raised to 5 shows 5 to 5.
		int maxSkillLevel = GetMaxSkillLevel(raceId, jobId, skillId, skillLearnableRaceMasterTable, skillLearnableJobMasterTable);
		// Max対応
		if (nextSkillLevel >= maxSkillLevel)
		{
			nextSkillLevel = maxSkillLevel;
		}
		SetSkillSpec(skillId, level, nextSkillLevel);

		// ダイアログ生成を生成する
		SimpleDialogBuilder builder = new SimpleDialogBuilder();
		builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_CONFIRM));
		builder.SetMessage(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_LEVELUP));
		builder.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_OK));
		builder.SetSingleButton(true);
		// ダイアログを表示する
		builder.Show(this.mBackground);
	}
}
