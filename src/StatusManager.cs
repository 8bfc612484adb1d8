/*
 * Tracks one battle unit's layered stats, buffs and per-turn skills, and resolves both the actions
 * it takes and the actions it receives. InitStatus must run first: it stores the caller's status
 * objects and lists, turns passive-skill ids into bonus fields and flags, then builds mRealStatus
 * through CalcPassiveBuffs. GetAction turns this turn's skill into a BattleAction adjusted by
 * those bonuses. The target's RecvAction rolls critical, avoid, counter and hit, computes damage
 * or healing, applies state effects as buffs and reports each outcome to the ActionNoticeListener.
 * Consume ends a turn by applying active-buff HP changes, expiring buffs and recomputing stats,
 * all through the shared mRealStatus.
 */
using UnityEngine;
using MyLib;

using System.Text;

/// <summary>
/// Stats are kept in layers. mOrgStatus is the base. mCorrectStatus holds corrections fixed in
/// InitStatus. mExtraStatus is set from outside through SetExtraStatus and SetExtraMaxHpPer.
/// mRealStatus is the recomputed sum that the battle rolls read, and only its hp survives each
/// recomputation.
/// </summary>
public class StatusManager {
    /// <summary>
    /// Starting position; ResetPositionId copies it back into mRealPositionId.
    /// </summary>
    private int mOrgPositionId;
    /// <summary>
    /// Current position, passed with mSide on every listener call and compared in RecvAction to
    /// detect an action this unit aimed at itself.
    /// </summary>
    private int mRealPositionId;
    private POWER_SIDE mSide;
    
    /// <summary>
    /// Base status as passed in; it is only read here, as the source for percentage buffs, max HP
    /// and the bonus fields handed to BattleAction.
    /// </summary>
    private Status mOrgStatus;
    /// <summary>
    /// Live status. hp is the current HP, and the other fields are rebuilt by CalcPassiveBuffs. The
    /// object passed to InitStatus is stored by reference, so every write here is seen through the
    /// caller's reference too.
    /// </summary>
    private Status mRealStatus;
    /// <summary>
    /// Flat corrections set once in InitStatus (the weapon and position str bonus) and re-added on
    /// every recomputation.
    /// </summary>
    private Status mCorrectStatus;
    /// <summary>
    /// Externally supplied layer; its hp raises the max HP returned by GetMaxHp, and its other
    /// fields are summed into mRealStatus.
    /// </summary>
    private Status mExtraStatus;
	
	/// <summary>
	/// Buffs whose stat terms are folded into mRealStatus by CalcPassiveBuffs; they also carry the
	/// control states (paralysis, sleep, hide, panic, silence) that the Is* queries scan.
	/// </summary>
	private System.Collections.Generic.List<Buff> mPassiveBuffs;
    /// <summary>
    /// Buffs applied once per turn by CalcActiveBuffs; CalcBuff then rebuilds mRealStatus keeping
    /// only hp, so their lasting effect is the HP change.
    /// </summary>
    private System.Collections.Generic.List<Buff> mActiveBuffs;
    
    /// <summary>
    /// Ids and levels are parallel lists indexed by turn number, and both must be at least as long
    /// as the largest turn index used by GetAction or RecvAction.
    /// </summary>
    private System.Collections.Generic.List<int> mActiveSkillIds;
    private System.Collections.Generic.List<int> mActiveSkillLevels;

    /// <summary>
    /// Turns a percentage into a factor, e.g. 30 * PERCENT = 0.3.
    /// </summary>
    private static readonly float PERCENT = 0.01f;
    
    /// <summary>
    /// State ids compared with Buff.GetAddStateId and BattleEffectMasterData.addStateId;
    /// JudgeAddState's switch uses the same numbering.
    /// </summary>
    private static readonly int ADD_STATE_ID_PARALYSIS = 2;
    private static readonly int ADD_STATE_ID_BLIND = 3;
    private static readonly int ADD_STATE_ID_SLEEP = 4;
    private static readonly int ADD_STATE_ID_PANIC = 5;
    private static readonly int ADD_STATE_ID_SILENCE = 6;
    private static readonly int ADD_STATE_ID_DEATH = 7;
    private static readonly int ADD_STATE_ID_HIDE = 8;
    private static readonly int ADD_STATE_ID_ANGRY = 9;
    
    /// <summary>
    /// Receives every heal, damage, state, avoid, counter, hide and death event, and is also asked
    /// whether the battle is a boss battle, whether hiding is allowed, and for SP damage on death.
    /// </summary>
    private ActionNoticeListener mListener;
    
    /// <summary>
    /// Flags set while InitStatus reads the passive skills, except mIsExpDouble, which RecvAction
    /// sets when a skill with id 18 brings this unit's HP to zero.
    /// </summary>
    private bool mIsParalysisPoison;
    private bool mIsInspiration;
    private bool mIsSpeed;
    private bool mIsShield;
    private bool mIsImmortal;
    private bool mIsDragonBlood;
	private bool mIsFlying;
    private bool mIsUndead;
    private bool mIsDragon;
    private bool mIsExpDouble;
    
    /// <summary>
    /// Percentage-point bonuses derived in InitStatus from passive-skill levels. Most are assigned,
    /// so a repeated skill id keeps the last level, while mTwoHandedBonusHitRate,
    /// mDualWeaponPenaltyHitRate and mFailedMagicInvokeRate accumulate.
    /// </summary>
    private int mTwoHandedBonusHitRate;
    private int mDualWeaponPenaltyHitRate;
    private int mMindEyeBonusHitRate;
    private int mParryAvoidRateBonus;
    private int mCounterRateBonus;
    private int mIroncladGuardRate;
    private int mShootingGuardRate;
    private int mParalysisPoisonInvokeRate;
    private int mThroughShootAddCriticalRate;
    private int mExorcismAttackSpecialBonus;
    private int mInspirationBonus;
    private int mMagicNeutralAvoidRateBonus;
    private int mMagicReflectCounterRateBonus;
    private int mBurningDamageRateBonus;
    private int mRelaxationHealRateBonus;
    private int mSpeedAvoidRateBonus;
    private int mMagicArrowSpecialBonus;
    private int mShieldMitigationBonus;
    private int mExorcismMagicSpecialBonus;
    private int mDeadlyShiftCriticalRateBonus;
    private int mDeclineStatusResBonus;
    private int mFailedMagicInvokeRate;

    /// <summary>
    /// Only when this is true does HideOrDead ask the listener for SP damage and consider revival.
    /// </summary>
    private bool mIsLostableStage;

    /// <summary>
    /// When set, RecvAction lets only hide and death effects through to JudgeAddState.
    /// </summary>
    private bool mIsBalance;
    /// <summary>
    /// Exposed through IsLightningRod.
    /// </summary>
    private bool mIsLightningRod;

    /// <summary>
    /// Index 0 holds the right-hand kind and index 1 the left-hand kind; GetAction matches both
    /// against the skill's itemKindFlgs.
    /// </summary>
    private int[] mWeaponItemKindFlgs = new int[2];

    public StatusManager() {
    }

