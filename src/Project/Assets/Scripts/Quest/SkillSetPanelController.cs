/*
 * A panel for picking the active skill in each of three slots, one slot per tab. For the selected
 * tab it lists skills learnable from the member's race and job, then skills granted by equipped
 * items. The skill already in that slot goes at the top as now used, and skills held in other
 * slots are left out unless they allow multiple use. Pressing Decide writes the selection into the
 * shared TmpActiveSkillsInfo and rebuilds the list; pressing Return calls the callback passed to
 * ShowList.
 */
using MyLib;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SkillSetPanelController : AbstractSkillSetForBattleController
{
	[SerializeField]
	private Button mDecideButton;

	[SerializeField]
	private Button mReturnButton;

	private UnityAction mReturnAction;

	private PartyCaptureData mMemberData;

	private TmpActiveSkillsInfo mSkillsInfo;

	protected override void OnInit()
	{
		mDecideButton.transform.FindChild("Text").gameObject.GetComponent<Text>().text = TextManager.Get(TextManager.KEY.LABEL_DECIDE);
		mDecideButton.onClick.AddListener(OnClickPositiveButton);
		mReturnButton.transform.FindChild("Text").gameObject.GetComponent<Text>().text = TextManager.Get(TextManager.KEY.LABEL_RETURN);
		mReturnButton.onClick.AddListener(OnClickReturnButton);
		string[] tabNames = new string[3]
		{
			TextManager.Get(TextManager.KEY.LABEL_SKILL_1),
			TextManager.Get(TextManager.KEY.LABEL_SKILL_2),
			TextManager.Get(TextManager.KEY.LABEL_SKILL_3)
		};
		SetTabButtons(tabNames);
	}

	public void ShowList(PartyCaptureData memberData, TmpActiveSkillsInfo skillsInfo, UnityAction returnAction)
	{
		// OnUpdateItemList reads these fields, so ShowList must run before any list is built. The
		// return callback must be non-null, because the return button calls it directly.
		mMemberData = memberData;
		mSkillsInfo = skillsInfo;
		mReturnAction = returnAction;
		InitSelectedTabIndex();
		UpdateItemList();
	}

	protected override void OnUpdateItemList(int tabIndex)
	{
		MyDatabase db = MyDatabase.Instance;
		PartyCaptureData data = mMemberData;
		List<int> skillIdList = mSkillsInfo.mSkillIdList;
		int thisUseSkillId = 0;
		List<int> otherUseSkillIds = new List<int>();
		// Slot positions match tab indexes: the entry at the current tab is this slot's skill, and
		// every other entry counts as used elsewhere.
		for (int i = 0; i < skillIdList.Count; i++)
		{
			int skillId = skillIdList[i];
			if (i == tabIndex)
			{
				thisUseSkillId = skillId;
			}
			else
			{
				otherUseSkillIds.Add(skillId);
			}
		}
		List<SkillMasterDataWithLevel> dataList = new List<SkillMasterDataWithLevel>();
		dataList.AddRange(db.GetSkillLearnableRaceMasterTable().SelectAllActiveSkillFromRaceId(data.raceId));
		dataList.AddRange(db.GetSkillLearnableJobMasterTable().SelectAllActiveSkillFromJobId(data.jobId));
		TextMasterTable textMasterTable = db.GetTextMasterTable();
		SkillMasterTable skillMasterTable = db.GetSkillMasterTable();
		foreach (SkillMasterDataWithLevel skill in dataList)
		{
			// Entries that are null or have level 0 or less are not learned and are skipped.
			if (skill == null || skill.level <= 0)
			{
				continue;
			}
			// The skill already in this slot is pinned to the top with a now-used label, and its
			// spec is shown.
			if (skill.id == thisUseSkillId)
			{
				AddTopItemData(skill.id, TextManager.Get(textMasterTable.SelectFromPrimaryKey(skill.nameId).define), skill.level, TextManager.Get(TextManager.KEY.LABEL_NOW_USED));
				SetSkillSpec(skill.id, skill.level);
				continue;
			}
			bool isUnused = true;
			foreach (int otherUseSkillId in otherUseSkillIds)
			{
				// A skill held in another slot is hidden unless multipleFlg allows it in several
				// slots at once.
				if (skill.id == otherUseSkillId && !skill.multipleFlg)
				{
					isUnused = false;
					break;
				}
			}
			if (isUnused)
			{
				AddItemData(skill.id, TextManager.Get(textMasterTable.SelectFromPrimaryKey(skill.nameId).define), skill.level, string.Empty);
			}
		}
		AddEquipItemsActiveSkill(thisUseSkillId, otherUseSkillIds);
	}

	private void AddEquipItemsActiveSkill(int thisUseSkillId, List<int> otherUseSkillIds)
	{
		MyDatabase db = MyDatabase.Instance;
		Dictionary<int, int> skillIdLvDic = new Dictionary<int, int>();
		List<ItemCaptureDataWithSpec> dataList = db.GetItemCaptureTable().SelectFromEquipmentIdWithSpec(mMemberData.id);
		foreach (ItemCaptureDataWithSpec data in dataList)
		{
			// Each item stores period-separated skill ids and levels that match by position, so
			// both strings need the same number of parts.
			string[] skillIdArray = data.activeSkillIds.Split(Define.CHAR_PERIOD);
			string[] skillLvArray = data.activeSkillLevels.Split(Define.CHAR_PERIOD);
			for (int i = 0; i < skillIdArray.Length; i++)
			{
				int skillId = int.Parse(skillIdArray[i]);
				// Ids at or below the invalid primary id are empty slots and are skipped before
				// their level is parsed.
				if (skillId <= DbDefine.DB_INVALID_PRIMARY_ID)
				{
					continue;
				}
				int skillLv = int.Parse(skillLvArray[i]);
				// When several items grant the same skill, the highest level wins; for example,
				// levels 2 and 4 for one id keep 4.
				if (skillIdLvDic.ContainsKey(skillId))
				{
					if (skillIdLvDic[skillId] < skillLv)
					{
						skillIdLvDic[skillId] = skillLv;
					}
				}
				else
				{
					skillIdLvDic.Add(skillId, skillLv);
				}
			}
		}
		TextMasterTable textMasterTable = db.GetTextMasterTable();
		SkillMasterTable skillMasterTable = db.GetSkillMasterTable();
		foreach (int key in skillIdLvDic.Keys)
		{
			int level = skillIdLvDic[key];
			SkillMasterData skillMasterData = skillMasterTable.SelectFromPrimaryKey(key);
			if (skillMasterData == null)
			{
				continue;
			}
			StringBuilder stringBuilder = new StringBuilder();
			// Skills granted by equipment are shown with their name in square brackets, which sets
			// them apart from learned skills.
			stringBuilder.Append(Define.SQUARE_BRACKET_OPEN);
			stringBuilder.Append(TextManager.Get(textMasterTable.SelectFromPrimaryKey(skillMasterData.nameId).define));
			stringBuilder.Append(Define.SQUARE_BRACKET_CLOSE);
			if (skillMasterData.id == thisUseSkillId)
			{
				AddTopItemData(skillMasterData.id, stringBuilder.ToString(), level, TextManager.Get(TextManager.KEY.LABEL_NOW_USED));
				SetSkillSpec(skillMasterData.id, level);
				continue;
			}
			bool isUnused = true;
			foreach (int otherUseSkillId in otherUseSkillIds)
			{
				if (skillMasterData.id == otherUseSkillId && !skillMasterData.multipleFlg)
				{
					isUnused = false;
					break;
				}
			}
			if (isUnused)
			{
				AddItemData(skillMasterData.id, stringBuilder.ToString(), level, string.Empty);
			}
		}
	}

	private void OnClickPositiveButton()
	{
		Log.I("SkillSetPanelController#OnClickPositiveButton");
		BgmManager.PlaySound(Define.SOUND_DECISION);
		int selectedSkillId = GetSelectedSkillId();
		int selectedSkillLevel = GetSelectedSkillLevel();
		int selectedTabIndex = GetSelectedTabIndex();
		// The choice is written into the shared skill info at the current tab's slot. The rebuild
		// then pins it to the top and hides it from the other tabs.
		mSkillsInfo.mSkillIdList[selectedTabIndex] = selectedSkillId;
		mSkillsInfo.mSkillLevelList[selectedTabIndex] = selectedSkillLevel;
		UpdateItemList();
	}

	private void OnClickReturnButton()
	{
		BgmManager.PlaySound(Define.SOUND_BUTTON);
		mReturnAction();
	}
}
