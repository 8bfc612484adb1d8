/*
 * Runs the rest event where the party meets someone. JudgeEvent picks one of six outcomes, and
 * MainCoroutine dispatches it to Event1 through Event6. The outcomes are a plain line, experience,
 * damage, an item, a bet for experience, and a wager of all held experience. The choice depends on
 * a hate point from the party's races, the dialogue and mysterious-luck levels, and the experience
 * already held. Events 5 and 6 show a dialog and read the index stored by OnSelectCommand. Every
 * path ends in OnFinishEvent.
 */
using MyLib;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

//-----------------------------------
// 誰かに出会う
//-----------------------------------
public class QuestRestEventMeetSomeone : AbstractQuestRestGetExpAndItems
{
    private int mDialogueLevel = 0;
    private int mMysteriousLuckLevel = 0;
    /// <summary>
    /// Race ids of the party, passed to Hate.GetPoint when the event is chosen.
    /// </summary>
    private List<int> mPartyRaceIdList = null;
    /// <summary>
    /// Index picked in the most recent dialog. It is shared by Event5 and Event6 and defaults to 0.
    /// </summary>
    private int mCommandSelect = 0;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public QuestRestEventMeetSomeone(int dungeonId, int itemKnowledgeLevel, int goodLuckLevel, int dialogueLevel, int mysteriousLuckLevel, List<int> partyRaceIdList)
        : base(dungeonId, itemKnowledgeLevel, goodLuckLevel)
    {
        mDialogueLevel = dialogueLevel;
        mMysteriousLuckLevel = mysteriousLuckLevel;
        mPartyRaceIdList = partyRaceIdList;
    }

    protected override IEnumerator MainCoroutine(RestInfo info)
    {
        Log.I("QuestRestEventMeetSomeone#MainCoroutine");

        StatusManagerBuildSet set = info.GetStatusManagerBuildSet();

        yield return PrintCharacterLog(set.GetName(), TextManager.Get(TextManager.KEY.QUEST_REST_MESSAGE_30));

        // Outcome 2 can only come from the interference roll in JudgeEvent, because
        // GetRamdomEventId never returns 2.
        switch (JudgeEvent())
        {
            case 0:
                {
                    // Event1 logs one line and changes nothing.
                    yield return Event1(set.GetName(), info);
                }
                break;
            case 1:
                {
                    yield return Event2(set.GetName(), info);
                }
                break;
            case 2:
                {
                    yield return Event3(set.GetName(), info);
                }
                break;
            case 3:
                {
                    yield return Event4(set.GetName(), info);
                }
                break;
            case 4:
                {
                    yield return Event5(set.GetName(), info);
                }
                break;
            case 5:
                {
                    yield return Event6(set.GetName(), info);
                }
                break;
        }

        OnFinishEvent(info);
    }

    /// <summary>
    /// イベントを判定する
    /// </summary>
    private int JudgeEvent()
    {
        int ret = 0;

        // ヘイトポイント計算
        int hatePoint = Hate.GetPoint(MyRandom.Get(7) + 1, mPartyRaceIdList);
        if (mDialogueLevel > 0)
        {
            // 対話が使える人がいたら減らす
            hatePoint -= 3;
        }

        // 明るい要因を管理
        int interferencePer = 20 + (3 * hatePoint);
        if (MyRandom.Get() < interferencePer)
        {
            // 明るい要因発生
            ret = 2;
        }
        else
        {
            // それ以外の場合
            int eventNum = 2 + mMysteriousLuckLevel;
            ret = GetRamdomEventId(eventNum);

            // レアイベントが決まった場合、所持経験値に応じて確率で別のイベントになる
            long raiseExp = 10000000L;
            // For held experience of at least 10,000,000 but below 50,000,000, a coin toss may
            // redraw the wager event. The redraw uses GetRamdomEventId(4), which covers the first
            // four mappings, where event 5 sits at roll 4.
            if (ret == 5 && UserData.GetHaveExp() >= raiseExp && UserData.GetHaveExp() < raiseExp * 5)
            {
                // 所持経験値に応じてレアイベントの変更を判定
                // 50%でイベント変更
                if (MyRandom.CoinToss()) { ret = GetRamdomEventId(4); }
            }
            else
            {
                // At 50,000,000 or more, up to three redraws run while the result is still 5. The
                // thresholds are 50, 100 and 200 million, so larger balances get more chances to
                // avoid the wager.
                if (ret == 5 && UserData.GetHaveExp() >= raiseExp * 5) { ret = GetRamdomEventId(eventNum); }
                if (ret == 5 && UserData.GetHaveExp() >= raiseExp * 10) { ret = GetRamdomEventId(eventNum); }
                if (ret == 5 && UserData.GetHaveExp() >= raiseExp * 20) { ret = GetRamdomEventId(eventNum); }
            }
        }

        Log.I("QuestRestEventMeetSomeone#JudgeEvent hatePoint=" + hatePoint + ", interferencePer=" + interferencePer + ", ret=" + ret);
        return ret;
    }

