/*
 * Runs the rest event where an item may drop. After a character line it compares MyRandom against
 * 40 + 8 × good luck level. On success it adds one item from the dungeon's drop ranks and logs its
 * name; otherwise it prints a miss line. OnFinishEvent runs on both paths.
 */
using System.Collections;
using MyLib;

/**
 * 休憩イベント1「アイテム落下」.
 */
public class QuestRestEventDropItem : AbstractQuestRestGetExpAndItems
{

  public QuestRestEventDropItem(int dungeonId, int itemKnowledgeLevel, int goodLuckLevel) : base(dungeonId, itemKnowledgeLevel, goodLuckLevel)
  {
  }

  protected override IEnumerator MainCoroutine(RestInfo info)
  {
    var set = info.GetStatusManagerBuildSet();
    yield return PrintCharacterLog(set.GetName(), TextManager.Get(TextManager.KEY.QUEST_REST_MESSAGE_3));

    // 入手判定.
    int per = 40 + 8 * GetGoodLuckLevel();
    Log.I("QuestRestEventDropItem#MainCoroutine per=" + per);

    // For example, good luck level 2 gives per 56, so the drop needs MyRandom.Get() below 56.
    if (MyRandom.Get() < per)
    {
      var db = MyDatabase.Instance;

      // アイテム入手.
      DungeonMasterData dungeonMasterData = db.GetDungeonMasterTable().SelectFromPrimaryKey(GetDungeonId());
      var itemRanks = StatusUtil.ParseIdsTextToInt(dungeonMasterData.dropItemRanks);
      var itemLevels = new System.Collections.Generic.List<int>();
      itemLevels.Add(1);	// 落下はレベル１のみドロップする仕様.
      int itemId, itemLevel;
      // The level list holds only 1 and the rare flag is 0 here, unlike the treasure-room roll,
      // which can pass 1.
      GetItemIdAndLevels(itemRanks, itemLevels, 0, out itemId, out itemLevel);
      OnAddItem(itemId, itemLevel);

      var itemMaster = db.GetItemMasterTable().SelectFromPrimaryKey(itemId);
      var sb = new System.Text.StringBuilder();
      sb.Append(TextManager.Get(TextManager.KEY.QUEST_REST_SYSTEM_MESSAGE_2));
      sb.Append(TextManager.Get(db.GetTextMasterTable().SelectFromPrimaryKey(itemMaster.nameId).define));
      yield return PrintSystemLog(sb.ToString());
    }
    else
    {
      yield return PrintCharacterLog(set.GetName(), TextManager.Get(TextManager.KEY.QUEST_REST_MESSAGE_4));
    }

    //アニメーション終了に伴うステップ移動通知.
    OnFinishEvent(info);
  }

  protected override void OnSelectCommand(int tag, int index)
  {
  }
}
