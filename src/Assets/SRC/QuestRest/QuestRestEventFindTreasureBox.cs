/*
 * Runs the rest event where a character finds a treasure box. A lock roll comes first; an unlocked
 * box gives its item at once. A locked box needs a lock-break or unlock skill, offered as the
 * first option of a dialog. The trap is rolled before the attempt, and a successful unlock cancels
 * it, while a successful lock break does not. Both isGetItem and the stored selection decide
 * whether JudgeGetItemAndPrintSystemLog grants a reward. OnFinishEvent always ends the run.
 */
using MyLib;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

//--------------------------------
// 宝箱発見　→　ドロップアイテム
//--------------------------------
public class QuestRestEventFindTreasureBox : AbstractQuestRestGetItemWithTrap
{
    /// <summary>
    /// Lock-break skill level. The constructor forces it to 0 whenever an unlock level is present,
    /// so the two skills are never both used.
    /// </summary>
    private int mLockBreakLevel = 0;
    private int mUnlockLevel = 0;
    /// <summary>
    /// Index picked in the dialog, written by OnSelectCommand. It defaults to 0.
    /// </summary>
    private int mCommandSelect = 0;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public QuestRestEventFindTreasureBox(int dungeonId, int itemKnowledgeLevel, int goodLuckLevel, int dangerPerceiveLevel, int lockBreakLevel, int unlockLevel)
        : base(dungeonId, itemKnowledgeLevel, goodLuckLevel, dangerPerceiveLevel)
    {
        // When unlockLevel is positive, unlocking takes priority and the lock-break level is
        // dropped. For example, levels (3, 2) leave only unlock level 2 in effect.
        mUnlockLevel = unlockLevel;

        if (unlockLevel > 0)
        {
            mLockBreakLevel = 0;
        }
        else
        {
            mLockBreakLevel = lockBreakLevel;
        }
    }

