/*
 * Drives the town gate menu: it builds the header, picks which dungeon buttons to show from
 * UserData flags, and sends each button press to a scene load or a dialog. Dungeon buttons are
 * refused while any party row is flagged dead. The second dungeon button may first show a warning
 * from CheckDungeonWarning, and the third opens a list dialog tagged LIST_OMAKE. The talk button
 * shows the opening message, the one-time scenario message that unlocks the third button, or a
 * talk list tagged LIST_TALK. Both list dialogs call back into OnClickListDialogItemButton, which
 * tells them apart by tag, and the bonus power-up dialog controller is held until OnFinishLevelUp
 * clears it so a pause can force it to finish.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using MyLib;

public class MenuTownGateController : AbstractNormalMenuController , ListDialogEventListener , OmakeBonusPowerUpDialogEventListener {

	/// <summary>
	/// Tags passed to ListDialogBuilder.SetTag; OnClickListDialogItemButton compares against them
	/// to know which list dialog the click came from.
	/// </summary>
	private static readonly int LIST_TALK = 1; 
	private static readonly int LIST_OMAKE = 2;

	/// <summary>
	/// Set only while the bonus power-up dialog is open: assigned when it is shown, cleared in
	/// OnFinishLevelUp, and read by OnApplicationPause.
	/// </summary>
	private OmakeBonusPowerUpDialogController mOmakeBonusPowerUpDialogController;

	protected override void Start() {
		Log.I("MenuTownGateController#Start");
		base.Start();
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		sb.Append(TextManager.Get(TextManager.KEY.TOWN_NAME));
		sb.Append(Define.ENTER);
		sb.Append(TextManager.Get(TextManager.KEY.MENU_TOWN_GATE));
		SetHeaderNaviLabel(sb.ToString());
		// During the opening the return button is hidden and talk is highlighted, and
		// GetMenuButtonTextTags returns null then, so talking is the way forward.
		// OmakeScenarioFlg2 equal to 1 also highlights talk; OnClickTalkButton moves it to 2,
		// after which neither branch applies.
		if(UserData.OpeningFlg){
			SetTalkButtonHighLight(true);
			SetVisibleReturnButton(false);	
		}else if(UserData.OmakeScenarioFlg2==1){
			SetTalkButtonHighLight(true);	
		}
	}
	
	protected override TextManager.KEY[] GetMenuButtonTextTags() {
		if(UserData.OpeningFlg){
			return null;
		}
		// OmakeDungeonFlg adds the third button, which leads to the index 2 case in
		// OnClickMenuButton.
		if(UserData.OmakeDungeonFlg){
			return new TextManager.KEY[]{
		 		TextManager.KEY.MENU_BEGINNER_DUNGEON,
				TextManager.KEY.MENU_NORMAL_DUNGEON,
				TextManager.KEY.MENU_SPECIAL_DUNGEON	
			};
		}else{
			return new TextManager.KEY[]{
		 		TextManager.KEY.MENU_BEGINNER_DUNGEON,
				TextManager.KEY.MENU_NORMAL_DUNGEON
			};

		}
	}
	
	protected override void OnClickMenuButton(int index) {
		Log.I("MenuTownGateController#OnClickMenuButton index=" + index);
		BgmManager.PlaySound(Define.SOUND_BUTTON);
		List<PartyCaptureData> partyList = MyDatabase.Instance.GetPartyCaptureTable().SelectAllOrderByPositionId();
		// Unlike GoToStage, this check covers every party row, not just those with positionId
		// above 0, so one dead member blocks every dungeon button.
		bool hasDeath = false;
		foreach(PartyCaptureData p in partyList){
			if(p.deadFlg){
				hasDeath = true;
				break;
			}
		}
		if(hasDeath){
			SimpleDialogBuilder deadDialog = new SimpleDialogBuilder();
			deadDialog.SetHeight(400);
			deadDialog.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_CONFIRM));
			deadDialog.SetMessage(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_CANNOT_GO_TO_STAGE_BECAUSE_DEAD));
			deadDialog.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_OK),null);
			deadDialog.SetSingleButton(true);
			deadDialog.Show(mBackground);
			return;
		}
		switch(index){
		case 0:
			// 初級ダンジョンへ
			LoadSceneManager.RestorePoint();
			LoadSceneManager.SavePoint();
			LoadSceneManager.LoadScene(Define.SCENE_MENU_TOWN_GATE_BEGINNER_DUNGEON_SELECT);
			break;
		case 1:
			//中級ダンジョンへ	
			UnityEngine.Events.UnityAction action = ()=>{
				LoadSceneManager.RestorePoint();
				LoadSceneManager.SavePoint();
				LoadSceneManager.LoadScene(Define.SCENE_MENU_TOWN_GATE_NORMAL_DUNGEON_SELECT);
			};
			//警告チェック
			if(CheckDungeonWarning()){
				SimpleDialogBuilder dialog = new SimpleDialogBuilder();
				dialog.SetHeight(720);
				dialog.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_TALKINK_IN_THE_TOWN_GATE));
				dialog.SetMessage(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_TOWN_GATE_7));	
				dialog.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_PROCEED),action);	
				dialog.SetNegativeButton(TextManager.Get(TextManager.KEY.LABEL_RETURN),null);
				dialog.Show(mBackground);
			}else{
				action();
			}

			break;
		case 2://上級ダンジョンへ
			ListDialogBuilder builder = new ListDialogBuilder();
			builder.SetTag(LIST_OMAKE);
			builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_CONFIRM));
			builder.SetListItemArray(
				new string[]{
					TextManager.Get(TextManager.KEY.DIALOG_LISTITEM_OMAKE_DUNGOEN_1),	
					TextManager.Get(TextManager.KEY.DIALOG_LISTITEM_OMAKE_DUNGOEN_2),/*出撃界*/	
					TextManager.Get(TextManager.KEY.DIALOG_LISTITEM_OMAKE_DUNGOEN_3)/*飛躍パワー*/		
				}
			);
			builder.SetListDialogEventListener(this);
			builder.SetCancelButton(TextManager.Get(TextManager.KEY.LABEL_RETURN),true);	
			builder.Show(mBackground);	
			break;
		
		default:
			break;
		}		
	}
	/// <summary>
	/// Returns true only when the language is Japanese, Chinese or Korean, the capture row with key
	/// 101 has clearNum below 1, and the deployed party's integer-average level is under 4 or no
	/// one is deployed. Example: deployed levels 3, 4 and 4 give 11/3 = 3, so the warning shows;
	/// levels 4, 4 and 5 give 13/3 = 4, so it does not.
	/// </summary>
	private  bool CheckDungeonWarning(){
		MyLib.TextManager.LANGUAGE language = (MyLib.TextManager.LANGUAGE)UserData.UseLanguage;
		if(language == MyLib.TextManager.LANGUAGE.JAPANESE ||
		   language == MyLib.TextManager.LANGUAGE.CHINESE ||
		   language == MyLib.TextManager.LANGUAGE.KOREAN){
			MyDatabase database = MyDatabase.Instance;
			DungeonCaptureTable table = database.GetDungeonCaptureTable();	
			DungeonCaptureData data = table.SelectFromPrimaryKey(101);
			if(data.clearNum<1){
				int levelSum = 0;//最初のパーティの平均レベル
				int num = 0;
				List<PartyCaptureData> list = database.GetPartyCaptureTable().SelectAll();
				foreach(PartyCaptureData p in list){
					if(p.positionId>0){//出撃しているみたい
						num++;
						levelSum+=p.level;	
					}	
				}
				// num == 0 is tested first, so the division never runs with a zero divisor.
				if(num == 0||levelSum/num<4){
					return true;
				}
				return false;
			}else{
				return false;
			}	
		}
		return false;	
	}

	
	protected override void OnClickReturnButton() {
		BgmManager.PlaySound(Define.SOUND_CANCEL);
		LoadSceneManager.BackScene();
	}
	
	protected override void OnClickTalkButton() {
		Log.I("MenuTownGateController#OnClickTalkButton");
		BgmManager.PlaySound(Define.SOUND_BUTTON);
		// Same flag order as Start, so the highlighted talk button always leads to the matching
		// message.
		if(UserData.OpeningFlg){
			SimpleDialogBuilder builder = new SimpleDialogBuilder();
			builder.SetHeight(720);
			builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_TALKINK_IN_THE_TOWN_GATE));
			builder.SetMessage(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_OPENING_TOWNGATE));
			builder.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_OK),
				()=>{
					BgmManager.PlaySound(Define.SOUND_WALK);
					LoadSceneManager.RestorePoint();	
					FadeManager.Instance.LoadLevel(Define.SCENE_MENU_MAIN, 1.0f);	
				}
			);
			builder.SetSingleButton(true);
			builder.Show(mBackground);
		}else if(UserData.OmakeScenarioFlg2==1){
			SimpleDialogBuilder builder = new SimpleDialogBuilder();
			builder.SetHeight(720);
			builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_TALKINK_IN_THE_TOWN_GATE));
			builder.SetMessage(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_TOWN_GATE_8));
			builder.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_OK),
				()=>{
					// Moving to 2 makes this message one-time; saving before reloading the scene
					// lets the reloaded Start and GetMenuButtonTextTags see the new flags and show
					// the third dungeon button.
					UserData.OmakeScenarioFlg2 = 2;
					UserData.OmakeDungeonFlg = true;
					UserData.Save();
					LoadSceneManager.LoadScene(Define.SCENE_MENU_TOWN_GATE);	
					
				}
			);
			builder.SetSingleButton(true);	 
			builder.Show(mBackground);
		}else{
			ListDialogBuilder builder = new ListDialogBuilder();
			builder.SetTag(LIST_TALK);
			builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_TALK_TO_NPC));
			builder.SetListItemArray(
				new string[]{
					TextManager.Get(TextManager.KEY.DIALOG_LISTITEM_TOWN_GATE_1),
					TextManager.Get(TextManager.KEY.DIALOG_LISTITEM_TOWN_GATE_2),
					TextManager.Get(TextManager.KEY.DIALOG_LISTITEM_TOWN_GATE_4),
					TextManager.Get(TextManager.KEY.DIALOG_LISTITEM_TOWN_GATE_5),
					TextManager.Get(TextManager.KEY.DIALOG_LISTITEM_TOWN_GATE_6)
				}
			);
			builder.SetListDialogEventListener(this);
			builder.SetCancelButton(TextManager.Get(TextManager.KEY.LABEL_CLOSE),true);
			builder.Show(mBackground);

		}
	}
	
	
	
	protected override void GetWindowInfo (out string npcName, out string npcImagePath, out string sceneImagePath) {
		npcName = TextManager.Get(TextManager.KEY.NPC_MENU_TOWN_GATE);
		npcImagePath = "Images/npc_menu_towngate";
		sceneImagePath = "Images/scenewindow_menu_towngate";
	}	
	
	public void OnClickListDialogItemButton(int tag, int index){
		Log.I("MenuTownGateController#OnClickListDialogItemButton index="+index);
		// messageIds is in the same order as the LIST_TALK items (1, 2, 4, 5, 6), so the clicked
		// index picks the matching message directly; the two arrays must stay aligned.
		if(tag==LIST_TALK){
			TextManager.KEY[] messageIds = new TextManager.KEY[]{
				TextManager.KEY.DIALOG_MESSAGE_TOWN_GATE_1,
				TextManager.KEY.DIALOG_MESSAGE_TOWN_GATE_2,
				TextManager.KEY.DIALOG_MESSAGE_TOWN_GATE_4,
				TextManager.KEY.DIALOG_MESSAGE_TOWN_GATE_5,
				TextManager.KEY.DIALOG_MESSAGE_TOWN_GATE_6
			};		
			SimpleDialogBuilder dialog = new SimpleDialogBuilder();
			dialog.SetHeight(720);
			dialog.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_TALKINK_IN_THE_TOWN_GATE));
			dialog.SetMessage(TextManager.Get(messageIds[index]));	
			dialog.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_OK),null);	
			dialog.SetSingleButton(true);
			dialog.Show(mBackground);
		}else if(tag ==LIST_OMAKE){
			if(index==0){
				SimpleDialogBuilder dialog = new SimpleDialogBuilder();
				dialog.SetHeight(1000);
				dialog.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_ABOUT_OMAKE_DUNGEON));
				dialog.SetMessage(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_ABOUT_OMAKE_DUNGEON));	
				dialog.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_OK),null);	
				dialog.SetSingleButton(true);
				dialog.Show(mBackground);
			}else if(index==1){
				// Item 1 goes through the party checks in GoToStage before the battle scene is
				// loaded.
				GoToStage(
						()=>{
						LoadSceneManager.RestorePoint();
						LoadSceneManager.SavePoint();
						LoadSceneManager.LoadScene(Define.SCENE_OMAKE_BATTLE);
					}
				);
			}else{
				OmakeBonusPowerUpDialogBuilder builder = new OmakeBonusPowerUpDialogBuilder();
				builder.SetListener(this);
				// Kept so OnApplicationPause can force the dialog to finish.
				mOmakeBonusPowerUpDialogController = builder.Show(mBackground);
			}
		}
	}
	public void OnClickListDialogReturnButton(int tag){
		Log.I("MenuTownGateController#OnClickListDialogReturnButton");
	}
	//出撃するかの確認
	//おまけステージへ
	private void GoToStage(UnityEngine.Events.UnityAction action){
		List<PartyCaptureData> list = MyDatabase.Instance.GetPartyCaptureTable().SelectAll();
		int num = 0;//出撃してる数を数える
		bool hasDeath = false;//死者がいるか
		foreach(PartyCaptureData data in list){
			if(data.positionId>0){//出撃してるみたい
				num++;				
				if(data.deadFlg){//死者いるみたい
					hasDeath = true;
					break;	
				}
			}
		}
		if(hasDeath){
			SimpleDialogBuilder builder = new SimpleDialogBuilder();
			builder.SetHeight(400);
			builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_CONFIRM));
			builder.SetMessage(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_CANNOT_GO_TO_STAGE_BECAUSE_DEAD));
			builder.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_OK),null);
			builder.SetSingleButton(true);
			builder.Show(mBackground);
		}else if(num == 0){
			SimpleDialogBuilder builder = new SimpleDialogBuilder();
			builder.SetHeight(400);
			builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_CONFIRM));
			builder.SetMessage(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_CANNOT_GO_TO_STAGE));
			builder.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_OK),null);
			builder.SetSingleButton(true);
			builder.Show(mBackground);
		}else if(num < Define.MAX_TACTICS){//人数が足りてないみたい
			SimpleDialogBuilder builder = new SimpleDialogBuilder();
			builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_CONFIRM));
			builder.SetMessage(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_CONFIRM_PARTY_MEMBER_NUM));
			builder.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_OK), action);
			builder.SetNegativeButton(TextManager.Get(TextManager.KEY.LABEL_CANCEL), null);
			builder.Show(mBackground);	
		}else{
			action();
		}
	}
	/// <summary>
	/// Unity calls this on pause and resume; only the pause side acts, closing an open bonus
	/// power-up dialog.
	/// </summary>
	private void OnApplicationPause(bool pauseStatus) {
        if (pauseStatus) {
		   //ポーズ中の処理
	 	   Log.I("MenuTownGateController#OnApplicationPause in pause");
	 	   if(mOmakeBonusPowerUpDialogController!=null){
	 	   		 mOmakeBonusPowerUpDialogController.ForceFinish();
	 	   }
        }
	}
	public void OnClickHelpButton(){
		SimpleDialogBuilder builder = new SimpleDialogBuilder();
		builder.SetHeight(600);
		builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_ABOUT_OMAKE_BONUS_POWERUP));
		builder.SetMessage(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_ABOUT_OMAKE_BONUS_POWERUP));	
		builder.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_OK),null);
		builder.SetSingleButton(true);
		builder.Show(mBackground);	
	}
	
	/// <summary>
	/// Clears the reference so later pauses skip ForceFinish.
	/// </summary>
	public void OnFinishLevelUp (bool isUp) {
		mOmakeBonusPowerUpDialogController = null;
	}
}