    /// <summary>
    /// Must be called before any other member. All the lists are stored by reference, and
    /// passiveSkillLevels must be at least as long as passiveSkillIds. CalcPassiveBuffs runs last
    /// because it reads mCorrectStatus and mExtraStatus, both of which are created here.
    /// </summary>
    public virtual void InitStatus(POWER_SIDE side,
                           int orgPositionId,
                           int realPositionId,
                           Status orgStatus,
                           Status realStatus,
                           System.Collections.Generic.List<Buff> passiveBuffs,
                           System.Collections.Generic.List<Buff> activeBuffs,
                           System.Collections.Generic.List<int> activeSkillIds,
                           System.Collections.Generic.List<int> activeSkillLevels,
                           System.Collections.Generic.List<int> passiveSkillIds,
                           System.Collections.Generic.List<int> passiveSkillLevels,
                           ActionNoticeListener listener,
                           int rightHandItemKindFlg,
                           int leftHandItemKindFlg,
                           bool isLostableStage) {
        mSide = side;
        mOrgPositionId = orgPositionId;
        mRealPositionId = realPositionId;
        
        mOrgStatus = orgStatus;
        mRealStatus = realStatus;
        mCorrectStatus = new Status();
        mExtraStatus = new Status();
		
        mPassiveBuffs = passiveBuffs;
        mActiveBuffs = activeBuffs;
        
        mActiveSkillIds = activeSkillIds;
        mActiveSkillLevels = activeSkillLevels;
        mListener = listener;
        
        mWeaponItemKindFlgs[0] = rightHandItemKindFlg;
        mWeaponItemKindFlgs[1] = leftHandItemKindFlg;

        mIsLostableStage = isLostableStage;
        
        // The kind checks run in order, and the first hand match decides, even when the position
        // then fails. Example: right 3, left 4, position 2 gives no bonus, because the kind-3
        // branch is taken and 2 is not among positions 4 to 6.
        bool triggerFumble = false;
        if (rightHandItemKindFlg == 3 || leftHandItemKindFlg == 3) {
            if (realPositionId == 4 || realPositionId == 5 || realPositionId == 6) {
                triggerFumble = true;
            }
        } else if (rightHandItemKindFlg == 4 || leftHandItemKindFlg == 4) {
            if (realPositionId == 1 || realPositionId == 2 || realPositionId == 3) {
                triggerFumble = true;
            }
        } else if (rightHandItemKindFlg == 7 || leftHandItemKindFlg == 7) {
            if (realPositionId == 7 || realPositionId == 8 || realPositionId == 9) {
                triggerFumble = true;
            }
        }
        if (triggerFumble) {
            // Adds 5% of base str, rounded up; base str 41 gives ceil(2.05) = 3.
            mCorrectStatus.str += Mathf.CeilToInt(mOrgStatus.str * 0.05f);
        }
        
        // Both hands holding a kind in 1 to 7 sets a -30 hit penalty, which passive skill 1113 can
        // shrink further down.
        if ((1 <= rightHandItemKindFlg && rightHandItemKindFlg <= 7) && (1 <= leftHandItemKindFlg && leftHandItemKindFlg <= 7)) {
            mDualWeaponPenaltyHitRate = -30;
        }
        
        // Skills with level below 1 are skipped entirely, including the id-only ones further down.
        for (int i = 0; i < passiveSkillIds.Count; i++) {
            int id = passiveSkillIds[i];
            int level = passiveSkillLevels[i];
            if (level < 1) {
                continue;
            }
            if (id == 1112) {
                // True only when one hand holds kind 1 to 6 and the other hand holds 0; 2 per
                // level is added to the hit rate.
                if ((leftHandItemKindFlg == 0 && 1 <= rightHandItemKindFlg && rightHandItemKindFlg <= 6) ||
                    (rightHandItemKindFlg == 0 && 1 <= leftHandItemKindFlg && leftHandItemKindFlg <= 6)) {
                    mTwoHandedBonusHitRate += 2 * level;
                }
            } else if (id == 1113) {
                // Reduces the dual-weapon penalty by 5 per level, only if that penalty was set;
                // level 3 turns -30 into -15.
                if (mDualWeaponPenaltyHitRate < 0) {
                    mDualWeaponPenaltyHitRate += 5 * level;
                }
            } else if (id == 1114) {
                mMindEyeBonusHitRate = 2 * level;
            } else if (id == 1116) {
                mParryAvoidRateBonus = 2 * level;
            } else if (id == 1117) {
                mCounterRateBonus = 1 * level;
            } else if (id == 1118) {
                mIroncladGuardRate = 3 * level;
            } else if (id == 1119) {
                // The guard rate applies only with kind 8 or 9 in either hand.
                if (rightHandItemKindFlg == 8 || rightHandItemKindFlg == 9 ||
                    leftHandItemKindFlg == 8 || leftHandItemKindFlg == 9) {
                    mShootingGuardRate = 3 * level;
                }
            } else if (id == 1120) {
                // Enables the extra effect that GetAction inserts into physical attacks, at 2% per
                // level.
                if (rightHandItemKindFlg == 1 || leftHandItemKindFlg == 1) {
                    mIsParalysisPoison = true;
                    mParalysisPoisonInvokeRate = 2 * level;
                }
            } else if (id == 1121) {
                if (rightHandItemKindFlg == 7 || leftHandItemKindFlg == 7) {
                    mThroughShootAddCriticalRate = 1 * level;
                }
            } else if (id == 1122) {
                if (rightHandItemKindFlg == 5 || rightHandItemKindFlg == 6 ||
                    leftHandItemKindFlg == 5 || leftHandItemKindFlg == 6) {
                    mExorcismAttackSpecialBonus = 10 * level;
                }
            } else if (id == 1123) {
                // The bonus is added by GetAction to effect rows with state 20, 21 or 22.
                mIsInspiration = true;
                mInspirationBonus = 3 * level;
            } else if (id == 1124) {
                mMagicNeutralAvoidRateBonus = 2 * level;
            } else if (id == 1125) {
                mMagicReflectCounterRateBonus = 1 * level;
            } else if (id == 1126) {
                mBurningDamageRateBonus = 2 * level;
            } else if (id == 1127) {
                mRelaxationHealRateBonus = 2 * level;
            } else if (id == 1128) {
                mIsSpeed = true;
                mSpeedAvoidRateBonus = 2 * level;
            } else if (id == 1129) {
                mMagicArrowSpecialBonus = 10 * level;
            } else if (id == 1130) {
                mIsShield = true;
                mShieldMitigationBonus = 3 * level;
            } else if (id == 1131) {
                mExorcismMagicSpecialBonus = 10 * level;
            } else if (id == 1132) {
                mDeadlyShiftCriticalRateBonus = 1 * level;
            } else if (id == Define.SPECIAL_SKILL_9) {
                mIsFlying = true;
            } else if (id == 4075) {
                mIsUndead = true;
            } else if (id == 4076) {
                mIsDragon = true;
            } else if (id == Define.SPECIAL_SKILL_17) {
                // SPECIAL_SKILL_17 adds a flat 20 and 1133 subtracts 2 per level, so having both
                // at level 4 gives 12.
                mFailedMagicInvokeRate += 20;
            } else if (id == 1133) {
                mFailedMagicInvokeRate -= 2 * level;
            } else if (id == Define.SPECIAL_SKILL_12) {
                // A flat 20, used by JudgeAddState as the resistance for state ids 10 to 17.
                mDeclineStatusResBonus = 20;
            } else if (id == Define.SPECIAL_SKILL_13) {
                mIsImmortal = true;
            } else if (id == Define.SPECIAL_SKILL_16) {
                mIsImmortal = true;
            } else if (id == 4050) {
                mIsDragonBlood = true;
            } else if (id == 4078) {
                mIsBalance = true;
            } else if (id == 4079) {
                mIsLightningRod = true;
            }
        }
        
        // A floating base status also counts as flying for GetSpecialAttackCoef.
        if (mOrgStatus.isFloating) {
            mIsFlying = true;
        }
        
        // Builds the first mRealStatus from the base, the passive buffs, the corrections and the
        // extra layer, keeping the caller's hp.
        CalcPassiveBuffs();
    }

    /// <summary>
    /// Returns {id, level} for the given turn index. Panic or angry forces skill 1 level 1.
    /// Otherwise skill 11 in a boss battle becomes 1, and skill 3 or 4051 becomes 1 for a
    /// PLAYER_HERO when the listener says hiding is not allowed. RecvAction also calls it to learn
    /// the defender's own plan for that turn.
    /// </summary>
    private int[] GetThisTrunActiveSkillIdAndLevel(int trun) {
        int[] ans = new int[2];
        
        if (IsPanic()) {
            ans[0] = 1;
            ans[1] = 1;
        } else {
            ans[0] = mActiveSkillIds[trun];
            ans[1] = mActiveSkillLevels[trun];
            
            if (ans[0] == 11 && mListener.IsBossBattle()) {
                ans[0] = 1;
                ans[1] = 1;
            }
            
            if (ans[0] == 3 || ans[0] == 4051) {
                if (!mListener.IsHideable() && GetPowerSide() == POWER_SIDE.PLAYER_HERO) {
                    ans[0] = 1;
                    ans[1] = 1;
                }
            }
        }
        
        Log.I("GetThisTrunActiveSkillIdAndLevel id=" + ans[0] + ", level=" + ans[1]);
        return ans;
    }