    /// <summary>
    /// イベントIDをランダムで取得
    /// </summary>
    private int GetRamdomEventId(int eventNum)
    {
        int ret = 0;
        // Maps the draw 0, 1, 2, 3, 4 to events 0, 1, 3, 4, 5, skipping 2. Any other value leaves
        // the result at 0.
        switch (MyRandom.Get(eventNum))
        {
            case 0:
                {
                    ret = 0;
                }
                break;
            case 1:
                {
                    ret = 1;
                }
                break;
            case 2:
                {
                    ret = 3;
                }
                break;
            case 3:
                {
                    ret = 4;
                }
                break;
            case 4:
                {
                    ret = 5;
                }
                break;
        }
        return ret;
    }

    //--------- イベントのメソッド ---------

    /// <summary>
    /// イベント1
    /// </summary>
    private IEnumerator Event1(string name, RestInfo info)
    {
        yield return PrintCharacterLog(name, TextManager.Get(TextManager.KEY.QUEST_REST_MESSAGE_31));
    }

    /// <summary>
    /// イベント2
    /// </summary>
    private IEnumerator Event2(string name, RestInfo info)
    {
        yield return PrintCharacterLog(name, TextManager.Get(TextManager.KEY.QUEST_REST_MESSAGE_32));

        // The experience gained is added through OnAddExp, and the same amount is shown in the
        // log.
        int exp = GetExp(81, 80);
        OnAddExp(exp);

        StringBuilder sb = new StringBuilder();
        sb.Append(TextManager.Get(TextManager.KEY.QUEST_REST_SYSTEM_MESSAGE_3));
        sb.Append(exp);
        sb.Append(Define.LAVEL_EXP);
        yield return PrintSystemLog(sb.ToString());
    }

    /// <summary>
    /// イベント3
    /// </summary>
    private IEnumerator Event3(string name, RestInfo info)
    {
        yield return PrintCharacterLog(name, TextManager.Get(TextManager.KEY.QUEST_REST_MESSAGE_33));

        // The damage added is MyRandom.Get(21) plus 20.
        int damagePer = MyRandom.Get(21) + 20;
        info.AddDamagePer(damagePer);

        yield return PrintSystemLog(TextManager.Get(TextManager.KEY.QUEST_REST_SYSTEM_MESSAGE_4));
    }

    /// <summary>
    /// イベント4
    /// </summary>
    private IEnumerator Event4(string name, RestInfo info)
    {
        yield return PrintCharacterLog(name, TextManager.Get(TextManager.KEY.QUEST_REST_MESSAGE_34));

        MyDatabase db = MyDatabase.Instance;

        // ドロップアイテム取得
        DungeonMasterData dungeonMasterData = db.GetDungeonMasterTable().SelectFromPrimaryKey(GetDungeonId());
        List<int> itemRanks = StatusUtil.ParseIdsTextToInt(dungeonMasterData.dropItemRanks);
        List<int> itemLevels = StatusUtil.ParseIdsTextToInt(dungeonMasterData.dropItemLevelRange);
        int includeRareFlg = 0;
        int includeRarePer = 5;
        // A roll below 5 lets the drop include rare items.
        if (MyRandom.Get() < includeRarePer) { includeRareFlg = 1; }
        int itemId;
        int itemLevel;
        GetItemIdAndLevels(itemRanks, itemLevels, includeRareFlg, out itemId, out itemLevel);
        OnAddItem(itemId, itemLevel);

        ItemMasterData d = db.GetItemMasterTable().SelectFromPrimaryKey(itemId);
        StringBuilder sb = new StringBuilder();
        sb.Append(TextManager.Get(TextManager.KEY.QUEST_REST_SYSTEM_MESSAGE_2));
        sb.Append(TextManager.Get(db.GetTextMasterTable().SelectFromPrimaryKey(d.nameId).define));
        yield return PrintSystemLog(sb.ToString());
    }

