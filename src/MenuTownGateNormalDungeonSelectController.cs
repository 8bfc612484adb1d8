/*
 * Lists the released dungeons of kind id 2 and, when one is picked, shows a confirmation list
 * dialog with the dungeon's name, floor and rest counts and description. The dungeon's clear state
 * fixes how many items that dialog has, and the same flag tells OnClickListDialogItemButton what
 * index 1 means. The static scroll position is saved when leaving for a quest and restored once on
 * the next Start.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using MyLib;

public class MenuTownGateNormalDungeonSelectController : AbstractDungeonSelectController , ListDialogEventListener {

	/// <summary>
	/// Static so it outlives the scene; OnGoToQuest writes it, and Start reads it and then resets
	/// it to 0, so it is applied once.
	/// </summary>
	public static int sScrollPosition;
	
	private ListDialogController mListDialog;
	private bool mIsClear;
	
	protected override void Start() {
		Log.I("MenuTownGateNormalDungeonSelectController#Start");
		base.Start();
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		sb.Append(TextManager.Get(TextManager.KEY.MENU_TOWN_GATE));
		sb.Append(Define.ENTER);
		sb.Append(TextManager.Get(TextManager.KEY.MENU_NORMAL_DUNGEON));
		SetHeaderNaviLabel(sb.ToString());
		
		MyDatabase database = MyDatabase.Instance;
		List<DungeonInfoData> infoList = database.GetDungeonMasterTable().SelectDungeonInfoFromKindId(2);
		for(int i = 0; i < infoList.Count; i++){
			DungeonInfoData data = infoList[i];
			System.Text.StringBuilder sb2 = new System.Text.StringBuilder();
			// Numbers come from the position in the full list, unreleased entries included, so the
			// shown numbers can skip: if the second of three is unreleased, the labels read 1. and
			// 3.
			sb2.Append(i+1);
			sb2.Append(Define.PERIOD);
			sb2.Append(Define.SPACE);
			sb2.Append(TextManager.Get(data.nameDefine));
			if(data.releaseFlg){
				AddItemData(data.id, sb2.ToString());	
			}
		}
		
		// UpdateContents runs before SetScrollPosition so the list exists, and again after it.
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
		Log.I("MenuTownGateNormalDungeonSelect#OnClickMenuButton index="+index);
		BgmManager.PlaySound(Define.SOUND_BUTTON);
		// The index is the dungeon id passed to AddItemData, so it is used directly as a primary
		// key.
		mSelectedDungeonId = index;
		
		MyDatabase database = MyDatabase.Instance;
		TextMasterTable textTable = database.GetTextMasterTable();
		DungeonMasterData masterData = database.GetDungeonMasterTable().SelectFromPrimaryKey(index);
		
		ListDialogBuilder builder = new ListDialogBuilder(); 
		builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_GO_TO_STAGE_CONFIRM));
		System.Text.StringBuilder sb2 = new System.Text.StringBuilder();
		sb2.Append(TextManager.Get(textTable.SelectFromPrimaryKey(masterData.nameId).define));
		sb2.Append(Define.ENTER);
		sb2.Append(Define.ENTER);
		sb2.Append(TextManager.Get(TextManager.KEY.LABEL_FLOOR_NUM)).Append(masterData.floorNum).Append(Define.ENTER);
		sb2.Append(TextManager.Get(TextManager.KEY.LABEL_RESTABLE_NUM)).Append(masterData.restNum).Append(Define.ENTER);
		sb2.Append(Define.ENTER);
		sb2.Append(TextManager.Get(database.GetTextMasterTable().SelectFromPrimaryKey(masterData.descriptionId).define));
		builder.SetMessage(sb2.ToString(), 400);
		
		// Cleared gives quest, explore and auto-sell (3 items); not cleared gives quest and
		// auto-sell (2 items). mIsClear is read again in OnClickListDialogItemButton to map index
		// 1.
		mIsClear = database.GetDungeonCaptureTable().SelectFromPrimaryKey(masterData.id).clearNum > 0;
		if(mIsClear){
			builder.SetListItemArray(new string[]{TextManager.Get(TextManager.KEY.LABEL_QUEST_MODE), TextManager.Get(TextManager.KEY.LABEL_EXPLORE_MODE), GetAutoSellingLabel()});
		}else{
			builder.SetListItemArray(new string[]{TextManager.Get(TextManager.KEY.LABEL_QUEST_MODE), GetAutoSellingLabel()});	
		}
		builder.SetListDialogEventListener(this);
		builder.SetCancelButton(TextManager.Get(TextManager.KEY.LABEL_CANCEL), true);	
		// Kept so ToggleAutoSellingSetting can act on the open dialog.
		mListDialog = builder.Show(mBackground);
	}
	public void OnClickListDialogItemButton(int tag, int index) {
		Log.I("MenuTownGateNormalDungeonSelect#OnClickListDialogItemButton index="+index);
		// tag is ignored because this class opens only this one list dialog.
		switch(index){
		case 0://探索モードへ
			GoToQuest(mSelectedDungeonId);
			break;
		case 1:
			if(mIsClear){//クリア済みならエクスプローラーモード
				GoToExprole(mSelectedDungeonId);
			}else{//自動売却切り替え
				ToggleAutoSellingSetting(mListDialog);
			}
			break;
		case 2://自動売却切り替え
			ToggleAutoSellingSetting(mListDialog);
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
}