    /// <summary>
    /// Returns null when the skill's timing differs from timing, when the unit cannot act, or when
    /// it is silenced with a kind 1 or kind 3 damage row. The returned action carries damage and
    /// effect data already adjusted by this unit's bonuses.
    /// </summary>
    public virtual BattleAction GetAction(int actionTime, int timing) {
        Log.I("GetAction actionTime=" + actionTime + ", timing=" + timing);
        
        int[] idAndLevel = GetThisTrunActiveSkillIdAndLevel(actionTime);
        int skillId = idAndLevel[0];
		
        BattleAction action = null;
        
        MyDatabase db = MyDatabase.Instance;

        // Looks up the possibly substituted id, so a panicking unit uses skill 1's timing.
        SkillMasterData master = db.GetSkillMasterTable().SelectFromPrimaryKey(skillId);
        if (master.timingFlg == timing) {
            if (IsActable()) {
                int level = idAndLevel[1];
                
                SkillSpecMasterData specMaster =
                    db.GetSkillSpecMasterTable().SelectFromSkillIdAndLevel(skillId, level);
                
                // When the spec lists random alternatives, one is chosen by MyRandom.Get(count)
                // and replaces the level-based spec by its primary key.
                System.Collections.Generic.List<int> randomSelectIds =
                    StatusUtil.ParseIdsTextToInt(specMaster.randomSelectIds);
                if (randomSelectIds != null && randomSelectIds.Count > 0) {
                    int randomSelectId = randomSelectIds[MyRandom.Get(randomSelectIds.Count)];
                    specMaster = db.GetSkillSpecMasterTable().SelectFromPrimaryKey(randomSelectId);
                }                
                
                // The base status's escape, effect-invoke, critical-damage and drain bonuses
                // travel with the action, which the target later reads.
                action = new BattleAction(actionTime,
                                          this,
                                          specMaster,
                                          mOrgStatus.escapeRateBonus,
                                          mOrgStatus.addEffectInvokeRateBonus,
                                          mOrgStatus.criticalDamagePerBonus,
                                          mOrgStatus.drainPerBonus);                                          
                
                // The edits below change the damage row held by the action, which is what
                // RecvAction on each target reads.
                BattleDamageMasterData damageData = action.GetDamageMastarData();
                if (damageData != null) {
                    // Kind 0 adjustments apply only to rows that actually deal rate-based damage.
                    if (damageData.kindId == 0) {
                        if (damageData.damageRate > 0) {
                            // For player sides, a weapon kind that matches the skill's
                            // itemKindFlgs raises damageRate by 5%; otherwise it falls by 10%,
                            // with both rounded up. Rate 120 becomes 126 when matched and 108 when
                            // not; rate 105 unmatched becomes 105 + ceil(-10.5) = 95.
                            if (mSide == POWER_SIDE.PLAYER_HERO || mSide == POWER_SIDE.PLAYER_ENEMY) {
                                System.Collections.Generic.List<int> kindIds =
                                    StatusUtil.ParseIdsTextToInt(master.itemKindFlgs);
                                // An empty itemKindFlgs list leaves damageRate unchanged.
                                if (kindIds.Count > 0) {
                                    bool isFit = false;
                                    foreach (int mineKindId in StatusUtil.ParseIdsTextToInt(master.itemKindFlgs)) {
                                        foreach (int actorKindId in mWeaponItemKindFlgs) {
                                            if (mineKindId == actorKindId) {
                                                isFit = true;
                                                break;
                                            }
                                        }
                                    }
                                    damageData.damageRate += Mathf.CeilToInt(damageData.damageRate * (isFit ? 0.05f : -0.1f));
                                }
                            }
                            
                            // Rows at 100 or more skip avoid and counter in the PreJudge methods,
                            // so hit bonuses are added only below that line.
                            if (damageData.addHitRate < 100) {
                                damageData.addHitRate += mTwoHandedBonusHitRate;
                                damageData.addHitRate += mDualWeaponPenaltyHitRate;
                                damageData.addHitRate += mMindEyeBonusHitRate;
                                damageData.addHitRate += mOrgStatus.hitRateBonus;
                            }

                            // The critical bonus is summed, but the special-target value below
                            // takes the larger of the row's value and the skill bonus instead of
                            // adding them.
                            damageData.addCriticalRate += mThroughShootAddCriticalRate;
                            damageData.specialTargetCoefTwo = Mathf.Max(damageData.specialTargetCoefTwo, mExorcismAttackSpecialBonus);
                            
                            // Inserts effect 3 at mParralysisPoisonInvokeRate percent into this
                            // action's effect list.
                            if (mIsParalysisPoison) {
                                action.InsertEffect(
                                    3,
                                    mParalysisPoisonInvokeRate);
                            }

                            action.SetDamageBonus(mOrgStatus.damagePerBonus);
                        }                        
                    } else if (damageData.kindId == 1) {
                        // Silence ends the turn through Consume and returns null before any bonus
                        // is applied; kind 3 does the same further down.
                        if (IsSilence()) {
                            Consume();
                            return null;
                        }

                        if (damageData.damageRate > 0) {
                            // Element-specific magic bonuses: element 1 adds to the rate, elements
                            // 4 and 6 raise a special-target coefficient to at least the bonus,
                            // and element 6 only does so for skill 168. Element 7 adds critical
                            // rate.
                            if (damageData.elementsId == 1) {
                                damageData.damageRate += mBurningDamageRateBonus;
                            } else if (damageData.elementsId == 4) {
                                damageData.specialTargetCoefOne = Mathf.Max(damageData.specialTargetCoefOne, mMagicArrowSpecialBonus);
                            } else if (damageData.elementsId == 6) {
                                if (specMaster.skillId == 168) {
                                    damageData.specialTargetCoefTwo = Mathf.Max(damageData.specialTargetCoefTwo, mExorcismMagicSpecialBonus);
                                }
                            } else if (damageData.elementsId == 7) {
                                damageData.addCriticalRate += mDeadlyShiftCriticalRateBonus;
                            }
                        }
                        
                        action.SetDamageBonus(mOrgStatus.damagePerBonus);
                    } else if (damageData.kindId == 2) {
                        // Heal kinds scale with healPerBonus, while damage kinds use
                        // damagePerBonus.
                        action.SetDamageBonus(mOrgStatus.healPerBonus);
                    } else if (damageData.kindId == 3) {
                        if (IsSilence()) {
                            Consume();
                            return null;
                        }

                        action.SetDamageBonus(mOrgStatus.healPerBonus);
                    }
                }

                // Raises fields on the effect rows that the action returns, so the stat and
                // resistance gains land on whoever receives states 20, 21 or 22.
                if (mIsInspiration) {
                    foreach (BattleEffectMasterData e in action.GetEffectDatas()) {
                        if (e.addStateId == 20) {
                            e.str += mInspirationBonus;
                            e.vit += mInspirationBonus;
                        } else if (e.addStateId == 21) {
                            e.intl += mInspirationBonus;
                            e.fireRes += mInspirationBonus;
                            e.waterRes += mInspirationBonus;
                            e.thunderRes += mInspirationBonus;
                            e.windRes += mInspirationBonus;
                            e.earthRes += mInspirationBonus;
                            e.lightRes += mInspirationBonus;
                            e.darkRes += mInspirationBonus;
                        } else if (e.addStateId == 22) {
                            e.poisonRes += mInspirationBonus;
                            e.paralysisRes += mInspirationBonus;
                            e.blindRes += mInspirationBonus;
                            e.sleepRes += mInspirationBonus;
                            e.panicRes += mInspirationBonus;
                            e.silentRes += mInspirationBonus;
                            e.deathRes += mInspirationBonus;
                        }
                    }
                }
            } else {
                // A unit that cannot act still ends its turn, so its buffs keep counting down
                // while paralysed or asleep.
                Consume();
            }
        } else if (master.timingFlg == 3 && timing == 2) {
            Consume();
        }
        
        return action;
    }

    /// <summary>
    /// Ends this unit's turn. Hidden or dead units return at once, so their buffs neither apply nor
    /// count down. Otherwise CalcBuff runs, and a debug dump follows when Define.DEBUG is set.
    /// </summary>
    public void Consume() {
        if (IsHide() || IsDead()) {
            return;
        }
		
        CalcBuff();
        
        if (Define.DEBUG) {
            Log.I("===== Turn End =====");
            Log.I("Side=" + mSide + ", OrgPosId=" + mOrgPositionId + ", RealPosId=" + mRealPositionId);
            Log.I("-- OrgStatus --");
            mOrgStatus.DebugPrint();
            Log.I("-- RealStatus --");
            mRealStatus.DebugPrint();
            Log.I("-- CorrectStatus --");
            mCorrectStatus.DebugPrint();
            Log.I("-- PassiveBuffs --");
            StringBuilder debugPassiveBuffs = new StringBuilder();
            foreach (Buff b in mPassiveBuffs) {
                debugPassiveBuffs.Append(b.GetId()).Append(Define.PERIOD);
            }
            Log.I(debugPassiveBuffs.ToString());
            Log.I("-- ActiveBuffs --");
            StringBuilder debugActiveBuffs = new StringBuilder();
            foreach (Buff b in mActiveBuffs) {
                debugActiveBuffs.Append(b.GetId()).Append(Define.PERIOD);
            }
            Log.I(debugActiveBuffs.ToString());
            Log.I("-- ActiveSkillIdAndLevels --");
            StringBuilder debugActiveSkillIdAndLevels = new StringBuilder();
            for (int i = 0; i < mActiveSkillIds.Count; i++) {
                debugActiveSkillIdAndLevels.Append("[id=").Append(mActiveSkillIds[i]).Append(", lv=").Append(mActiveSkillLevels[i]).Append("], ");
            }
            Log.I(debugActiveSkillIdAndLevels.ToString());
            Log.I("====================");
        }
    }

    /// <summary>
    /// Returns copies, so a caller can edit them and write them back through
    /// UpdateActiveSkillIdAndLevel.
    /// </summary>
    public System.Collections.Generic.List<int> GetActiveSkillIdList() {
        System.Collections.Generic.List<int> ans = new System.Collections.Generic.List<int>(mActiveSkillIds);
        return ans;
    }

    public System.Collections.Generic.List<int> GetActiveSkillLevelList() {
        System.Collections.Generic.List<int> ans = new System.Collections.Generic.List<int>(mActiveSkillLevels);    
        return ans;
    }
    
    /// <summary>
    /// Writes only when both lists match the current length, and otherwise does nothing. The writes
    /// go into the lists passed to InitStatus, so their owner sees them too.
    /// </summary>
    public void UpdateActiveSkillIdAndLevel(System.Collections.Generic.List<int> idList, System.Collections.Generic.List<int> levelList) {
        if (mActiveSkillLevels.Count == idList.Count) {
            if (mActiveSkillLevels.Count == levelList.Count) {
                for (int i = 0; i < idList.Count; i++) {
                    mActiveSkillIds[i] = idList[i];
                    mActiveSkillLevels[i] = levelList[i];
                }
            }
        }
    }
    
    /// <summary>
    /// The lists are copied, but the Buff objects in them are shared.
    /// </summary>
    public System.Collections.Generic.List<Buff> GetPassiveBuffList() {
        return new System.Collections.Generic.List<Buff>(mPassiveBuffs);
    }
    
