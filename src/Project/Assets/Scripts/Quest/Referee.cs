/*
 * Runs battle rounds as a coroutine. A set holds three turns, each turn has three timings, and
 * within a timing the two teams take turns acting until a full pass produces no action. The set,
 * turn, timing and cursor counters come in through the constructor and can be read back, so a
 * battle can resume mid-set. The listener is told when a turn starts, when either side loses and
 * when a set ends. Call SetPartyTeam and SetEnemyTeam before SetOrder, because SetOrder copies
 * those references.
 */
using MyLib;
using System;
using System.Collections;
using UnityEngine;

public class Referee : IAnimationSpeed
{
	private TeamManager mFirstTeam;

	private TeamManager mSecondTeam;

	private TeamManager mPartyTeam;

	private TeamManager mEnemyTeam;

	private int mActionSet;

	private int mActionTurn;

	private int mActionTiming;

	private int mTeamCorsorIndex;

	private bool mIsPartyFirst;

	private RefereeEventListener mListener;

	/// <summary>
	/// This is the delay after each action; it stays at 0.7 until SetAnimationSpeed receives one of
	/// the three known speeds.
	/// </summary>
	private float mWaitTime = 0.7f;

	public Referee(int actionSet, int actionTurn, int actionTiming, int teamCorsorIndex, RefereeEventListener listener)
	{
		mActionSet = actionSet;
		mActionTurn = actionTurn;
		mActionTiming = actionTiming;
		mTeamCorsorIndex = teamCorsorIndex;
		mListener = listener;
	}

	public int GetNowActionSet()
	{
		return mActionSet;
	}

	public int GetNowActionTurn()
	{
		return mActionTurn;
	}

	public int GetNowActionTiming()
	{
		return mActionTiming;
	}

	public int GetNowTeamCorsorIndex()
	{
		return mTeamCorsorIndex;
	}

	public bool GetOrder()
	{
		return mIsPartyFirst;
	}

	public void SetPartyTeam(TeamManager team)
	{
		mPartyTeam = team;
	}

	public void SetEnemyTeam(TeamManager team)
	{
		mEnemyTeam = team;
	}

	public void SetOrder(bool isPartyFirst)
	{
		mIsPartyFirst = isPartyFirst;
		if (isPartyFirst)
		{
			mFirstTeam = mPartyTeam;
			mSecondTeam = mEnemyTeam;
		}
		else
		{
			mFirstTeam = mEnemyTeam;
			mSecondTeam = mPartyTeam;
		}
	}

	public void SetAnimationSpeed(ANIMATION_SPEED speed)
	{
		float waitTime;
		switch (speed)
		{
		case ANIMATION_SPEED.NORMAL:
			waitTime = 0.5f;
			break;
		case ANIMATION_SPEED.SPEEDY:
			waitTime = 0.25f;
			break;
		case ANIMATION_SPEED.IMMEDIATELY:
			waitTime = 0.125f;
			break;
		default:
			// Any other speed value leaves the current delay unchanged.
			return;
		}
		mWaitTime = waitTime;
	}

	public void StartTurn(MonoBehaviour mono)
	{
		mono.StartCoroutine(ProceedTurn());
	}

	private IEnumerator ProceedTurn()
	{
		bool isEnd = false;
		// If either side has already lost when the turn starts, the listener is notified and no
		// actions run.
		if (mPartyTeam.IsGameover())
		{
			isEnd = true;
			mListener.OnPartyGameover();
		}
		else if (mEnemyTeam.IsGameover())
		{
			isEnd = true;
			mListener.OnEnemyGameover();
		}
		if (!isEnd)
		{
			// from[k] acts against to[k]: index 0 is the first team attacking the second, and
			// index 1 is the reverse.
			TeamManager[] from = new TeamManager[2]
			{
				mFirstTeam,
				mSecondTeam
			};
			TeamManager[] to = new TeamManager[2]
			{
				mSecondTeam,
				mFirstTeam
			};
			while (mActionTurn < 3)
			{
				if (!mListener.OnActionTurnStart(mActionSet, mActionTurn))
				{
					isEnd = true;
					break;
				}
				while (mActionTiming < 3)
				{
					bool isCorsorLast = true;
					while (true)
					{
						// The cursor advances before the action and wraps to 0 after the second
						// team, which ends the pass. A pass that starts at cursor 0 runs both
						// teams; one that starts at 1 runs only the second team.
						int teamCorsorIndex = mTeamCorsorIndex++;
						bool isBreak = false;
						if (mTeamCorsorIndex >= from.Length)
						{
							mTeamCorsorIndex = 0;
							isBreak = true;
						}
						if (Action(from[teamCorsorIndex], to[teamCorsorIndex], mActionTurn, mActionTiming))
						{
							isCorsorLast = false;
							yield return new WaitForSeconds(mWaitTime);
							if (mPartyTeam.IsGameover())
							{
								isEnd = true;
								isBreak = true;
								mListener.OnPartyGameover();
							}
							if (mEnemyTeam.IsGameover())
							{
								isEnd = true;
								isBreak = true;
								mListener.OnEnemyGameover();
							}
						}
						if (isBreak)
						{
							break;
						}
					}
					// isCorsorLast stays true only when a pass produced no action. In that case
					// both teams' cursors reset and the timing advances; otherwise the same timing
					// runs another pass. For example, if the first team acts and the second does
					// not, another pass follows; when neither acts, the timing moves from 0 to 1.
					if (isCorsorLast || isEnd)
					{
						mPartyTeam.ResetCorsor();
						mEnemyTeam.ResetCorsor();
						if (isEnd)
						{
							break;
						}
						mActionTiming++;
						continue;
					}
				}
				mActionTiming = 0;
				if (isEnd)
				{
					break;
				}
				mActionTurn++;
			}
			// The turn counter always resets here. The set counter advances, and OnActionSetEnd
			// fires, only when all three turns finish with no loss and no refused turn start.
			mActionTurn = 0;
			if (!isEnd)
			{
				mActionSet++;
				mListener.OnActionSetEnd();
			}
		}
	}

