/*
 * Shows one ranking entry and forwards clicks to that entry's callback. Label prefixes are fetched
 * from TextManager only while empty, then kept. The level label is rewritten only when the level
 * differs from the last one shown; the start value of -1 makes the first bind write it unless the
 * level is itself -1.
 */
using UnityEngine;
using UnityEngine.UI;
using MyLib;

[RequireComponent(typeof(Button))]
public class UserRankingTableViewCell : TableViewCell<UserRankingTableData> {
	/// <summary>
	/// ランキングと名前ラベル
	/// </summary>
	[SerializeField] private Text mRankAndNameLabel;
	/// <summary>
	/// ポイントラベル
	/// </summary>
	[SerializeField] private Text mInfoLabel;
	/// <summary>
	/// レベルラベル
	/// </summary>
	[SerializeField] private Text mLevelLabel;

	/// <summary>
	/// ポイントラベル（接頭辞）を一時的に保持
	/// </summary>
	private string mPreInfo;
	/// <summary>
	/// レベルラベル（接頭辞）を一時的に保持
	/// </summary>
	private string mPreLevel;

	private int mLevel = -1;

	/// <summary>
	/// セル押下時のイベント
	/// </summary>
	private UnityEngine.Events.UnityAction mClickEvent;

	public override void UpdateContent(UserRankingTableData itemData) {
		mRankAndNameLabel.text = itemData.mRank + ". " + itemData.mName;
		if(string.IsNullOrEmpty(mPreInfo)) {
			mPreInfo = TextManager.Get(TextManager.KEY.LABEL_RESULT_POINT);
		}
		mInfoLabel.text = mPreInfo + itemData.mInfoPoint;
		if(mLevel != itemData.mLevel) {
			// キャッシュしていないレベルなら値を更新
			mLevel = itemData.mLevel;
			if(string.IsNullOrEmpty(mPreLevel)) {
				mPreLevel = TextManager.Get(TextManager.KEY.LABEL_AVERAGE_LEVEL);
			}
			mLevelLabel.text = mPreLevel + mLevel;
		}
		mClickEvent = itemData.mClickEvent;
	}
	
	/// <summary>
	/// Does nothing when the bound entry had no callback.
	/// </summary>
	protected override void OnClickInvoke() {
		if(mClickEvent != null) {
			mClickEvent.Invoke();
		}
	}
}
