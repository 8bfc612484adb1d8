/*
 * Lets the player change one party member's equipment across five tabs, which map to part ids 1 to
 * 5. A part's item list holds only owned items of kinds the member's job allows, filtered by a
 * weight limit and the member's race. The decide button equips the chosen item and clears
 * conflicting hand slots, and the take-off button empties the current slot. Three pieces of state
 * are cached: the member row and the weight limit, both loaded lazily, and the per-part kind
 * lists. GetItemKindFlags fills the kind list for a part, and OnUpdateItemList reads it back for
 * the "all" filter. After any equipment change, CheckActiveSkillIds drops active skills that no
 * equipped item still grants.
 */
using System;
using System.Collections.Generic;
using System.Text;

using UnityEngine;
using UnityEngine.UI;

using MyLib;

public class GlobalMenuStatusDetailChangeEquipController : AbstractUniceStoreBuyAndSellController
{
	/// <summary>
	/// This is the primary key of the member being edited. GetMemberData reads it lazily, and
	/// CheckActiveSkillIds reads it directly.
	/// </summary>
	public static int sSelectedMemberId = 0;

	[SerializeField]
	private Button mNaturalButton = null;

	private PartyCaptureData mMemberData = null;
	/// <summary>
	/// A value of -1 means the limit has not been computed yet. GetWeightFlgMax fills it on its
	/// first call.
	/// </summary>
	private int mWeigthFlgMax = -1;
	/// <summary>
	/// Maps a part id to the item kind ids kept for it. GetItemKindFlags writes an entry, and
	/// OnUpdateItemList reads it when the kind filter is 0.
	/// </summary>
	Dictionary<int, List<int>> mItemKindFlagsDict = new Dictionary<int, List<int>>();

	protected override void Start()
	{
		Log.I("GlobalMenuStatusDetailChangeEquipController#Start");

		base.Start();

		StringBuilder strBuilder = new StringBuilder();
		strBuilder.Append(GetMemberData().name);
		strBuilder.Append(Define.ENTER);
		strBuilder.Append(TextManager.Get(TextManager.KEY.LABEL_CHANGE_EQUIP));
		SetHeaderNaviLabel(strBuilder.ToString());

		(mNaturalButton.transform.FindChild("Text")).gameObject.GetComponent<Text>().text = TextManager.Get(TextManager.KEY.LABEL_TAKE_OFF);
		mNaturalButton.onClick.AddListener(OnClickNaturalButton);

		UpdateItemList(0);
		
		DispStatusWindowNowEquipItem();
	}

	private PartyCaptureData GetMemberData()
	{
		// The member row is loaded from the database once, then reused. CheckActiveSkillIds
		// reassigns it after saving.
		if (mMemberData == null) {
			mMemberData = MyDatabase.Instance.GetPartyCaptureTable().SelectFromPrimaryKey(sSelectedMemberId);
		}
		return mMemberData;
	}

	protected override string[] GetTabButtonTexts()
	{
		return new string[]
		{
			TextManager.Get(TextManager.KEY.LABEL_R_HAND),
			TextManager.Get(TextManager.KEY.LABEL_L_HAND),
			TextManager.Get(TextManager.KEY.LABEL_BODY),
			TextManager.Get(TextManager.KEY.LABEL_HEAD),
			TextManager.Get(TextManager.KEY.LABEL_MISC)
		};
	}

	protected override bool IsShowAll()
	{
		return true;
	}

