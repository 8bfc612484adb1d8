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
		mMemberData = memberData;
		mSkillsInfo = skillsInfo;
		mReturnAction = returnAction;
		InitSelectedTabIndex();
		UpdateItemList();
	}

	protected override void OnUpdateItemList(int tabIndex)
	{
		MyDatabase instance = MyDatabase.Instance;
		PartyCaptureData data = mMemberData;
		List<int> skillIdList = mSkillsInfo.mSkillIdList;
		int num = 0;
		List<int> list = new List<int>();
		for (int i = 0; i < skillIdList.Count; i++)
		{
			int item = skillIdList[i];
			if (i == tabIndex)
			{
				num = item;
			}
			else
			{
				list.Add(item);
			}
		}
		List<SkillMasterDataWithLevel> list2 = new List<SkillMasterDataWithLevel>();
		list2.AddRange((IEnumerable<SkillMasterDataWithLevel>)instance.GetSkillLearnableRaceMasterTable().SelectAllActiveSkillFromRaceId(data.raceId));
		list2.AddRange((IEnumerable<SkillMasterDataWithLevel>)instance.GetSkillLearnableJobMasterTable().SelectAllActiveSkillFromJobId(data.jobId));
		TextMasterTable textMasterTable = instance.GetTextMasterTable();
		SkillMasterTable skillMasterTable = instance.GetSkillMasterTable();
		foreach (SkillMasterDataWithLevel item2 in list2)
		{
			if (item2 == null || item2.level <= 0)
			{
				continue;
			}
			if (item2.id == num)
			{
				AddTopItemData(item2.id, TextManager.Get(textMasterTable.SelectFromPrimaryKey(item2.nameId).define), item2.level, TextManager.Get(TextManager.KEY.LABEL_NOW_USED));
				SetSkillSpec(item2.id, item2.level);
				continue;
			}
			bool flag = true;
			foreach (int item3 in list)
			{
				if (item2.id == item3 && !item2.multipleFlg)
				{
					flag = false;
					break;
				}
			}
			if (flag)
			{
				AddItemData(item2.id, TextManager.Get(textMasterTable.SelectFromPrimaryKey(item2.nameId).define), item2.level, string.Empty);
			}
		}
		AddEquipItemsActiveSkill(num, list);
	}

	private void AddEquipItemsActiveSkill(int thisUseSkillId, List<int> otherUseSkillIds)
	{
		MyDatabase instance = MyDatabase.Instance;
		Dictionary<int, int> dictionary = new Dictionary<int, int>();
		List<ItemCaptureDataWithSpec> list = instance.GetItemCaptureTable().SelectFromEquipmentIdWithSpec(mMemberData.id);
		foreach (ItemCaptureDataWithSpec item in list)
		{
			string[] array = item.activeSkillIds.Split(Define.CHAR_PERIOD);
			string[] array2 = item.activeSkillLevels.Split(Define.CHAR_PERIOD);
			for (int i = 0; i < array.Length; i++)
			{
				int num = int.Parse(array[i]);
				if (num <= DbDefine.DB_INVALID_PRIMARY_ID)
				{
					continue;
				}
				int num2 = int.Parse(array2[i]);
				if (dictionary.ContainsKey(num))
				{
					if (dictionary[num] < num2)
					{
						dictionary[num] = num2;
					}
				}
				else
				{
					dictionary.Add(num, num2);
				}
			}
		}
		TextMasterTable textMasterTable = instance.GetTextMasterTable();
		SkillMasterTable skillMasterTable = instance.GetSkillMasterTable();
		foreach (int key in dictionary.Keys)
		{
			int num3 = dictionary[key];
			SkillMasterData skillMasterData = skillMasterTable.SelectFromPrimaryKey(key);
			if (skillMasterData == null)
			{
				continue;
			}
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(Define.SQUARE_BRACKET_OPEN);
			stringBuilder.Append(TextManager.Get(textMasterTable.SelectFromPrimaryKey(skillMasterData.nameId).define));
			stringBuilder.Append(Define.SQUARE_BRACKET_CLOSE);
			if (skillMasterData.id == thisUseSkillId)
			{
				AddTopItemData(skillMasterData.id, stringBuilder.ToString(), num3, TextManager.Get(TextManager.KEY.LABEL_NOW_USED));
				SetSkillSpec(skillMasterData.id, num3);
				continue;
			}
			bool flag = true;
			foreach (int otherUseSkillId in otherUseSkillIds)
			{
				if (skillMasterData.id == otherUseSkillId && !skillMasterData.multipleFlg)
				{
					flag = false;
					break;
				}
			}
			if (flag)
			{
				AddItemData(skillMasterData.id, stringBuilder.ToString(), num3, string.Empty);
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
