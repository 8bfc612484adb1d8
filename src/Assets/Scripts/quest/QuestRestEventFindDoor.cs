/*
 * Runs the rest event where a door is found. JudgeLock decides whether the door is locked, and an
 * unlocked door opens at once. A locked door can be tried only when there is an unlock or
 * lock-break level, through a two-choice command whose index OnSelectCommand stores. Breaking or
 * unlocking opens the door on success. A trap rolled beforehand is cancelled only by a successful
 * unlock; otherwise it fires unless avoided. An opened door may lead to a treasure room that
 * grants three to six items before OnFinishEvent ends the event.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MyLib;

/**
 * 休憩イベント７「独り占めの扉」.
 */
public class QuestRestEventFindDoor : AbstractQuestRestGetItemWithTrap
{

  private int mLockBreakLevel;
  private int mUnlockLevel;
  /// <summary>
  /// Index of the command chosen in the dialog. OnSelectCommand writes it and the code reads it
  /// after ShowCommandDialog returns; 0 is the first choice.
  /// </summary>
  private int mCommandSelect;

  public QuestRestEventFindDoor(int dungeonId, int itemKnowledgeLevel, int goodLuckLevel, int dangerPerceiveLevel, int lockBreakLevel, int unlockLevel)
      : base(dungeonId, itemKnowledgeLevel, goodLuckLevel, dangerPerceiveLevel)
  {
    mUnlockLevel = unlockLevel;
    // A positive unlock level wins and lock break is zeroed, so only the unlock choice is offered;
    // for example, lock break 3 with unlock 2 uses unlock 2 only.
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
    var set = info.GetStatusManagerBuildSet();
    yield return PrintCharacterLog(set.GetName(), TextManager.Get(TextManager.KEY.QUEST_REST_MESSAGE_25));

    bool isOpenDoor = false;
    if (JudgeLock())
    {
      // With neither level the door stays shut and nothing else is rolled.
      if (mLockBreakLevel == 0 && mUnlockLevel == 0)
      {
        yield return PrintCharacterLog(set.GetName(), TextManager.Get(TextManager.KEY.QUEST_REST_MESSAGE_24));
      }
      else
      {
        // コマンド表示.
        TextManager.KEY commandKey;
        // The first choice is break when lock break is positive, otherwise unlock. The constructor
        // keeps at most one of the two levels nonzero.
        if (mLockBreakLevel > 0)
        {
          commandKey = TextManager.KEY.QUEST_REST_LISTITEM_5;
        }
        else
        {
          commandKey = TextManager.KEY.QUEST_REST_LISTITEM_6;
        }
        yield return ShowCommandDialog(0, TextManager.Get(TextManager.KEY.QUEST_REST_MESSAGE_18), new string[] {
                    TextManager.Get(commandKey),
                    TextManager.Get(TextManager.KEY.QUEST_REST_LISTITEM_1)
                }, 120);

        // Any index other than 0 skips the attempt and leaves the door closed.
        if (mCommandSelect == 0)
        {
          // The trap is rolled before the attempt, so it can fire when breaking succeeds or when
          // either attempt fails.
          bool isTrap = JudgeTrap();
          TextManager.KEY unlockResult;
          if (mLockBreakLevel > 0)
          {
            // ⑥壊し判定（成功で扉開く、失敗で終了）.
            if (JudgeLockBreak())
            {
              // 結果表示【成功】.
              isOpenDoor = true;
              unlockResult = TextManager.KEY.QUEST_REST_MESSAGE_20;
            }
            else
            {
              // 結果表示【失敗】.
              unlockResult = TextManager.KEY.QUEST_REST_MESSAGE_27;
            }
          }
          else
          {
            // ⑦回避判定（成功で扉開く、失敗で終了）.
            if (JudgeUnlock())
            {
              // 結果表示【成功】.
              isOpenDoor = true;
              // Only a successful unlock disarms the trap.
              isTrap = false;
              unlockResult = TextManager.KEY.QUEST_REST_MESSAGE_22;
            }
            else
            {
              // 結果表示【失敗】.
              unlockResult = TextManager.KEY.QUEST_REST_MESSAGE_23;
            }
          }

          // 結果表示.
          yield return PrintCharacterLog(set.GetName(), TextManager.Get(unlockResult));

          if (isTrap)
          {
            yield return PrintCharacterLog(set.GetName(), TextManager.Get(TextManager.KEY.QUEST_REST_MESSAGE_14));

            // ⑧回避判定（成功でトラップ回避、失敗でトラップ発動）.
            if (JudgeAvoid())
            {
              // [結果表示【トラップ回避成功】]
              yield return PrintCharacterLog(set.GetName(), TextManager.Get(TextManager.KEY.QUEST_REST_MESSAGE_15));
            }
            else
            {
              // [結果表示【トラップ回避失敗】]
              yield return PrintCharacterLog(set.GetName(), TextManager.Get(TextManager.KEY.QUEST_REST_MESSAGE_16));

              yield return AddTrapAndPrintSystemLog(info);	// 共通
            }
          }
        }
      }
    }
    else
    {
      isOpenDoor = true;
    }

    if (isOpenDoor)
    {
      // ①宝部屋判定（成功／失敗）.
      if (JudgeTreasureRoom())
      {
        // [結果表示【宝部屋に入った】]
        yield return PrintCharacterLog(set.GetName(), TextManager.Get(TextManager.KEY.QUEST_REST_MESSAGE_28));
        int itemNum = JudgeItemNum();
        for (int i = 0; i < itemNum; i++)
        {
          yield return JudgeGetItemAndPrintSystemLog();
        }
      }
      else
      {
        // [結果表示【スカ】]
        yield return PrintCharacterLog(set.GetName(), TextManager.Get(TextManager.KEY.QUEST_REST_MESSAGE_29));
      }
    }

    OnFinishEvent(info);
  }