	private bool Action(TeamManager from, TeamManager to, int actionTurn, int actionTiming)
	{
		bool result = false;
		BattleAction battleAction = from.NextAction(actionTurn, actionTiming);
		if (battleAction != null)
		{
			result = true;
			StatusManager statusManager = battleAction.GetStatusManager();
			BattleDamageMasterData damageData = battleAction.GetDamageMastarData();
			int failedMagicInvokeRate = statusManager.GetFailedMagicInvokeRate();
			// Only actions whose damage record has kindId 1 can fail, decided by a random draw
			// compared with the status manager's rate. A failed cast drops every effect and
			// rewrites the target and damage record into one of six fixed patterns.
			if (failedMagicInvokeRate > 0 && damageData != null && damageData.kindId == 1 && MyRandom.Get() < failedMagicInvokeRate)
			{
				battleAction.ResetAllEffect();
				damageData.elementsId = 1;
				damageData.attackNum = 1;
				damageData.addHitRate = 0;
				damageData.addCriticalRate = 0;
				damageData.specialTargetCoefOne = 0;
				damageData.specialTargetCoefTwo = 0;
				damageData.specialTargetCoefThree = 0;
				int failedMagicPattern = MyRandom.Get(6);
				if (failedMagicPattern == 0)
				{
					battleAction.SetTargetId(1);
					damageData.damageRate = 100;
					damageData.fixDamage = 0;
				}
				else if (failedMagicPattern == 1)
				{
					battleAction.SetTargetId(7);
					damageData.damageRate = 45;
					damageData.fixDamage = 0;
				}
				else if (failedMagicPattern == 2)
				{
					battleAction.SetTargetId(204);
					damageData.kindId = 3;
					damageData.damageRate = 15;
					damageData.fixDamage = 0;
				}
				else if (failedMagicPattern == 3)
				{
					battleAction.SetTargetId(201);
					damageData.kindId = 3;
					damageData.damageRate = 0;
					damageData.fixDamage = 9999;
				}
				else if (failedMagicPattern == 4)
				{
					battleAction.SetTargetId(999);
					damageData.damageRate = 25;
					damageData.fixDamage = 0;
				}
				else if (failedMagicPattern == 5)
				{
					battleAction.SetTargetId(201);
					damageData.damageRate = 90;
					damageData.fixDamage = 0;
				}
			}
			// The number of hits is GetActionNum, which BattleAction fixed when it was
			// constructed.
			for (int i = 0; i < battleAction.GetActionNum(); i++)
			{
				int targetId = battleAction.GetTargetId();
				switch (targetId)
				{
				case 1:
				case 2:
				case 3:
				case 4:
				case 5:
				case 6:
				case 7:
				case 8:
					to.RecvAction(battleAction);
					break;
				case 102:
				{
					// The victim is drawn across both teams, weighted by how many members are in
					// battle. For example, with 3 acting members and 2 opponents, a draw below 3
					// hits the acting team.
					int battleJoinMemberNum = from.GetBattleJoinMemberNum();
					int randomIndex = MyRandom.Get(battleJoinMemberNum + to.GetBattleJoinMemberNum());
					if (randomIndex < battleJoinMemberNum)
					{
						from.RecvAction(battleAction);
					}
					else
					{
						to.RecvAction(battleAction);
					}
					break;
				}
				case 201:
				case 202:
				case 203:
				case 204:
					from.RecvAction(battleAction);
					break;
				case 999:
					// Each hit goes to the opponents as target 7 and then back to the actor's own
					// team as target 204; the target id is left at 204 afterwards.
					battleAction.SetTargetId(7);
					to.RecvAction(battleAction);
					battleAction.SetTargetId(204);
					from.RecvAction(battleAction);
					break;
				default:
					throw new Exception("Referee#Action targetId=" + targetId);
				}
			}
			int relaxationHealRateBonus = statusManager.GetRelaxationHealRateBonus();
			// After the normal hits, skill 156 with a relaxation bonus is sent again to the
			// actor's own team with no effects: kindId becomes 2 if it was 0 and 3 otherwise, and
			// the damage rate equals the bonus.
			if (relaxationHealRateBonus > 0 && battleAction.GetSkillId() == 156)
			{
				battleAction.ResetAllEffect();
				battleAction.SetTargetId(204);
				damageData.kindId = ((damageData.kindId != 0) ? 3 : 2);
				damageData.attackNum = 1;
				damageData.damageRate = relaxationHealRateBonus;
				damageData.fixDamage = 0;
				from.RecvAction(battleAction);
			}
			battleAction.Finish();
		}
		return result;
	}
}
