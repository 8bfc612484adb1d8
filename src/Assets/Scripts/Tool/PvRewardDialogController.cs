/*
 * Fills the dialog body with a fixed list of reward texts, then asks the server for the user's
 * reward and shows it. GetRewardInfo comes first: it stores the listener, disables the close
 * button and starts the HTTP request. OnHttpGetAsciiData re-enables the button. If the reply
 * parses as an integer, it shows the value and passes it to the listener as an ObscuredInt.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using MyLib;
using CodeStage.AntiCheat.ObscuredTypes;

/**
 * 御礼品(対人戦の報酬)ダイアログ
 * 
 * 報酬の一覧を表示し、サーバーからまだ受け取っていないメダルを受け取る
 */
public class PvRewardDialogController : AlertDialogController, HttpManagerListener
{
	/// <summary>
	/// 報酬の一覧
	/// </summary>
	private static readonly TextManager.KEY[] REWARD_LIST = {
		TextManager.KEY.DIALOG_LISTITEM_PV_REWARD_1,
		TextManager.KEY.DIALOG_LISTITEM_PV_REWARD_3,
		TextManager.KEY.DIALOG_LISTITEM_PV_REWARD_4,
		TextManager.KEY.DIALOG_LISTITEM_PV_REWARD_5,
		TextManager.KEY.DIALOG_LISTITEM_PV_REWARD_6,
		TextManager.KEY.DIALOG_LISTITEM_PV_REWARD_7,
		TextManager.KEY.DIALOG_LISTITEM_PV_REWARD_9,
		TextManager.KEY.DIALOG_LISTITEM_PV_REWARD_10,
		TextManager.KEY.DIALOG_LISTITEM_PV_REWARD_11,
		TextManager.KEY.DIALOG_LISTITEM_PV_REWARD_14,
		TextManager.KEY.DIALOG_LISTITEM_PV_REWARD_15,
	};

	/// <summary>
	/// 今回受け取ったメダル
	/// </summary>
	[SerializeField] private Text mRewardText;

	/// <summary>
	/// ボタン（閉じる）
	/// </summary>
	[SerializeField] private Button mCloseButton;

	/// <summary>
	/// リスナー
	/// </summary>
	private PvRewardDialogEventListener mListener;

	/// <summary>
	/// 報酬の一覧を表示し、未受け取りのメダルをサーバーに問い合わせる
	/// </summary>
	public void GetRewardInfo(PvRewardDialogEventListener listener)
	{
		mListener = listener;

		StringBuilder sb = new StringBuilder();
		// Entries are joined with Define.ENTER between them, with none before the first entry or
		// after the last.
		foreach (TextManager.KEY key in REWARD_LIST) {
			if (sb.Length > 0) {
				sb.Append(Define.ENTER);
			}
			sb.Append(TextManager.Get(key));
		}
		SetMessage(sb.ToString());

		mRewardText.text = TextManager.Get(TextManager.KEY.DIALOG_TITLE_CONNECTING);
		SetButton(ref mCloseButton, TextManager.Get(TextManager.KEY.LABEL_CLOSE), Define.SOUND_CANCEL, () => {
		});
		// 返事を受け取るまでは閉じない(受け取ったメダルを取りこぼさないように)
		mCloseButton.interactable = false;

		// The close button stays disabled until this request answers through OnHttpGetAsciiData.
		HttpManager.GetAsciiData(this, string.Format(Define.SERVER_URL_GET_PV_REWARD_FORMAT, UserData.UserId), this);
	}

	public void OnHttpGetAsciiData(string data)
	{
		mCloseButton.interactable = true;

		int reward;
		// An empty or non-numeric reply shows a network error and skips the listener, while the
		// already re-enabled button still lets the dialog close.
		if (string.IsNullOrEmpty(data) || !int.TryParse(data, out reward)) {
			mRewardText.text = TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_NETWORK_ERROR);
			return;
		}

		mRewardText.text = TextManager.Get(TextManager.KEY.LABEL_REWARD) + " " + reward;
		if (mListener != null) {
			// The listener is told only for a parsed value, which includes zero or negative
			// numbers.
			mListener.OnGetPvReward((ObscuredInt)reward);
		}
	}

	public void OnHttpGetBinaryData(byte[] data)
	{
	}
}
