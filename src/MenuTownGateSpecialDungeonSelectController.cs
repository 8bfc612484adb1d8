/*
 * Lists every dungeon of kind id 3, released or not, and when one is picked shows a list dialog
 * whose content depends on the capture row's releaseFlg. Released dungeons offer quest mode, plus
 * explore mode once cleared; unreleased ones show the SC cost and a single release item.
 * mIsNeedRelease records which form was shown, so item 0 is read as either start or release.
 * ReleaseStage checks gold, then marks the dungeon released, spends the cost and saves. As on the
 * normal select screen, the scroll position is saved on leaving for a quest and restored once.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using MyLib;

public class MenuTownGateSpecialDungeonSelectController : AbstractDungeonSelectController , ListDialogEventListener {

	public static int sScrollPosition;
	
	/// <summary>
	/// Set in OnClickMenuButton; true means item 0 of the open dialog is the release item.
	/// </summary>
	private bool mIsNeedRelease;
	/// <summary>
	/// Held so DismissListDialog can close the pick dialog after a release or a cancelled purchase.
	/// </summary>
	private ListDialogController mListDialogController;

	protected override void Start() {
		Log.I("MenuTownGateSpecialDungeonSelectController#Start");
		base.Start();
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		sb.Append(TextManager.Get(TextManager.KEY.MENU_TOWN_GATE));
		sb.Append(Define.ENTER);
		sb.Append(TextManager.Get(TextManager.KEY.MENU_SPECIAL_DUNGEON));
		SetHeaderNaviLabel(sb.ToString());
		
		MyDatabase database = MyDatabase.Instance;
		List<DungeonInfoData> infoList = database.GetDungeonMasterTable().SelectDungeonInfoFromKindId(3);
		for(int i = 0; i < infoList.Count; i++){
			DungeonInfoData data = infoList[i];
			System.Text.StringBuilder sb2 = new System.Text.StringBuilder();
			sb2.Append(i+1);
			sb2.Append(Define.PERIOD);
			sb2.Append(Define.SPACE);
			sb2.Append(TextManager.Get(data.nameDefine));
			// Unlike the normal dungeon list, nothing is filtered by release here; locked dungeons
			// are listed so they can be released.
			AddItemData(data.id, sb2.ToString());
		}
		
		UpdateContents();
		SetScrollPosition(sScrollPosition);
		sScrollPosition = 0;
		UpdateContents();
	}
	
	protected override void OnClickReturnButton() {
		BgmManager.PlaySound(Define.SOUND_CANCEL);
		LoadSceneManager.BackScene();
	}
	protected override void OnClickMenuButton(int index) {
		Log.I("MenuTownGateSpecialDungeonSelectController#OnClickMenuButton index="+index);
		BgmManager.PlaySound(Define.SOUND_BUTTON);
		mSelectedDungeonId = index;
		
		MyDatabase database = MyDatabase.Instance;
		TextMasterTable textTable = database.GetTextMasterTable();
		DungeonMasterData masterData = database.GetDungeonMasterTable().SelectFromPrimaryKey(index);
		
		ListDialogBuilder builder = new ListDialogBuilder();
		System.Text.StringBuilder sb2 = new System.Text.StringBuilder();
		
		sb2.Append(TextManager.Get(textTable.SelectFromPrimaryKey(masterData.nameId).define));
		sb2.Append(Define.ENTER);
		sb2.Append(Define.ENTER);
		sb2.Append(TextManager.Get(TextManager.KEY.LABEL_FLOOR_NUM)).Append(masterData.floorNum).Append(Define.ENTER);
		sb2.Append(TextManager.Get(TextManager.KEY.LABEL_RESTABLE_NUM)).Append(masterData.restNum).Append(Define.ENTER);
		sb2.Append(Define.ENTER);
		sb2.Append(TextManager.Get(database.GetTextMasterTable().SelectFromPrimaryKey(masterData.descriptionId).define));
		
		string title;
		int height;
		DungeonCaptureData captureData = database.GetDungeonCaptureTable().SelectFromPrimaryKey(masterData.id);
		// The released form uses height 310; the unreleased form appends a cost line and uses 348.
		if(captureData.releaseFlg){
			mIsNeedRelease = false;
			title = TextManager.Get(TextManager.KEY.DIALOG_TITLE_GO_TO_STAGE_CONFIRM);
			height = 310;
			if(database.GetDungeonCaptureTable().SelectFromPrimaryKey(masterData.id).clearNum>0){
				builder.SetListItemArray(new string[]{TextManager.Get(TextManager.KEY.LABEL_QUEST_MODE), TextManager.Get(TextManager.KEY.LABEL_EXPLORE_MODE)});
			}else{
				builder.SetListItemArray(new string[]{TextManager.Get(TextManager.KEY.LABEL_QUEST_MODE)});
			}
		}else{
			mIsNeedRelease = true;
			title = TextManager.Get(TextManager.KEY.DIALOG_TITLE_RELEASE_STAGE_CONFIRM);
			height = 348;
			// The cost shown is the same DungeonSpecialMaster value that ReleaseStage compares and
			// deducts.
			sb2.Append(Define.ENTER).Append(TextManager.Get(TextManager.KEY.LABEL_NEED_SC_WITH_COLON)).Append(database.GetDungeonSpecialMasterTable().SelectFromPrimaryKey(masterData.id).value);
			builder.SetListItemArray(new string[]{TextManager.Get(TextManager.KEY.LABEL_RELEASE_POWER)});
		}
		builder.SetTitle(title);
		builder.SetMessage(sb2.ToString(), height);
		builder.SetListDialogEventListener(this);
		builder.SetCancelButton(TextManager.Get(TextManager.KEY.LABEL_CANCEL),true);	
		mListDialogController = builder.Show(mBackground);
	}
	public void OnClickListDialogItemButton(int tag, int index) {
		Log.I("MenuTownGateNormalDungeonSelect#OnClickListDialogItemButton index="+index);
		switch(index){
		case 0://ゲームスタートする
			// Index 1 exists only in the released and cleared form, so case 1 needs no flag check.
			if(mIsNeedRelease){
				ReleaseStage(mSelectedDungeonId);
			}else{
				GoToQuest(mSelectedDungeonId);
			}
			break;
		case 1://出発するまえにエクスプローラーモードにする
			GoToExprole(mSelectedDungeonId);
			break;
		default:
			break;	
		}
	}	
	public void OnClickListDialogReturnButton(int tag){
		Log.I("MenuTownGateNormalDungeonSelect#OnClickListDialogReturnButton");
	}
	
	protected override void OnGoToQuest(){
		sScrollPosition = GetScrollPosition();
	}

	private void ReleaseStage(int dungeonId){
		Log.I("MenuTownGateNormalDungeonSelect#ReleaseStage dungeonId="+dungeonId);
		MyDatabase database = MyDatabase.Instance;
		DungeonSpecialMasterData specialMaster = database.GetDungeonSpecialMasterTable().SelectFromPrimaryKey(dungeonId);
		// Equal gold is enough: a cost of 500 with exactly 500 held goes to the release branch.
		if(UserData.GetHaveGold() < specialMaster.value){
			SimpleDialogBuilder builder = new SimpleDialogBuilder();
			builder.SetHeight(400);
			builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_CONFIRM));
			builder.SetMessage(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_NOT_ENOUGH_SC));
			// OK leaves for the shop; cancel also closes the pick dialog.
			builder.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_OK), new UnityEngine.Events.UnityAction(OpenShopScene));
			builder.SetNegativeButton(TextManager.Get(TextManager.KEY.LABEL_CANCEL),new UnityEngine.Events.UnityAction(DismissListDialog));
			builder.Show(mBackground);
		}else{
			BgmManager.PlaySound(Define.SOUND_TREASURE);
			// The writes below do not depend on the OK press; they run as soon as the dialog is
			// shown, and OK only dismisses the pick dialog.
			SimpleDialogBuilder builder = new SimpleDialogBuilder();
			builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_CONFIRM));
			builder.SetMessage(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_CONFIRM_RELEASE_STAGE));
			builder.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_OK), new UnityEngine.Events.UnityAction(DismissListDialog));
			builder.SetSingleButton(true);
			builder.Show(mBackground);
			
			DungeonCaptureTable table = database.GetDungeonCaptureTable();
			DungeonCaptureData data = table.SelectFromPrimaryKey(dungeonId);
			data.releaseFlg = true;
			table.Update(data);
			UserData.UseGold(this, specialMaster.value);
			UserData.Save();
			// Refreshes the header so the lower balance appears at once.
			SetHeaderScLabel(UserData.GetHaveGold());
		}
	}
	private void DismissListDialog(){
		// Null until OnClickMenuButton has shown a pick dialog.
		if(mListDialogController!=null){
			mListDialogController.Dismiss();
		}
	}
}
