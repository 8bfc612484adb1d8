/*
 * Runs the rest event where a character gets a good idea. One roll decides the outcome: failure,
 * normal experience, or a jackpot. The experience is added through OnAddExp and logged, and
 * OnFinishEvent always runs.
 */
using MyLib;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

//-----------------------------
// ナイスアイデア
//-----------------------------
public class QuestRestEventNiceIdea : AbstractQuestRestGetExpAndItems
{
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public QuestRestEventNiceIdea(int dungeonId) : base(dungeonId) { }

    protected override IEnumerator MainCoroutine(RestInfo info)
    {
        StatusManagerBuildSet set = info.GetStatusManagerBuildSet();

        yield return PrintCharacterLog(set.GetName(), TextManager.Get(TextManager.KEY.QUEST_REST_MESSAGE_5));

        // The same roll chooses both success and the size of the gain. Below 40 is a failure, 40
        // to 81 is normal, and 82 or more is the jackpot.
        int judge = MyRandom.Get();
        Log.I("QuestRestEventNiceIdea#MainCoroutine num=" + judge);
        if (judge < 40)
        {
            // 失敗
            yield return PrintCharacterLog(set.GetName(), TextManager.Get(TextManager.KEY.QUEST_REST_MESSAGE_6));
        }
        else
        {
            // 取得量の決定
            int exp;
            if (judge < 82)
            {
                // 通常
                exp = GetExp(81, 80);
                yield return PrintCharacterLog(set.GetName(), TextManager.Get(TextManager.KEY.QUEST_REST_MESSAGE_7));
            }
            else
            {
                // 大当たり
                exp = GetExp(81, 120);
                yield return PrintCharacterLog(set.GetName(), TextManager.Get(TextManager.KEY.QUEST_REST_MESSAGE_8));
            }

            OnAddExp(exp);

            StringBuilder sb = new StringBuilder();
            sb.Append(TextManager.Get(TextManager.KEY.QUEST_REST_SYSTEM_MESSAGE_3));
            sb.Append(exp);
            sb.Append(Define.LAVEL_EXP);
            yield return PrintSystemLog(sb.ToString());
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
