/*
 * Decides once for the whole party whether a raid happens during the rest. It works on a list of
 * RestInfo and is started through its own StartCoroutine, not the single-character MainCoroutine
 * override. A raid logs a message, uses up one camp set if one is held, and applies a heal penalty
 * to every character. It then rolls a camp-trap success and, only if that fails, a panic. All
 * three flags are saved to UserData before OnFinishEvent(null).
 */
using MyLib;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//--------------------------
// 野党の襲撃チェック
//--------------------------
public class QuestRestEventJudgeOfRaid : AbstractQuestRestEvent
{
    private int mRaidPercent = 0;
    private int mKnowledgeOfCampLevel = 0;
    private int mDangerPerceiveLevel = 0;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public QuestRestEventJudgeOfRaid(int raidPercent, int knowledgeOfCampLevel, int dangerPerceiveLevel)
    {
        mRaidPercent = raidPercent;
        mKnowledgeOfCampLevel = knowledgeOfCampLevel;
        mDangerPerceiveLevel = dangerPerceiveLevel;
    }

    /// <summary>
    /// コルーチンの開始
    /// </summary>
    public void StartCoroutine(MonoBehaviour mono, List<RestInfo> infoList)
    {
        // This runs the list-based coroutine on the given MonoBehaviour. It is the entry point for
        // this event; the RestInfo override does nothing.
        mono.StartCoroutine(MainCoroutine(infoList));
    }

    private IEnumerator MainCoroutine(List<RestInfo> infoList)
    {
        // 野党襲撃判定
        int raidPercent = mRaidPercent - (25 * mKnowledgeOfCampLevel);
        Log.I("QuestRestEventJudgeOfRaid#MainCoroutine mRaidPercent=" + mRaidPercent + ", mKnowledgeOfCampLevel=" + mKnowledgeOfCampLevel + ", resultPercent=" + raidPercent);

        // The threshold is compared against MyRandom.Get(1000), a finer scale than the other rolls
        // here.
        bool isRaid = MyRandom.Get(1000) < raidPercent;
        bool isSuccessCampTrap = false;
        bool isPanic = false;
        if (isRaid)
        {
            // 成功
            yield return PrintSystemLog(TextManager.Get(TextManager.KEY.QUEST_REST_MESSAGE_41));

            // The default heal penalty applied to each character when a raid happens.
            int minusHealPer = -40;

            // キャンプ道具があるかチェック
            ItemCaptureTable itemCaptureTable = MyDatabase.Instance.GetItemCaptureTable();
            ItemCaptureData refineStoneCaptureData = itemCaptureTable.SelectFromItemIdAndLevelWhereNoEquip(Define.DB_SPECIAL_ITEM_ID_CAMP_SET, 1);
            // Only a held, unequipped level-1 camp set counts, and its count must be positive.
            if (refineStoneCaptureData != null && refineStoneCaptureData.num > 0)
            {
                // キャンプ道具があったら回復ペナルティ減らす
                minusHealPer = minusHealPer / 2;

                // 使ったのでキャンプ道具を処理
                refineStoneCaptureData.num--;
                // One camp set is used up. The row is updated while sets remain and deleted once
                // the count reaches zero.
                if (refineStoneCaptureData.num > 0)
                {
                    itemCaptureTable.Update(refineStoneCaptureData);
                }
                else
                {
                    itemCaptureTable.DeleteFromPrimaryKey(refineStoneCaptureData.id);
                    // After a row is deleted, the table's ids are reset.
                    itemCaptureTable.ResetAllIds();
                }
            }

            Log.I("QuestRestEventJudgeOfRaid minusHealPer=" + minusHealPer);

            // キャラ回復ペナルティ
            foreach (RestInfo info in infoList)
            {
                // The penalty is applied to every character in the list, not only one.
                info.AddHealPer(minusHealPer);
            }

            // キャンプトラップ判定
            isSuccessCampTrap = (MyRandom.Get() < 20 * mKnowledgeOfCampLevel);
            if (isSuccessCampTrap)
            {
                // 成功
                yield return PrintSystemLog(TextManager.Get(TextManager.KEY.QUEST_REST_MESSAGE_42));
            }
            else
            {
                // パニック判定
                isPanic = MyRandom.Get() < 40 - (5 * mDangerPerceiveLevel);
                if (isPanic)
                {
                    yield return PrintSystemLog(TextManager.Get(TextManager.KEY.QUEST_REST_MESSAGE_43));
                }
            }
        }
        else
        {
            // 失敗
            yield return PrintSystemLog(TextManager.Get(TextManager.KEY.QUEST_REST_MESSAGE_44));
        }

        Log.I("QuestRestEventJudgeOfRaid isRaid=" + isRaid + ", isSuccessCampTrap=" + isSuccessCampTrap + ", isPanic=" + isPanic);

        // The flags are saved so later battle code can read them. When there is no raid, all three
        // are stored as false.
        UserData.BattleIsRaid = isRaid;
        UserData.BattleIsSuccessCampTrap = isSuccessCampTrap;
        UserData.BattleIsPanic = isPanic;
        UserData.Save();

        // The result is for the whole party, so no single RestInfo is passed.
        OnFinishEvent(null);
    }

    protected override IEnumerator MainCoroutine(RestInfo info)
    {
        // Intentionally empty. This event runs through the list-based coroutine above.
        yield break;
    }

    /// <summary>
    /// コマンドが選択された時のコールバック　必要であれば各自で処理を記述
    /// </summary>
    protected override void OnSelectCommand(int tag, int index)
    {
    }
}
