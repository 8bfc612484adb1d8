/*
 * Lets the player place party members on a grid of nine position buttons and save the layout.
 * Start loads every party record into both the base character list and an id-keyed cache, and each
 * position button forwards its 0-based index to OnClickPositionButton. A placement needs a
 * character and a position in either order: whichever is tapped first is held in mSelectedCharaId
 * or mSelectedPositionId until the other arrives, and then SetCharacterAndPosition applies it.
 * Edits stay in the list data until the decide button writes every positionId back to the party
 * table.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using MyLib;


public class MenuAdasPubTacticsController : AbstractCharacterListTableViewForBattleController {

	// 選択されていない場合は-1
	private static readonly int NO_SELECTED = -1;

	[SerializeField]
	private Button mPositiveButton;
	[SerializeField]
	private Button mNegativeButton;

	[SerializeField]
	private Button mPositionButton1;
	[SerializeField]
	private Button mPositionButton2;
	[SerializeField]
	private Button mPositionButton3;
	[SerializeField]
	private Button mPositionButton4;
	[SerializeField]
	private Button mPositionButton5;
	[SerializeField]
	private Button mPositionButton6;
	[SerializeField]
	private Button mPositionButton7;
	[SerializeField]
	private Button mPositionButton8;
	[SerializeField]
	private Button mPositionButton9;

	[SerializeField]
	private Text mFrontLabel;
	[SerializeField]
	private Text mRearLabel;
	[SerializeField]
	private Text mNumLabel;

	/// <summary>
	/// 位置を置くボタンのコントローラーのリスト
	/// </summary>
	private List<TacticsPositionButtonController> mButtonControllerList = new List<TacticsPositionButtonController>();

	/// <summary>
	/// 選択状態のキャラID
	/// </summary>
	private int mSelectedCharaId = NO_SELECTED;
	/// <summary>
	/// 選択状態のポジションID
	/// </summary>
	private int mSelectedPositionId = NO_SELECTED;

	// HPの参照表示用
	private Dictionary<int, PartyCaptureData> mCachePartyCaptureData = new Dictionary<int, PartyCaptureData>();

	/// <summary>
	/// The list rows get the status HP as both current and maximum, and the cache filled here is
	/// what UpdatePositionInfo later hands to the position buttons.
	/// </summary>
	protected override void Start () {
		Log.I("MenuAdasPubTacticsController#Start");
		base.Start();
		StringBuilder sb = new StringBuilder();
		sb.Append(TextManager.Get(TextManager.KEY.MENU_ADAS_PUB));
		sb.Append(Define.ENTER);
		sb.Append(TextManager.Get(TextManager.KEY.MENU_DEPLOY_PARTY_MEMBER));
		SetHeaderNaviLabel(sb.ToString());

		InitPositionButtons();

		mFrontLabel.text = TextManager.Get(TextManager.KEY.LABEL_FRONT);
		mRearLabel.text = TextManager.Get(TextManager.KEY.LABEL_REAR);
		mPositiveButton.transform.FindChild("Text").gameObject.GetComponent<Text>().text = TextManager.Get(TextManager.KEY.LABEL_DECIDE);
		mPositiveButton.onClick.AddListener(OnClickPositiveButton);
		mNegativeButton.transform.FindChild("Text").gameObject.GetComponent<Text>().text = TextManager.Get(TextManager.KEY.LABEL_RETURN);
		mNegativeButton.onClick.AddListener(OnClickReturnButton);

		// リストの作成
		MyDatabase db = MyDatabase.Instance;
		List<PartyCaptureData> dataList = db.GetPartyCaptureTable().SelectAll();
		foreach (PartyCaptureData pcd in dataList) {
			mCachePartyCaptureData[pcd.id] = pcd;
			Status status = StatusUtil.GetDefaultStatusOnlyHp(pcd);
			if (Define.DEBUG) {
				pcd.DebugPrint();
			}
			AddItemData(
				pcd.id,	// id
				pcd.positionId,	// 現在の陣形ID
				pcd.name,	// 表示名
				status.hp,	// 現在のステータス
				status.hp,	// 最大ステータス
				pcd.sexId,	// 性別ID
				pcd.level,	// レベル
				pcd.soulPoint,	// 転生回数
				pcd.raceId,
				pcd.jobId
			);
		}

		// Both refreshes run after the rows exist, so saved positions show on the buttons as soon
		// as the screen opens.
		UpdateContents();
		UpdatePositionInfo();
	}

	/// <summary>
	/// The nine buttons map in order to indices 0 to 8, and mButtonControllerList keeps that same
	/// order, so a button's index also picks its controller.
	/// </summary>
	private void InitPositionButtons() {
		Button[] buttons = new Button[]{mPositionButton1,mPositionButton2,mPositionButton3,mPositionButton4,mPositionButton5,mPositionButton6,mPositionButton7,mPositionButton8,mPositionButton9};
		for (int i=0 ; i<buttons.Length ; ++i) {
			// Each listener captures its own copy of i, so the buttons report 0, 1, 2 and so on
			// rather than one shared value.
			int index = i;
			buttons[i].onClick.AddListener(()=>{ OnClickPositionButton(index); });
			mButtonControllerList.Add(buttons[i].gameObject.GetComponent<TacticsPositionButtonController>());
		}
	}

	/// <summary>
	/// Position ids are 1-based and 0 means not placed, so a row with position 3 fills button index
	/// 2. mNumLabel gets the number of placed rows.
	/// </summary>
	private void UpdatePositionInfo() {
		// 最初にupdateしていなかったbuttonのtextを空にする
		foreach (TacticsPositionButtonController ctrl in mButtonControllerList) {
			// Every button is cleared first, so a slot that has just been emptied does not keep
			// showing its old character.
			ctrl.SetCharaData(null);
		}

		int num = 0;
		List<CharacterListTableDataForBattle> dataList = GetItemDataList();
		foreach (CharacterListTableDataForBattle item in dataList) {
			if (item.mNowPositionId > 0) {
				num++;
				int idx = item.mNowPositionId-1;
				mButtonControllerList[idx].SetCharaData(mCachePartyCaptureData[item.mItemId]);
			}
		}

		mNumLabel.text = num.ToString();
	}

	/// <summary>
	/// ポジションボタンをタップしたときのコールバック
	/// </summary>
	private void OnClickPositionButton(int index) {
		BgmManager.PlaySound(Define.SOUND_BUTTON);
		Log.I("MenuAdasPubTacticsController#OnClickPositionButton index=" + index);
		// If a character is already waiting, this tap completes the placement. Otherwise the tap
		// toggles this slot's highlight, and a newly highlighted slot is emptied of its current
		// occupant.
		if (mSelectedCharaId != NO_SELECTED) {
			mSelectedPositionId = index;
			SetCharacterAndPosition();
		} else {
			bool found = SelectPosition(index);
			if (found) {
				mSelectedPositionId = index;
				int positionId = mSelectedPositionId+1;
				// 選択状態のキャラのポジションを0にして表示は更新しない
				List<CharacterListTableDataForBattle> dataList = GetItemDataList();
				foreach (CharacterListTableDataForBattle item in dataList) {
					if (item.mNowPositionId == positionId) {
						item.mNowPositionId = 0;
						UpdateContents();
						UpdatePositionInfo();
						break;
					}
				}
			} else {
				// A second tap on an already highlighted slot unhighlights it, so any pending
				// position choice is dropped here.
				mSelectedPositionId = NO_SELECTED;
			}
		}
	}

	/// <summary>
	/// Highlights only the tapped button and clears the rest. It returns true only when the tapped
	/// button was not already highlighted, so a repeated tap clears everything and returns false.
	/// </summary>
	private bool SelectPosition(int index) {
		bool retFound = false;
		for (int i=0 ; i<mButtonControllerList.Count ; ++i) {
			bool isSelected = (i==index);
			if (mButtonControllerList[i].IsVisibleHighlight() && isSelected) {
				// 選択されているボタンをタップしたら選択を解除
				mButtonControllerList[i].SetFadeHighlight(false);
			} else {
				mButtonControllerList[i].SetFadeHighlight(isSelected);
				if (isSelected) {
					retFound = true;
				}
			}
		}
		return retFound;
	}

	private void SetAllPositionButtonHighlight(bool visible) {
		foreach (TacticsPositionButtonController ctrl in mButtonControllerList) {
			ctrl.SetFadeHighlight(visible);
		}
	}

	/// <summary>
	/// アイテムボタンをタップしたときのコールバック
	/// </summary>
	protected override void OnClickMenuButton(int index) {
		Log.I("MenuAdasPubTacticsController#OnClickMenuButton index=" + index);
		BgmManager.PlaySound(Define.SOUND_BUTTON);
		bool found = SelectItem(index);
		if (found) {
			mSelectedCharaId = index;
			if (mSelectedPositionId == NO_SELECTED) {
				// これからポジション選択
				SetAllPositionButtonHighlight(true);
			} else {
				// もうポジションが選択された後なので、ポジションに設定する
				SetCharacterAndPosition();
			}
		} else {
			SetAllPositionButtonHighlight(false);
			mSelectedCharaId = NO_SELECTED;
		}
	}

	/// <summary>
	/// ポジションを設定
	/// </summary>
	private void SetCharacterAndPosition() {
		Log.I("MenuAdasPubTacticsController#SetCharacterAndPosition mSelectedCharaId=" + mSelectedCharaId + ", mSelectedPositionId=" + mSelectedPositionId);
		int positionId = mSelectedPositionId+1;
		int memberNum = 0;
		List<CharacterListTableDataForBattle> dataList = GetItemDataList();
		foreach (CharacterListTableDataForBattle item in dataList) {
			if (item.mItemId == mSelectedCharaId) {
				item.mNowPositionId = positionId;
			} else if (item.mNowPositionId == positionId) {
				item.mNowPositionId = 0;
			}
			if (item.mNowPositionId > 0) {
				memberNum++;
			}
		}
		Log.I("memberNum=" + memberNum + ", Define.MAX_TACTICS=" + Define.MAX_TACTICS);
		// Only a net gain can exceed Define.MAX_TACTICS. That happens when an unplaced character
		// goes into an empty slot while the limit is already filled. In that case only the
		// selected character is sent back to 0, and an occupant already moved out stays out.
		if (memberNum > Define.MAX_TACTICS) {
			foreach (CharacterListTableDataForBattle item in dataList) {
				if (item.mItemId == mSelectedCharaId) {
					item.mNowPositionId = 0;
					break;
				}
			}
			SimpleDialogBuilder builder = new SimpleDialogBuilder();
			builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_CONFIRM));
			builder.SetMessage(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_MAX_TACTICS));
			builder.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_OK), null);
			builder.SetSingleButton(true);
			builder.Show(mBackground);
		}
		UpdateContents();
		UpdatePositionInfo();
		// In both selection orders the chosen slot is highlighted at this point, so SelectPosition
		// on it clears every highlight. Then both selections are reset so the next tap starts
		// fresh.
		SelectItem(mSelectedCharaId);
		SelectPosition(mSelectedPositionId);
		mSelectedCharaId = NO_SELECTED;
		mSelectedPositionId = NO_SELECTED;
	}

	/// <summary>
	/// 情報を変更確定ボタンのコールバック
	/// </summary>
	private void OnClickPositiveButton() {
		Log.I("MenuAdasPubTacticsController#OnClickPositiveButton");
		BgmManager.PlaySound(Define.SOUND_DECISION);
		// DBを書き換え
		PartyCaptureTable pct = MyDatabase.Instance.GetPartyCaptureTable();
		if (Define.DEBUG) { 
			Log.I("=====before=====");
			pct.DebugPrint();
		}
		List<CharacterListTableDataForBattle> dataList = GetItemDataList();
		foreach (CharacterListTableDataForBattle item in dataList) {
			PartyCaptureData pcd = pct.SelectFromPrimaryKey(item.mItemId);
			pcd.positionId = item.mNowPositionId;
			pct.Update(pcd);
		}
		if (Define.DEBUG) {
			Log.I("=====after======");
			pct.DebugPrint();
		}
		if (mSelectedCharaId != NO_SELECTED) {
			SelectItem(mSelectedCharaId);
		}
		SetAllPositionButtonHighlight(false);

		SimpleDialogBuilder builder = new SimpleDialogBuilder();
		builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_CONFIRM));
		builder.SetMessage(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_CHANGE_TACTICS));
		builder.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_OK), ()=>{ LoadSceneManager.BackScene(); });
		builder.SetSingleButton(true);
		builder.Show(mBackground);
	}

	/// <summary>
	/// Leaves the scene without writing positions to the party table, unlike the decide button.
	/// </summary>
	protected override void OnClickReturnButton() {
		Log.I("MenuAdasPubTacticsController#OnClickReturnButton");
		BgmManager.PlaySound(Define.SOUND_CANCEL);
		LoadSceneManager.BackScene();
	}

}
