/*
 * Lists living party members and lets the player sacrifice one at level 50 or above in exchange
 * for gold. A click finds the member by id and shows either a refusal or a confirmation quoting
 * StatusUtil.GetReturnSc. OK runs SacrificeAndNotify, which pays that amount, saves, removes the
 * member and rebuilds the list from the database.
 */
using UnityEngine;
using MyLib;
using System.Collections.Generic;

public class MenuLightTempleSacrificeController : AbstractCharacterListTableViewController
{
		/// <summary>
		/// Holds every living member, including the record matching the Eliza race and job ids,
		/// which AddListData only hides from the table.
		/// </summary>
		private List<PartyCaptureData> mPartyMenberList;

		public MenuLightTempleSacrificeController ()
		{
		}

		protected override void Start ()
		{
				Log.I ("MenuLightTempleSacrificeController#Start");
				base.Start ();

				System.Text.StringBuilder sb = new System.Text.StringBuilder ();
				sb.Append (TextManager.Get (TextManager.KEY.MENU_LIGHT_TEMPLE));
				sb.Append (Define.ENTER);
				sb.Append (TextManager.Get (TextManager.KEY.MENU_SACRIFICE));
				SetHeaderNaviLabel (sb.ToString ());

				//DBから仲間データを取得する
				MyDatabase db = MyDatabase.Instance;
				mPartyMenberList = db.GetPartyCaptureTable ().SelectAllOnlyAlive ();
				//リストデータを追加する
				AddListData (mPartyMenberList);
				//情報欄を更新する
				UpdateContents ();
		}

		private void AddListData (List<PartyCaptureData> partyMenberList)
		{
				foreach (PartyCaptureData data in partyMenberList) {
						//エリザのレコードは表示しない
						if (data.raceId == Define.DB_RACE_ID_ELIZA
								&& data.jobId == Define.DB_JOB_ID_ELIZA) {
								continue;
						}
						AddItemData (data.id, data.positionId, data.name,
								data.sexId, data.level, data.soulPoint, data.raceId, data.jobId);
				}
		}

		protected override void OnClickReturnButton ()
		{
				Log.I ("MenuLightTempleSacrificeController#OnClickReturnButton");

				BgmManager.PlaySound (Define.SOUND_CANCEL);
				LoadSceneManager.BackScene ();
		}

		protected override void OnClickMenuButton (int index)
		{
				Log.I ("MenuLightTempleSacrificeController#OnClickMenuButton index=" + index);

				BgmManager.PlaySound (Define.SOUND_BUTTON);
				// Matches the clicked index to a member id and breaks after the first match, so at
				// most one dialog opens.
				foreach (PartyCaptureData data in mPartyMenberList) {
						if (data.id != index) {
								continue;
						}

						SimpleDialogBuilder builder = new SimpleDialogBuilder ();
						// Levels below 50 are refused. For example, level 49 shows the
						// cannot-sacrifice message, while level 50 reaches the confirmation.
						if (data.level < 50) {
								builder.SetHeight (300);
								builder.SetTitle (TextManager.Get (TextManager.KEY.DIALOG_TITLE_CONFIRM));
								builder.SetMessage (TextManager.Get (TextManager.KEY.DIALOG_MESSAGE_CANT_SACRIFICE));
								builder.SetPositiveButton (TextManager.Get (TextManager.KEY.LABEL_OK), null);
								builder.SetSingleButton (true);
								builder.Show (mBackground);
								break;
						}
						// Only members at level 50 or above reach this taller confirmation.
						builder.SetHeight (500);
						builder.SetTitle (TextManager.Get (TextManager.KEY.DIALOG_TITLE_CONFIRM));
						System.Text.StringBuilder sb = new System.Text.StringBuilder ();
						sb.Append (TextManager.Get (TextManager.KEY.DIALOG_MESSAGE_SACRIFICE_MEMBER_CONFIRM));
						sb.Append (Define.ENTER);
						sb.Append (Define.ENTER);
						sb.Append (data.name);
						sb.Append (Define.SPACE);
						string raceStr;
						string jobStr;
						StatusUtil.GetRaceTextAndJobText (data.raceId, data.jobId, out raceStr, out jobStr);
						sb.Append (raceStr);
						sb.Append (Define.SPACE);
						sb.Append (jobStr);
						sb.Append (Define.SPACE);
						sb.Append (Define.LEVEL);
						sb.Append (data.level);
						sb.Append (Define.SPACE);
						sb.Append (Define.SOULPOINT);
						sb.Append (data.soulPoint);
						sb.Append (Define.ENTER);
						sb.Append (Define.ENTER);
						sb.Append (TextManager.Get (TextManager.KEY.LABEL_GET_SC_VAL));
						// The same GetReturnSc call is made again in SacrificeAndNotify, so the
						// quoted amount is what gets paid if the member data is unchanged.
						sb.Append (StatusUtil.GetReturnSc (data));
						builder.SetMessage (sb.ToString ());
						// The lambda captures the matched member directly, so no selection field
						// is needed, unlike the resurrection screen.
						builder.SetPositiveButton (TextManager.Get (TextManager.KEY.LABEL_OK), (() => {
								SacrificeAndNotify (data);
						}));
						builder.SetNegativeButton (TextManager.Get (TextManager.KEY.LABEL_CANCEL), null);
						builder.Show (mBackground);
						break;
				}
		}

		//生贄に捧げメッセージを表示する
		private void SacrificeAndNotify (PartyCaptureData data)
		{
				Log.I ("MenuLightTempleSacrificeController#SacrificeAndNotify");

				BgmManager.PlaySound (Define.SOUND_SACRIFICE);
				BlinkManager.StartAnimation (Color.white);

				PartyCaptureData captureData = data;
				// Gold is paid and saved before StatusUtil.LostPartyMember removes the member.
				UserData.AddGold (StatusUtil.GetReturnSc (captureData));
				UserData.Save ();
				//SC表示を更新する
				SetHeaderScLabel (UserData.GetHaveGold ());

				//仲間を失わせる
				StatusUtil.LostPartyMember (new List<int> (new int[] { captureData.id }));
				//表示を更新する
				{
						// Reloading only living rows drops the sacrificed member; clearing first
						// stops old rows from staying in the table.
						mPartyMenberList = MyDatabase.Instance.GetPartyCaptureTable ().SelectAllOnlyAlive ();
						ClearItemData (false);
						AddListData (mPartyMenberList);
						UpdateContents ();
				}

				SimpleDialogBuilder builder = new SimpleDialogBuilder ();
				builder.SetHeight (500);
				builder.SetTitle (TextManager.Get (TextManager.KEY.DIALOG_TITLE_CONFIRM));
				builder.SetMessage (TextManager.Get (TextManager.KEY.DIALOG_MESSAGE_SACRIFICE_MEMBER));
				builder.SetPositiveButton (TextManager.Get (TextManager.KEY.LABEL_OK), null);
				builder.SetSingleButton (true);
				builder.Show (mBackground);
		}
}