    protected override IEnumerator MainCoroutine(RestInfo info)
    {
        StatusManagerBuildSet set = info.GetStatusManagerBuildSet();

        yield return PrintCharacterLog(set.GetName(), TextManager.Get(TextManager.KEY.QUEST_REST_MESSAGE_18));

        // Stays false on the cancel path, on a failed attempt, and when the character has no
        // skill. In each of those cases no item is given.
        bool isGetItem = false;

        // 安全装置判定
        if (JudgeLock())
        {
            // With neither skill level set, no dialog is shown and the event just logs that
            // nothing can be done.
            if (mLockBreakLevel == 0 && mUnlockLevel == 0)
            {
                // ロック解除能力なしの場合は何もできない
                yield return PrintCharacterLog(set.GetName(), TextManager.Get(TextManager.KEY.QUEST_REST_MESSAGE_24));
            }
            else
            {
                TextManager.KEY commandKey;
                // The command text depends on which skill is set. Lock break takes the first key;
                // otherwise the unlock key is used.
                if (mLockBreakLevel > 0)
                {
                    commandKey = TextManager.KEY.QUEST_REST_LISTITEM_5;
                }
                else
                {
                    commandKey = TextManager.KEY.QUEST_REST_LISTITEM_6;
                }

                yield return ShowCommandDialog(0, TextManager.Get(TextManager.KEY.QUEST_REST_MESSAGE_18),
                    new string[] { TextManager.Get(commandKey), TextManager.Get(TextManager.KEY.QUEST_REST_LISTITEM_1) },
                    120);

                // Option 0 is the skill attempt. Choosing the cancel option skips both the attempt
                // and the trap.
                if (mCommandSelect == 0)
                {
                    // コマンドに関する判定

                    // トラップ判定
                    bool isTrap = JudgeTrap();

                    TextManager.KEY unlockResult;
                    if (mLockBreakLevel > 0)
                    {
                        // 鍵開け
                        if (JudgeLockBreak())
                        {
                            // 鍵開け成功
                            isGetItem = true;
                            // A successful lock break grants the item, but the trap rolled earlier
                            // still fires.
                            unlockResult = TextManager.KEY.QUEST_REST_MESSAGE_20;
                        }
                        else
                        {
                            // 鍵開け失敗
                            unlockResult = TextManager.KEY.QUEST_REST_MESSAGE_21;
                        }
                    }
                    else
                    {
                        // 解除
                        if (JudgeUnlock())
                        {
                            // 解除成功
                            isGetItem = true;
                            // 問答無用でトラップなし
                            isTrap = false;
                            // A successful unlock both grants the item and cancels the trap, so
                            // the dodge and penalty never run.
                            unlockResult = TextManager.KEY.QUEST_REST_MESSAGE_22;
                        }
                        else
                        {
                            // 解除失敗
                            unlockResult = TextManager.KEY.QUEST_REST_MESSAGE_23;
                        }
                    }
                    // The attempt result is always logged before any trap messages.
                    yield return PrintCharacterLog(set.GetName(), TextManager.Get(unlockResult));

                    // トラップ発動判定
                    if (isTrap)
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
                            // The trap penalty still applies even if the lock break succeeded, so
                            // a character can get both the item and the penalty.
                            yield return AddTrapAndPrintSystemLog(info);
                        }
                    }
                }
            }
        }
        else
        {
            // An unlocked box gives its reward at once, with no dialog and no trap roll.
            isGetItem = true;
        }

        // The reward roll happens only after the lock, dialog and trap steps, so trap messages
        // come before the item message.
        if (isGetItem)
        {
            // 鍵開けまたは解除に成功したらアイテムGET

            // 宝箱の判定
            yield return JudgeGetItemAndPrintSystemLog();
        }

        OnFinishEvent(info);
    }

    /// <summary>
    /// コマンドが選択された時のコールバック　必要であれば各自で処理を記述
    /// </summary>
    protected override void OnSelectCommand(int tag, int index)
    {
        mCommandSelect = index;
    }

    /// <summary>
    /// 安全装置の判定
    /// </summary>
    private bool JudgeLock()
    {
        // A fixed threshold of 50 decides whether the box is locked.
        return (MyRandom.Get() < 50);
    }

    /// <summary>
    /// 鍵開けの判定
    /// </summary>
    private bool JudgeLockBreak()
    {
        // Each lock-break level adds 6 to the base of 30. For example, level 3 gives 30 + 18 = 48.
        int per = 30 + (6 * mLockBreakLevel);
        return (MyRandom.Get() < per);
    }

    /// <summary>
    /// 解除の判定
    /// </summary>
    private bool JudgeUnlock()
    {
        // Unlocking starts higher than lock breaking. Each level adds 6 to the base of 55, so
        // level 3 gives 55 + 18 = 73.
        int per = 55 + (6 * mUnlockLevel);
        return (MyRandom.Get() < per);
    }

    /// <summary>
    /// トラップの判定
    /// </summary>
    protected override bool JudgeTrap()
    {
        // The trap threshold is 40, higher than the 30 used for stairs.
        return (MyRandom.Get() < 40);
    }

    /// <summary>
    /// 危険察知の判定
    /// </summary>
    protected override bool JudgeAvoid()
    {
        // Each danger-perception level adds 6 to the base of 50. For example, level 1 gives 56.
        int per = 50 + (6 * GetDangerPerceiveLevel());
        return (MyRandom.Get() < per);
    }

    /// <summary>
    /// 宝箱の判定
    /// </summary>
    private IEnumerator JudgeGetItemAndPrintSystemLog()
    {
        MyDatabase db = MyDatabase.Instance;

        // 精錬石
        int refineStonePer = 10;
        // 抽選カード
        int lotteryCardPer = refineStonePer + 5;

        // A value below 10 gives a refine stone, 10 to 14 gives a lottery card, and anything
        // higher gives a dungeon drop. The special-item windows are wider than the stairs event's.
        int r = MyRandom.Get();
        int itemId;
        int itemLevel;
        if (r < refineStonePer)
        {
            // 精錬石
            itemId = Define.DB_SPECIAL_ITEM_ID_REFINE_STONE;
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
            int includeRarePer = 10;
            // A second roll below 10 lets the drop include rare items. This is a higher threshold
            // than the stairs event's 1.
            if (MyRandom.Get() < includeRarePer) { includeRareFlg = 1; }

            // ドロップアイテム取得
            DungeonMasterData dungeonMasterData = db.GetDungeonMasterTable().SelectFromPrimaryKey(GetDungeonId());
            List<int> itemRanks = StatusUtil.ParseIdsTextToInt(dungeonMasterData.dropItemRanks);
            List<int> itemLevels = StatusUtil.ParseIdsTextToInt(dungeonMasterData.dropItemLevelRange);
            GetItemIdAndLevels(itemRanks, itemLevels, includeRareFlg, out itemId, out itemLevel);
        }
        // The item is granted first, and then its name is looked up for the log line.
        OnAddItem(itemId, itemLevel);

        ItemMasterData d = db.GetItemMasterTable().SelectFromPrimaryKey(itemId);
        StringBuilder sb = new StringBuilder();
        sb.Append(TextManager.Get(TextManager.KEY.QUEST_REST_SYSTEM_MESSAGE_2));
        sb.Append(TextManager.Get(db.GetTextMasterTable().SelectFromPrimaryKey(d.nameId).define));
        yield return PrintSystemLog(sb.ToString());
    }
}