	protected override List<int> GetItemKindFlags(ItemMasterTable itemMasterTable, int partsId)
	{
		JobMasterData jobMasterData = MyDatabase.Instance.GetJobMasterTable().SelectFromPrimaryKey(GetMemberData().jobId);
		string[] itemKindFlags = null;
		// Part ids 1 to 5 pick the matching equipable kind column of the member's job. Each column
		// is a period-separated list, so "3.4" yields kinds 3 and 4.
		switch (partsId) {
		case 1:
			itemKindFlags = jobMasterData.equipableItemKindIds1.Split(Define.CHAR_PERIOD);
			break;
		case 2:
			itemKindFlags = jobMasterData.equipableItemKindIds2.Split(Define.CHAR_PERIOD);
			break;
		case 3:
			itemKindFlags = jobMasterData.equipableItemKindIds3.Split(Define.CHAR_PERIOD);
			break;
		case 4:
			itemKindFlags = jobMasterData.equipableItemKindIds4.Split(Define.CHAR_PERIOD);
			break;
		case 5:
			itemKindFlags = jobMasterData.equipableItemKindIds5.Split(Define.CHAR_PERIOD);
			break;
		default:
			break;
		}

		List<int> itemKindFlagIds = new List<int>();
		HaveItemData itemCaptureData = itemMasterTable.SelectFromEquipmentIdAndEquipmentPartsId(GetMemberData().id, partsId);
		// A kind is kept when the item now equipped in this part is of that kind. It is also kept
		// when at least one owned item of that kind passes the weight and race filter. So the kind
		// of the current equipment stays visible even with no spare items of it.
		foreach (string itemFlag in itemKindFlags) {
			bool isAdd = false;
			int itemKindFlag = int.Parse(itemFlag);

			if (itemCaptureData != null && itemKindFlag == itemCaptureData.itemKindFlg) {
				isAdd = true;
			} else {
				List<HaveItemData> haveItemDataList = itemMasterTable.SelectFromItemKindFlagForChangeEquip(itemKindFlag, GetWeightFlgMax(), GetMemberData().raceId);
				if (haveItemDataList.Count > 0) {
					isAdd = true;
				}
			}
			if (isAdd) {
				itemKindFlagIds.Add(itemKindFlag);
			}
		}

		// The kept kinds are stored so the "all" listing can combine exactly the kinds shown as
		// tabs.
		mItemKindFlagsDict[partsId] = itemKindFlagIds;

		return itemKindFlagIds;
	}

	public override void OnChangeTab(int index, TabPanelBalloonItem[] items)
	{
		base.OnChangeTab(index, items);

		// Shows the item equipped in the newly selected part. If that part is empty, the status
		// window is left as it was.
		DispStatusWindowNowEquipItem();
	}

	private void DispStatusWindowNowEquipItem()
	{
		PartyCaptureData memberData = GetMemberData();

		MyDatabase db = MyDatabase.Instance;
		TextMasterTable textMasterTable = db.GetTextMasterTable();
		ItemMasterTable itemMasterTable = db.GetItemMasterTable();

		HaveItemData itemCaptureData = itemMasterTable.SelectFromEquipmentIdAndEquipmentPartsId(memberData.id, GetSelectedPartsId());
		if (itemCaptureData != null) {
			UpdateStatusWindow(itemCaptureData.id, itemCaptureData.itemId, itemCaptureData.level, itemCaptureData.refineableFlg
				, itemCaptureData.enchantIds, itemCaptureData.enchantLevels, itemCaptureData.lockFlg);
		}
	}

	protected override void OnClickMenuButton(int index, int level, bool isRefineable, string enchantIds, string enchantLevels, bool isLock)
	{
		Log.I("GlobalMenuStatusDetailChangeEquipController#OnClickMenuButton index=" + index);

		BgmManager.PlaySound(Define.SOUND_BUTTON);

		MyDatabase db = MyDatabase.Instance;
		ItemCaptureTable itemCaptureTable = db.GetItemCaptureTable();

		// Here index is the item capture primary key, not a list position.
		ItemCaptureData itemCaptureData = itemCaptureTable.SelectFromPrimaryKey(index);

		UpdateStatusWindow(index, itemCaptureData.itemId, level, isRefineable, enchantIds, enchantLevels, isLock);
	}

	private void UpdateStatusWindow(int dbId, int itemId, int level, bool isRefineable, string enchantIds, string enchantLevels, bool isLock)
	{
		base.UpdateStatusWindow(itemId, level, isRefineable, dbId, enchantIds, enchantLevels, isLock);

		// Recording the database id makes the decide button act on this item.
		mSelectedItemId = dbId;

		SelectItem(dbId);
	}

	protected override string GetPositiveButtonText()
	{
		return TextManager.Get(TextManager.KEY.LABEL_DECIDE);
	}

	private int GetSelectedPartsId()
	{
		// Tab indexes start at 0 and part ids at 1, so tab 0 (right hand) maps to part 1.
		return GetSelectedTabIndex() + 1;
	}

