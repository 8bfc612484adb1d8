/*
 * Runs the player-versus-player hall screen: Start localizes labels and wires the buttons, and if
 * no user name is stored it asks for one and registers or renames the user on the server before
 * calling ShowScene. ShowScene fills in the PvP id and requests both the public ranking and the
 * player's own rank, whose helper callbacks fill the table view and the rank label. Battle, share
 * and reward actions run only when UserData.SubmitPvDataVersion equals PvDataStruct.VERSION, and
 * OnFinishPushData sets that value after a successful upload. Upload checks every party member
 * against a second copy of the master tables and sends either a reason code or the serialized
 * party file. Starting a battle downloads opponent data through a nested helper, which writes it
 * to a file and loads the battle scene.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using MyLib;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Implements every listener interface itself, so helpers, dialogs and HttpManager all call back
/// into this one object; mBackground, used as the parent for every dialog, is inherited.
/// </summary>
public class MenuGameHallUserBattleController : AbstractReturnButtonController, OnFinishGetUserInfoEventListener, OnFinishUpdateUserNameEventListener, ListDialogEventListener, GetRankingHelperEventListener, GetMyRankHelperEventListener, GetMyRecordHelperEventListener, PvRewardDialogEventListener, HttpPushEventListener
{
	/// <summary>
	/// Tag given to the dialog opened by OnSelectPvUser; OnClickListDialogItemButton compares
	/// against it to route item clicks.
	/// </summary>
	private static readonly int LIST_DIALOG_TAG_CLICK_USER	= 0;

	private static readonly int LIST_DIALOG_TAG_BATTLE_SELECT = 1;

	[SerializeField]
	private Button mRewardButton;

	[SerializeField]
	private Button mUploadButton;

	[SerializeField]
	private Button mShareButton;

	[SerializeField]
	private Button mHelpButton;

	[SerializeField]
	private Button mRandomBattleButton;

	[SerializeField]
	private InputField mIdInputField;

	[SerializeField]
	private Button mIdBattleButton;

	[SerializeField]
	private Button mIdInputHistoryButton;

	[SerializeField]
	private Button mMedalShopButton;

	[SerializeField]
	private Button mRecordButton;

	[SerializeField]
	private Text mRankingTitle;

	[SerializeField]
	private Text mYourRank;

	[SerializeField]
	private Text mYourPvPId;

	[SerializeField]
	private Text mHaveMedal;

	[SerializeField]
	private GameObject mTableView;

	/// <summary>
	/// Taken from mTableView in Start; OnGetRankingData clears and refills it.
	/// </summary>
	private UserRankingTableViewController mTvc;

	/// <summary>
	/// Holds only the most recently shown waiting dialog, because each ShowNoButtonDialog call
	/// replaces the reference.
	/// </summary>
	private NoButtonDialogController mNoButtonDialog;

	/// <summary>
	/// Set only when Start finds no stored user name; UserNameInputFinish reads the typed text from
	/// it.
	/// </summary>
	private InputTextDialogController mUserNameInputDialog;

	/// <summary>
	/// The ranking helpers are created lazily on first use and then reused for later requests.
	/// </summary>
	private GetRankingHelper mGetRankingHelper;

	/// <summary>
	/// Built with the UserId current at creation, so it keeps that id for later calls.
	/// </summary>
	private GetMyRankHelper mGetMyRankHelper;

	private GetMyRecordHelper mGetMyRecordHelper;

	/// <summary>
	/// While this is non-null, OnSelectPvUser opens no new user dialog; only the report branch of
	/// OnClickListDialogItemButton sets it back to null.
	/// </summary>
	private ListDialogController mSelectUserListDialog;

	/// <summary>
	/// Set in OnSelectPvUser; the battle and report branches read its mPvId.
	/// </summary>
	private RankingData mSelectedRankingData;

	protected override void Start()
	{
		Log.I("MenuGameHallUserBattleController#Start");
		base.Start();

		// Header text is the town name, Define.ENTER, then the menu label, in that order.
		StringBuilder sb = new StringBuilder();
		sb.Append(TextManager.Get(TextManager.KEY.TOWN_NAME));
		sb.Append(Define.ENTER);
		sb.Append(TextManager.Get(TextManager.KEY.MENU_USER_BATTLE));
		SetHeaderNaviLabel(sb.ToString());

		mRankingTitle.text = TextManager.Get(TextManager.KEY.LABEL_USER_RANKING);
		mTvc = mTableView.GetComponent<UserRankingTableViewController>();
		// Draws the table once before any data arrives; OnGetRankingData refills it later.
		mTvc.UpdateContents();

		mUploadButton.onClick.AddListener(OnClickUploadButton);
		mShareButton.onClick.AddListener(OnClickShareButton);
		mHelpButton.onClick.AddListener(OnClickHelpButton);

		// Each button's label is written into its child object named "Text".
		mRewardButton.transform.FindChild("Text").gameObject.GetComponent<Text>().text = TextManager.Get(TextManager.KEY.LABEL_REWARD);
		mRewardButton.onClick.AddListener(OnClickRewardButton);


		mRandomBattleButton.transform.FindChild("Text").gameObject.GetComponent<Text>().text = TextManager.Get(TextManager.KEY.LABEL_RANDOM_BATTLE);
		mRandomBattleButton.onClick.AddListener(OnClickRandomBattleButton);

		mIdBattleButton.transform.FindChild("Text").gameObject.GetComponent<Text>().text = TextManager.Get(TextManager.KEY.LABEL_ID_BATTLE);
		mIdBattleButton.onClick.AddListener(OnClickIdBattleButton);

		mIdInputHistoryButton.transform.FindChild("Text").gameObject.GetComponent<Text>().text = TextManager.Get(TextManager.KEY.LABEL_ID_INPUT_HISTORY);
		mIdInputHistoryButton.onClick.AddListener(OnClickIdInputHistoryButton);

		mRecordButton.transform.FindChild("Text").gameObject.GetComponent<Text>().text = TextManager.Get(TextManager.KEY.LABEL_RECORD);
		mRecordButton.onClick.AddListener(OnClickRecordButton);


		mMedalShopButton.transform.FindChild("Text").gameObject.GetComponent<Text>().text = TextManager.Get(TextManager.KEY.LABEL_MEDAL_SHOP);
		mMedalShopButton.onClick.AddListener(OnClickMedalShopButton);

		// Shown once here; OnGetPvReward refreshes it after a reward is added.
		mHaveMedal.text = UserData.HaveMedal.ToString();

		// With no stored name, OK sends the name to the server and Cancel leaves the screen;
		// ShowScene then runs only from the success callbacks.
		if (string.IsNullOrEmpty(UserData.UserName)) {
			InputTextDialogBuilder builder = new InputTextDialogBuilder();
			builder.SetHeight(426);
			builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_USER_REGIST));
			builder.SetMessage(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_USER_REGIST));
			builder.SetContentType(InputField.ContentType.Name);
			builder.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_OK),
			                          UserNameInputFinish);
			builder.SetNegativeButton(TextManager.Get(TextManager.KEY.LABEL_CANCEL),
			                          delegate() {
				LoadSceneManager.BackScene();
			});
			mUserNameInputDialog = builder.Show(mBackground);
		} else {
			ShowScene();
		}
	}

	private void UserNameInputFinish()
	{
		// With no user id yet, the name is registered through GetUserIdHelper with string.Empty as
		// its last argument; otherwise the existing id is renamed.
		string userName = mUserNameInputDialog.GetInputText();
		Log.I("MenuGameHallUserBattleController#UserNameInputFinish username=" + userName);
		string uid = UserData.UserId;
		if (string.IsNullOrEmpty(uid)) {
			GetUserIdHelper helper = new GetUserIdHelper(this);
			helper.GetUserId(this, userName, string.Empty);
		} else {
			UpdateUserNameHelper helper = new UpdateUserNameHelper();
			helper.UpdateUserName(this, uid, userName, this);
		}
		// The waiting dialog opened here is closed by ShowScene on success. The error callbacks
		// open a dialog whose OK leaves the scene.
		ShowNoButtonDialog();
	}

	private void ShowNoButtonDialog()
	{
		NoButtonDialogBuilder builder = new NoButtonDialogBuilder ();
		builder.SetTitle (TextManager.Get (TextManager.KEY.DIALOG_TITLE_CONNECTING));
		builder.SetMessage (TextManager.Get (TextManager.KEY.DIALOG_MESSAGE_PLEASE_WAIT));
		mNoButtonDialog = builder.Show(mBackground);
	}

	private void DismissNoButtonDialog()
	{
		if (mNoButtonDialog != null) {
			mNoButtonDialog.Dismiss ();
		}
	}

	public void OnFinishGetUserInfo(string uid, string userName, string pvId)
	{
		Log.I("MenuGameHallUserBattleController#OnFinishGetUserInfo uid=" + uid + ", userName=" + userName + ", pvId=" + pvId);
		// All three values are stored and saved before ShowScene, so the PvP id label shows the
		// new PvId.
		UserData.UserId = uid;
		UserData.UserName = userName;
		UserData.PvId = pvId;
		UserData.Save();
		ShowScene();
	}

	/// <summary>
	/// Shows the network error text plus the server's text; OK returns to the previous scene, so
	/// the screen is never shown without a user.
	/// </summary>
	public void OnErrorGetUserInfo(string errorText)
	{
		SimpleDialogBuilder builder = new SimpleDialogBuilder();
		builder.SetHeight(400);
		builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_ERROR));
		builder.SetMessage(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_NETWORK_ERROR) + "\n" + errorText);
		builder.SetPositiveButton(
			TextManager.Get(TextManager.KEY.LABEL_OK),
			delegate() {
				LoadSceneManager.BackScene();
			});
		builder.SetSingleButton(true);
		builder.Show(mBackground);
	}

	/// <summary>
	/// Only the name changes here; the stored UserId and PvId stay as they were.
	/// </summary>
	public void OnFinishUpdateUserName(string userName)
	{
		UserData.UserName = userName;
		UserData.Save();
		ShowScene();
	}

	public void OnErrorUpdateUserName(string errorText)
	{
		SimpleDialogBuilder builder = new SimpleDialogBuilder();
		builder.SetHeight(400);
		builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_ERROR));
		builder.SetMessage(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_NETWORK_ERROR) + "\n" + errorText);
		builder.SetPositiveButton(
			TextManager.Get(TextManager.KEY.LABEL_OK),
			delegate() {
				LoadSceneManager.BackScene();
			});
		builder.SetSingleButton(true);
		builder.Show(mBackground);
	}

	private void ShowScene()
	{
		// Closes any waiting dialog left from registration before the scene content loads.
		DismissNoButtonDialog();
		mYourPvPId.text = TextManager.Get(TextManager.KEY.LABEL_YOUR_PVP_ID) + UserData.PvId;
		GetRankingData();
	}

	/// <summary>
	/// Starts the ranking request and the own-rank request together; each result arrives separately
	/// through its own callback.
	/// </summary>
	private void GetRankingData()
	{
		if (mGetRankingHelper == null) {
			mGetRankingHelper = new GetRankingHelper(this);
		}
		mGetRankingHelper.GetRankingData(this);

		GetMyRank();
	}

	private void GetMyRank()
	{
		// Without an upload of the current data version the server is not asked, and the label
		// shows the no-data text directly.
		if (UserData.SubmitPvDataVersion == PvDataStruct.VERSION) {
			if (mGetMyRankHelper == null) {
				string uid = UserData.UserId;
				mGetMyRankHelper = new GetMyRankHelper(uid, this);
			}
			mGetMyRankHelper.GetRankingData(this);
		} else {
			OnGetMyRank(TextManager.Get(TextManager.KEY.LABEL_NO_DATA));
		}
	}

	/// <summary>
	/// Uses the same version gate as GetMyRank; either path ends in OnGetMyRecord, which shows the
	/// result as a dialog.
	/// </summary>
	private void GetMyRecord()
	{
		if (UserData.SubmitPvDataVersion == PvDataStruct.VERSION) {
			if (mGetMyRecordHelper == null) {
				string uid = UserData.UserId;
				mGetMyRecordHelper = new GetMyRecordHelper(uid, this);
			}
			mGetMyRecordHelper.GetRecordData(this);
		} else {
			OnGetMyRecord(TextManager.Get(TextManager.KEY.LABEL_NO_DATA));
		}
	}

	private void OnClickUserListItem(RankingData data)
	{
		Log.I("MenuGameHallUserBattleController#OnClickUserListItem data=" + data.mName);
		// Rows with no PvId, or with the player's own PvId, are ignored silently, without the
		// button sound.
		if (string.IsNullOrEmpty(data.mPvId) || data.mPvId.Equals(UserData.PvId)) {
			return;
		}

		BgmManager.PlaySound(Define.SOUND_BUTTON);

		OnSelectPvUser(data);
	}

	/// <summary>
	/// Shared by ranking rows and history entries. A stored version of 0 means nothing was ever
	/// uploaded; any other mismatch means the upload is for an older data version.
	/// </summary>
	private void OnSelectPvUser(RankingData data)
	{
		if (UserData.SubmitPvDataVersion == 0) {
			ShowConfirmUploadPvdataDialog();
			return;
		}
		if (UserData.SubmitPvDataVersion != PvDataStruct.VERSION) {
			ShowConfirmReuploadPvdataDialog();
			return;
		}
		if (mSelectUserListDialog != null) {
			return;
		}
		mSelectedRankingData = data;

		ListDialogBuilder builder = new ListDialogBuilder ();
		builder.SetTag(LIST_DIALOG_TAG_CLICK_USER);
		builder.SetTitle(data.mName);
		builder.SetMessage(TextManager.Get(TextManager.KEY.LABEL_DO_YOU_BATTLE_THIS_USER), 80);
		// Item index 0 is battle and index 1 is report; OnClickListDialogItemButton switches on
		// these indices, so any reordering must be mirrored there.
		builder.SetListItemArray(new string[] {
			TextManager.Get(TextManager.KEY.LABEL_BATTLE_START),
			TextManager.Get(TextManager.KEY.LABEL_REPORT_INAPPROPRIATE_NAME),
		});
		builder.SetListDialogEventListener(this);
		builder.SetCancelButton(TextManager.Get(TextManager.KEY.LABEL_CANCEL), true);
		mSelectUserListDialog = builder.Show(mBackground);
	}

	private void OnClickRewardButton()
	{
		Log.I("MenuGameHallUserBattleController#OnClickRewardButton");
		BgmManager.PlaySound(Define.SOUND_BUTTON);

		if (UserData.SubmitPvDataVersion == 0) {
			ShowConfirmUploadPvdataDialog();
		} else if (UserData.SubmitPvDataVersion != PvDataStruct.VERSION) {
			ShowConfirmReuploadPvdataDialog();
		} else {
			// The reward dialog reports back through OnGetPvReward, which adds the medals.
			PvRewardDialogBuilder builder = new PvRewardDialogBuilder ();
			builder.SetListener(this);
			builder.Show(mBackground);
		}
	}

	private void OnClickUploadButton()
	{
		Log.I("MenuGameHallUserBattleController#OnClickUploadButton");
		BgmManager.PlaySound(Define.SOUND_BUTTON);

		// GoToStage first rejects a dead or empty party, then the confirmation dialog's OK starts
		// the upload with the same list.
		List<PartyCaptureData> partyCaptureDataList = MyDatabase.Instance.GetPartyCaptureTable().SelectAll();
		GoToStage(partyCaptureDataList, delegate() {
			SimpleDialogBuilder builder = new SimpleDialogBuilder ();
			builder.SetHeight(400);
			builder.SetTitle (TextManager.Get (TextManager.KEY.DIALOG_TITLE_CONFIRM));
			builder.SetMessage (TextManager.Get (TextManager.KEY.DIALOG_MESSAGE_CONFIRM_DATA_UPLOAD));
			builder.SetPositiveButton (TextManager.Get (TextManager.KEY.LABEL_OK), delegate() {
				UploadPvData(partyCaptureDataList);
			});
			builder.SetNegativeButton (TextManager.Get (TextManager.KEY.LABEL_CANCEL), null);
			builder.Show (mBackground);
		});
	}

	private void UploadPvData(List<PartyCaptureData> partyCaptureDataList)
	{
		// The waiting dialog is shown at once; the checks and upload run in the callback PostDeley
		// schedules with a 0.3 argument.
		ShowNoButtonDialog();

		PostDeley(delegate() {
			// A reason of 0 means every check passed; any other value is sent to the server
			// instead of the party data.
			ObscuredInt reason = 0;
			// TmpMyDatabase must be initialized before cheatCheck reads TmpMyDatabase.Instance,
			// and it is finished only after the loop.
			TmpMyDatabase.Init();
			ObscuredInt partyNum = 0;
			ObscuredInt averageLevel = 0;
			ObscuredBool existElizaFlag = false;
			foreach(PartyCaptureData data in partyCaptureDataList) {
				// Only rows with positionId above 0 are party members; the other rows are not
				// checked or counted.
				if (data.positionId > 0) {
					// パーティーにエリーゼをふくめる場合、複数いないかチェックする
					if (data.jobId == Define.DB_JOB_ID_ELIZA) {
						// A second member with the Eliza job sets reason 102 and stops the loop
						// before cheatCheck runs for that member.
						if (existElizaFlag) {
							reason = 102;
							break;
						} else {
							existElizaFlag = true;
						}
					}
					// 改造チェックする
					reason = cheatCheck(data);
					if (reason != 0) {
						break;
					}
					// Example: member levels 10, 20 and 25 give partyNum 3 and a sum of 55, which
					// the later integer division turns into an average of 18.
					partyNum++;
					averageLevel += data.level;
				}
			}
			// 人数チェック
			if (partyNum < 0 || 5 < partyNum) {
				reason = 101;
			}
			TmpMyDatabase.Finish();
			// 改造チェック
			if (reason != 0) {
				WWWForm form = new WWWForm();
				form.AddField("uid", UserData.UserId);
				form.AddField("reason", (int)reason);
				HttpManager.PushData(this, Define.SERVER_URL_POST_SURRENDER_ONESELF, form, this);
				return;
			}
			averageLevel = averageLevel / partyNum;
			// The serializer is set to encrypt and compress before SetData writes the party data
			// file. The file's bytes are then read back to form the upload body.
			DataSerializer.EnableEncryption(Define.ENCRYPTION_KEY_OF_DATA_SERIALIZER, Define.ENCRYPTION_IV_OF_DATA_SERIALIZER);
			DataSerializer.EnableCompression(true);
			DataSerializer.SetData(Define.FILE_NAME_OF_SEND_PVDATA, new PvDataStruct().LoadData(), true);
			byte[] body = System.IO.File.ReadAllBytes( DataSerializer.GetFilePath(Define.FILE_NAME_OF_SEND_PVDATA) );
			WWWForm form2 = new WWWForm();
			form2.AddField("uid", UserData.UserId);
			// The server receives uid, the data version, the integer average level and the file
			// part with MIME type application/zip.
			form2.AddField("version", PvDataStruct.VERSION);
			form2.AddField("level", (int)averageLevel);
			form2.AddBinaryData("file", body, Define.FILE_NAME_OF_SEND_PVDATA, "application/zip");
			HttpManager.PushData(this, Define.SERVER_URL_POST_PVDATA, form2, this);
		}, 0.3f);
	}

	/// <summary>
	/// Checks one party member, first its own fields and then each row it uses, against both
	/// MyDatabase and TmpMyDatabase. Rows are compared by their GetValueString text, and the method
	/// returns the code of the first failing check, or 0 when all pass.
	/// </summary>
	private ObscuredInt cheatCheck(PartyCaptureData data)
	{
		MyDatabase db = MyDatabase.Instance;
		TmpMyDatabase tmpDB = TmpMyDatabase.Instance;

		// レベルチェック
		if (data.level < 1 || 500 < data.level) {
			return 1;
		}
		// 種族チェック
		RaceMasterData rDataTmp = tmpDB.GetRaceMasterTable().SelectFromPrimaryKey(data.raceId);
		GrowupRaceMasterData iDataTmp = tmpDB.GetGrowupRaceMasterTable().SelectFromPrimaryKey(data.raceId);
		if (rDataTmp == null || iDataTmp == null) {
			return 2;
		}
		RaceMasterData rData = db.GetRaceMasterTable().SelectFromPrimaryKey(data.raceId);
		GrowupRaceMasterData iData = db.GetGrowupRaceMasterTable().SelectFromPrimaryKey(data.raceId);
		if (!rData.GetValueString().Equals(rDataTmp.GetValueString())
		    || !iData.GetValueString().Equals(iDataTmp.GetValueString())) {
			return 3;
		}
		// 職業チェック
		JobMasterData jDataTmp = tmpDB.GetJobMasterTable().SelectFromPrimaryKey(data.jobId);
		GrowupJobMasterData uDataTmp = tmpDB.GetGrowupJobMasterTable().SelectFromPrimaryKey(data.jobId);
		if (jDataTmp == null || uDataTmp == null) {
			return 4;
		}
		JobMasterData jData = db.GetJobMasterTable().SelectFromPrimaryKey(data.jobId);
		GrowupJobMasterData uData = db.GetGrowupJobMasterTable().SelectFromPrimaryKey(data.jobId);
		if (!jData.GetValueString().Equals(jDataTmp.GetValueString())
		    || !uData.GetValueString().Equals(uDataTmp.GetValueString())) {
			return 5;
		}
		// 性別チェック
		if (data.sexId != Define.DB_SEX_ID_MALE
		    && data.sexId != Define.DB_SEX_ID_FEMALE) {
			return 6;
		}
		// ソウルポイントチェック
		if (data.soulPoint < 1 || 9 < data.soulPoint) {
			return 7; 
		}
		// ポジションチェック
		if (data.positionId < 1 || 9 < data.positionId) {
			return 8;
		}
		// 死亡かどうかチェック
		if (data.deadFlg) {
			return 9;
		}

		ItemMasterTable iMTable = tmpDB.GetItemMasterTable();
		ItemCaptureTable iCapTable = db.GetItemCaptureTable();
		// Covers the items whose equipment id is this member's id, each checked against the temp
		// item master.
		List<ItemCaptureDataWithSpec> iList = iCapTable.SelectFromEquipmentIdWithSpec(data.id);
		foreach(ItemCaptureDataWithSpec iCapData in iList) {

			// 装備アイテムチェック
			ItemMasterData iMData = iMTable.SelectFromPrimaryKey(iCapData.itemId);
			if (iMData == null) {
				return 10;
			}
			// Maps the equipment slot to the item part: subtract one, then turn 0 into 1. Slots 1
			// and 2 both expect part 1, and slot 3 expects part 2.
			int partsId = iCapData.equipmentPartsId - 1;
			if (partsId == 0) {
				partsId = 1;
			}
			if (iMData.partsId != partsId) {
				return 11;
			}

			// 装備アイテムのスペックチェック
			ItemSpecMasterData iSpecDataTem = db.GetItemSpecMasterTable().SelectFromItemIdAndItemLevel(iCapData.itemId, iCapData.level);
			ItemSpecMasterData iSpecData = tmpDB.GetItemSpecMasterTable().SelectFromItemIdAndItemLevel(iCapData.itemId, iCapData.level);
			if (iSpecDataTem == null || iSpecData == null || !iSpecDataTem.GetValueString().Equals(iSpecData.GetValueString())) {
				return 12;
			}

			// 装備アイテムのエンチャントチェック
			List<int> enchidsList = StringUtil.ParseNumsArrayStringToIntList(iCapData.enchantIds);
			List<int> enchlvsList = StringUtil.ParseNumsArrayStringToIntList(iCapData.enchantLevels);
			for (int j = 0; j < enchidsList.Count; j++) {
				int enchid = enchidsList[j];
				int enchlv = enchlvsList[j];
				if (enchid == 0) {
					continue;
				}
				// エンチャントの範囲チェック
				int enchlvMin;
				int enchlvMax;
				int unusedMin;
				int unusedMax;
				// The allowed range runs from the minimum at argument 1 to the maximum at argument
				// 10. If those are 2 and 8, levels 2 to 8 pass, and for enchant id 1, scaled by
				// ten, 20 to 80 pass.
				StatusUtil.GetEnchantsLevelRange(enchid, 1, out enchlvMin, out unusedMax);
				StatusUtil.GetEnchantsLevelRange(enchid, 10, out unusedMin, out enchlvMax);
				if (enchid == 1) {    // STR増加(Ⅰ)はレベル*10
					enchlvMin *= 10;
					enchlvMax *= 10;
				}
				if (enchlv < enchlvMin || enchlvMax < enchlv) {
					return 13;
				}
			}
		}

		// スキルチェック
		SkillMasterTable sMTable = tmpDB.GetSkillMasterTable();
		List<int> sklist = StringUtil.ParseNumsArrayStringToIntList(data.activeSkillIds);
		foreach (int skIndex in sklist) {
			if (sMTable.SelectFromPrimaryKey(skIndex) == null) {
				return 14;
			}
		}

		return 0;
	}

	private void OnClickShareButton()
	{
		Log.I("MenuGameHallUserBattleController#OnClickShareButton");
		BgmManager.PlaySound(Define.SOUND_BUTTON);

		if (UserData.SubmitPvDataVersion == 0) {
			ShowConfirmUploadPvdataDialog();
		} else if (UserData.SubmitPvDataVersion != PvDataStruct.VERSION) {
			ShowConfirmReuploadPvdataDialog();
		} else {
			// The shared text is the appeal label with the PvId, then a space, the app name,
			// Define.SHARE_TEXT and Define.HASH_TAG.
			SocialConnector.SocialConnector.Share(TextManager.Get(TextManager.KEY.LABEL_PVP_APPEAL) + UserData.PvId
			                                      + Define.SPACE + TextManager.Get(TextManager.KEY.APP_NAME) + Define.SHARE_TEXT + Define.HASH_TAG);
		}
	}

	private void OnClickHelpButton()
	{
		Log.I("MenuGameHallUserBattleController#OnClickHelpButton");
		BgmManager.PlaySound(Define.SOUND_BUTTON);

		SimpleDialogBuilder builder = new SimpleDialogBuilder ();
		builder.SetHeight(800);
		builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_USER_BATTLE_HELP));
		builder.SetMessage (TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_USER_BATTLE_HELP));
		builder.SetPositiveButton (TextManager.Get (TextManager.KEY.LABEL_OK), null);
		builder.SetSingleButton (true);
		builder.Show (mBackground);
	}

	private void ShowConfirmUploadPvdataDialog()
	{
		SimpleDialogBuilder builder = new SimpleDialogBuilder ();
		builder.SetHeight(400);
		builder.SetTitle (TextManager.Get (TextManager.KEY.DIALOG_TITLE_CONFIRM));
		builder.SetMessage (TextManager.Get (TextManager.KEY.DIALOG_MESSAGE_PLEASE_UPLOAD_PVDATA));
		builder.SetPositiveButton (TextManager.Get (TextManager.KEY.LABEL_OK), null);
		builder.SetSingleButton (true);
		builder.Show (mBackground);
	}

	private void ShowConfirmReuploadPvdataDialog()
	{
		SimpleDialogBuilder builder = new SimpleDialogBuilder ();
		builder.SetHeight(400);
		builder.SetTitle (TextManager.Get (TextManager.KEY.DIALOG_TITLE_CONFIRM));
		builder.SetMessage (TextManager.Get (TextManager.KEY.DIALOG_MESSAGE_EXIST_NEW_VERSION) + "\n\n" + TextManager.Get (TextManager.KEY.DIALOG_MESSAGE_PLEASE_UPLOAD_PVDATA));
		builder.SetPositiveButton (TextManager.Get (TextManager.KEY.LABEL_OK), null);
		builder.SetSingleButton (true);
		builder.Show (mBackground);
	}

	/// <summary>
	/// Counts members with positionId above 0 and stops at the first dead one. A dead member or an
	/// empty party shows a notice and returns without calling action.
	/// </summary>
	private void GoToStage(List<PartyCaptureData> partyCaptureDataList, UnityEngine.Events.UnityAction action)
	{
		int partyNum = 0;
		bool isDead = false;
		foreach (PartyCaptureData data in partyCaptureDataList) {
			if (data.positionId > 0) {
				partyNum++;
				if (data.deadFlg) {
					isDead = true;
					break;
				}
			}
		}

		if (isDead) {
			SimpleDialogBuilder builder = new SimpleDialogBuilder ();
			builder.SetHeight(400);
			builder.SetTitle (TextManager.Get (TextManager.KEY.DIALOG_TITLE_CONFIRM));
			builder.SetMessage (TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_CANNOT_GO_TO_STAGE_BECAUSE_DEAD_2));
			builder.SetPositiveButton (TextManager.Get (TextManager.KEY.LABEL_OK), null);
			builder.SetSingleButton (true);
			builder.Show (mBackground);
			return;
		}

		if (partyNum == 0) {
			SimpleDialogBuilder builder = new SimpleDialogBuilder ();
			builder.SetHeight(400);
			builder.SetTitle (TextManager.Get (TextManager.KEY.DIALOG_TITLE_CONFIRM));
			builder.SetMessage (TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_CANNOT_GO_TO_STAGE));
			builder.SetPositiveButton (TextManager.Get (TextManager.KEY.LABEL_OK), null);
			builder.SetSingleButton (true);
			builder.Show (mBackground);
			return;
		}

		// With fewer members than Define.MAX_TACTICS, the action runs only if the player presses
		// OK on a confirmation; with a full party it runs at once.
		if (partyNum < Define.MAX_TACTICS) {
			SimpleDialogBuilder builder = new SimpleDialogBuilder ();
			builder.SetTitle (TextManager.Get (TextManager.KEY.DIALOG_TITLE_CONFIRM));
			builder.SetMessage (TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_CONFIRM_PARTY_MEMBER_NUM));
			builder.SetPositiveButton (TextManager.Get (TextManager.KEY.LABEL_OK), action);
			builder.SetNegativeButton (TextManager.Get (TextManager.KEY.LABEL_CANCEL), null);
			builder.Show (mBackground);
		} else {
			action.Invoke();
		}
	}

	private void OnClickRecordButton()
	{
		Log.I("MenuGameHallUserBattleController#OnClickRecordButton");
		BgmManager.PlaySound(Define.SOUND_BUTTON);

		// Either a server result or the no-data text reaches OnGetMyRecord, which shows it as a
		// dialog.
		GetMyRecord();
	}

	private void OnClickRandomBattleButton()
	{
		Log.I("MenuGameHallUserBattleController#OnClickRandomBattleButton");
		BgmManager.PlaySound(Define.SOUND_BUTTON);

		if (UserData.SubmitPvDataVersion == 0) {
			ShowConfirmUploadPvdataDialog();
		} else if (UserData.SubmitPvDataVersion != PvDataStruct.VERSION) {
			ShowConfirmReuploadPvdataDialog();
		} else {
			List<PartyCaptureData> partyCaptureDataList = MyDatabase.Instance.GetPartyCaptureTable().SelectAll();
			GoToStage(partyCaptureDataList, delegate() {
				// An empty id is what BattleStart treats as a random battle.
				BattleStart(string.Empty);
			});
		}
	}

	private void OnClickIdBattleButton()
	{
		Log.I("MenuGameHallUserBattleController#OnClickIdBattleButton");
		// The button sound plays only on the branches that respond; an empty id field does
		// nothing.
		if (UserData.SubmitPvDataVersion == 0) {
			BgmManager.PlaySound(Define.SOUND_BUTTON);
			ShowConfirmUploadPvdataDialog();
		} else if (UserData.SubmitPvDataVersion != PvDataStruct.VERSION) {
			BgmManager.PlaySound(Define.SOUND_BUTTON);
			ShowConfirmReuploadPvdataDialog();
		} else if (!string.IsNullOrEmpty(mIdInputField.text)) {
			BgmManager.PlaySound(Define.SOUND_BUTTON);
			List<PartyCaptureData> partyCaptureDataList = MyDatabase.Instance.GetPartyCaptureTable().SelectAll();
			GoToStage(partyCaptureDataList, delegate() {
				// The field is read when the battle action runs, so text edited while the
				// confirmation is open is what gets used.
				BattleStart(mIdInputField.text);
			});
		}
	}

	private void OnClickIdInputHistoryButton()
	{
		Log.I("MenuGameHallUserBattleController#OnClickIdInputHistoryButton");
		BgmManager.PlaySound(Define.SOUND_BUTTON);

		// Each saved history entry becomes a list row labelled with its name and pvid joined by
		// Define.COLON.
		List<PvHistory> history = PvHistoryManager.Load();
		List<SimpleItemTableData> list = new List<SimpleItemTableData>();
		for (int i = 0; i < history.Count; i++) {
			// A new RankingData is made on each pass, so each row's click delegate keeps its own
			// entry; the click goes through OnSelectPvUser and its version checks.
			RankingData data = new RankingData();
			data.mName = history[i].name;
			data.mPvId = history[i].pvid;
			list.Add(new SimpleItemTableData(){
				mItemId = i,
				mItemName = data.mName + Define.COLON + data.mPvId,
				mClickEvent = delegate() {
					BgmManager.PlaySound(Define.SOUND_BUTTON);
					OnSelectPvUser(data);
				}
			});
		}
		TableViewDialogBuilder builder = new TableViewDialogBuilder ();
		builder.SetTitle(TextManager.Get(TextManager.KEY.LABEL_ID_INPUT_HISTORY));
		builder.SetItemList(list);
		builder.SetHeight(900);
		builder.Show(mBackground);
	}

	private void OnClickMedalShopButton()
	{
		Log.I("MenuGameHallUserBattleController#OnClickMedalShopButton");
		BgmManager.PlaySound(Define.SOUND_BUTTON);
		LoadSceneManager.LoadScene(Define.SCENE_MENU_GAME_HALL_MEDAL_SHOP);
	}

	public void OnGetRankingData(List<RankingData> datas)
	{
		// Existing rows are cleared first, so each response replaces the table rather than adding
		// to it.
		mTvc.ClearItemData(true);
		for (int i = 0; i < datas.Count; i++) {
			int tmpi = i;
			// data is declared inside the loop body, so each row's click delegate captures its own
			// row.
			RankingData data = datas[tmpi];
			UserRankingTableData tdata = new UserRankingTableData();
			tdata.mItemId = tmpi;
			tdata.mRank = Convert.ToInt32(data.mRank);
			tdata.mName = data.mName;
			tdata.mInfoPoint = Convert.ToInt32(data.mInfo);
			tdata.mLevel = Convert.ToInt32(data.mLevel);
			tdata.mClickEvent = delegate() {
				OnClickUserListItem(data);
			};
			mTvc.AddItemData(tdata);
		}
		mTvc.UpdateContents();
	}

	public void OnErrorGetRankingData()
	{
	}

	public void OnGetMyRank(string rank)
	{
		string text = TextManager.Get(TextManager.KEY.LABEL_YOUR_RANK) + rank;
		// The label is assigned only when the composed text differs from what it already shows.
		if (!text.Equals(mYourRank.text)) {
			mYourRank.text = text;
		}
	}

	public void OnErrorGetMyRank(string errorText)
	{
		// A failed request shows the same no-data text as a player with no current upload.
		OnGetMyRank(TextManager.Get (TextManager.KEY.LABEL_NO_DATA));
	}

	public void OnGetMyRecord(string record)
	{
		string[] texts = new string[] {
			TextManager.Get (TextManager.KEY.LABEL_TODAY),
			TextManager.Get (TextManager.KEY.LABEL_YESTERDAY),
			TextManager.Get (TextManager.KEY.LABEL_THIS_MONTH),
			TextManager.Get (TextManager.KEY.LABEL_LAST_MONTH),
		};
		// Example: "a.b.c.d" split on Define.CHAR_PERIOD gives four parts, shown under today,
		// yesterday, this month and last month, each block separated by a blank line. Any other
		// part count shows the raw text.
		string[] items = record.Split(Define.CHAR_PERIOD);

		SimpleDialogBuilder builder = new SimpleDialogBuilder ();
		builder.SetHeight(660);
		builder.SetTitle (TextManager.Get (TextManager.KEY.LABEL_RECORD));
		string message = string.Empty;
		if (items.Length == 4) {
			for (int i = 0; i < texts.Length; i++) {
				message += texts [i] + "\n " + items [i];
				if (i < texts.Length - 1) {
					message += "\n\n";
				}
			}
		} else {
			message = record;
		}
		builder.SetMessage (message);
		builder.SetPositiveButton (TextManager.Get (TextManager.KEY.LABEL_OK), null);
		builder.SetSingleButton (true);
		builder.Show (mBackground);
	}

	public void OnErrorGetMyRecord(string errorText)
	{
		OnGetMyRecord(TextManager.Get(TextManager.KEY.LABEL_NO_DATA));
	}

	public void OnFinishPushData(bool isError, string data)
	{
		Log.I("MenuGameHallUserBattleController#OnFinishPushData");

		// Closes the waiting dialog opened by UploadPvData before the result dialog appears.
		DismissNoButtonDialog();

		TextManager.KEY title;
		TextManager.KEY message;
		if (isError) {
			title = TextManager.KEY.DIALOG_TITLE_ERROR;
			message = TextManager.KEY.DIALOG_MESSAGE_NETWORK_ERROR;
		} else {
			title = TextManager.KEY.DIALOG_TITLE_CONFIRM;
			message = TextManager.KEY.DIALOG_MESSAGE_COMPLETE;
			// After a successful post the current data version is stored and saved, which unlocks
			// the version-gated actions.
			UserData.SubmitPvDataVersion = PvDataStruct.VERSION;
			UserData.Save();
		}

		SimpleDialogBuilder builder = new SimpleDialogBuilder ();
		builder.SetHeight(400);
		builder.SetTitle (TextManager.Get (title));
		builder.SetMessage (TextManager.Get (message));
		builder.SetPositiveButton (TextManager.Get (TextManager.KEY.LABEL_OK), null);
		builder.SetSingleButton (true);
		builder.Show (mBackground);
	}

	protected override void OnClickReturnButton()
	{
		Log.I("MenuGameHallUserBattleController#OnClickReturnButton");
		BgmManager.PlaySound(Define.SOUND_CANCEL);
		LoadSceneManager.BackScene();
	}

	/// <summary>
	/// Index 0 runs GoToStage and battles the selected user while the list dialog stays open. Index
	/// 1 closes that dialog and sends a report with kind 1.
	/// </summary>
	public void OnClickListDialogItemButton(int tag, int index)
	{
		Log.I("MenuGameHallUserBattleController#OnClickListDialogItemButton tag=" + tag + ", index=" + index);

		if (tag == LIST_DIALOG_TAG_CLICK_USER) {
			switch (index) {
			case 0:
				List<PartyCaptureData> partyCaptureDataList = MyDatabase.Instance.GetPartyCaptureTable().SelectAll();
				GoToStage(partyCaptureDataList, delegate() {
					BattleStart(mSelectedRankingData.mPvId);
				});
				break;
			case 1:
				mSelectUserListDialog.Dismiss();
				mSelectUserListDialog = null;

				UserReport(1, mSelectedRankingData.mPvId);
				break;
			default:
				break;
			}
		}
	}

	private void BattleStart(string pvId)
	{
		// Results are flagged to be sent only for a random battle, which is the case when pvId is
		// empty.
		PvBattleController.sIsSendResult = string.IsNullOrEmpty(pvId);
		// The request URL is built from the user id, the data version and the escaped pvId;
		// GetPvDataHelper handles the reply.
		string url = string.Format(Define.SERVER_URL_GET_PVDATA_FORMAT, UserData.UserId, PvDataStruct.VERSION, Uri.EscapeDataString(pvId));
		HttpManager.GetBinaryData(this, url, new GetPvDataHelper(this));

		ShowNoButtonDialog();
	}

	private void UserReport(int kind, string pvId)
	{
		// The URL takes the pvId of mSelectedRankingData and the kind. A null listener means the
		// reply is not handled, and the completion dialog appears without waiting for it.
		string url = string.Format(Define.SERVER_URL_USER_REPORT_FORMAT, UserData.UserId, mSelectedRankingData.mPvId, kind);
		HttpManager.GetAsciiData(this, url, null);

		SimpleDialogBuilder builder = new SimpleDialogBuilder ();
		builder.SetHeight(400);
		builder.SetTitle (TextManager.Get (TextManager.KEY.DIALOG_TITLE_CONFIRM));
		builder.SetMessage (TextManager.Get (TextManager.KEY.DIALOG_MESSAGE_COMPLETE));
		builder.SetPositiveButton (TextManager.Get (TextManager.KEY.LABEL_OK), null);
		builder.SetSingleButton (true);
		builder.Show (mBackground);
	}

	public void OnClickListDialogReturnButton(int tag)
	{
	}

	public void OnGetPvReward(ObscuredInt reward)
	{
		// Adds the reward to the stored medals, saves them, and refreshes the label from the saved
		// value.
		UserData.HaveMedal += reward;
		UserData.Save();
		mHaveMedal.text = UserData.HaveMedal.ToString();
	}

	// プレバトデータ取得
	private class GetPvDataHelper : HttpManagerListener
	{
		/// <summary>
		/// The owning controller, used to close its waiting dialog and to parent dialogs on its
		/// background.
		/// </summary>
		private MenuGameHallUserBattleController mParent;

		public GetPvDataHelper(MenuGameHallUserBattleController parent)
		{
			mParent = parent;
		}

		public void OnHttpGetAsciiData(string data)
		{
		}

		/// <summary>
		/// Replies shorter than 250 bytes are read as ASCII error text. Text containing
		/// "INFOMATION" is replaced by the update-app message; any other text is shown as it is.
		/// </summary>
		public void OnHttpGetBinaryData(byte[] data)
		{
			Log.I("GetPvDataHelper#OnHttpGetBinaryData");
			if (data.Length < 250) {
				mParent.DismissNoButtonDialog();
				SimpleDialogBuilder builder = new SimpleDialogBuilder ();
				builder.SetHeight(400);
				builder.SetTitle (TextManager.Get (TextManager.KEY.DIALOG_TITLE_ERROR));
				string msg = System.Text.Encoding.ASCII.GetString(data);
				if (msg.IndexOf("INFOMATION") != -1) {
					builder.SetMessage (TextManager.Get (TextManager.KEY.DIALOG_MESSAGE_EXIST_NEW_VERSION) + "\n\n" + TextManager.Get (TextManager.KEY.DIALOG_MESSAGE_PLEASE_UPDATE_APP));
				}else {
					builder.SetMessage (msg);
				}
				builder.SetPositiveButton (TextManager.Get (TextManager.KEY.LABEL_OK), null);
				builder.SetSingleButton (true);
				builder.Show (mParent.mBackground);
			} else {
				// FileMode.Create overwrites the receive file from any earlier battle before the
				// battle scene loads and reads it.
				System.IO.FileStream fs = new System.IO.FileStream(DataSerializer.GetFilePath(Define.FILE_NAME_OF_RECV_PVDATA), System.IO.FileMode.Create, System.IO.FileAccess.Write);
				fs.Write(data, 0, data.Length);
				fs.Close();

				BgmManager.PreloadAudioClip(Define.BGM_BATTLE_2);
				LoadSceneManager.LoadScene(Define.SCENE_PV_BATTLE);

			}
		}
	}
}
