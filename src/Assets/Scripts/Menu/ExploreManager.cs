/*
 * Runs idle exploration in two steps that share state only through UserData. PrepareExplore takes
 * the living party members, sums their enchantment bonuses capped at 20, reads the item-knowledge
 * skill level, and saves these with the encounter count and dungeon id as one period-separated
 * string. GetExploreResult later starts a coroutine on the given MonoBehaviour. After a 1.5 second
 * wait, it rebuilds the loot and experience from the saved string by random rolls. On success it
 * clears the saved state and calls OnExploreResult, and on any failure it calls
 * OnExploreException.
 */
using MyLib;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// 探索（放置）モードの準備と結果の集計
/// </summary>
public class ExploreManager
{
	#region 定数
	/**
	 * LeftParameterStringの並び
	 * 遭遇回数.アイテムドロップ率ボーナス.レアドロップ率ボーナス.経験値ボーナス.品物発見Lv
	 */
	private static readonly int PARAMETER_INDEX_UNITS = 0;
	/// <summary>
	/// These are positions in LeftParameterString. PrepareExplore writes and CreateTreasureBag
	/// reads by these indexes, so both sides must change together.
	/// </summary>
	private static readonly int PARAMETER_INDEX_ITEM_DROP_RATE_BONUS = 1;
	private static readonly int PARAMETER_INDEX_RARE_DROP_RATE_BONUS = 2;
	private static readonly int PARAMETER_INDEX_EXP_UP_PER_BONUS = 3;
	private static readonly int PARAMETER_INDEX_ITEM_KNOWLEDGE_LEVEL = 4;
	/// <summary>
	/// ParseParameterString rejects any string with a different number of parts.
	/// </summary>
	private static readonly int PARAMETER_NUM = 5;

	/**
	 * ボーナスの上限（クエスト戦闘と同じ）
	 */
	private static readonly int BONUS_MAX = 20;

	/**
	 * 品物発見スキル
	 */
	private static readonly int SKILL_ID_ITEM_KNOWLEDGE = 1138;

	/**
	 * 集計にかける時間
	 */
	private static readonly float AGGREGATE_SECONDS = 1.5f;
	#endregion

	/// <summary>
	/// 探索の準備：ダンジョンと結果の計算に要るパラメータを保存する
	/// </summary>
	/// <param name="dungeonId">ダンジョンID</param>
	/// <param name="units">遭遇回数</param>
	public void PrepareExplore(int dungeonId, int units, MonoBehaviour mono, ExploreManagerResultEventListener listener)
	{
		Log.I("ExploreManager#PrepareExplore dungeonId=" + dungeonId + ", units=" + units);

		// 出撃中の生存メンバー（クエスト戦闘のボーナス計算と同じ対象）
		List<PartyCaptureData> memberList = new List<PartyCaptureData>();
		int itemDropRateBonus = 0;
		int rareDropRateBonus = 0;
		int expUpPerBonus = 0;
		List<PartyCaptureData> list = MyDatabase.Instance.GetPartyCaptureTable().SelectAllOrderByPositionId();
		foreach (PartyCaptureData data in list)
		{
			// Dead members and members with soulPoint below 1 add no bonus and no skill level.
			if (data.deadFlg || data.soulPoint < 1)
			{
				continue;
			}
			memberList.Add(data);

			// 装備のエンチャントによるボーナス
			Status status = StatusUtil.GetDefaultStatus(data, StatusUtil.GetPassiveSkillIds(data));
			// Bonuses are summed over all members before the cap, so 12 + 10 = 22 is stored as 20.
			itemDropRateBonus += status.itemDropRateBonus;
			rareDropRateBonus += status.rareDropRateBonus;
			expUpPerBonus += status.expUpPerBonus;
		}

		// The skill level is taken from the surviving members' passive skill pairs only.
		int itemKnowledgeLevel = StatusUtil.GetPassiveSkillLevelFromPassiveSkillPairList(
			StatusUtil.GetPassiveSkillPairListFromPartyCaptureList(memberList), SKILL_ID_ITEM_KNOWLEDGE);

		int[] parameters = new int[PARAMETER_NUM];
		parameters[PARAMETER_INDEX_UNITS] = units;
		parameters[PARAMETER_INDEX_ITEM_DROP_RATE_BONUS] = Mathf.Min(itemDropRateBonus, BONUS_MAX);
		parameters[PARAMETER_INDEX_RARE_DROP_RATE_BONUS] = Mathf.Min(rareDropRateBonus, BONUS_MAX);
		parameters[PARAMETER_INDEX_EXP_UP_PER_BONUS] = Mathf.Min(expUpPerBonus, BONUS_MAX);
		parameters[PARAMETER_INDEX_ITEM_KNOWLEDGE_LEVEL] = itemKnowledgeLevel;

		StringBuilder sb = new StringBuilder();
		// Joins with Define.PERIOD, which must match the Define.CHAR_PERIOD that
		// ParseParameterString splits on. For example, 30 encounters, bonuses 20, 3 and 0, and
		// level 2 give "30.20.3.0.2".
		for (int i = 0; i < parameters.Length; ++i)
		{
			if (i > 0)
			{
				sb.Append(Define.PERIOD);
			}
			sb.Append(parameters[i]);
		}

		UserData.LeftDungeonId = dungeonId;
		UserData.LeftParameterString = sb.ToString();
		// Saving here lets the result be rebuilt later from these two UserData values alone.
		UserData.Save();
	}