	/// <summary>
	/// Unequips by setting both equipment fields to 0, the value OnClickPositiveButton treats as
	/// not equipped. Nothing happens if the slot is empty. It always returns false, and no caller
	/// shown uses the result.
	/// </summary>
	private bool TakeOffNowEquipItem(int membarId, int partsId)
	{
		Log.I("GlobalMenuStatusDetailChangeEquipController#TakeOffNowEquipItem membarId=" + membarId + ", partsId=" + partsId);

		MyDatabase db = MyDatabase.Instance;
		ItemCaptureTable itemCaptureTable = db.GetItemCaptureTable();

		ItemCaptureData itemData = itemCaptureTable.SelectFromEquipmentIds(membarId, partsId);
		if (itemData != null) {
			Log.I("equipItemData.id=" + itemData.id);
			itemData.equipmentId = 0;
			itemData.equipmentPartsId = 0;
			itemCaptureTable.Update(itemData);
		}
		return false;
	}

	protected override void OnClickPositiveButton()
	{
		Log.I("GlobalMenuStatusDetailChangeEquipController#OnClickPositiveButton mSelectedItemId=" + mSelectedItemId);

		BgmManager.PlaySound(Define.SOUND_DECISION);

		// With no item selected, the sound plays and nothing else happens.
		if (mSelectedItemId == INVALID_ID) {
			return;
		}

		MyDatabase db = MyDatabase.Instance;
		ItemCaptureTable itemCaptureTable = db.GetItemCaptureTable();

		int selectedPartsId = GetSelectedPartsId();
		PartyCaptureData memberData = GetMemberData();

		//選択したアイテム
		ItemCaptureData selectedItemData = itemCaptureTable.SelectFromPrimaryKey(mSelectedItemId);
		// An item already equipped by anyone is refused. Otherwise the item now in this slot is
		// taken off first, so the slot ends up holding only one item.
		if (selectedItemData.equipmentId != 0) {
			Log.I("This item is already equipment.");
			return;
		} else {
			TakeOffNowEquipItem(memberData.id, selectedPartsId);
		}

		//右手、左手の場合は反対の手の装備をはずす
		if (selectedPartsId == 1 || selectedPartsId == 2) {
			ItemMasterData selectedItemMasterData = db.GetItemMasterTable().SelectFromPrimaryKey(selectedItemData.itemId);
			if (selectedItemMasterData.twoHandedFlag) {
				//両手持ちの場合は両手の装備をはずす
				Log.I("This item is two handed.");
				// Choosing part 1 gives 2 and part 2 gives 1. A two-handed item empties the
				// opposite hand.
				int reversedPartsId = (selectedPartsId == 1 ? 2 : 1);
				TakeOffNowEquipItem(memberData.id, reversedPartsId);
			} else {
				int reversedPartsId = (selectedPartsId == 1 ? 2 : 1);
				ItemCaptureData equipItemData = itemCaptureTable.SelectFromEquipmentIds(memberData.id, reversedPartsId);
				if (equipItemData != null) {
					ItemMasterData reverseItemMasterData = db.GetItemMasterTable().SelectFromPrimaryKey(equipItemData.itemId);
					// A one-handed item is going in, but the other hand holds a two-handed item.
					// That two-handed item is removed so it no longer covers both hands.
					if (reverseItemMasterData.twoHandedFlag) {
						//片手持ちのアイテムに変えて、反対の手に両手持ちのアイテムを装備していたら、反対の装備をはずす
						Log.I("ReverseHand item is two handed.");
						TakeOffNowEquipItem(memberData.id, reversedPartsId);
					}
				}
			}
		}

		// The item is equipped only after every conflicting slot has been cleared.
		selectedItemData.equipmentId = memberData.id;
		selectedItemData.equipmentPartsId = selectedPartsId;
		itemCaptureTable.Update(selectedItemData);

		//リストを更新
		UpdateItemList(mSelectedItemKindFlag);
		UpdateStatusWindow(selectedItemData.id, selectedItemData.itemId, selectedItemData.level
			, db.GetItemMasterTable().SelectFromPrimaryKey(selectedItemData.itemId).refineableFlg
			, selectedItemData.enchantIds, selectedItemData.enchantLevels, selectedItemData.lockFlg);

		CheckActiveSkillIds();

		DebugLog();
	}

