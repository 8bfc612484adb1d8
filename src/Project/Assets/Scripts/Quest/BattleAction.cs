/*
 * Builds one battle action from a skill's master data: it turns the skill's effect ids into effect
 * records with invoke rates, adds bonus rates, and takes its hit count from the damage record.
 * While the action resolves, its effect list can be prepended to, moved out to another action,
 * cleared or refilled. Referee calls Finish once all hits are done, which passes control back to
 * the owning StatusManager.
 */
using MyLib;
using System.Collections.Generic;

public class BattleAction
{
	private int mActionTime;

	private int mActionNum;

	private int mSkillId;

	private int mTargetId;

	private BattleDamageMasterData mDamageMasterData;

	private List<BattleEffectMasterData> mEffectDatas = new List<BattleEffectMasterData>();

	/// <summary>
	/// Kept in step with mEffectDatas by position through InsertEffect, SetAllEffect and the reset
	/// methods, so entry i is the invoke rate of effect i.
	/// </summary>
	private List<int> mEffectInvokeRates;

	private bool mIsCounter;

	private StatusManager mStatusManager;

	private int mDamageBonus;

	private int mCriticalDamageBonus;

	private int mDrainBonus;

	public BattleAction(int actionTime, StatusManager statusManager, SkillSpecMasterData skill, int escapeRate, int addEffectInvokeRate, int criticalDamageBonus, int drainBonus)
	{
		mActionTime = actionTime;
		mStatusManager = statusManager;
		mSkillId = skill.skillId;
		mTargetId = skill.targetId;
		mCriticalDamageBonus = criticalDamageBonus;
		mDrainBonus = drainBonus;
		MyDatabase instance = MyDatabase.Instance;
		BattleEffectMasterTable battleEffectMasterTable = instance.GetBattleEffectMasterTable();
		List<int> list = StatusUtil.ParseIdsTextToInt(skill.effectIds);
		mEffectInvokeRates = StatusUtil.ParseIdsTextToInt(skill.effectInvokeRates);
		// The rate list is indexed by each effect's position in effectIds, so
		// skill.effectInvokeRates needs at least as many entries as skill.effectIds.
		for (int i = 0; i < list.Count; i++)
		{
			int id = list[i];
			BattleEffectMasterData battleEffectMasterData = battleEffectMasterTable.SelectFromPrimaryKey(id);
			if (battleEffectMasterData != null)
			{
				mEffectDatas.Add(battleEffectMasterData);
				// Effects whose addStateId is 8 get escapeRate added to their listed rate; all
				// others get addEffectInvokeRate.
				int bonusRate;
				if (battleEffectMasterData.addStateId == 8)
				{
					bonusRate = escapeRate;
				}
				else
				{
					bonusRate = addEffectInvokeRate;
				}
				mEffectInvokeRates[i] += bonusRate;
			}
		}
		// The hit count is read from attackNum once, here; without a damage record the action hits
		// once.
		mDamageMasterData = instance.GetBattleDamageMasterTable().SelectFromPrimaryKey(skill.damageId);
		if (mDamageMasterData != null)
		{
			mActionNum = mDamageMasterData.attackNum;
		}
		else
		{
			mActionNum = 1;
		}
		mIsCounter = false;
	}

	public void SetDamageBonus(int bonus)
	{
		mDamageBonus = bonus;
	}

	public int GetDamageBonus()
	{
		return mDamageBonus;
	}

	public int GetCriticalDamageBonus()
	{
		return mCriticalDamageBonus;
	}

	public int GetDrainBonus()
	{
		return mDrainBonus;
	}

	public void Finish()
	{
		// Referee calls this exactly once per action, after every hit and any follow-up heal have
		// been sent.
		mStatusManager.Consume();
	}

	public int GetActionTime()
	{
		return mActionTime;
	}

	public int GetActionNum()
	{
		return mActionNum;
	}

	public int GetSkillId()
	{
		return mSkillId;
	}

	public int GetTargetId()
	{
		return mTargetId;
	}

	public void SetTargetId(int id)
	{
		mTargetId = id;
	}

	public BattleDamageMasterData GetDamageMastarData()
	{
		return mDamageMasterData;
	}

	public List<BattleEffectMasterData> GetEffectDatas()
	{
		return mEffectDatas;
	}

	public List<int> GetEffectInvokeRates()
	{
		return mEffectInvokeRates;
	}

	public void InsertEffect(int effectId, int invokeRate)
	{
		BattleEffectMasterData battleEffectMasterData = MyDatabase.Instance.GetBattleEffectMasterTable().SelectFromPrimaryKey(effectId);
		if (battleEffectMasterData != null)
		{
			// Both lists get the insert at index 0, so the new effect and its rate share an index
			// and come first in iteration order.
			mEffectDatas.Insert(0, battleEffectMasterData);
			mEffectInvokeRates.Insert(0, invokeRate);
		}
	}

	public void CopyAndResetAllEffect(ref List<BattleEffectMasterData> effectDatas, ref List<int> effectInvokeRates)
	{
		// The effects are appended to the caller's lists rather than replacing them, and then this
		// action is emptied, so the effects move instead of being duplicated.
		effectDatas.AddRange(mEffectDatas);
		effectInvokeRates.AddRange(mEffectInvokeRates);
		ResetAllEffect();
	}

	public void ResetAllEffect()
	{
		mEffectDatas.Clear();
		mEffectInvokeRates.Clear();
	}

	public void SetAllEffect(List<BattleEffectMasterData> effectDatas, List<int> effectInvokeRates)
	{
		// This appends to the current lists; to replace them, call ResetAllEffect first.
		mEffectDatas.AddRange(effectDatas);
		mEffectInvokeRates.AddRange(effectInvokeRates);
	}

	public bool IsCounter()
	{
		return mIsCounter;
	}

	public void CounterAction()
	{
		// The flag is up only while RecvAction runs, so the receiver can tell through IsCounter
		// that this hit is a counter.
		mIsCounter = true;
		mStatusManager.RecvAction(this);
		mIsCounter = false;
	}

	public StatusManager GetStatusManager()
	{
		return mStatusManager;
	}
}