	/// <summary>
	/// 探索結果を集計してリスナーに渡す
	/// </summary>
	public void GetExploreResult(MonoBehaviour mono, ExploreManagerResultEventListener listener)
	{
		Log.I("ExploreManager#GetExploreResult");
		// The coroutine runs on the caller's MonoBehaviour, so it stops if that object is
		// destroyed or disabled.
		mono.StartCoroutine(AggregateCoroutine(listener));
	}

	private IEnumerator AggregateCoroutine(ExploreManagerResultEventListener listener)
	{
		// 呼び出し元が集計中ダイアログを出すのを待つ
		yield return new WaitForSeconds(AGGREGATE_SECONDS);

		TreasureBag bag = null;
		// Any exception while building the bag is logged and handled the same way as invalid saved
		// data.
		try
		{
			bag = CreateTreasureBag(UserData.LeftDungeonId, UserData.LeftParameterString);
		}
		catch (Exception e)
		{
			Log.E(e);
			bag = null;
		}

		// On failure the saved dungeon and parameters stay in place, so a later call can try
		// again.
		if (bag == null)
		{
			listener.OnExploreException();
			yield break;
		}

		// 受け取り済みにする
		UserData.LeftDungeonId = 0;
		// The saved state is cleared only once a bag exists, so each prepared exploration pays out
		// once.
		UserData.LeftParameterString = string.Empty;
		UserData.Save();

		listener.OnExploreResult(bag);
	}

