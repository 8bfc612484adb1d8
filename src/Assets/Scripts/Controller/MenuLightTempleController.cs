/*
 * Drives the light temple menu: three buttons open the sacrifice scene, open the resurrection
 * scene, or ask the server for a date string to grant a daily gold bonus, and a talk button lists
 * five topics whose picks show matching messages. The worship path is asynchronous.
 * OnClickMenuButton starts a request with this controller as listener, and OnHttpGetAsciiData
 * compares the reply with the saved last-login date. The mIsBonusNotExist flag links the two, so
 * once a valid reply has been handled, later worship presses show the no-bonus dialog without a
 * new request.
 */
using UnityEngine;

using MyLib;

public class MenuLightTempleController : AbstractNormalMenuController, ListDialogEventListener, HttpManagerListener
{
		/// <summary>
		/// Starts false and is set true after any reply of valid length, whether or not a bonus was
		/// granted; while it is true, worship skips the server call. It is an instance field, so it
		/// starts false again when the scene is loaded again.
		/// </summary>
		private bool mIsBonusNotExist;

		public MenuLightTempleController ()
		{
		}

		protected override void Start ()
		{
				Log.I ("MenuLightTempleController#Start");
				base.Start ();

				// Header text is the town name, a line break, then the temple name.
				System.Text.StringBuilder sb = new System.Text.StringBuilder ();
				sb.Append (TextManager.Get (TextManager.KEY.TOWN_NAME));
				sb.Append (Define.ENTER);
				sb.Append (TextManager.Get (TextManager.KEY.MENU_LIGHT_TEMPLE));
				SetHeaderNaviLabel (sb.ToString ());
		}

		protected override TextManager.KEY[] GetMenuButtonTextTags ()
		{
				// The array order fixes the indexes OnClickMenuButton switches on: 0 is sacrifice,
				// 1 is resurrection and 2 is worship.
				TextManager.KEY[] tags = {
						TextManager.KEY.MENU_SACRIFICE,
						TextManager.KEY.MENU_RESURRECTION,
						TextManager.KEY.MENU_WORSHIP
				};
				return tags;
		}

		protected override void OnClickMenuButton (int index)
		{
				Log.I ("MenuLightTempleController#OnClickMenuButton index=" + index);

				BgmManager.PlaySound (Define.SOUND_BUTTON);
				switch (index) {
						//生贄
				case 0:
						LoadSceneManager.RestorePoint ();
						LoadSceneManager.SavePoint ();
						LoadSceneManager.LoadScene (Define.SCENE_MENU_LIGHT_TEMPLE_SACRIFICE);
						break;
						//復活
				case 1:
						LoadSceneManager.RestorePoint ();
						LoadSceneManager.SavePoint ();
						LoadSceneManager.LoadScene (Define.SCENE_MENU_LIGHT_TEMPLE_RESURRECTION);
						break;
						//拝む
				case 2:
						if (mIsBonusNotExist) {
								ShowLoginBonusNotExistDialog ();
						} else {
								ModalDialogHttpManager mManager = new ModalDialogHttpManager ();
								// The reply arrives later in OnHttpGetAsciiData, because this
								// controller is passed as the listener.
								mManager.GetAsciiData (this, mBackground, Define.SERVER_URL_GET_DATE, this);
						}
						break;
				default:
						break;
				}
		}

		protected override void OnClickReturnButton ()
		{
				Log.I ("MenuLightTempleController#OnClickReturnButton");

				BgmManager.PlaySound (Define.SOUND_CANCEL);
				LoadSceneManager.BackScene ();
		}

		protected override void OnClickTalkButton ()
		{
				Log.I ("MenuLightTempleController#OnClickTalkButton");

				BgmManager.PlaySound (Define.SOUND_BUTTON);
				ListDialogBuilder builder = new ListDialogBuilder ();
				builder.SetTitle (TextManager.Get (TextManager.KEY.DIALOG_TITLE_TALK_TO_NPC));
				builder.SetListItemArray (
						TextManager.Get (TextManager.KEY.DIALOG_LISTITEM_LIGHT_TEMPLE_1),
						TextManager.Get (TextManager.KEY.DIALOG_LISTITEM_LIGHT_TEMPLE_2),
						TextManager.Get (TextManager.KEY.DIALOG_LISTITEM_LIGHT_TEMPLE_3),
						TextManager.Get (TextManager.KEY.DIALOG_LISTITEM_LIGHT_TEMPLE_4),
						TextManager.Get (TextManager.KEY.DIALOG_LISTITEM_LIGHT_TEMPLE_5));
				builder.SetListDialogEventListener (this);
				builder.SetCancelButton (TextManager.Get (TextManager.KEY.LABEL_CLOSE), true);
				builder.Show (mBackground);
		}

