/*
 * Adds a trap outcome to rest events that gather items. Subclasses decide whether a trap fires and
 * whether it is avoided, and AddTrapAndPrintSystemLog rolls one of nine trap kinds, applies it to
 * the RestInfo and logs a system message. The danger perceive level is stored here for subclasses,
 * while the item and luck levels go to the base.
 */
using System.Collections.Generic;
using MyLib;
using System.Collections;
using System.Text;

public abstract class AbstractQuestRestGetItemWithTrap : AbstractQuestRestGetExpAndItems {

    private int mDangerPerceiveLevel;

    public AbstractQuestRestGetItemWithTrap(int dungeonId, int itemKnowledgeLevel, int goodLuckLevel, int dangerPerceiveLevel) : base(dungeonId, itemKnowledgeLevel, goodLuckLevel) {

        mDangerPerceiveLevel = dangerPerceiveLevel;
    }

    protected int GetDangerPerceiveLevel() {
        return mDangerPerceiveLevel;
    }

    protected abstract bool JudgeTrap();

    protected abstract bool JudgeAvoid();


    protected IEnumerator AddTrapAndPrintSystemLog(RestInfo info) {

        // Kinds 2 to 8 keep this default message and add the name of the state they inflict; kinds
        // 0 and 1 replace it.
        TextManager.KEY syslogKey = TextManager.KEY.QUEST_REST_SYSTEM_MESSAGE_1;

        StringBuilder sb = new StringBuilder();

        MyDatabase db = MyDatabase.Instance;

        BattleEffectMasterTable battleEffectMasterTable = db.GetBattleEffectMasterTable();

        BattleEffectMasterData targetBattleEffectMasterData = null;

        // 罠の種類を判定

        int kind = JudgeTrapKind();
        // Kinds 0 and 1 only add a damage percent, 20 and 40. Kinds 2 to 8 load a battle effect by
        // primary key, and kind 8 maps to key 9.
        switch (kind)
        {
            case 0:
                syslogKey = TextManager.KEY.QUEST_REST_SYSTEM_MESSAGE_4;
                info.AddDamagePer(20);
                break;
            case 1:
                syslogKey = TextManager.KEY.QUEST_REST_SYSTEM_MESSAGE_4;
                info.AddDamagePer(40);
                break;
            case 2:
                targetBattleEffectMasterData = battleEffectMasterTable.SelectFromPrimaryKey(1);
                break;
            case 3:
                targetBattleEffectMasterData = battleEffectMasterTable.SelectFromPrimaryKey(3);
                break;
            case 4:
                targetBattleEffectMasterData = battleEffectMasterTable.SelectFromPrimaryKey(4);
                break;
            case 5:
                targetBattleEffectMasterData = battleEffectMasterTable.SelectFromPrimaryKey(5);
                break;
            case 6:
                targetBattleEffectMasterData = battleEffectMasterTable.SelectFromPrimaryKey(6);
                break;
            case 7:
                targetBattleEffectMasterData = battleEffectMasterTable.SelectFromPrimaryKey(7);
                break;
            case 8:
                targetBattleEffectMasterData = battleEffectMasterTable.SelectFromPrimaryKey(9);
                break;
        }
           

        sb.Append (TextManager.Get (syslogKey));
        // Every kind above 1 has set targetBattleEffectMasterData. The effect is added to the
        // info, and its state name is looked up through the add-state and text tables.
        if (kind > 1)
        {
            info.AddEffect(targetBattleEffectMasterData);

            sb.Append(TextManager.Get(
                db.GetTextMasterTable().SelectFromPrimaryKey(db.GetAddStateMasterTable().SelectFromPrimaryKey(targetBattleEffectMasterData.addStateId).nameId).define)
                      );
        }

        // ログ出力
        yield return PrintSystemLog(sb.ToString());
    }

    private int JudgeTrapKind()
    {
        // Cumulative weights for kinds 0 to 8, adding up to 100.
        int[] nums = new int[] { 15, 7, 12, 12, 12, 12, 12, 12, 6 };

        int ret = MyRandom.Get();
        int sum = 0;
        // A roll of 25 passes the sums 15 and 22 and stops at 34, giving kind 2. A roll of 100 or
        // more exceeds every sum and falls back to kind 0.
        for (int i = 0; i < nums.Length; ++i)
        {
            sum += nums[i];
            if (ret < sum)
            {
                return i;
            }
        }
        return 0;
    }
   
}
