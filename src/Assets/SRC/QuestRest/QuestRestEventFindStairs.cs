/*
 * Runs the rest event where a character finds stairs. It prints a line, then shows a two-option
 * dialog. MainCoroutine reads the index that OnSelectCommand stored. The first option rolls a
 * trap, a dodge and an item search in that order; any other choice gives nothing. Each roll
 * compares MyRandom.Get() against a threshold from JudgeTrap, JudgeAvoid or JudgeFindItem.
 * JudgeGetItemAndPrintSystemLog picks the reward, adds it with OnAddItem and prints its name.
 * Every path ends in OnFinishEvent.
 */
using MyLib;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

//----------------------------------
// 階段を発見　→　ドロップアイテム
//----------------------------------
public class QuestRestEventFindStairs : AbstractQuestRestGetItemWithTrap
{
    /// <summary>
    /// Index of the option picked in the dialog, written by OnSelectCommand. It starts at 0, so if
    /// no selection is stored, the search branch runs. It is never reset, so a reused instance
    /// keeps the last choice.
    /// </summary>
    private int mCommandSelect = 0;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public QuestRestEventFindStairs(int dungeonId, int itemKnowledgeLevel, int goodLuckLevel, int dangerPerceiveLevel)
        : base(dungeonId, itemKnowledgeLevel, goodLuckLevel, dangerPerceiveLevel) { }

    protected override IEnumerator MainCoroutine(RestInfo info)
    {
        StatusManagerBuildSet set = info.GetStatusManagerBuildSet();

        yield return PrintCharacterLog(set.GetName(), TextManager.Get(TextManager.KEY.QUEST_REST_MESSAGE_13));

        // Option 0 is the search command and option 1 is the cancel item. The check below depends
        // on this order.
        yield return ShowCommandDialog(0, TextManager.Get(TextManager.KEY.QUEST_REST_MESSAGE_13),
            new string[] { TextManager.Get(TextManager.KEY.QUEST_REST_LISTITEM_4), TextManager.Get(TextManager.KEY.QUEST_REST_LISTITEM_1) },
            120);

        // The search runs on every path inside this branch. A trap, dodged or not, does not stop
        // the item roll that follows.
        if (mCommandSelect == 0)
        {
            // トラップ判定
            if (JudgeTrap())
            {
                // トラップ発動
                yield return PrintCharacterLog(set.GetName(), TextManager.Get(TextManager.KEY.QUEST_REST_MESSAGE_14));

                // 回避判定
                if (JudgeAvoid())
                {
                    // 回避成功
                    yield return PrintCharacterLog(set.GetName(), TextManager.Get(TextManager.KEY.QUEST_REST_MESSAGE_15));
                }
                else
                {
                    // 回避失敗
                    yield return PrintCharacterLog(set.GetName(), TextManager.Get(TextManager.KEY.QUEST_REST_MESSAGE_16));
                    // The trap penalty is applied to this character's RestInfo only when the dodge
                    // roll fails.
                    yield return AddTrapAndPrintSystemLog(info);
                }
            }

            // アイテム発見判定
            if (JudgeFindItem())
            {
                // 成功
                yield return PrintCharacterLog(set.GetName(), TextManager.Get(TextManager.KEY.QUEST_REST_MESSAGE_3));
                // The reward is rolled only after the find roll succeeds. A failed find prints a
                // message and gives no item.
                yield return JudgeGetItemAndPrintSystemLog();
            }
            else
            {
                // 失敗
                yield return PrintCharacterLog(set.GetName(), TextManager.Get(TextManager.KEY.QUEST_REST_MESSAGE_17));
            }
        }

        // Reached after both the cancel path and the search path, so the event always finishes
        // exactly once.
        OnFinishEvent(info);
    }

    /// <summary>
    /// コマンドが選択された時のコールバック　必要であれば各自で処理を記述
    /// </summary>
    protected override void OnSelectCommand(int tag, int index)
    {
        // Only the index is kept. The tag is ignored because this event shows one dialog, with tag
        // 0.
        mCommandSelect = index;
    }

    /// <summary>
    /// トラップの判定
    /// </summary>
    protected override bool JudgeTrap()
    {
        // A fixed threshold of 30 that does not depend on any skill level.
        return (MyRandom.Get() < 30);
    }

    /// <summary>
    /// 危険察知の判定
    /// </summary>
    protected override bool JudgeAvoid()
    {
        // Each danger-perception level adds 6 to the base of 50. For example, level 2 gives 50 +
        // 12 = 62.
        int per = 50 + (6 * GetDangerPerceiveLevel());
        return (MyRandom.Get() < per);
    }

    /// <summary>
    /// アイテム発見の判定
    /// </summary>
    private bool JudgeFindItem()
    {
        // Each good-luck level adds 5 to the base of 60. For example, level 3 gives 60 + 15 = 75.
        int per = 60 + (5 * GetGoodLuckLevel());
        return (MyRandom.Get() < per);
    }

    /// <summary>
    /// アイテム取得の判定
    /// </summary>
    private IEnumerator JudgeGetItemAndPrintSystemLog()
    {
        MyDatabase db = MyDatabase.Instance;

        // 精錬石
        int refineStonePer = 5;
        // 抽選カード
        int lotteryCardPer = refineStonePer + 5;

        // One roll chooses the bucket. A value below 5 gives a refine stone, 5 to 9 gives a
        // lottery card, and anything higher gives a dungeon drop.
        int r = MyRandom.Get();
        int itemId;
        int itemLevel;
        if (r < refineStonePer)
        {
            // 精錬石
            itemId = Define.DB_SPECIAL_ITEM_ID_REFINE_STONE;
            // Both special items are always granted at level 1.
            itemLevel = 1;
        }
        else if (r < lotteryCardPer)
        {
            // 抽選カード
            itemId = Define.DB_SPECIAL_ITEM_ID_LOTTERY_CARD;
            itemLevel = 1;
        }
        else
        {
            int includeRareFlg = 0;
            int includeRarePer = 1;
            // A second, separate roll below 1 lets the dungeon drop include rare items.
            if (MyRandom.Get() < includeRarePer) { includeRareFlg = 1; }

            // ドロップアイテム取得
            DungeonMasterData dungeonMasterData = db.GetDungeonMasterTable().SelectFromPrimaryKey(GetDungeonId());
            // The dungeon row's text fields are parsed into rank and level-range lists, which
            // GetItemIdAndLevels uses to choose the drop.
            List<int> itemRanks = StatusUtil.ParseIdsTextToInt(dungeonMasterData.dropItemRanks);
            List<int> itemLevels = StatusUtil.ParseIdsTextToInt(dungeonMasterData.dropItemLevelRange);
            GetItemIdAndLevels(itemRanks, itemLevels, includeRareFlg, out itemId, out itemLevel);
        }
        // The item is granted before its name is looked up, so the log line always describes an
        // item already added.
        OnAddItem(itemId, itemLevel);

        ItemMasterData d = db.GetItemMasterTable().SelectFromPrimaryKey(itemId);
        StringBuilder sb = new StringBuilder();
        sb.Append(TextManager.Get(TextManager.KEY.QUEST_REST_SYSTEM_MESSAGE_2));
        // The display name is found through the item's nameId in the text master table, and its
        // define key is resolved by TextManager.
        sb.Append(TextManager.Get(db.GetTextMasterTable().SelectFromPrimaryKey(d.nameId).define));

        yield return PrintSystemLog(sb.ToString());
    }
}