	/// <summary>
	/// Gathers the active skill ids granted by the spec of each equipped item at its level. Any id
	/// in the member's active list at or above DB_ITEM_SKILL_ID_BASE that no equipped item grants
	/// is replaced with "1", and lower ids are left as they are. For example, "1.5.1003" with 1003
	/// at or above the base and no longer granted becomes "1.5.1". The row is saved only when
	/// something changed.
	/// </summary>
	private void CheckActiveSkillIds()
	{
		Log.I("GlobalMenuStatusDetailChangeEquipController#CheckActiveSkillIds");

		PartyCaptureData memberData = GetMemberData();
		string[] oldActiveSkillsIds = memberData.activeSkillIds.Split(Define.CHAR_PERIOD);

		MyDatabase db = MyDatabase.Instance;
		List<ItemCaptureData> itemCaptureDataList = db.GetItemCaptureTable().SelectFromEquipmentId(sSelectedMemberId);

		List<int> equipedItemActiveSkillIdList = new List<int>();
		ItemSpecMasterTable itemSpecMasterTable = db.GetItemSpecMasterTable();
		foreach (ItemCaptureData itemCaptureData in itemCaptureDataList) {
			ItemSpecMasterData itemSpecMasterData = itemSpecMasterTable.SelectFromItemIdAndItemLevel(itemCaptureData.itemId, itemCaptureData.level);

			string[] strIds = itemSpecMasterData.activeSkillIds.Split(Define.CHAR_PERIOD);
			for (int i = 0; i < strIds.Length; i++) {
				int skillId = int.Parse(strIds[i]);
				// Spec entries at or below the invalid id are skipped, since they grant no skill.
				if (skillId > DbDefine.DB_INVALID_PRIMARY_ID) {
					equipedItemActiveSkillIdList.Add(skillId);
				}
			}
		}

		bool isChanged = false;
		for (int i = 0; i < oldActiveSkillsIds.Length; i++) {
			int oldSkillId = int.Parse(oldActiveSkillsIds[i]);
			if (oldSkillId >= Define.DB_ITEM_SKILL_ID_BASE) {
				bool found = false;
				foreach (int equipActiveSkillId in equipedItemActiveSkillIdList) {
					if (oldSkillId == equipActiveSkillId) {
						found = true;
						break;
					}
				}
				if (!found) {
					isChanged = true;
					oldActiveSkillsIds[i] = "1";
				}
			}
		}

		if (isChanged) {
			Log.I("Changed SkillIds");

			StringBuilder strBuilder = new StringBuilder();
			// The ids are joined again with periods in their original positions, so the slot order
			// is kept.
			for (int i = 0; i < oldActiveSkillsIds.Length; i++) {
				strBuilder.Append(oldActiveSkillsIds[i]);
				if (i < oldActiveSkillsIds.Length - 1) {
					strBuilder.Append(Define.PERIOD);
				}
			}
			string newSkillIdsStr = strBuilder.ToString();
			
			Log.I("before=" + memberData.activeSkillIds + ", after=" + newSkillIdsStr);
			memberData.activeSkillIds = newSkillIdsStr;
			db.GetPartyCaptureTable().Update(memberData);

			// Keeps the cached row in step with the saved one, so later reads see the new skill
			// list.
			mMemberData = memberData;
		}
	}

	private void OnClickNaturalButton()
	{
		Log.I("GlobalMenuStatusDetailChangeEquipController#OnClickNaturalButton");

		BgmManager.PlaySound(Define.SOUND_DECISION);

		int selectedPartsId = GetSelectedPartsId();
		PartyCaptureData memberData = GetMemberData();

		// Empties the current part, then rebuilds the list, clears the status window and
		// revalidates item skills, the same follow-up steps used after equipping.
		TakeOffNowEquipItem(memberData.id, selectedPartsId);

		//リストを更新
		UpdateItemList(mSelectedItemKindFlag);
		ResetStatusWindow();

		CheckActiveSkillIds();

		DebugLog();
	}

