/*
 * Lists dead party members read from the database and lets the player try to revive one. A click
 * stores the chosen member in mSelectedData and shows a confirmation with the success chance. Its
 * OK button calls TryResurrection, which rolls, writes the result back or removes the member, then
 * reloads the dead list and rebuilds the table before showing the outcome.
 */
using UnityEngine;
using MyLib;
using System.Collections.Generic;

public class MenuLightTempleResurrectionController : AbstractCharacterListTableViewController
{
		/// <summary>
		/// Holds only dead members; it is reloaded after every attempt, so the table and click
		/// matching use current rows.
		/// </summary>
		private List<PartyCaptureData> mPartyMenberList;
		/// <summary>
		/// Set in OnClickMenuButton and read by TryResurrection when the confirmation's OK button
		/// fires.
		/// </summary>
		private PartyCaptureData mSelectedData;

		public MenuLightTempleResurrectionController ()
		{
		}

		protected override void Start ()
		{
				Log.I ("MenuLightTempleResurrectionController#Start");
				base.Start ();

				System.Text.StringBuilder sb = new System.Text.StringBuilder ();
				sb.Append (TextManager.Get (TextManager.KEY.MENU_LIGHT_TEMPLE));
				sb.Append (Define.ENTER);
				sb.Append (TextManager.Get (TextManager.KEY.MENU_RESURRECTION));
				SetHeaderNaviLabel (sb.ToString ());

				//DBから仲間データを取得する
				MyDatabase db = MyDatabase.Instance;
				mPartyMenberList = db.GetPartyCaptureTable ().SelectAllOnlyDead ();
				//テーブルビューを生成する
				CreateTableView (mPartyMenberList);
				//情報欄を更新する
				UpdateContents ();
		}

		protected override void OnClickReturnButton ()
		{
				Log.I ("MenuLightTempleResurrectionController#OnClickReturnButton");

				BgmManager.PlaySound (Define.SOUND_CANCEL);
				LoadSceneManager.BackScene ();
		}

		protected override void OnClickMenuButton (int index)
		{
				Log.I ("MenuLightTempleResurrectionController#OnClickMenuButton index=" + index);

				BgmManager.PlaySound (Define.SOUND_BUTTON);
				// The clicked index is compared with each member's id, the same value passed first
				// to AddItemData, not with a list position; an id with no match shows nothing.
				foreach (PartyCaptureData data in mPartyMenberList) {
						if (data.id != index) {
								continue;
						}
						
						mSelectedData = data;
						SimpleDialogBuilder builder = new SimpleDialogBuilder ();
						builder.SetHeight (500);
						builder.SetTitle (TextManager.Get (TextManager.KEY.DIALOG_TITLE_CONFIRM));
						System.Text.StringBuilder sb = new System.Text.StringBuilder ();
						sb.Append (TextManager.Get (TextManager.KEY.DIALOG_MESSAGE_TRY_RESURRECTION));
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
						sb.Append (TextManager.Get (TextManager.KEY.LABEL_SUCCESS_PROBABILITY));
						//聖職者技能が就いていたら復活確率は１００％
						if(StatusUtil.CheckHaveSpecialSkill(Define.SPECIAL_SKILL_2, true, false)) {
								sb.Append(100);
						} else {
								sb.Append(Define.RESURRECTION_SUCCESS_PROBABILITY);	
						}
						sb.Append (Define.PERCENT);
						builder.SetMessage (sb.ToString ());
						builder.SetPositiveButton (TextManager.Get (TextManager.KEY.LABEL_OK), (() => {
								TryResurrection ();
						}));
						builder.SetNegativeButton (TextManager.Get (TextManager.KEY.LABEL_CANCEL), null);
						builder.Show (mBackground);
						break;
				}
		}

		//テーブルビューを生成する
		private void CreateTableView (List<PartyCaptureData> list)
		{
				Log.I ("MenuLightTempleResurrectionController#CreateTableView");

				foreach (PartyCaptureData data in list) {
						AddItemData (data.id, data.positionId, data.name,
								data.sexId, data.level, data.soulPoint, data.raceId, data.jobId);
				}
		}

		//復活を試みる
		private void TryResurrection ()
		{
				Log.I ("MenuAdasPubFarwellController#TryResurrection");

				//復活試行結果メッセージ
				SimpleDialogBuilder builder = new SimpleDialogBuilder ();
				builder.SetTitle (TextManager.Get (TextManager.KEY.DIALOG_TITLE_CONFIRM));

				System.Text.StringBuilder sb = new System.Text.StringBuilder ();
				bool lostCharacter = false;

				//復活確率
				int result = MyRandom.Get ();
				Log.I ("result=" + result);
				//聖職者技能が就いていたら復活確率は１００％
				if(StatusUtil.CheckHaveSpecialSkill(Define.SPECIAL_SKILL_2, true, false)) {
						result = 0;
				}
				//復活成功
				if (result < Define.RESURRECTION_SUCCESS_PROBABILITY) {
						BgmManager.PlaySound (Define.SOUND_HEAL_1);
						BlinkManager.StartAnimation (Color.white);
						sb.Append (TextManager.Get (TextManager.KEY.DIALOG_MESSAGE_SUCCEED_RESURRECTION));
						mSelectedData.deadFlg = false;
				} else {
						//復活失敗
						BgmManager.PlaySound (Define.SOUND_FAILED);
						sb.Append (TextManager.Get (TextManager.KEY.DIALOG_MESSAGE_FAILED_RESURRECTION));
						// Each failure costs one soul point. For example, 3 becomes 2 and the
						// member stays dead, while 1 becomes 0 and the member is lost.
						mSelectedData.soulPoint--;
						if(mSelectedData.soulPoint < 1) {
								sb.Append(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_LOST_CHARACTER));
								lostCharacter = true;
						} else {
								sb.Append(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_SP_DECREASED));
						}
				}

				MyDatabase db = MyDatabase.Instance;
				PartyCaptureTable table = db.GetPartyCaptureTable ();
				// A lost member goes through StatusUtil.LostPartyMember instead of a table update,
				// so this method does not write the decremented soul point.
				if (lostCharacter) {
						StatusUtil.LostPartyMember (new List<int> (new int[] { mSelectedData.id }));
				} else {
						table.Update (mSelectedData);
				}
				// The list is reloaded from the database so a revived member drops out, since only
				// dead rows are selected; the old rows are cleared before the table is rebuilt.
				mPartyMenberList = table.SelectAllOnlyDead ();
				ClearItemData (false);
				CreateTableView (mPartyMenberList);
				UpdateContents ();

				builder.SetMessage (sb.ToString ());
				builder.SetPositiveButton (TextManager.Get (TextManager.KEY.LABEL_OK), null);
				builder.SetSingleButton (true);
				builder.Show (mBackground);
		}
}
