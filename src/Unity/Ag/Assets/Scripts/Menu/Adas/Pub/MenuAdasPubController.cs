/*
 * Runs the pub menu screen: header navi, four menu actions and an NPC talk button. Start sets
 * mIsReview and mIsEliza from UserData flags and database queries, and highlights the talk button
 * when there is something new. The menu buttons open character creation after a party-size check,
 * load the tactics or farewell scenes, or buy a party-frame extension through a confirmation
 * dialog that calls OnPartyExtension. The talk button picks the first case that applies: the
 * opening tutorial, then the one-time mIsReview notice, then a list of NPC lines. The list
 * selection comes back through OnClickListDialogItemButton because this class registers itself as
 * the list dialog listener.
 */
using System.Text;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MenuAdasPubController : AbstractNormalMenuController, ListDialogEventListener {
	/// <summary>
	/// Set in Start when the ReviewAlreadyNoticeFlg is unset and dungeon record 108 has clearNum
	/// above zero; it is cleared after its talk dialog has been shown once.
	/// </summary>
	private bool mIsReview;
	/// <summary>
	/// True while the special item at level 1 exists unequipped; it adds a seventh talk item.
	/// </summary>
	private bool mIsEliza;

	/**
	 * 初期化
	 */
	protected override void Start() {
		MyLib.Log.I("MenuAdasPubController#Start");
		base.Start();

		//ヘッダーのナビを設定
		StringBuilder sb = new StringBuilder();
		sb.Append(MyLib.TextManager.Get(MyLib.TextManager.KEY.TOWN_NAME));
		sb.Append(MyLib.Define.ENTER);
		sb.Append(MyLib.TextManager.Get(MyLib.TextManager.KEY.MENU_ADAS_PUB));
		SetHeaderNaviLabel(sb.ToString());

		// During the opening only the talk button is highlighted and the return button is hidden;
		// the tutorial's OK delegate restores both.
		if (UserData.OpeningFlg) {
			//チュートリアルの場合
			SetTalkButtonHighLight(true);
			SetVisibleReturnButton(false);

		} else {
			//レビュー依頼ハイライト表示チェック
			if (!UserData.ReviewAlreadyNoticeFlg) {
				// Dungeon record 108 must have been cleared at least once.
				if (MyDatabase.Instance.GetDungeonCaptureTable().SelectFromPrimaryKey(108).clearNum > 0) {
					mIsReview = true;
					SetTalkButtonHighLight(true);
				}
			}

			//エリザ加入ハイライト表示
			if (MyDatabase.Instance.GetItemCaptureTable().SelectFromItemIdAndLevelWhereNoEquip(
				MyLib.Define.DB_SPECIAL_ITEM_ID_ELIZA, 1) != null) {
				// Set whether or not the notice was read, so the seventh talk item stays
				// available; only the highlight depends on ElizaAlreadyNoticeFlg.
				mIsEliza = true;
				//未読だったらハイライトをつける
				if (!UserData.ElizaAlreadyNoticeFlg) {
					SetTalkButtonHighLight(true);
				}
			}
		}
	}

	/**
	 * 歩くときのメニューボタンのテキストのタグを取得
	 * @return メニューボタンのテキストのタグの配列
	 */
	protected override MyLib.TextManager.KEY[] GetMenuButtonTextTags() {
		// Returns null while OpeningFlg is set; the tutorial OK delegate clears the flag first, so
		// its SetMenuButtons call gets the four keys.
		if (UserData.OpeningFlg) {
			return null;
		} else {
			// The order of these keys is the index switched on in OnClickMenuButton.
			return new MyLib.TextManager.KEY[ 4 ] {
				MyLib.TextManager.KEY.MENU_CHARACTER_MAKE,
				MyLib.TextManager.KEY.MENU_DEPLOY_PARTY_MEMBER,
				MyLib.TextManager.KEY.MENU_FAREWELL,
				MyLib.TextManager.KEY.MENU_EXTENSION_PARTY_FRAME
			};
		}
	}

	/**
	 * メニューボタンクリック時処理
	 * @param index ボタンの番号
	 */
	protected override void OnClickMenuButton(int index) {
		MyLib.Log.I("MenuAdasPubController#OnClickMenuButton index=" + index);
		BgmManager.PlaySound(MyLib.Define.SOUND_BUTTON);
		switch (index) {
		case 0:
			// Capacity is MAX_MEMBER plus the number of purchased extensions, and it is checked
			// against SelectAll, not only living members; with two extensions, creation is blocked
			// once the count reaches MAX_MEMBER + 2.
			if (MyDatabase.Instance.GetPartyCaptureTable().SelectAll().Count <
				MyLib.Define.MAX_MEMBER + UserData.ExtensionPartyNum) {
				MyLib.LoadSceneManager.LoadScene(MyLib.Define.SCENE_MENU_ADAS_PUB_CHARA_MAKE);
			} else {
				SimpleDialogBuilder builder = new SimpleDialogBuilder();
				builder.SetTitle(MyLib.TextManager.Get(MyLib.TextManager.KEY.DIALOG_TITLE_CONFIRM));
				builder.SetMessage(MyLib.TextManager.
					Get(MyLib.TextManager.KEY.DIALOG_MESSAGE_NOTICE_MEMBER_MAX));
				builder.SetPositiveButton(MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_OK), null);
				builder.SetSingleButton(true);
				builder.Show(mBackground);
			}
			break;
		case 1:
			MyLib.LoadSceneManager.RestorePoint();
			MyLib.LoadSceneManager.SavePoint();
			MyLib.LoadSceneManager.LoadScene(MyLib.Define.SCENE_MENU_ADAS_PUB_TACTICS);
			break;
		case 2:
			MyLib.LoadSceneManager.RestorePoint();
			MyLib.LoadSceneManager.SavePoint();
			MyLib.LoadSceneManager.LoadScene(MyLib.Define.SCENE_MENU_ADAS_PUB_FARWELL);
			break;
		case 3:
			// ExtensionPartyNum is both the purchase count and the index into
			// PARTY_EXTENSION_VAL_ARRAY; the bound check keeps the index in range. For example,
			// with no purchases element 0 is the price.
			int level = UserData.ExtensionPartyNum;
			//枠拡張する
			if (level < MyLib.Define.MAX_PARTY_EXTENSION) {
				int val = MyLib.Define.PARTY_EXTENSION_VAL_ARRAY[ level ];
				StringBuilder sb = new StringBuilder();
				sb.Append(MyLib.TextManager.
					Get(MyLib.TextManager.KEY.DIALOG_MESSAGE_PARTY_EXTENSION_CONFIRM));
				sb.Append(MyLib.Define.ENTER).Append(MyLib.Define.ENTER);
				sb.Append(MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_NEED_SC_WITH_COLON));
				sb.Append(val);
				SimpleDialogBuilder builder = new SimpleDialogBuilder();
				builder.SetHeight(400);
				builder.SetTitle(MyLib.TextManager.Get(MyLib.TextManager.KEY.DIALOG_TITLE_CONFIRM));
				builder.SetMessage(sb.ToString());
				builder.SetPositiveButton(MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_OK),
					delegate(){ OnPartyExtension(val); });
				builder.SetNegativeButton(MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_CANCEL), null);
				builder.Show(mBackground);
			} else {
				//上限到達の通知
				SimpleDialogBuilder builder = new SimpleDialogBuilder();
				builder.SetTitle(MyLib.TextManager.Get(MyLib.TextManager.KEY.DIALOG_TITLE_CONFIRM));
				builder.SetMessage(MyLib.TextManager.
					Get(MyLib.TextManager.KEY.DIALOG_MESSAGE_NOTICE_EXTENSION_MAX));
				builder.SetPositiveButton(MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_OK), null);
				builder.SetSingleButton(true);
				builder.Show(mBackground);
			}
			break;
		}
	}

	/**
	 * 戻るボタンクリック時処理
	 */
	protected override void OnClickReturnButton() {
		MyLib.Log.I("MenuAdasPubController#OnClickReturnButton");
		BgmManager.PlaySound(MyLib.Define.SOUND_CANCEL);
		MyLib.LoadSceneManager.BackScene();
	}

	/**
	 * 話すボタンクリック時処理
	 */
	protected override void OnClickTalkButton() {
		MyLib.Log.I("MenuAdasPubController#OnClickTalkButton");
		BgmManager.PlaySound(MyLib.Define.SOUND_BUTTON);
		if (UserData.OpeningFlg) {
			//オープニングだったらチュートリアル開始
			UserData.OpeningFlg = false;
			UserData.Save();
			SimpleDialogBuilder builder = new SimpleDialogBuilder();
			builder.SetHeight(720);
			builder.SetTitle(MyLib.TextManager.Get(MyLib.TextManager.KEY.DIALOG_TITLE_TALKINK_IN_THE_ADAS_PUB));
			builder.SetMessage(MyLib.TextManager.Get(MyLib.TextManager.KEY.DIALOG_MESSAGE_OPENING_ADAS_PUB));
			builder.SetPositiveButton(MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_OK), delegate() {
				SetTalkButtonHighLight(false);
				SetMenuButtons();
				SetVisibleReturnButton(true);
				SetEnableFooterMenuIconButton(true);
				//BGMを変える
				BgmManager.PlayBgm(MyLib.Define.BGM_TOWN);
			});
			builder.SetSingleButton(true);
			builder.Show(mBackground);
		} else if (mIsReview) {
			// The notice flag is saved before the player chooses, so OK and LABEL_REFUSE both
			// count as shown; only OK opens the APP_STORE_URL page.
			mIsReview = false;
			//レビュー依頼承諾
			UserData.ReviewAlreadyNoticeFlg = true;
			UserData.Save();
			SetTalkButtonHighLight(false);
			SimpleDialogBuilder builder = new SimpleDialogBuilder();
			builder.SetHeight(602);
			builder.SetTitle(MyLib.TextManager.Get(MyLib.TextManager.KEY.DIALOG_TITLE_TALKINK_IN_THE_ADAS_PUB));
			builder.SetMessage(MyLib.TextManager.Get(MyLib.TextManager.KEY.DIALOG_MESSAGE_ADAS_PUB_99));
			builder.SetPositiveButton(MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_OK), delegate() {
				MyLib.NativeLauncher.Instance.OpenWebPage(MyLib.Define.APP_STORE_URL);
			});
			builder.SetNegativeButton(MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_REFUSE), null);
			builder.Show(mBackground);
		} else {
			ListDialogBuilder builder = new ListDialogBuilder();
			builder.SetTitle(MyLib.TextManager.Get(MyLib.TextManager.KEY.DIALOG_TITLE_TALK_TO_NPC));
			if (mIsEliza) {
				// List positions match messageAry in OnClickListDialogItemButton; the seventh
				// entry appears only when mIsEliza is set.
				builder.SetListItemArray(new string[ 7 ] {
					MyLib.TextManager.Get(MyLib.TextManager.KEY.DIALOG_LISTITEM_ADAS_PUB_1),
					MyLib.TextManager.Get(MyLib.TextManager.KEY.DIALOG_LISTITEM_ADAS_PUB_2),
					MyLib.TextManager.Get(MyLib.TextManager.KEY.DIALOG_LISTITEM_ADAS_PUB_3),
					MyLib.TextManager.Get(MyLib.TextManager.KEY.DIALOG_LISTITEM_ADAS_PUB_4),
					MyLib.TextManager.Get(MyLib.TextManager.KEY.DIALOG_LISTITEM_ADAS_PUB_5),
					MyLib.TextManager.Get(MyLib.TextManager.KEY.DIALOG_LISTITEM_ADAS_PUB_6),
					MyLib.TextManager.Get(MyLib.TextManager.KEY.DIALOG_LISTITEM_ADAS_PUB_7)
				});
			} else {
				builder.SetListItemArray(new string[ 6 ] {
					MyLib.TextManager.Get(MyLib.TextManager.KEY.DIALOG_LISTITEM_ADAS_PUB_1),
					MyLib.TextManager.Get(MyLib.TextManager.KEY.DIALOG_LISTITEM_ADAS_PUB_2),
					MyLib.TextManager.Get(MyLib.TextManager.KEY.DIALOG_LISTITEM_ADAS_PUB_3),
					MyLib.TextManager.Get(MyLib.TextManager.KEY.DIALOG_LISTITEM_ADAS_PUB_4),
					MyLib.TextManager.Get(MyLib.TextManager.KEY.DIALOG_LISTITEM_ADAS_PUB_5),
					MyLib.TextManager.Get(MyLib.TextManager.KEY.DIALOG_LISTITEM_ADAS_PUB_6)
				});
			}
			// Registers this controller so the selection arrives in OnClickListDialogItemButton.
			builder.SetListDialogEventListener(this);
			builder.SetCancelButton(MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_CLOSE), true);
			builder.Show(mBackground);
		}
	}

	/**
	 * ウィンドウの情報を取得
	 * @param npcName NPCの名前
	 * @param npcImagePath NPCの画像のパス
	 * @param sceneImagePath 情景画像のパス
	 */
	protected override void GetWindowInfo(out string npcName, out string npcImagePath, out string sceneImagePath) {
		// Resource paths for the NPC portrait and the scene window image.
		npcName = MyLib.TextManager.Get(MyLib.TextManager.KEY.NPC_MENU_ADAS_PUB);
		npcImagePath = "Images/npc_menu_adas_pub";
		sceneImagePath = "Images/scenewindow_menu_adas_pub";
	}

	/**
	 * リストダイアログのボタンのクリック時処理
	 * @param tag リストダイアログのタグ
	 * @param index ボタンの番号
	 */
	public void OnClickListDialogItemButton(int tag, int index) {
		MyLib.Log.I("MenuAdasPubController#OnClickListDialogItemButton index=" + index);
		// The clicked index selects the message key directly; index 6 can come only from the
		// seven-item list.
		MyLib.TextManager.KEY[] messageAry = new MyLib.TextManager.KEY[ 7 ] {
			MyLib.TextManager.KEY.DIALOG_MESSAGE_ADAS_PUB_1,
			MyLib.TextManager.KEY.DIALOG_MESSAGE_ADAS_PUB_2,
			MyLib.TextManager.KEY.DIALOG_MESSAGE_ADAS_PUB_3,
			MyLib.TextManager.KEY.DIALOG_MESSAGE_ADAS_PUB_4,
			MyLib.TextManager.KEY.DIALOG_MESSAGE_ADAS_PUB_5,
			MyLib.TextManager.KEY.DIALOG_MESSAGE_ADAS_PUB_6,
			MyLib.TextManager.KEY.DIALOG_MESSAGE_ADAS_PUB_7
		};
		SimpleDialogBuilder builder = new SimpleDialogBuilder();
		builder.SetHeight(720);
		builder.SetTitle(MyLib.TextManager.Get(MyLib.TextManager.KEY.DIALOG_TITLE_TALKINK_IN_THE_ADAS_PUB));
		builder.SetMessage(MyLib.TextManager.Get(messageAry[ index ]));
		builder.SetPositiveButton(MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_OK), null);
		builder.SetSingleButton(true);
		builder.Show(mBackground);

		//エリザ加入のハイライトを消す
		if (index == 6) {
			if (!UserData.ElizaAlreadyNoticeFlg) {
				UserData.ElizaAlreadyNoticeFlg = true;
				UserData.Save();
				SetTalkButtonHighLight(false);
			}
		}
	}

	/**
	 * リストダイアログの戻るボタンのクリック時処理
	 * @param tag リストダイアログのタグ
	 */
	public void OnClickListDialogReturnButton(int tag) {
		// Closing the list needs no action beyond logging.
		MyLib.Log.I("MenuAdasPubController#OnClickListDialogReturnButton");
	}

	/**
	 * パーティ枠拡張処理
	 * @param val 金額
	 */
	private void OnPartyExtension(long val) {
		MyLib.Log.I("MenuAdasPubController#OnPartyExtension val=" + val);
		// The affordability check happens here, after confirmation; on shortage, OK opens the shop
		// through OpenShopScene.
		if (UserData.GetHaveGold() < val) {
			//お金足りない
			SimpleDialogBuilder builder = new SimpleDialogBuilder();
			builder.SetHeight(400);
			builder.SetTitle(MyLib.TextManager.Get(MyLib.TextManager.KEY.DIALOG_TITLE_CONFIRM));
			builder.SetMessage(MyLib.TextManager.Get(MyLib.TextManager.KEY.DIALOG_MESSAGE_NOT_ENOUGH_SC));
			builder.SetPositiveButton(MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_OK), OpenShopScene);
			builder.SetNegativeButton(MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_CANCEL), null);
			builder.Show(mBackground);
		} else {
			BgmManager.PlaySound(MyLib.Define.SOUND_TREASURE);
			// Gold is spent and the extension count raised before Save, then the header is
			// refreshed; the next purchase is priced from the next array element.
			UserData.UseGold(this, val);
			UserData.ExtensionPartyNum++;
			UserData.Save();
			SetHeaderScLabel(UserData.GetHaveGold());
			SimpleDialogBuilder builder = new SimpleDialogBuilder();
			builder.SetTitle(MyLib.TextManager.Get(MyLib.TextManager.KEY.DIALOG_TITLE_CONFIRM));
			builder.SetMessage(MyLib.TextManager.
				Get(MyLib.TextManager.KEY.DIALOG_MESSAGE_PARTY_EXTENSION));
			builder.SetPositiveButton(MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_OK), null);
			builder.SetSingleButton(true);
			builder.Show(mBackground);
		}
	}
}