    public System.Collections.Generic.List<Buff> GetActiveBuffList() {
        return new System.Collections.Generic.List<Buff>(mActiveBuffs);
    }
    
    /// <summary>
    /// Set when this unit died to a skill with id 18; it is passed to OnDead.
    /// </summary>
    public bool IsExpDouble() {
        return mIsExpDouble;
    }
    
    /// <summary>
    /// CheckHpCorrect keeps hp at 0 or above, so this is true exactly at 0.
    /// </summary>
    public bool IsDead() {
        return mRealStatus.hp <= 0;
    }
    
    /// <summary>
    /// Hidden means a passive buff carrying state 8; active buffs are not checked.
    /// </summary>
    public bool IsHide() {
        foreach (Buff b in mPassiveBuffs) {
            if (b.GetAddStateId() == ADD_STATE_ID_HIDE) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Paralysis, sleep and hide block acting; panic does not, since it swaps the skill in
    /// GetThisTrunActiveSkillIdAndLevel instead.
    /// </summary>
    public bool IsActable() {
        if (IsDead()) {
            return false;
        }
        
        foreach (Buff b in mPassiveBuffs) {
            int stateId = b.GetAddStateId();
            if (stateId == ADD_STATE_ID_PARALYSIS || stateId == ADD_STATE_ID_SLEEP || stateId == ADD_STATE_ID_HIDE) {
                return false;
            }
        }
        return true;
    }

    private bool IsSleeping() {
        foreach (Buff b in mPassiveBuffs) {
            if (b.GetAddStateId() == ADD_STATE_ID_SLEEP) {
                return true;
            }
        }
        return false;
    }

    private bool IsPanic() {
        foreach (Buff b in mPassiveBuffs) {
            int stateId = b.GetAddStateId();
            if (stateId == ADD_STATE_ID_PANIC || stateId == ADD_STATE_ID_ANGRY) {
                return true;
            }
        }
        return false;
    }
    private bool IsSilence() {
        foreach (Buff b in mPassiveBuffs) {
            if (b.GetAddStateId() == ADD_STATE_ID_SILENCE) {
                return true;
            }
        }
        return false;
    }

    public bool IsFlying() {
        return mIsFlying;
    }
    
    public bool IsUndead() {
        return mIsUndead;
    }
    
    public bool IsDragon() {
        return mIsDragon;
    }
    
    public bool IsLightningRod() {
        return mIsLightningRod;
    }
    
    public int GetRelaxationHealRateBonus() {
        return mRelaxationHealRateBonus;
    }
    
    public int GetFailedMagicInvokeRate() {
        return mFailedMagicInvokeRate;
    }
    
    public int GetOrgPositionId() {
        return mOrgPositionId;
    }
    
    public int GetNowPositionId() {
        return mRealPositionId;
    }
    
    public POWER_SIDE GetPowerSide() {
        return mSide;
    }
    
    public void SetPositionId(int id) {
        mRealPositionId = id;
    }
    
    public virtual void ResetPositionId() {
        mRealPositionId = mOrgPositionId;
    }
    
    /// <summary>
    /// Returns a fresh copy so that Mul and Add in the buff math never change the base.
    /// </summary>
    private Status GetOrgStatus() {
        Status ans = new Status();
        ans.Copy(mOrgStatus);
        return ans;
    }
    
    /// <summary>
    /// Max HP is base plus the extra layer, and buffs do not raise it; 200 base with 40 extra gives
    /// 240.
    /// </summary>
    public int GetMaxHp() {
        return mOrgStatus.hp + mExtraStatus.hp;
    }
    
    /// <summary>
    /// A copy, so RecvAction's local edits (such as halving vit for skill 112) do not reach the
    /// live status.
    /// </summary>
    public Status GetNowStatus() {
        Status ans = new Status();
        ans.Copy(mRealStatus);
        return ans;
    }
    
    /// <summary>
    /// The result is a ratio in 0 to 1, e.g. 120 of 240 gives 0.5; a max HP of 0 gives a float
    /// infinity or NaN rather than an exception.
    /// </summary>
    public float GetHpPersent() {
        return (float)mRealStatus.hp / (float)GetMaxHp();
    }
    
    /// <summary>
    /// Healing is negative damage, so the same clamping applies, and the sleep wake-up roll below
    /// is skipped for heals.
    /// </summary>
    private void HealHp(int point) {
        DamageHp(-point);
    }
    
    /// <summary>
    /// Subtracts, clamps through CheckHpCorrect (which may also apply the guts survival roll), and
    /// gives a sleeping unit hit by positive damage a coin toss to wake. A wake-up notifies the
    /// listener and rebuilds stats.
    /// </summary>
    private void DamageHp(int point) {
        mRealStatus.hp -= point;
        
        CheckHpCorrect();

        if (IsSleeping()) {
            if (point > 0 && MyRandom.CoinToss()) {
                System.Collections.Generic.List<int> noticeList = new System.Collections.Generic.List<int>();
                DeleteSpecifyBuffs(mPassiveBuffs, noticeList, ADD_STATE_ID_SLEEP);
                if (noticeList.Count > 0) {
                    mListener.OnRemoveState(mSide, mRealPositionId, noticeList);
                    CalcPassiveBuffs();
                }
            }
        }
    }
    
    /// <summary>
    /// The same test RecvAction uses to ignore an action.
    /// </summary>
    public bool IsCanRecvAction() {
        return !IsDead() && !IsHide();
    }
    
    /// <summary>
    /// Resolves one incoming action. The result is either a heal, or a damage roll (critical, then
    /// avoid and counter, then hit and damage). After that, counter wins over avoid, and effects
    /// and drain apply only when neither happened and the damage was valid. Hide and death handling
    /// come last.
    /// </summary>
    public void RecvAction(BattleAction action) {
        // Both statuses are copies taken before any change, so this hit uses the values as they
        // stood when it began.
        Status actorStatus = action.GetStatusManager().GetNowStatus();
        Status myStatus = GetNowStatus();
        
        if (IsDead() || IsHide()) {
            return;
        }
        
        bool avoid = false;
        bool counter = false;
        
        bool drain = false;
        int drainPoint = 0;
        
        bool isInvalidDamage = false;
        
        int actionSkillId = 0;
        
        MyDatabase db = MyDatabase.Instance;
        
        BattleDamageMasterData damageData = action.GetDamageMastarData();
        if (damageData != null) {
            // Heal amount is scaled first by the action's bonus and then by this unit's
            // healValPerBonus, each rounded up; 100 with 20 and 10 gives 120 and then 132. A zero
            // heal marks the action invalid, so none of its effects apply.
            if (damageData.kindId == Define.DB_DAMAGE_KIND_ID_HEAL || damageData.kindId == Define.DB_DAMAGE_KIND_ID_HEAL_MAGIC) {
                int healPoint = CalcHealPoint(actorStatus, damageData);
                if (healPoint != 0) {
                    healPoint = Mathf.CeilToInt(healPoint * ((100 + action.GetDamageBonus()) * PERCENT));
                    healPoint = Mathf.CeilToInt(healPoint * ((100 + mOrgStatus.healValPerBonus) * PERCENT));
                    
                    HealHp(healPoint);
                    
                    mListener.OnHeal(mSide, mRealPositionId, healPoint);
                } else {
                    isInvalidDamage = true;
                }
            } else if (damageData.damageRate > 0 || damageData.fixDamage > 0) {
                int actionTime = action.GetActionTime();
                // The defender's own planned skill for this turn decides guard, evasion, counter
                // and shield bonuses; a unit that cannot act is treated as skill 4001 level 1.
                int[] idAndLevel = GetThisTrunActiveSkillIdAndLevel(actionTime);
                if (!IsActable()) {
                    idAndLevel[0] = 4001;
                    idAndLevel[1] = 1;
                }
                
                actionSkillId = idAndLevel[0];
                int level = idAndLevel[1];
                
                int damage = 0;
                
                int actionElementsId = 0;
                
                // Rolled before anything else. A critical skips the avoid and counter pre-rolls,
                // and for physical hits it also skips the hit roll and vit defence.
                bool critical = JudgeCritical(actorStatus, damageData);
                
                if (damageData.kindId == Define.DB_DAMAGE_KIND_ID_PHYSICS) {
                    // A counter action can be neither avoided nor countered, so counters cannot
                    // chain.
                    if (!critical && !action.IsCounter()) {
                        int addAvoidRate = mParryAvoidRateBonus;
                        // The speed bonus applies only when the defender's planned skill has a
                        // damage row of kind 1 and element 3.
                        if (mIsSpeed) {
                            SkillSpecMasterData skillSpec =
                                db.GetSkillSpecMasterTable().SelectFromSkillIdAndLevel(actionSkillId, level);
                            BattleDamageMasterData skillDamageData =
                                db.GetBattleDamageMasterTable().SelectFromPrimaryKey(skillSpec.damageId);
                            if (skillDamageData != null && skillDamageData.kindId == 1 && skillDamageData.elementsId == 3) {
                                addAvoidRate += mSpeedAvoidRateBonus;
                            }
                        }
                        
                        // Planned-skill evasion: 4030 adds 80, 4055 adds 5 per level and 4083 adds
                        // 30.
                        if (actionSkillId == 4030) {
                            addAvoidRate += 80;
                        } else if (actionSkillId == 4055) {
                            addAvoidRate += 5 * level;
                        } else if (actionSkillId == 4083) {
                            addAvoidRate += 30;
                        }
                        
                        // Avoid and counter are rolled independently and both may succeed; the
                        // counter branch below is checked first.
                        avoid = PreJudgePhysicsAvoid(myStatus, damageData, addAvoidRate);
                        
                        int addCounterRate = mCounterRateBonus;
                        // Skill 16 adds 50 + 3 per level, so level 4 adds 62 on top of
                        // mCounterRateBonus.
                        if (actionSkillId == 16) {
                            addCounterRate += 50 + (3 * level);
                        }
                        if (actionSkillId == 4085 || actionSkillId == 4086 || actionSkillId == 4087) {
                            addCounterRate += 40;
                        }
                        
                        counter = PreJudgePhysicsCounter(myStatus, damageData, addCounterRate);
                    }

                    if (!avoid && !counter) {
                        // Halves vit on the local copy for this hit only.
                        if (actionSkillId == 112) {
                            myStatus.vit /= 2;
                        }
                        // CalcPhysicsDamage can itself set avoid, on a failed hit roll or zero raw
                        // damage, and invalid, on negative raw damage.
                        damage = CalcPhysicsDamage(myStatus, actorStatus, damageData, critical, out avoid, out isInvalidDamage, out actionElementsId);
                        if (damage > 0) {
                            // Guard cuts: skill 2 keeps 50% minus guardPerBonus percent (100 with
                            // 10 gives 40), 4005 keeps 80% and 4057 keeps 10%.
                            if (actionSkillId == 2) {
                                damage = Mathf.CeilToInt(damage * (0.5f - (mOrgStatus.guardPerBonus * PERCENT)));
                            } else if (actionSkillId == 4005) {
                                damage = Mathf.CeilToInt(damage * 0.8f);
                            } else if (actionSkillId == 4057) {
                                damage = Mathf.CeilToInt(damage * 0.1f);
                            }
                            
                            // Integer halving rounds down, so 75 becomes 37.
                            if (MyRandom.Get() < mIroncladGuardRate) {
                                damage /= 2;
                            }
                            
                            // The shooting guard roll only happens when the attacker or the row
                            // has a positive specialTargetCoefOne.
                            if (actorStatus.specialTargetCoefOne > 0 || damageData.specialTargetCoefOne > 0) {
                                if (MyRandom.Get() < mShootingGuardRate) {
                                    damage /= 2;
                                }
                            }
                        }
                    }
                } else if (damageData.kindId == Define.DB_DAMAGE_KIND_ID_MAGIC) {
                    if (!critical && !action.IsCounter()) {
                        int addAvoidRate = mMagicNeutralAvoidRateBonus;
                        
                        if (actionSkillId == 4031) {
                            addAvoidRate += 80;
                        } else if (actionSkillId == 4083) {
                            addAvoidRate += 30;
                        }
                        
                        avoid = PreJudgeMagicAvoid(myStatus, damageData, addAvoidRate);
                        
                        int addCounterRate = mMagicReflectCounterRateBonus;
                        
                        counter = PreJudgeMagicCounter(myStatus, damageData, addCounterRate);
                    }

                    if (!avoid && !counter) {
                        damage = CalcMagicDamage(myStatus, actorStatus, damageData, critical, out avoid, out isInvalidDamage, out actionElementsId);
                        if (damage > 0) {
                            // Against magic, guard skill 2 is a flat half and ignores
                            // guardPerBonus.
                            if (actionSkillId == 2) {
                                damage /= 2;
                            } else if (actionSkillId == 4005) {
                                damage = Mathf.CeilToInt(damage * 0.8f);
                            }
                        }
                    }
                }

                // Shared post-processing: shield, this unit's damage cut, the attacker's bonus,
                // then the critical bonus, each rounded up. 100 with cut 10, bonus 20 and critical
                // 50 gives 90, 108, then 162.
                if (!avoid && !counter) {
                    if (damage > 0) {
                        // Shield mitigation applies only when the defender's planned skill has a
                        // damage row of kind 1 and element 5.
                        if (mIsShield) {
                            SkillSpecMasterData skillSpec =
                                db.GetSkillSpecMasterTable().SelectFromSkillIdAndLevel(actionSkillId, level);
                            BattleDamageMasterData skillDamageData =
                                db.GetBattleDamageMasterTable().SelectFromPrimaryKey(skillSpec.damageId);                        
                            if (skillDamageData != null && skillDamageData.kindId == 1 && skillDamageData.elementsId == 5) {
                                damage = Mathf.CeilToInt(damage * ((100 - mShieldMitigationBonus) * PERCENT));
                            }
                        }
                        
                        damage = Mathf.CeilToInt(damage * ((100 - mOrgStatus.damageCutPerBonus) * PERCENT));
                        damage = Mathf.CeilToInt(damage * ((100 + action.GetDamageBonus()) * PERCENT));

                        if (critical) {
                            damage = Mathf.CeilToInt(damage * ((100 + action.GetCriticalDamageBonus()) * PERCENT));
                        }
                        
                        // Skills 4014 and 4028 drain half the final damage; otherwise a positive
                        // drain bonus drains that percent, rounded up. Counters never drain.
                        if (!action.IsCounter()) {
                            int actionId = action.GetSkillId();
                            int drainBonus = action.GetDrainBonus();
                            if (actionId == 4014 || actionId == 4028) {
                                drain = true;
                                drainPoint = damage / 2;
                            } else if (drainBonus > 0) {
                                drain = true;
                                drainPoint = Mathf.CeilToInt(damage * (drainBonus * PERCENT));
                            }
                        }
                    }
                    
                    // Runs even when damage is 0, so zero hits still notify, and negative damage
                    // from absorbed elements raises HP through DamageHp.
                    DamageHp(damage);
                    
                    mListener.OnDamage(mSide, mRealPositionId, damage, actionElementsId, critical);
                }
            }
        }
        
        // Outcomes are exclusive in this order: counter, then avoid, then effects and drain when
        // the action was valid.
        if (counter) {
            mListener.OnCounter(mSide, mRealPositionId);
            // Skills 4085 to 4087 counter with one fixed effect (1, 3 or 6) at 100% and a single
            // hit of 10 fixed damage. The action's damage row and effects are saved first and
            // restored after CounterAction, so other targets of the same action see it unchanged.
            if (actionSkillId == 4085 || actionSkillId == 4086 || actionSkillId == 4087) {
                System.Collections.Generic.List<BattleEffectMasterData> orgEffectDatas =
                    new System.Collections.Generic.List<BattleEffectMasterData>();
                System.Collections.Generic.List<int> orgEffectRates = new System.Collections.Generic.List<int>();
                
                BattleDamageMasterData tmpDamageData = new BattleDamageMasterData();
                action.CopyAndResetAllEffect(ref orgEffectDatas, ref orgEffectRates);
                
                System.Collections.Generic.List<BattleEffectMasterData> effectDatas =
                    new System.Collections.Generic.List<BattleEffectMasterData>();
                System.Collections.Generic.List<int> effectRates = new System.Collections.Generic.List<int>();
                effectRates.Add(100);
                
                BattleEffectMasterTable effectMasterTable = db.GetBattleEffectMasterTable();
                if (actionSkillId == 4085) {
                    effectDatas.Add(effectMasterTable.SelectFromPrimaryKey(1));
                } else if (actionSkillId == 4086) {
                    effectDatas.Add(effectMasterTable.SelectFromPrimaryKey(3));                    
                } else if (actionSkillId == 4087) {
                    effectDatas.Add(effectMasterTable.SelectFromPrimaryKey(6));                    
                }
                
                action.SetAllEffect(effectDatas, effectRates);
                BattleDamageMasterData counterDamageData = action.GetDamageMastarData();
                tmpDamageData.DeepCopy(counterDamageData);
                counterDamageData.attackNum = 1;
                counterDamageData.damageRate = 0;
                counterDamageData.fixDamage = 10;
                action.CounterAction();
                counterDamageData.DeepCopy(tmpDamageData);
                action.ResetAllEffect();
                action.SetAllEffect(orgEffectDatas, orgEffectRates);
            } else {
                action.CounterAction();
            }
        } else if (avoid) {
            mListener.OnAvoid(mSide, mRealPositionId);
        } else if (!isInvalidDamage) {
            // An effect this unit applies to itself gets one extra turn on positive durations.
            int addTurn = 0;
            StatusManager actorStatusManager = action.GetStatusManager();
            if (actorStatusManager.GetPowerSide() == GetPowerSide() && actorStatusManager.GetNowPositionId() == GetNowPositionId()) {
                addTurn = 1;
            }

            // Dead targets receive no states.
            if (!IsDead()) {
                System.Collections.Generic.List<AddStateMasterData> noticeList = new System.Collections.Generic.List<AddStateMasterData>();

                System.Collections.Generic.List<BattleEffectMasterData> effectDatas = action.GetEffectDatas();
                System.Collections.Generic.List<int> effectRates = action.GetEffectInvokeRates();

                BattleEffectMasterTable effectMasterTable = db.GetBattleEffectMasterTable();

                int i = 0;
                foreach (BattleEffectMasterData effectData in effectDatas) {
                    int invokeRate = effectRates[i];

                    if (effectData != null) {
                        // With balance, only hide and death effects are rolled.
                        if (!mIsBalance || effectData.addStateId == ADD_STATE_ID_HIDE || effectData.addStateId == ADD_STATE_ID_DEATH) {
                            if (JudgeAddState(myStatus, effectData, invokeRate)) {
                                AddStateMasterData notice = db.GetAddStateMasterTable().SelectFromPrimaryKey(effectData.addStateId);
                                // kindFlg chooses the passive list, which rebuilds stats at once,
                                // or the active list, which takes effect at turn end.
                                if (effectData.kindFlg) {
                                    AddPassiveBuff(effectData, addTurn);
                                } else {
                                    AddActiveBuff(effectData, addTurn);
                                }
                                noticeList.Add(notice);
                                
                                // A landed death effect sets HP to 0, replaces any earlier notices
                                // so only death is reported, and stops the remaining effects.
                                if (notice.id == ADD_STATE_ID_DEATH) {
                                    mRealStatus.hp = 0;
                                    noticeList.Clear();
                                    noticeList.Add(notice);
                                    break;
                                }
                            }
                        }
                    }

                    i++;
                }

                if (noticeList.Count > 0) {
                    mListener.OnAddState(mSide, mRealPositionId, noticeList);
                }
            }

            // Drain briefly turns the action into a single heal of drainPoint (kind 0 becomes 2
            // and anything else becomes 3), sends it back through CounterAction, then restores the
            // row and effects. Damage 90 with drain bonus 20 returns 18.
            if (drain) {
                System.Collections.Generic.List<BattleEffectMasterData> orgEffectDatas =
                    new System.Collections.Generic.List<BattleEffectMasterData>();
                System.Collections.Generic.List<int> orgEffectRates = new System.Collections.Generic.List<int>();
                
                BattleDamageMasterData tmpDamageData = new BattleDamageMasterData();
                action.CopyAndResetAllEffect(ref orgEffectDatas, ref orgEffectRates);
                
                BattleDamageMasterData drainDamageData = action.GetDamageMastarData();
                tmpDamageData.DeepCopy(drainDamageData);
                
                drainDamageData.kindId = (drainDamageData.kindId == 0) ? 2 : 3;
                drainDamageData.attackNum = 1;
                drainDamageData.damageRate = 0;
                drainDamageData.fixDamage = drainPoint;
                action.CounterAction();
                
                drainDamageData.DeepCopy(tmpDamageData);
                action.SetAllEffect(orgEffectDatas, orgEffectRates);
            }
        }
        
        // Hide is handled before death, so a hidden unit that also reached 0 HP goes through both.
        if (IsHide()) {
            Hide();
        }
        
        if (IsDead()) {
            if (action.GetSkillId() == 18) {
                mIsExpDouble = true;
            }
            Dead();
        }
    }

    private void Hide() {
        HideOrDead(false);
    }

    private void Dead() {
        HideOrDead(true);
    }

    /// <summary>
    /// Normal buffs are cleared first in both cases. On death, a PLAYER_HERO that is not immortal,
    /// on a stage where units can be lost, always takes SP damage from the listener. With dragon
    /// blood and a positive SP result, the unit revives at half max HP (241 gives 120) instead of
    /// dying.
    /// </summary>
    private void HideOrDead(bool isDead) {
        DeleteAllNormalBuffs();
        
        if (isDead) {
            bool revival = false;
            int revivalHp = 0;
            if (GetPowerSide() == POWER_SIDE.PLAYER_HERO && !mIsImmortal && mIsLostableStage) {
                int spPoint = mListener.OnDamageSp(mSide, mRealPositionId);
                if (mIsDragonBlood && spPoint > 0) {
                    revivalHp = GetMaxHp() / 2;
                    revival = true;
                }
            }
            
            if (!revival) {
                mListener.OnDead(mSide, mRealPositionId, mIsExpDouble);
            } else {
                HealHp(revivalHp);
                mListener.OnHeal(mSide, mRealPositionId, revivalHp);
            }
        } else {
            mListener.OnHide(mSide, mRealPositionId);
        }
    }

    /// <summary>
    /// Critical chance is the attacker's criticalRate plus ceil(luk / 200) plus the row's
    /// addCriticalRate; luk 250 adds 2, so 5 + 2 + 3 gives a roll below 10.
    /// </summary>
    private bool JudgeCritical(Status actorStatus, BattleDamageMasterData damageData) {
        int _criticalRate = actorStatus.criticalRate + Mathf.CeilToInt(actorStatus.luk / 200.0f) + damageData.addCriticalRate;
        return MyRandom.Get() < _criticalRate;
    }

    /// <summary>
    /// A row with addHitRate of 100 or more can never be avoided or countered here.
    /// </summary>
    private bool PreJudgePhysicsAvoid(Status myStatus, BattleDamageMasterData damageData, int addAvoidRate) {
        if (damageData.addHitRate < 100) {
            return MyRandom.Get() < (myStatus.avoidRate + addAvoidRate);
        }
        return false;
    }

    private bool PreJudgePhysicsCounter(Status myStatus, BattleDamageMasterData damageData, int addCounterRate) {
        if (damageData.addHitRate < 100) {
            return MyRandom.Get() < (myStatus.counterRate + addCounterRate);
        }
        return false;
    }
    
    /// <summary>
    /// Magic avoid and counter ignore addHitRate and roll only against the defender's magic rates
    /// plus the bonus.
    /// </summary>
    private bool PreJudgeMagicAvoid(Status myStatus, BattleDamageMasterData damageData, int addAvoidRate) {
        return MyRandom.Get() < (myStatus.magicAvoidRate + addAvoidRate);
    }

    private bool PreJudgeMagicCounter(Status myStatus, BattleDamageMasterData damageData, int addCounterRate) {
        return MyRandom.Get() < (myStatus.magicCounterRate + addCounterRate);
    }
    
    /// <summary>
    /// Non-critical hits must first pass JudgePhysicsHit. Raw damage is str times the special and
    /// element coefficients: 0 counts as an avoid, and below 0 marks it invalid. Positive raw loses
    /// half vit (none on a critical), floors at 0, then gains the MyRandom.Get(2) term.
    /// Variability, damageRate and fixDamage follow. Example: str 100, coefficients 1, vit 60,
    /// random 1, variability 0, rate 150 gives 71 * 1.5 = 106.5, which becomes 107.
    /// </summary>
    private int CalcPhysicsDamage(Status myStatus, Status actorStatus, BattleDamageMasterData damageData, bool isCritical, out bool isAvoid, out bool isInvalidDamage, out int attackElementsId) {
        isAvoid = false;
        isInvalidDamage = false;
        attackElementsId = 0;
        
        if (!isCritical) {
            if (!JudgePhysicsHit(myStatus, actorStatus, damageData)) {
                isAvoid = true;
                return 0;
            }
        }
        
        float specialCoef = GetSpecialAttackCoef(actorStatus, damageData, IsFlying(), IsUndead(), IsDragon());
        
        float attackElementsCoef = GetElementsAttackCoef(myStatus, actorStatus, damageData, out attackElementsId);
        
        float rawDamage = actorStatus.str * specialCoef * attackElementsCoef;
        if (rawDamage == 0) {
            isAvoid = true;
            return 0;
        } else if (rawDamage < 0) {
            isInvalidDamage = true;
        }
        
        float def = (isCritical) ? 0 : (myStatus.vit / 2f);
        float damage;
        if (rawDamage < 0) {
            // Negative raw damage is halved and the random term is subtracted, so the result stays
            // negative and fixDamage is not added.
            damage = rawDamage / 2;
            damage -= MyRandom.Get(2);
        } else {
            damage = rawDamage - def;
            if (damage < 0) {
                damage = 0;
            }
            damage += MyRandom.Get(2);
        }
        damage *= PercentToValue(GetVariability() + 100);
        damage *= PercentToValue(damageData.damageRate);
        if (rawDamage > 0) {
            damage += damageData.fixDamage;
        }
        
        return Mathf.CeilToInt(damage);
    }

    /// <summary>
    /// Each trait the defender has multiplies in (100 + attacker coefficient)% times (100 + row
    /// coefficient)%. Traits stack: flying with 20 and 10 gives 1.2 * 1.1 = 1.32. A null
    /// actorStatus is replaced by a new Status, so only that Status's own values join the row's.
    /// </summary>
    private float GetSpecialAttackCoef(Status actorStatus, BattleDamageMasterData damageData, bool isFlying, bool isUndead, bool isDragon) {
        if (actorStatus == null) {
            actorStatus = new Status();        
        }
        
        float defineCoefOne = 1;
        float defineCoefTwo = 1;
        float defineCoefThree = 1;
        if (isFlying) {
            defineCoefOne = PercentToValue(actorStatus.specialTargetCoefOne + 100) * PercentToValue(damageData.specialTargetCoefOne + 100);
        }
        if (isUndead) {
            defineCoefTwo = PercentToValue(actorStatus.specialTargetCoefTwo + 100) * PercentToValue(damageData.specialTargetCoefTwo + 100);
        }
        if (isDragon) {
            defineCoefThree = PercentToValue(actorStatus.specialTargetCoefThree + 100) * PercentToValue(damageData.specialTargetCoefThree + 100);
        }
        return defineCoefOne * defineCoefTwo * defineCoefThree;
    }

    /// <summary>
    /// Gathers the attacker's elements plus the row's element, ignores id 0, and keeps the one the
    /// defender resists least, with later ids winning ties. Ids index fire to dark, so they must be
    /// 1 to 7. The coefficient is (100 - res)%: res 30 gives 0.7, -50 gives 1.5, 150 gives -0.5.
    /// With no element it is 1.0 and the element id is 0.
    /// </summary>
    private float GetElementsAttackCoef(Status myStatus, Status actorStatus, BattleDamageMasterData damageData, out int attackElementsId) {
        if (actorStatus == null) {
            actorStatus = new Status();        
        }
        
        int finalRes = 0;
        bool isSet = false;
        attackElementsId = 0;
        System.Collections.Generic.List<int> elementsIds =
            new System.Collections.Generic.List<int>(actorStatus.elementsIds);
        elementsIds.Add(damageData.elementsId);
        int[] resList = new int[] {
            myStatus.fireRes, myStatus.waterRes, myStatus.thunderRes, myStatus.windRes, myStatus.earthRes, myStatus.lightRes, myStatus.darkRes
        };
        foreach (int attackElementsId1 in elementsIds) {
            if (attackElementsId1 > 0) {
                int res = resList[attackElementsId1 - 1];
                if (isSet) {
                    if (res <= finalRes) {
                        finalRes = res;
                        attackElementsId = attackElementsId1;
                    }
                } else {
                    isSet = true;
                    finalRes = res;
                    attackElementsId = attackElementsId1;
                }
            }
        }
        
        return PercentToValue((finalRes * -1) + 100);
    }

    /// <summary>
    /// Hit chance is ceil(90 * coefficient) + addHitRate, where the coefficient compares the
    /// attacker's dex + 0.2 luk with the defender's agi + 0.8 luk. Defender 60/50 gives 100 and
    /// attacker 140/50 gives 150, so the coefficient is 1 + 50 / 100 / 2 = 1.25, and 112.5 becomes
    /// 113.
    /// </summary>
    private bool JudgePhysicsHit(Status myStatus, Status actorStatus, BattleDamageMasterData damageData) {
        float baseAgi = myStatus.agi + (myStatus.luk * 0.8f);
        float actorAgi =  actorStatus.dex + (actorStatus.luk * 0.2f);
        float agiCoef = 1 + ((actorAgi - baseAgi) / baseAgi / 2);
        float baseHitRate = 90;
        int hitRate = Mathf.CeilToInt(baseHitRate * agiCoef);
        hitRate += damageData.addHitRate;
        return MyRandom.Get() < hitRate;
    }

    /// <summary>
    /// Magic skips the hit roll and reads only the row for special and element coefficients. Raw
    /// damage comes from intl, and defence is (0.4 vit + 0.8 intl) halved, or divided by 3 on a
    /// critical: vit 50 and intl 100 give 50, or about 33.3. The remaining steps match
    /// CalcPhysicsDamage.
    /// </summary>
    private int CalcMagicDamage(Status myStatus, Status actorStatus, BattleDamageMasterData damageData, bool isCritical, out bool isAvoid, out bool isInvalidDamage, out int attackElementsId) {
        isAvoid = false;
        isInvalidDamage = false;
        attackElementsId = 0;
        
        float specialCoef = GetSpecialAttackCoef(null, damageData, IsFlying(), IsUndead(), IsDragon());
        
        float attackElementsCoef = GetElementsAttackCoef(myStatus, null, damageData, out attackElementsId);
        
        float rawDamage = actorStatus.intl * specialCoef * attackElementsCoef;
        if (rawDamage == 0) {
            isAvoid = true;
            return 0;
        } else if (rawDamage < 0) {
            isInvalidDamage = true;
        }
        
        float def = ((myStatus.vit * 0.4f) + (myStatus.intl * 0.8f)) / ((isCritical) ? 3 : 2);
        float damage;
        if (rawDamage < 0) {
            damage = rawDamage / 2;
            damage -= MyRandom.Get(2);
        } else {
            damage = rawDamage - def;
            if (damage < 0) {
                damage = 0;
            }
            damage += MyRandom.Get(2);
        }
        damage *= PercentToValue(GetVariability() + 100);
        damage *= PercentToValue(damageData.damageRate);
        if (rawDamage > 0) {
            damage += damageData.fixDamage;
        }
        
        return Mathf.CeilToInt(damage);
    }

    /// <summary>
    /// Heal is intl * damageRate%, scaled by variability, plus fixDamage, then multiplied by the
    /// special coefficient for this unit's traits. Intl 80, rate 150, variability 0 and fix 10 give
    /// 130.
    /// </summary>
    private int CalcHealPoint(Status actorStatus, BattleDamageMasterData damageData) {
        float healPoint = actorStatus.intl * PercentToValue(damageData.damageRate);
        healPoint *= PercentToValue(GetVariability() + 100);
        healPoint += damageData.fixDamage;
        
        float specialCoef = GetSpecialAttackCoef(actorStatus, damageData, IsFlying(), IsUndead(), IsDragon());
        healPoint *= specialCoef;
        
        return Mathf.CeilToInt(healPoint);
    }

    /// <summary>
    /// The matching resistance is rolled first and blocks the state outright. A negative resistance
    /// adds its magnitude to invokeRate, so -20 on 30 gives 50. States 10 to 17 use
    /// mDeclineStatusResBonus, and unlisted ids use 0.
    /// </summary>
    private bool JudgeAddState(Status myStatus, BattleEffectMasterData effectData, int invokeRate) {
        int res = 0;

        switch (effectData.addStateId) {
        case 1: // Poison
            res = myStatus.poisonRes;
            break;
        case 2: // Paralysis
            res = myStatus.paralysisRes;
            break;
        case 3: // Blind
            res = myStatus.blindRes;
            break;
        case 4: // Sleep
            res = myStatus.sleepRes;
            break;
        case 5: // Panic
        case 9: // Angry
            res = myStatus.panicRes;
            break;
        case 6: // Silence
            res = myStatus.silentRes;
            break;
        case 7: // Death
            res = myStatus.deathRes;
            break;
        case 10:
        case 11:
        case 12:
        case 13:
        case 14:
        case 15:
        case 16:
        case 17:
            res = mDeclineStatusResBonus;
            break;
        }

        if (MyRandom.Get() < res) {
            return false;
        }

        if (res < 0) {
            invokeRate += Mathf.Abs(res); 
        }
        
        return MyRandom.Get() < invokeRate;
    }

    private void AddPassiveBuff(BattleEffectMasterData effectData, int addTurn) {
        AddBuff(effectData, mPassiveBuffs, addTurn);
    }
    
    private void AddActiveBuff(BattleEffectMasterData effectData, int addTurn) {
        AddBuff(effectData, mActiveBuffs, addTurn);
    }

    /// <summary>
    /// Replaces the first buff with the same state, then adds the new one. The break after Remove
    /// is required, since changing a List during foreach throws on the next step. Only positive
    /// durations get addTurn, so the negative values that DeleteAllNormalBuffs and
    /// DeleteOnlyOneTurnBuffs look for stay as they are.
    /// </summary>
    private void AddBuff(BattleEffectMasterData effectData, System.Collections.Generic.List<Buff> buffList, int addTurn) {
        foreach (Buff b in buffList) {
            if (b.IsSameState(effectData.addStateId)) {
                buffList.Remove(b);
                break;
            }
        }
        
        int maxTurn = effectData.effectTrun;
        if (maxTurn > 0) {
            maxTurn += addTurn;
        }
        
        AddStateMasterData stateData =
            MyDatabase.Instance.GetAddStateMasterTable().SelectFromPrimaryKey(effectData.addStateId);
        buffList.Add(new Buff(effectData.id, effectData.addStateId, stateData.isBuff, maxTurn));
        
        if (effectData.kindFlg) {
            CalcPassiveBuffs();
        }
    }
    
    /// <summary>
    /// Rebuilds the live status from a copy of the base plus passive-buff terms, corrections and
    /// the extra layer, keeping current hp. It does not clamp hp to a lowered max.
    /// </summary>
    private void CalcPassiveBuffs() {
        Status calcStatus = GetOrgStatus();
        
        calcStatus.Add(CalcBuffStatus(mPassiveBuffs));
        calcStatus.Add(mCorrectStatus);
        calcStatus.Add(mExtraStatus);
        
        calcStatus.hp = mRealStatus.hp;
        
        mRealStatus.Copy(calcStatus);
    }
    
    /// <summary>
    /// The HP change is the active buffs' hp sum plus regenerate percent of max HP (max 200 with 5
    /// gives +10). Losses are reported as damage with element -1 and can kill the unit here; gains
    /// are reported as heals.
    /// </summary>
    private void CalcActiveBuffs() {
        Status calcStatus = CalcBuffStatus(mActiveBuffs);
        
        calcStatus.hp += Mathf.CeilToInt(GetMaxHp() * (mOrgStatus.regeneratePerBonus * PERCENT));
        
        mRealStatus.Add(calcStatus);
        CheckHpCorrect();
        
        if (calcStatus.hp < 0) {
            mListener.OnDamage(mSide, mRealPositionId, -calcStatus.hp, -1, false);
            
            if (IsDead()) {
                Dead();
            }
        } else if (calcStatus.hp > 0) {
            mListener.OnHeal(mSide, mRealPositionId, calcStatus.hp);
        }
    }

    /// <summary>
    /// For each buff, the effect row is looked up by the buff's id. hp and the primary stats come
    /// from the base status passed through Status.Mul with the row, while resistances, rates and
    /// special coefficients are added as flat row values.
    /// </summary>
    private Status CalcBuffStatus(System.Collections.Generic.List<Buff> buffList) {
        Status calcStatus = new Status();
        
        BattleEffectMasterTable effectMasterTable = MyDatabase.Instance.GetBattleEffectMasterTable();
        
        foreach (Buff b in buffList) {
            BattleEffectMasterData effectData = effectMasterTable.SelectFromPrimaryKey(b.GetId());
            
            Status per = GetOrgStatus();
            per.Mul(effectData, PERCENT);

            calcStatus.hp += per.hp;

            calcStatus.str += per.str;
            calcStatus.vit += per.vit;
            calcStatus.intl += per.intl;
            calcStatus.agi += per.agi;
            calcStatus.dex += per.dex;
            calcStatus.luk += per.luk;

            calcStatus.fireRes += effectData.fireRes;
            calcStatus.waterRes += effectData.waterRes;
            calcStatus.thunderRes += effectData.thunderRes;
            calcStatus.windRes += effectData.windRes;
            calcStatus.earthRes += effectData.earthRes;
            calcStatus.lightRes += effectData.lightRes;
            calcStatus.darkRes += effectData.darkRes;

            calcStatus.poisonRes += effectData.poisonRes;
            calcStatus.paralysisRes += effectData.paralysisRes;
            calcStatus.blindRes += effectData.blindRes;
            calcStatus.sleepRes += effectData.sleepRes;
            calcStatus.panicRes += effectData.panicRes;
            calcStatus.silentRes += effectData.silentRes;
            calcStatus.deathRes += effectData.deathRes;

            calcStatus.avoidRate += effectData.avoidRate;
            calcStatus.counterRate += effectData.counterRate;
            calcStatus.magicAvoidRate += effectData.magicAvoidRate;
            calcStatus.magicCounterRate += effectData.magicCounterRate;
            calcStatus.criticalRate += effectData.criticalRate;

            calcStatus.specialTargetCoefOne += effectData.specialTargetCoefOne;
            calcStatus.specialTargetCoefTwo += effectData.specialTargetCoefTwo;
            calcStatus.specialTargetCoefThree += effectData.specialTargetCoefThree;
        }
        
        return calcStatus;
    }

    /// <summary>
    /// Clamps hp to between 0 and max HP. A unit with isGuts that drops to 0 has a roll below 15 to
    /// stay at 1.
    /// </summary>
    private void CheckHpCorrect() {
        if (mRealStatus.hp <= 0) {
            mRealStatus.hp = 0;
            if (mOrgStatus.isGuts && MyRandom.Get() < 15) {
                mRealStatus.hp = 1;
            }
        } else if (mRealStatus.hp > GetMaxHp()) {
            mRealStatus.hp = GetMaxHp();
        }
    }

    /// <summary>
    /// Active effects apply before the countdown, so a buff still acts on its last turn. Both lists
    /// expire together with one notice, then stats are rebuilt.
    /// </summary>
    private void CalcBuff() {
        CalcActiveBuffs();

        System.Collections.Generic.List<int> noticeList = new System.Collections.Generic.List<int>();
        DeleteCountOverBuffs(mActiveBuffs, noticeList);
        DeleteCountOverBuffs(mPassiveBuffs, noticeList);

        if (noticeList.Count > 0) {
            mListener.OnRemoveState(mSide, mRealPositionId, noticeList);
        }
        
        CalcPassiveBuffs();
    }

    /// <summary>
    /// The index advances only when nothing is removed, because removal shifts the next buff into
    /// the same slot.
    /// </summary>
    private void DeleteCountOverBuffs(System.Collections.Generic.List<Buff> buffList, System.Collections.Generic.List<int> noticeList) {
        int i = 0;
        while (i < buffList.Count) {
            Buff buff = buffList[i];
            if (buff.CountUp()) {
                buffList.Remove(buff);
                noticeList.Add(buff.GetAddStateId());
            } else {
                i++;
            }
        }
    }
    
    private void DeleteSpecifyBuffs(System.Collections.Generic.List<Buff> buffList, System.Collections.Generic.List<int> noticeList, int specifyAddStateId) {
        int i = 0;
        while (i < buffList.Count) {
            Buff buff = buffList[i];
            if (buff.GetAddStateId() == specifyAddStateId) {
                buffList.Remove(buff);
                noticeList.Add(buff.GetAddStateId());
            } else {
                i++;
            }
        }
    }
    
    /// <summary>
    /// Buffs with max turn -1 are kept, and every other buff is removed.
    /// </summary>
    private void DeleteAllNormalBuffs(System.Collections.Generic.List<Buff> buffList, System.Collections.Generic.List<int> noticeList) {
        int i = 0;
        while (i < buffList.Count) {
            Buff buff = buffList[i];
            if (buff.GetMaxTurn() != -1) {
                buffList.Remove(buff);
                noticeList.Add(buff.GetAddStateId());
            } else {
                i++;
            }
        }
    }
    
    /// <summary>
    /// Removes only buffs with max turn -2.
    /// </summary>
    private void DeleteOnlyOneTurnBuffs(System.Collections.Generic.List<Buff> buffList, System.Collections.Generic.List<int> noticeList) {
        int i = 0;
        while (i < buffList.Count) {
            Buff buff = buffList[i];
            if (buff.GetMaxTurn() == -2) {
                buffList.Remove(buff);
                noticeList.Add(buff.GetAddStateId());
            } else {
                i++;
            }
        }
    }

    /// <summary>
    /// Averages two draws of MyRandom.Get(41) - 20 and rounds with Mathf.Round, which sends halves
    /// to the even integer; -3 and 4 average 0.5 and give 0.
    /// </summary>
    private int GetVariability() {
        float totalVar = 0;
        int divide = 2;
        for (int i = 0; i < divide; i++) {
            totalVar += MyRandom.Get(41) - 20;
        }
        return (int)(Mathf.Round(totalVar / divide));
    }

    /// <summary>
    /// 150 gives 1.5, and negative percents give negative factors.
    /// </summary>
    private float PercentToValue(int per) {
        return per / 100.0f;
    }

    /// <summary>
    /// Empty virtual hook for subclasses.
    /// </summary>
    public virtual void Remove() {
    }

    /// <summary>
    /// Stats are rebuilt and the listener notified only when something was removed.
    /// </summary>
    public void DeleteAllNormalBuffs() {
        System.Collections.Generic.List<int> noticeList = new System.Collections.Generic.List<int>();
        DeleteAllNormalBuffs(mActiveBuffs, noticeList);
        DeleteAllNormalBuffs(mPassiveBuffs, noticeList);
        if (noticeList.Count > 0) {
            CalcPassiveBuffs();
            mListener.OnRemoveState(mSide, mRealPositionId, noticeList);
        }
    }

    public void DeleteOnlyOneTurnBuffs() {
        System.Collections.Generic.List<int> noticeList = new System.Collections.Generic.List<int>();
        DeleteOnlyOneTurnBuffs(mActiveBuffs, noticeList);
        DeleteOnlyOneTurnBuffs(mPassiveBuffs, noticeList);
        if (noticeList.Count > 0) {
            CalcPassiveBuffs();
            mListener.OnRemoveState(mSide, mRealPositionId, noticeList);
        }
    }

    /// <summary>
    /// These drop and experience bonuses come from the base status only.
    /// </summary>
    public int GetEnchantItemDropRateBonus() {
        return mOrgStatus.itemDropRateBonus;
    }

    public int GetEnchantRareDropRateBonus() {
        return mOrgStatus.rareDropRateBonus;
    }

    public int GetEnchantExpUpPerBonus() {
        return mOrgStatus.expUpPerBonus;
    }

    /// <summary>
    /// Replaces the extra layer and rebuilds stats; withHp then fills HP to the new max, and
    /// without it hp is left unclamped.
    /// </summary>
    public void SetExtraStatus(Status status, bool withHp) {
        mExtraStatus.Copy(status);
        CalcPassiveBuffs();
        if (withHp) {
            mRealStatus.hp = GetMaxHp();
        }
    }
    
    /// <summary>
    /// per is a fraction of base HP, so 0.25 on 200 adds 50 max HP. CheckHpCorrect then lowers
    /// current HP if the max shrank.
    /// </summary>
    public void SetExtraMaxHpPer(decimal per) {
        mExtraStatus.hp = Mathf.CeilToInt((float)(per * mOrgStatus.hp));
        CheckHpCorrect();
    }
    
    /// <summary>
    /// per is a fraction of max HP, so 0.3 on 241 adds 73. The listener receives that amount even
    /// when clamping kept less.
    /// </summary>
    public void ExtraHeal(float per) {
        int addHp = Mathf.CeilToInt(GetMaxHp() * per);
        mRealStatus.hp += addHp;
        CheckHpCorrect();
        mListener.OnHeal(mSide, mRealPositionId, addHp);
    }
}