		protected override void GetWindowInfo (out string npcName, out string npcImagePath, out string sceneImagePath)
		{
				npcName = TextManager.Get (TextManager.KEY.NPC_MENU_LIGHT_TEMPLE);
				npcImagePath = "Images/npc_menu_light_temple";
				sceneImagePath = "Images/scenewindow_menu_light_temple";
		}

		public void OnHttpGetAsciiData (string data)
		{
				Log.I ("MenuLightTempleController#OnHttpGetAsciiData data=" + data);

				//データエラーの場合
				if (string.IsNullOrEmpty (data) || data.Length != 8) {
						SimpleDialogBuilder builder = new SimpleDialogBuilder ();
						builder.SetTitle (TextManager.Get (TextManager.KEY.DIALOG_TITLE_ERROR));
						builder.SetMessage (TextManager.Get (TextManager.KEY.DIALOG_MESSAGE_NETWORK_ERROR));
						builder.SetPositiveButton (TextManager.Get (TextManager.KEY.LABEL_OK), null);
						builder.SetSingleButton (true);
						builder.Show (mBackground);
				} else {
						string lastLoginDate = UserData.LastLoginDate;
						//ログイン済みではない場合
						if (!lastLoginDate.Equals (data)) {
								Log.I ("Get Login Bonus!!!");
								BgmManager.PlaySound (Define.SOUND_HEAL_1);
								BlinkManager.StartAnimation (Color.white);

								SimpleDialogBuilder builder = new SimpleDialogBuilder ();
								builder.SetTitle (TextManager.Get (TextManager.KEY.DIALOG_TITLE_LOGIN_BONUS));
								builder.SetMessage (TextManager.Get (TextManager.KEY.DIALOG_MESSAGE_LOGIN_BONUS_EXIST));
								builder.SetPositiveButton (TextManager.Get (TextManager.KEY.LABEL_OK), null);
								builder.SetSingleButton (true);
								builder.Show (mBackground);
								//SCを付与する
								UserData.AddGold (Define.LOGIN_BONUS_VAL);
								// Storing the reply as the last login date before saving makes a
								// later identical reply take the no-bonus branch.
								UserData.LastLoginDate = data;
								UserData.Save ();
								//SC表示を更新する
								SetHeaderScLabel (UserData.GetHaveGold ());
						} else {
								ShowLoginBonusNotExistDialog ();
						}

						// Set after both branches, so a granted bonus and an already-claimed one
						// both block further requests for this instance.
						mIsBonusNotExist = true;
				}
		}

		private void ShowLoginBonusNotExistDialog ()
		{
				SimpleDialogBuilder builder = new SimpleDialogBuilder ();
				builder.SetTitle (TextManager.Get (TextManager.KEY.DIALOG_TITLE_CONFIRM));
				builder.SetMessage (TextManager.Get (TextManager.KEY.DIALOG_MESSAGE_LOGIN_BONUS_NOT_EXIST));
				builder.SetPositiveButton (TextManager.Get (TextManager.KEY.LABEL_OK), null);
				builder.SetSingleButton (true);
				builder.Show (mBackground);
		}

		public void OnHttpGetBinaryData (byte[] data)
		{
		}

		public void OnClickListDialogItemButton (int tag, int index)
		{
				Log.I ("MenuLightTempleController#OnClickListDialogItemButton index=" + index);

				//台詞リストを生成する
				TextManager.KEY[] tags = {
						TextManager.KEY.DIALOG_MESSAGE_LIGHT_TEMPLE_1,
						TextManager.KEY.DIALOG_MESSAGE_LIGHT_TEMPLE_2,
						TextManager.KEY.DIALOG_MESSAGE_LIGHT_TEMPLE_3,
						TextManager.KEY.DIALOG_MESSAGE_LIGHT_TEMPLE_4,
						TextManager.KEY.DIALOG_MESSAGE_LIGHT_TEMPLE_5,
				};
				//メッセージダイアログを表示する
				SimpleDialogBuilder builder = new SimpleDialogBuilder ();
				builder.SetHeight (720);
				builder.SetTitle (TextManager.Get (TextManager.KEY.DIALOG_TITLE_TALKINK_IN_THE_LIGHT_TEMPLE));
				builder.SetMessage (TextManager.Get (tags [index]));
				builder.SetPositiveButton (TextManager.Get (TextManager.KEY.LABEL_OK), null);
				builder.SetSingleButton (true);
				builder.Show (mBackground);
		}

		public void OnClickListDialogReturnButton (int tag)
		{
				Log.I ("MenuLightTempleController#OnClickListDialogReturnButton");
		}
}
