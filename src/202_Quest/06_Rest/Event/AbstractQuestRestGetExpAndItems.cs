/*
 * Works out the rewards for a rest event in one dungeon. Subclasses get experience scaled from the
 * dungeon's regular enemy, and they turn rank and level lists into an item through BattleUtil with
 * the stored item knowledge level applied. The three levels are set in the constructor and are
 * only read after that.
 */
using System.Collections.Generic;
using MyLib;
using System;
using System.Text;
using UnityEngine;
using System.Linq;

/// <summary>
/// 経験値とアイテムをゲットできる共通処理
/// </summary>
public abstract class AbstractQuestRestGetExpAndItems : AbstractQuestRestEvent {

    private int mDungeonId;

    private int mItemKnowledgeLevel;

    private int mGoodLuckLevel;

    /// <summary>
    /// This overload leaves the item knowledge and good luck levels at their default of 0.
    /// </summary>
    public AbstractQuestRestGetExpAndItems(int dungeonId) {
        mDungeonId = dungeonId;
    }
    public AbstractQuestRestGetExpAndItems(int dungeonId, int itemKnowledgeLevel, int goodLuckLevel) {
        mDungeonId = dungeonId;
        mItemKnowledgeLevel = itemKnowledgeLevel;
        mGoodLuckLevel = goodLuckLevel;
    }

    protected int GetDungeonId() {
        return mDungeonId;
    }

    protected int GetGoodLuckLevel() {
        return mGoodLuckLevel;
    }

    /// <summary>
    /// アイテムIDとアイテムレベルを取得する
    /// </summary>
    /// <param name="itemRanks">Item ranks.</param>
    /// <param name="itemLevels">Item levels.</param>
    /// <param name="itemId">Item identifier.</param>
    /// <param name="itemLevel">Item level.</param>
    protected void GetItemIdAndLevels(List<int> itemRanks, List<int> itemLevels, int rareFlg, out int itemId, out int itemLevel) {

        // When Define.DEBUG is set, both lists are logged as space-separated values before the
        // item is picked.
        if (Define.DEBUG) {
            StringBuilder sb = new StringBuilder();
            foreach (int x in itemRanks) {
                sb.Append(x);
                sb.Append(Define.SPACE);
            }

            StringBuilder sb2 = new StringBuilder();
            foreach (int x in itemLevels) {
                sb2.Append(x);
                sb2.Append(Define.SPACE);
            }
            Log.I("AbstractQuestRestGetExpAndItems#GetItemIdAndLevels itemRanks=" + sb.ToString() + ", itemLevels=" + sb2.ToString() + "");
        }

        Log.I("AbstractQuestRestGetExpAndItems#GetItemIdAndLevels rareFlg=" + rareFlg);

        // 品物発見を適用
        BattleUtil.GetItemIdAndLevels(itemRanks, itemLevels, mItemKnowledgeLevel, rareFlg, out itemId, out itemLevel);
    }

    /// <summary>
    /// 基礎経験値を取得する
    /// </summary>
    /// <returns>The base exp.</returns>
    private int GetBaseExp() {
       
        // Takes the dungeon's first non-boss enemy template, then the first enemy id in its id
        // text, and returns that enemy's haveExp. Both lookups take element 0, so the dungeon
        // needs at least one non-boss template that lists at least one enemy.
        MyDatabase db = MyDatabase.Instance;

        // ダンジョンの雑魚敵の経験値
        EnemyTempleteMasterData etmd = db.GetEnemyTempleteMasterTable().SelectFromDungeonIdAndBossFlag(mDungeonId, false)[0];

        List<int> enemyIds = StatusUtil.ParseIdsTextToInt(etmd.enemyIds);
        int enemyId = enemyIds[0];

        int ret = db.GetEnemyMasterTable().SelectFromPrimaryKey(enemyId).haveExp;

        Log.I("AbstractQuestRestGetExpAndItems#GetBaseExp ret=" + ret);

        return ret;
    }

    /// <summary>
    /// Returns the base experience as is, with no random factor.
    /// </summary>
    protected int GetExp() {
        return GetBaseExp();
    }

    /// <summary>
    /// 経験値を取得する
    /// </summary>
    /// <returns>The exp.</returns>
    /// <param name="randomPer">Random per.</param>
    /// <param name="basePer">Base per.</param>
    protected int GetExp(int randomPer, int basePer) {
        int baseExp = GetBaseExp();

        // The percentage is a random part from MyRandom.Get(randomPer) plus the fixed basePer.
        int coef = MyRandom.Get(randomPer) + basePer;

        Log.I("AbstractQuestRestGetExpAndItems#GetExp coef=" + coef);

        // Integer math truncates: base 40 with coef 105 gives 4200 / 100 = 42, and base 7 with
        // coef 105 gives 735 / 100 = 7.
        return baseExp * coef / 100;
    }
}