    /// <summary>
    /// イベント5
    /// </summary>
    private IEnumerator Event5(string name, RestInfo info)
    {
        yield return PrintCharacterLog(name, TextManager.Get(TextManager.KEY.QUEST_REST_MESSAGE_35));

        // 賭け事の選択開始
        yield return ShowCommandDialog(0, TextManager.Get(TextManager.KEY.QUEST_REST_MESSAGE_35),
            new string[] { TextManager.Get(TextManager.KEY.QUEST_REST_LISTITEM_3), TextManager.Get(TextManager.KEY.QUEST_REST_LISTITEM_1) },
            120);
        if (mCommandSelect == 0)
        {
            // No0なら参加
            OnRaidRiskUp();

            if (MyRandom.CoinToss())
            {
                // 50%で勝ち
                yield return PrintCharacterLog(name, TextManager.Get(TextManager.KEY.QUEST_REST_MESSAGE_38));

                // A win gives GetExp(151, 150), larger than the GetExp(81, 80) used in Event2.
                int exp = GetExp(151, 150);
                OnAddExp(exp);

                StringBuilder sb = new StringBuilder();
                sb.Append(TextManager.Get(TextManager.KEY.QUEST_REST_SYSTEM_MESSAGE_3));
                sb.Append(exp);
                sb.Append(Define.LAVEL_EXP);
                yield return PrintSystemLog(sb.ToString());
            }
            else
            {
                // それ以外で負け
                yield return PrintCharacterLog(name, TextManager.Get(TextManager.KEY.QUEST_REST_MESSAGE_37));
            }
        }
        else
        {
            // それ以外なら参加しない
            yield return PrintCharacterLog(name, TextManager.Get(TextManager.KEY.QUEST_REST_MESSAGE_37));
        }
    }

    /// <summary>
    /// イベント6
    /// </summary>
    private IEnumerator Event6(string name, RestInfo info)
    {
        yield return PrintCharacterLog(name, TextManager.Get(TextManager.KEY.QUEST_REST_MESSAGE_36));

        // 所持経験値を賭ける
        yield return ShowCommandDialog(0, TextManager.Get(TextManager.KEY.QUEST_REST_MESSAGE_36),
            new string[] { TextManager.Get(TextManager.KEY.QUEST_REST_LISTITEM_7), TextManager.Get(TextManager.KEY.QUEST_REST_LISTITEM_1) },
            196);
        if (mCommandSelect == 0)
        {
            // No0なら賭ける
            long beforeHaveExp = UserData.GetHaveExp();
            long afterHaveExp = beforeHaveExp;

            if (MyRandom.CoinToss())
            {
                // 50%で2倍
                yield return PrintCharacterLog(name, TextManager.Get(TextManager.KEY.QUEST_REST_MESSAGE_39));

                // Doubling can overflow a long and wrap to a negative value. The check clamps such
                // a result to long.MaxValue. For example, 5 becomes 10, while a value past half of
                // the maximum is clamped.
                afterHaveExp *= 2;
                if (afterHaveExp < 0)
                {
                    // オーバーフロー対策
                    afterHaveExp = long.MaxValue;
                }
            }
            else
            {
                // それ以外で0
                yield return PrintCharacterLog(name, TextManager.Get(TextManager.KEY.QUEST_REST_MESSAGE_40));
                // A loss sets held experience to exactly 0.
                afterHaveExp = 0;
            }

            // The new total replaces held experience and is saved at once, so the wager result
            // stays even if the event is interrupted afterward.
            UserData.SetExp(afterHaveExp);
            UserData.Save();

            StringBuilder sb = new StringBuilder();
            sb.Append(TextManager.Get(TextManager.KEY.QUEST_REST_SYSTEM_MESSAGE_5));
            // The log shows the values before and after as "before → after".
            sb.Append(beforeHaveExp);
            sb.Append(" → ");
            sb.Append(afterHaveExp);
            yield return PrintSystemLog(sb.ToString());
        }
        else
        {
            // それ以外なら賭けない
            yield return PrintCharacterLog(name, TextManager.Get(TextManager.KEY.QUEST_REST_MESSAGE_31));
        }
    }

    /// <summary>
    /// コマンドが選択された時のコールバック　必要であれば各自で処理を記述
    /// </summary>
    protected override void OnSelectCommand(int tag, int index)
    {
        mCommandSelect = index;
    }
}
