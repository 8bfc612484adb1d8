/*
 * Tries to revive one character during a rest. It succeeds only when the resurrection level is
 * positive and a roll falls below 60. On success, the party row's dead flag is cleared and saved,
 * a heal scaled by the level is added, and a success line is logged. Otherwise a failure line is
 * logged. OnFinishEvent always runs.
 */
using MyLib;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//----------------------------
// 蘇生
//----------------------------
public class QuestRestEventResurrection : AbstractQuestRestEvent
{
    private int mResurrectionLevel = 0;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public QuestRestEventResurrection(int resurrectionLevel)
    {
        mResurrectionLevel = resurrectionLevel;
    }

    protected override IEnumerator MainCoroutine(RestInfo info)
    {
        StatusManagerBuildSet set = info.GetStatusManagerBuildSet();

        // 成功判定
        int per = 60;
        // A level of 0 or lower always fails, because the check stops before the roll is made.
        if (mResurrectionLevel > 0 && MyRandom.Get() < per)
        {
            // 成功

            // 死亡状態のクリア
            PartyCaptureTable table = MyDatabase.Instance.GetPartyCaptureTable();
            // The party row is found by the RestInfo id, and the change is written back with
            // Update so it persists.
            PartyCaptureData data = table.SelectFromPrimaryKey(info.GetId());
            data.deadFlg = false;
            table.Update(data);

            // 回復量
            int basePer = 50;
            // Each level above 1 adds 15 to the base heal of 50. For example, level 3 heals 50 +
            // 30 = 80.
            info.AddHealPer(basePer + ((mResurrectionLevel - 1) * 15));

            // ログ
            yield return PrintCharacterLog(set.GetName(), TextManager.Get(TextManager.KEY.QUEST_REST_MESSAGE_45));
        }
        else
        {
            // 失敗
            yield return PrintCharacterLog(set.GetName(), TextManager.Get(TextManager.KEY.QUEST_REST_MESSAGE_46));
        }

        OnFinishEvent(info);
    }

    /// <summary>
    /// コマンドが選択された時のコールバック　必要であれば各自で処理を記述
    /// </summary>
    protected override void OnSelectCommand(int tag, int index)
    {
    }
}
