/*
 * Runs one rest-stop event. It prints a character line, then makes a single random draw that picks
 * one outcome: an empty result, a dropped item from the dungeon's item table, a percentage of
 * damage, or a yes/no prompt that trades raid risk for experience. OnFinishEvent runs at the end
 * of every outcome.
 */
using MyLib;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class QuestRestEventSomethingFall : AbstractQuestRestGetExpAndItems
{
	private int mCommandSelect;

	public QuestRestEventSomethingFall(int dungeonId)
		: base(dungeonId)
	{
	}

	protected override IEnumerator MainCoroutine(RestInfo info)
	{
		StatusManagerBuildSet set = info.GetStatusManagerBuildSet();
		yield return PrintCharacterLog(set.GetName(), TextManager.Get(TextManager.KEY.QUEST_REST_MESSAGE_9));
		int rnd = MyRandom.Get();
		Log.I("QuestRestEventSomethingFall#MainCoroutine num=" + rnd);
		// The single draw is split into bands at 25, 50 and 75; the last branch covers every value
		// from 75 up.
		if (rnd < 25)
		{
			yield return PrintCharacterLog(set.GetName(), TextManager.Get(TextManager.KEY.QUEST_REST_MESSAGE_4));
		}
		else if (rnd < 50)
		{
			MyDatabase db = MyDatabase.Instance;
			DungeonMasterData data = db.GetDungeonMasterTable().SelectFromPrimaryKey(GetDungeonId());
			List<int> itemRanks = StatusUtil.ParseIdsTextToInt(data.dropItemRanks);
			List<int> itemLevels = StatusUtil.ParseIdsTextToInt(data.dropItemLevelRange);
			// When the level range has more than one entry, its last entry is dropped before an
			// item is picked.
			if (itemLevels.Count > 1)
			{
				itemLevels.RemoveAt(itemLevels.Count - 1);
			}
			int itemId;
			int itemLevel;
			GetItemIdAndLevels(itemRanks, itemLevels, 0, out itemId, out itemLevel);
			OnAddItem(itemId, itemLevel);
			ItemMasterData itemData = db.GetItemMasterTable().SelectFromPrimaryKey(itemId);
			StringBuilder sb = new StringBuilder();
			sb.Append(TextManager.Get(TextManager.KEY.QUEST_REST_SYSTEM_MESSAGE_2));
			sb.Append(TextManager.Get(db.GetTextMasterTable().SelectFromPrimaryKey(itemData.nameId).define));
			yield return PrintSystemLog(sb.ToString());
		}
		else if (rnd < 75)
		{
			yield return PrintCharacterLog(set.GetName(), TextManager.Get(TextManager.KEY.QUEST_REST_MESSAGE_10));
			info.AddDamagePer(10);
			yield return PrintSystemLog(TextManager.Get(TextManager.KEY.QUEST_REST_SYSTEM_MESSAGE_4));
		}
		else
		{
			yield return PrintCharacterLog(set.GetName(), TextManager.Get(TextManager.KEY.QUEST_REST_MESSAGE_11));
			// The dialog coroutine waits for a choice, which arrives through OnSelectCommand into
			// mCommandSelect; index 0 is the first option in this array.
			yield return ShowCommandDialog(0, TextManager.Get(TextManager.KEY.QUEST_REST_MESSAGE_11), new string[2]
			{
				TextManager.Get(TextManager.KEY.QUEST_REST_LISTITEM_2),
				TextManager.Get(TextManager.KEY.QUEST_REST_LISTITEM_1)
			}, 120);
			if (mCommandSelect == 0)
			{
				// Accepting gives experience but also raises raid risk.
				int exp = GetExp(151, 150);
				OnAddExp(exp);
				OnRaidRiskUp();
				StringBuilder sb = new StringBuilder();
				sb.Append(TextManager.Get(TextManager.KEY.QUEST_REST_SYSTEM_MESSAGE_3));
				sb.Append(exp);
				sb.Append(Define.LAVEL_EXP);
				yield return PrintSystemLog(sb.ToString());
			}
			else
			{
				yield return PrintCharacterLog(set.GetName(), TextManager.Get(TextManager.KEY.QUEST_REST_MESSAGE_12));
			}
		}
		// Every branch reaches this call, so the event always completes.
		OnFinishEvent(info);
	}

	protected override void OnSelectCommand(int tag, int index)
	{
		mCommandSelect = index;
	}
}
