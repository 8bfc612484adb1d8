using System.Collections.Generic;

/// <summary>
/// 補填取得のリスナー
/// </summary>
public interface GetCompensationHelperEventListener {
	/// <summary>
	/// 補填を取得したときに呼ばれる
	/// </summary>
	void OnGetCompensation(bool giftExists, bool giftConfirmed, long giftScCost, long giftAbilityCost, long giftMedalCost, List<long[]> giftItemGachaData);
}