	/// <summary>
	/// 保存したパラメータから探索結果を作る（使えないパラメータならnull）
	/// </summary>
	private TreasureBag CreateTreasureBag(int dungeonId, string parameterString)
	{
		Log.I("ExploreManager#CreateTreasureBag dungeonId=" + dungeonId + ", parameter=" + parameterString);

		MyDatabase db = MyDatabase.Instance;
		DungeonMasterData dungeonMasterData = db.GetDungeonMasterTable().SelectFromPrimaryKey(dungeonId);
		// A dungeon id with no master row yields null.
		if (dungeonMasterData == null)
		{
			return null;
		}

		int[] parameters = ParseParameterString(parameterString);
		if (parameters == null)
		{
			return null;
		}
		int units = parameters[PARAMETER_INDEX_UNITS];
		int itemDropRateBonus = parameters[PARAMETER_INDEX_ITEM_DROP_RATE_BONUS];
		int rareDropRateBonus = parameters[PARAMETER_INDEX_RARE_DROP_RATE_BONUS];
		int expUpPerBonus = parameters[PARAMETER_INDEX_EXP_UP_PER_BONUS];
		int itemKnowledgeLevel = parameters[PARAMETER_INDEX_ITEM_KNOWLEDGE_LEVEL];
		// Accepts only what PrepareExplore can write: at least one encounter, each bonus within
		// 0..20, and a level of 0 or more. For example, "0.5.5.5.0" and "3.25.0.0.0" are both
		// rejected.
		if (units < 1
			|| itemDropRateBonus < 0 || itemDropRateBonus > BONUS_MAX
			|| rareDropRateBonus < 0 || rareDropRateBonus > BONUS_MAX
			|| expUpPerBonus < 0 || expUpPerBonus > BONUS_MAX
			|| itemKnowledgeLevel < 0)
		{
			return null;
		}

		// ダンジョンの雑魚敵とドロップ表
		List<EnemyTempleteMasterData> enemyTempleteList = db.GetEnemyTempleteMasterTable().SelectFromDungeonIdAndBossFlag(dungeonId, false);
		List<int> dropItemRanks = StatusUtil.ParseIdsTextToInt(dungeonMasterData.dropItemRanks);
		List<int> dropItemLevelRanges = StatusUtil.ParseIdsTextToInt(dungeonMasterData.dropItemLevelRange);
		// Without enemy groups or drop tables nothing can be rolled, so the result is null rather
		// than an empty bag.
		if (enemyTempleteList.Count == 0 || dropItemRanks.Count == 0 || dropItemLevelRanges.Count == 0)
		{
			return null;
		}

		EnemyMasterTable enemyMasterTable = db.GetEnemyMasterTable();
		TreasureBag bag = new TreasureBag();
		// Each encounter adds experience for every enemy in one randomly chosen non-boss group and
		// makes at most one item roll. The random index must stay below the group count.
		for (int i = 0; i < units; ++i)
		{
			// 遭遇した敵を倒した経験値
			EnemyTempleteMasterData enemyTemplete = enemyTempleteList[MyRandom.Get(enemyTempleteList.Count)];
			List<int> enemyIdList = StatusUtil.ParseIdsTextToInt(enemyTemplete.enemyIds);
			foreach (int enemyId in enemyIdList)
			{
				EnemyMasterData enemyMasterData = enemyMasterTable.SelectFromPrimaryKey(enemyId);
				// Experience is scaled by (100 + bonus) percent and rounded up. For example,
				// haveExp 10 with bonus 5 gives 10.5, so 11.
				int exp = Mathf.CeilToInt(enemyMasterData.haveExp * ((100 + expUpPerBonus) * 0.01f));
				bag.AddExp(exp);
			}

			// ドロップ判定
			if (MyRandom.Get() < dungeonMasterData.dropItemRate + itemDropRateBonus)
			{
				// The roll is compared against dropItemRate plus the bonus, so rate 30 with bonus
				// 20 compares against 50. The rare roll happens only after an item has dropped.
				int rareFlag = 0;
				if (MyRandom.Get() < rareDropRateBonus)
				{
					rareFlag = 1;
				}

				int droppedItemId;
				int droppedItemLevel;
				// rareFlag is 0 or 1 and is passed together with the dungeon's rank list, level
				// ranges and the item-knowledge level.
				BattleUtil.GetItemIdAndLevels(dropItemRanks, dropItemLevelRanges, itemKnowledgeLevel, rareFlag, out droppedItemId, out droppedItemLevel);
				bag.AddItem(droppedItemId, droppedItemLevel);
			}
		}

		if (Define.DEBUG)
		{
			bag.DebugPrint();
		}

		return bag;
	}

	/// <summary>
	/// 「.」区切りのパラメータを数値にする（使えない文字列ならnull）
	/// </summary>
	private int[] ParseParameterString(string parameterString)
	{
		if (string.IsNullOrEmpty(parameterString))
		{
			return null;
		}

		string[] texts = parameterString.Split(Define.CHAR_PERIOD);
		if (texts.Length != PARAMETER_NUM)
		{
			return null;
		}

		int[] parameters = new int[PARAMETER_NUM];
		for (int i = 0; i < texts.Length; ++i)
		{
			if (!int.TryParse(texts[i], out parameters[i]))
			{
				return null;
			}
		}
		return parameters;
	}
}
