/*
 * Runs the default rest event. It logs one line, and a roll below 10 gives the character a food
 * effect from battle-effect row 46. The effect's turn count is set to 4, the effect is added to
 * the RestInfo, and its state name is logged. OnFinishEvent always ends the run.
 */
using MyLib;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

//----------------------------------
// 通常イベント
//----------------------------------
public class QuestRestEventNormal : AbstractQuestRestEvent
{
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public QuestRestEventNormal() { }

    protected override IEnumerator MainCoroutine(RestInfo info)
    {
        Log.I("QuestRestEventNormal#MainCoroutine");

        StatusManagerBuildSet set = info.GetStatusManagerBuildSet();

        // 獲得演出
        yield return PrintCharacterLog(set.GetName(), TextManager.Get(TextManager.KEY.QUEST_REST_MESSAGE_1));

        // 入手判定
        if (MyRandom.Get() < 10)
        {
            MyDatabase db = MyDatabase.Instance;

            // 食料入手
            BattleEffectMasterData d = db.GetBattleEffectMasterTable().SelectFromPrimaryKey(46);
            // The turn count is written to the row object fetched from the master table before it
            // is passed to AddEffect.
            d.effectTrun = 4;

            // 効果付与
            info.AddEffect(d);

            // ログ
            yield return PrintCharacterLog(set.GetName(), TextManager.Get(TextManager.KEY.QUEST_REST_MESSAGE_2));
            StringBuilder sb = new StringBuilder();
            sb.Append(TextManager.Get(TextManager.KEY.QUEST_REST_SYSTEM_MESSAGE_1));
            // The name is resolved by looking up the effect's addStateId, then that row's nameId,
            // then the text define key.
            sb.Append(TextManager.Get(db.GetTextMasterTable().SelectFromPrimaryKey(db.GetAddStateMasterTable().SelectFromPrimaryKey(d.addStateId).nameId).define));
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
