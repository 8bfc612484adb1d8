/// <summary>
/// バフ、デバフ情報クラス
/// </summary>
[System.Serializable]
public class Buff
{
	/// <summary>
	/// バフ、デバフのユニークID
	/// BuffMasterデータのprimary keyがそのまま入る
	/// </summary>
	private int mId;
	/// <summary>
	/// このバフ、デバフで付与する状態のId
	/// </summary>
	private int mAddStateId;
	/// <summary>
	/// 効果がバフかどうか
	/// </summary>
	private bool mIsBuff;
	/// <summary>
	/// バフ、デバフの継続ターン数最大値
	/// </summary>
	private int mMaxTurn;
	/// <summary>
	/// これまで継続したターン数
	/// </summary>
	private int mElapsedTurn;


	/// <summary>
	/// Starts a fresh effect with no elapsed turns; the second constructor restores a known elapsed
	/// count.
	/// </summary>
	public Buff(int id, int addStateId, bool isBuff, int maxTurn)
	{
		mId = id;
		mAddStateId = addStateId;
		mIsBuff = isBuff;
		mMaxTurn = maxTurn;
		mElapsedTurn = 0;
	}

	public Buff(int id, int addStateId, bool isBuff, int maxTurn, int elapsedTurn)
	{
		mId = id;
		mAddStateId = addStateId;
		mIsBuff = isBuff;
		mMaxTurn = maxTurn;
		mElapsedTurn = elapsedTurn;
	}

	public void DebugPrint()
	{

		UnityEngine.Debug.Log("mId=" + mId + ", mAddStateId=" + mAddStateId + ", mIsBuff=" + mIsBuff + ", mMaxTurn=" + mMaxTurn + ", mElapsedTurn=" + mElapsedTurn);
	}

	public int GetId()
	{
		return mId;
	}

	public int GetAddStateId()
	{
		return mAddStateId;
	}

	public bool IsBuff()
	{
		return mIsBuff;
	}

	public int GetMaxTurn()
	{
		return mMaxTurn;
	}

	public int GetElapsedTurn()
	{
		return mElapsedTurn;
	}

	/// <summary>
	/// Matches on the state this effect grants, not on mId, so two different buff ids that grant
	/// the same state compare equal.
	/// </summary>
	public bool IsSameState(int addStateId)
	{
		return GetAddStateId() == addStateId;
	}

	/// <summary>
	/// Advances one turn and reports expiry. A negative mMaxTurn never expires and is not counted.
	/// Otherwise the result is true once elapsed reaches the maximum: maxTurn 2 returns false and
	/// then true, and maxTurn 0 returns true on the first call.
	/// </summary>
	public bool CountUp()
	{
		if (mMaxTurn < 0)
		{

			return false;
		}

		mElapsedTurn++;

		return mMaxTurn <= mElapsedTurn;
	}
}
