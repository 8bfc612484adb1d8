/*
 * Lists the living party members in a character table, confirms the removal of the one the player
 * picks, and then removes them from the party. Start loads mPartyMenberList and adds one row per
 * member. OnClickMenuButton finds the member whose id matches the clicked index, stores it in
 * mSelectedData and opens a confirmation dialog. The dialog's OK delegate calls FarwellAndNotify,
 * which reads mSelectedData, so a selection must exist before it runs. After the removal the list
 * is queried again, the table is rebuilt and a notice dialog is shown.
 */
using System.Text;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MenuAdasPubFarwellController : AbstractCharacterListTableViewController {
	/// <summary>
	/// Living members from SelectAllOnlyAlive, used to look up a clicked row by id; it is reloaded
	/// after each removal so it stays in step with the table rows.
	/// </summary>
	private List<PartyCaptureData> mPartyMenberList;
	/** 除名対象として選択された冒険者 */
	private PartyCaptureData mSelectedData;

	/**
	 * 初期化
	 */
	protected override void Start() {
		MyLib.Log.I("MenuAdasPubFarwellController#Start");
		base.Start();

		//ヘッダーのナビを設定
		StringBuilder sb = new StringBuilder();
		// The navi label is the pub title and the farewell title, joined by ENTER.
		sb.Append(MyLib.TextManager.Get(MyLib.TextManager.KEY.MENU_ADAS_PUB));
		sb.Append(MyLib.Define.ENTER);
		sb.Append(MyLib.TextManager.Get(MyLib.TextManager.KEY.MENU_FAREWELL));
		SetHeaderNaviLabel(sb.ToString());
		MyDatabase database = MyDatabase.Instance;
		//パーティーメンバー取得
		mPartyMenberList = database.GetPartyCaptureTable().SelectAllOnlyAlive();

		foreach (PartyCaptureData data in mPartyMenberList) {
			// Each row is keyed by data.id, and OnClickMenuButton later receives that id as its
			// index.
			AddItemData(data.id, data.positionId, data.name, data.sexId, data.level, data.soulPoint,
				data.raceId, data.jobId);
		}
		//リスト更新
		UpdateContents();
	}

	/**
	 * 戻るボタンクリック時処理
	 */
	protected override void OnClickReturnButton() {
		MyLib.Log.I("MenuAdasPubFarwellController#OnClickReturnButton");
		BgmManager.PlaySound(MyLib.Define.SOUND_CANCEL);
		MyLib.LoadSceneManager.BackScene();
	}

	/**
	 * メニューボタンクリック時処理
	 * @param index ボタンの番号
	 */
	protected override void OnClickMenuButton(int index) {
		MyLib.Log.I("MenuAdasPubFarwellController#OnClickMenuButton index=" + index);
		BgmManager.PlaySound(MyLib.Define.SOUND_BUTTON);

		// The index is a member id, not a list position, so this is a linear search; if no member
		// matches, no dialog opens.
		foreach (PartyCaptureData data in mPartyMenberList) {
			if (data.id == index) {
				mSelectedData = data;
				string raceStr;
				string jobStr;
				SimpleDialogBuilder builder = new SimpleDialogBuilder();
				builder.SetHeight(500);
				builder.SetTitle(MyLib.TextManager.Get(MyLib.TextManager.KEY.DIALOG_TITLE_CONFIRM));
				StringBuilder sb = new StringBuilder();
				sb.Append(MyLib.TextManager.Get(MyLib.TextManager.KEY.DIALOG_MESSAGE_FARWELL_MEMBER_CONFIRM));
				sb.Append(MyLib.Define.ENTER).Append(MyLib.Define.ENTER);
				sb.Append(data.name).Append(MyLib.Define.SPACE);
				StatusUtil.GetRaceTextAndJobText(data.raceId, data.jobId, out raceStr, out jobStr);
				sb.Append(raceStr).Append(MyLib.Define.SPACE).Append(jobStr);
				sb.Append(MyLib.Define.SPACE).Append(MyLib.Define.LEVEL).Append(data.level);
				sb.Append(MyLib.Define.SPACE).Append(MyLib.Define.SOULPOINT).Append(data.soulPoint);
				sb.Append(MyLib.Define.ENTER).Append(MyLib.Define.ENTER);
				// For the DB_RACE_ID_ELIZA / DB_JOB_ID_ELIZA pair the dialog is taller and shows a
				// unique message instead of the returned-exp line.
				if (data.raceId == MyLib.Define.DB_RACE_ID_ELIZA &&
					data.jobId == MyLib.Define.DB_JOB_ID_ELIZA) {
					builder.SetHeight(576);
					sb.Append(MyLib.TextManager.Get(MyLib.TextManager.KEY.DIALOG_MESSAGE_FARWELL_UNIQUE));
				} else {
					sb.Append(MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_GET_EXP_VAL));
					sb.Append(StatusUtil.GetReturnExp(data));
				}
				builder.SetMessage(sb.ToString());
				builder.SetPositiveButton(MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_OK),
					delegate(){ FarwellAndNotify(); });
				builder.SetNegativeButton(MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_CANCEL), null);
				builder.Show(mBackground);
				// Stops at the first member with a matching id.
				break;
			}
		}
	}

	/**
	 * 選択された冒険者を除名処理、通知
	 */
	private void FarwellAndNotify() {
		MyLib.Log.I("MenuAdasPubFarwellController#FarwellAndNotify");
		BgmManager.PlaySound(MyLib.Define.SOUND_TREASURE);

		PartyCaptureData data = mSelectedData;

		//経験値獲得
		UserData.AddExp(StatusUtil.GetReturnExp(data));
		// The experience from GetReturnExp is added and saved before the member is removed.
		UserData.Save();
		//ヘッダー更新
		SetHeaderExpLabel(UserData.GetHaveExp());
		MyDatabase database = MyDatabase.Instance;
		//エリザ除名
		if (data.raceId == MyLib.Define.DB_RACE_ID_ELIZA &&
			data.jobId == MyLib.Define.DB_JOB_ID_ELIZA) {
			MyLib.Log.I("MenuAdasPubFarwellController#FarwellAndNotify this eliza!");
			//育ちきったエリザを残す
			PartySpecialCaptureTable table = database.GetPartySpecialCaptureTable();
			// Level and activeSkillIds are copied from the leaving member into the special capture
			// record, so that record keeps them after the member is passed to LostPartyMember.
			PartySpecialCaptureData captureData =
				table.SelectFromPrimaryKey(MyLib.Define.DB_SPECIAL_PARTY_CAPTURE_ID_ELIZA);
			//覚えているスキル全部残すため
			captureData.level = data.level;
			captureData.activeSkillIds = data.activeSkillIds;
			//特殊パーティー情報更新
			table.Update(captureData);
		}
		//パーティーメンバーを除名
		StatusUtil.LostPartyMember(new List<int> { data.id });
		//冒険者リストを再取得
		mPartyMenberList = database.GetPartyCaptureTable().SelectAllOnlyAlive();
		//リスト消去、更新
		ClearItemData(false);
		// The rows are rebuilt from a fresh SelectAllOnlyAlive query, so the table reflects the
		// database after LostPartyMember.
		foreach (PartyCaptureData captureData in mPartyMenberList) {
			AddItemData(captureData.id, captureData.positionId, captureData.name, captureData.sexId,
				captureData.level, captureData.soulPoint,
				captureData.raceId, captureData.jobId);
		}
		UpdateContents();
		//通知
		SimpleDialogBuilder builder = new SimpleDialogBuilder();
		builder.SetTitle(MyLib.TextManager.Get(MyLib.TextManager.KEY.DIALOG_TITLE_CONFIRM));
		builder.SetMessage(MyLib.TextManager.Get(MyLib.TextManager.KEY.DIALOG_MESSAGE_FARWELL_MEMBER));
		builder.SetPositiveButton(MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_OK), null);
		// A single OK button acts as an acknowledgement only.
		builder.SetSingleButton(true);
		builder.Show(mBackground);
	}


}