	/// <summary>
	/// The currently equipped item is listed first under the "now equipment" label, and the
	/// take-off button is enabled only when such an item exists. Owned items follow: either those
	/// of one kind, or, for kind 0, those of every kind stored for the part in order.
	/// </summary>
	protected override void OnUpdateItemList(int itemKindFlag)
	{
		Log.I("GlobalMenuStatusDetailChangeEquipController#OnUpdateItemList itemKindFlag=" + itemKindFlag);

		PartyCaptureData memberData = GetMemberData();

		MyDatabase db = MyDatabase.Instance;
		TextMasterTable textMasterTable = db.GetTextMasterTable();
		ItemMasterTable itemMasterTable = db.GetItemMasterTable();

		int selectedPartsId = GetSelectedPartsId();

		HaveItemData nowEquipItem = itemMasterTable.SelectFromEquipmentIdAndEquipmentPartsId(memberData.id, selectedPartsId);
		if (nowEquipItem != null) {
			AddItemData(nowEquipItem.id, TextManager.Get(textMasterTable.SelectFromPrimaryKey(nowEquipItem.nameId).define)
				, nowEquipItem.level, nowEquipItem.refineableFlg, TextManager.Get(TextManager.KEY.LABEL_NOW_EQUIPMENT)
				, nowEquipItem.enchantIds, nowEquipItem.enchantLevels, nowEquipItem.lockFlg);
			mNaturalButton.interactable = true;
		} else {
			mNaturalButton.interactable = false;
		}

		List<HaveItemData> haveItemDataList = null;
		if (itemKindFlag == 0) {
			//すべて
			List<int> itemKindFlags = mItemKindFlagsDict[selectedPartsId];
			haveItemDataList = new List<HaveItemData>();
			foreach (int kindFlag in itemKindFlags) {
				haveItemDataList.AddRange(itemMasterTable.SelectFromItemKindFlagForChangeEquip(kindFlag, GetWeightFlgMax(), memberData.raceId));
			}
		} else {
			haveItemDataList = itemMasterTable.SelectFromItemKindFlagForChangeEquip(itemKindFlag, GetWeightFlgMax(), memberData.raceId);
		}

		String itemName = string.Empty;
		int nameId = DbDefine.DB_INVALID_PRIMARY_ID;
		foreach (HaveItemData haveItemData in haveItemDataList) {
			// Name text is looked up only when the name id differs from the row before.
			// Consecutive rows with the same name reuse it.
			if (nameId != haveItemData.nameId) {
				nameId = haveItemData.nameId;
				itemName = TextManager.Get(textMasterTable.SelectFromPrimaryKey(nameId).define);
			}

			String dispName = itemName;
			// Items of the misc kind show their count, for example "name (3)".
			if (haveItemData.itemKindFlg == Define.DB_OTHER_ITEM_KIND_FLG) {
				dispName = itemName + " (" + haveItemData.num + ")";
			}

			AddItemData(haveItemData.id, dispName
				, haveItemData.level, haveItemData.refineableFlg
				, string.Empty, haveItemData.enchantIds, haveItemData.enchantLevels, haveItemData.lockFlg);
		}
	}

	/// <summary>
	/// Computed once, then cached. The default limit is 2. It drops to 1 when the job is in
	/// CANT_HEAVY_EQUIP_JOB_IDS, and to 0 when any special skill row for the race and job has a
	/// passive skill in ONLY_LIGHT_EQUIP_PASSIVE_SKILL_IDS. The skill check runs second, so 0 wins
	/// over 1.
	/// </summary>
	private int GetWeightFlgMax()
	{
		if (mWeigthFlgMax < 0) {
			PartyCaptureData memberData = GetMemberData();

			mWeigthFlgMax = 2;	//重装備
			//特殊スキルで装備重量を制限しているか
			foreach (int cantHeavyId in Define.CANT_HEAVY_EQUIP_JOB_IDS) {
				if (cantHeavyId == memberData.jobId) {
					Log.I("cant heavy equip jobId=" + cantHeavyId);
					mWeigthFlgMax = 1;
				}
			}

			SpecialSkillMasterTable specialSkillMasterTable = MyDatabase.Instance.GetSpecialSkillMasterTable();
			List<SpecialSkillMasterData> specialSkillMasterDataList = specialSkillMasterTable.SelectAllFromRaceIdAndJobId(memberData.raceId, memberData.jobId);
			bool isOnlyLightEquip = false;
			foreach (SpecialSkillMasterData specialSkillMasterData in specialSkillMasterDataList) {
				List<int> skillIds = StatusUtil.ParseIdsTextToInt(specialSkillMasterData.passiveSkilIds);
				foreach (int skillId in skillIds) {
					foreach (int targetId in Define.ONLY_LIGHT_EQUIP_PASSIVE_SKILL_IDS) {
						if (skillId == targetId) {
							Log.I("only light equip targetSkillId=" + targetId);
							mWeigthFlgMax = 0;
							isOnlyLightEquip = true;
							// The first matching skill ends all three loops, since the limit
							// cannot go lower than 0.
							break;
						}
					}
					if (isOnlyLightEquip) {
						break;
					}
				}
				if (isOnlyLightEquip) {
					break;
				}
			}
		}
		return mWeigthFlgMax;
	}

	protected override bool IsEnableLockButton()
	{
		return true;
	}
}