  protected override void OnSelectCommand(int tag, int index)
  {
    mCommandSelect = index;
  }

  private bool JudgeLock()
  {
    // ⑤鍵がかかってるかの判定.
    return MyRandom.Get() < 50;
  }

  private bool JudgeLockBreak()
  {
    // ⑥壊し判定（成功で扉開く、失敗で終了）.
    int per = 30 + 6 * mLockBreakLevel;
    // For example, lock break level 3 gives per 48, while unlock level 3 below gives 73.
    return MyRandom.Get() < per;
  }

  private bool JudgeUnlock()
  {
    // ⑦回避判定（成功で扉開く、失敗で終了）.
    int per = 55 + 6 * mUnlockLevel;
    return MyRandom.Get() < per;
  }

  private bool JudgeTreasureRoom()
  {
    // ①宝部屋判定（成功／失敗）
    int per = 60 + 5 * GetGoodLuckLevel();
    return MyRandom.Get() < per;
  }

  private int JudgeItemNum()
  {
    // Starts at 3, and each of up to three rolls under 30 adds one, stopping at the first miss, so
    // the result is 3 to 6.
    int itemNum = 3;
    for (int i = 0; i < 3; i++)
    {
      if (MyRandom.Get() < 30)
      {
        itemNum++;
      }
      else
      {
        break;
      }
    }
    return itemNum;
  }

  protected override bool JudgeTrap()
  {
    // ③判定・・・４０％.
    return MyRandom.Get() < 40;
  }

  protected override bool JudgeAvoid()
  {
    // ④判定.
    int per = 50 + 6 * GetDangerPerceiveLevel();
    // For example, danger perceive level 2 gives per 62.
    return MyRandom.Get() < per;
  }

  private IEnumerator JudgeGetItemAndPrintSystemLog()
  {
    var db = MyDatabase.Instance;

    // The roll num splits into bands: below 8 gives a refine stone, 8 to 14 a lottery card, and 15
    // or more a dungeon drop. Both special items are level 1.
    int refineStonePer = 8;
    int lotteryCardPer = refineStonePer + 7;

    int num = MyRandom.Get();
    int itemId, itemLevel;
    if (num < refineStonePer)
    {
      itemId = Define.DB_SPECIAL_ITEM_ID_REFINE_STONE;
      itemLevel = 1;
    }
    else if (num < lotteryCardPer)
    {
      itemId = Define.DB_SPECIAL_ITEM_ID_LOTTERY_CARD;
      itemLevel = 1;
    }
    else
    {
      int includeRareFlg = 0;
      int includeRarePer = 8;
      // A separate roll under 8 sets the rare flag passed to GetItemIdAndLevels. Unlike in the
      // drop event, levels come from the dungeon's dropItemLevelRange.
      if (MyRandom.Get() < includeRarePer)
      {
        includeRareFlg = 1;
      }

      // ランク・レベルに従ってアイテムを獲得.
      DungeonMasterData dungeonMasterData = db.GetDungeonMasterTable().SelectFromPrimaryKey(GetDungeonId());
      var itemRanks = StatusUtil.ParseIdsTextToInt(dungeonMasterData.dropItemRanks);
      var itemLevels = StatusUtil.ParseIdsTextToInt(dungeonMasterData.dropItemLevelRange);
      GetItemIdAndLevels(itemRanks, itemLevels, includeRareFlg, out itemId, out itemLevel);
    }

    // アイテム入手.
    OnAddItem(itemId, itemLevel);

    var itemMaster = db.GetItemMasterTable().SelectFromPrimaryKey(itemId);
    var sb = new System.Text.StringBuilder();
    sb.Append(TextManager.Get(TextManager.KEY.QUEST_REST_SYSTEM_MESSAGE_2));
    sb.Append(TextManager.Get(db.GetTextMasterTable().SelectFromPrimaryKey(itemMaster.nameId).define));
    yield return PrintSystemLog(sb.ToString());
  }
}
