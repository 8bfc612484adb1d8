/*
 * Base for dungeon select screens: it adds a persisted sort order, an auto-selling rank label that
 * cycles through 13 steps, and the two ways to leave the screen, quest and explore. Both GoToQuest
 * and GoToExprole go through GoToStage, which checks the party first and runs the given action
 * only when the party may go. Exploring shows a duration list whose choice is handled by the
 * nested listener: it prepares the explore, starts a timer shortened when the party holds a
 * certain item, and returns to the previous scene. Rows added with AddItemData follow the saved
 * order and enable the sort button once a second row arrives.
 */
using MyLib;
using System.Collections.Generic;
using Text = UnityEngine.UI.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public abstract class AbstractDungeonSelectController : AbstractSimpleItemTableViewController
{
	[SerializeField]
	private Button mSortButton;

	/// <summary>
	/// Stays invalid until a subclass sets it; the explore listener reads it when a duration is
	/// chosen.
	/// </summary>
	protected int mSelectedDungeonId = DbDefine.DB_INVALID_PRIMARY_ID;

	protected override void Start ()
	{
		base.Start ();

		// The sort button is optional; without it sorting is never offered.
		if (mSortButton != null) {
			mSortButton.onClick.AddListener(OnClickSortButton);
		}
	}

	protected abstract void OnGoToQuest ();

	protected string GetAutoSellingLabel ()
	{
		// Thirteen keys indexed by UserData.AutoSellingRank, so the rank must stay within 0 to 12.
		var autoSellingRankText = new TextManager.KEY[] {
			TextManager.KEY.LABEL_UNDER_RANK_0,
			TextManager.KEY.LABEL_UNDER_RANK_1,
			TextManager.KEY.LABEL_UNDER_RANK_2,
			TextManager.KEY.LABEL_UNDER_RANK_3,
			TextManager.KEY.LABEL_UNDER_RANK_4,
			TextManager.KEY.LABEL_UNDER_RANK_5,
			TextManager.KEY.LABEL_UNDER_RANK_6,
			TextManager.KEY.LABEL_UNDER_RANK_7,
			TextManager.KEY.LABEL_UNDER_RANK_8,
			TextManager.KEY.LABEL_UNDER_RANK_9,
			TextManager.KEY.LABEL_UNDER_RANK_10,
			TextManager.KEY.LABEL_UNDER_RANK_11,
			TextManager.KEY.LABEL_UNDER_RANK_12,
		};
		return TextManager.Get(TextManager.KEY.LABEL_AUTO_SELLING) + TextManager.Get(autoSellingRankText[UserData.AutoSellingRank]);
	}

	protected void ToggleAutoSellingSetting (ListDialogController listDialog)
	{
		// Cycles 0 to 12 and wraps: rank 12 becomes 13, which is reset to 0.
		var n = UserData.AutoSellingRank + 1;
		if (n > 12) {
			n = 0;
		}
		UserData.AutoSellingRank = n;
		UserData.Save ();
		// The auto-selling entry is taken to be the dialog's last button, whose text is replaced
		// with the new label.
		listDialog.SetButtonText (listDialog.GetButtonListCount () - 1, GetAutoSellingLabel ());
	}

	private void OnClickSortButton ()
	{
		BgmManager.PlaySound (Define.SOUND_BUTTON);
		// The saved order is flipped and the rows already shown are reversed in place rather than
		// rebuilt.
		UserData.DungeonListSortFlg = !UserData.DungeonListSortFlg;
		UserData.Save ();
		ReverseItemData ();
		UpdateContents ();
	}

	/// <summary>
	/// Counts added rows up to 2: the first add sets 1, the second sets 2 and enables the sort
	/// button; nothing here resets it.
	/// </summary>
	private int mSetEnableSortButtonFlg;
	protected void SetEnableSortButton (bool enable)
	{
		if (mSortButton != null) {
			mSortButton.interactable = enable;
		}
	}

	protected void AddItemData(int id, string name)
	{
		// The saved sort flag chooses which base overload adds the row.
		if (UserData.DungeonListSortFlg) {
			base.AddItemData (id, name);
		} else {
			AddItemData (id, name, 0);
		}

		if (mSetEnableSortButtonFlg == 0) {
			mSetEnableSortButtonFlg = 1;
		} else if (mSetEnableSortButtonFlg == 1) {
			mSetEnableSortButtonFlg = 2;
			SetEnableSortButton (true);
		}
	}

	protected void GoToQuest (int dungeonId)
	{
		Log.I ("AbstractDungeonSelectController#GoToQuest dungeonId=" + dungeonId);
		// Runs only if GoToStage lets the party go; the dungeon id is stored in the static field
		// before the quest battle scene loads.
		GoToStage (() => {
			OnGoToQuest ();
			QuestBattleController.sSelectedDungeonId = dungeonId;
			LoadSceneManager.LoadScene (Define.SCENE_QUEST_BATTLE);
		});
	}

	private class ListDialogEventListenerImpl : ListDialogEventListener
	{
		private AbstractDungeonSelectController mParent;

		public ListDialogEventListenerImpl (AbstractDungeonSelectController parent)
		{
			mParent = parent;
		}

		public void OnClickListDialogItemButton (int tag, int index)
		{
			// The dialog index picks one value from each array below, so both arrays must match
			// the five list items, in order.
			var timeArray = new int[]{ 6, 10, 17, 30, 53 };
			new ExploreManager().PrepareExplore (mParent.mSelectedDungeonId, timeArray [index], mParent, null);
			float rate = 1.0f;
			var db = MyDatabase.Instance;
			// The rate drops to 0.8 when the first capture record of that item has an equipmentId
			// naming a party record with positionId above 0.
			List<ItemCaptureData> idataArray = db.GetItemCaptureTable ().SelectFromItemId (Define.DB_SPECIAL_ITEM_ID_TIME_COMPRESSOR);
			{
				if (idataArray.Count > 0) {
					var jdata = db.GetPartyCaptureTable ().SelectFromPrimaryKey (idataArray [0].equipmentId);
					if (jdata != null) {
						if (jdata.positionId > 0) {
							rate = 0.8f;
						}
					}
				}
			}
			var timeArray2 = new int[]{ 30, 60, 120, 240, 480 };
			// DEBUG builds always start the timer at 1. Otherwise, for example, index 2 gives 120,
			// or 96 at rate 0.8, rounded up.
			LeftTimeKeeper.LeftStart (Define.DEBUG ? 1 : Mathf.CeilToInt (timeArray2 [index] * rate));
			LoadSceneManager.RestorePoint ();
			LoadSceneManager.BackScene ();
		}
	
		/// <summary>
		/// Cancel does nothing here; the dialog is built with a cancel button that closes it.
		/// </summary>
		public void OnClickListDialogReturnButton (int tag)
		{
		}
	
	}

	protected void GoToExprole (int dungeonId)
	{
		Log.I ("AbstractDungeonSelectController#GoToExprole dungeonId=" + dungeonId);
		GoToStage (() => {
			ListDialogBuilder builder = new ListDialogBuilder ();
			builder.SetTitle (TextManager.Get (TextManager.KEY.DIALOG_TITLE_SELECT_LEFT_TIME));
			builder.SetListItemArray (new string[]{ 
				TextManager.Get (TextManager.KEY.DIALOG_LISTITEM_SELECT_LEFT_TIME_1),
				TextManager.Get (TextManager.KEY.DIALOG_LISTITEM_SELECT_LEFT_TIME_2),
				TextManager.Get (TextManager.KEY.DIALOG_LISTITEM_SELECT_LEFT_TIME_3),
				TextManager.Get (TextManager.KEY.DIALOG_LISTITEM_SELECT_LEFT_TIME_4),
				TextManager.Get (TextManager.KEY.DIALOG_LISTITEM_SELECT_LEFT_TIME_5),
			});
			// The listener gets this controller so it can read mSelectedDungeonId after the dialog
			// closes.
			builder.SetListDialogEventListener (new ListDialogEventListenerImpl (this));
			builder.SetCancelButton (TextManager.Get (TextManager.KEY.LABEL_CANCEL), true);
			builder.Show (mBackground);
		});
	}

	/// <summary>
	/// Counts members with positionId above 0 and stops at the first dead one. Checks run in order:
	/// any dead member or an empty party shows a dialog whose OK does nothing; fewer than
	/// Define.MAX_TACTICS members asks for confirmation and runs action on OK; a full party runs
	/// action at once.
	/// </summary>
	private void GoToStage (UnityAction action)
	{
		
        var partyCaptureTable = MyDatabase.Instance.GetPartyCaptureTable ();
        var array = partyCaptureTable.SelectAll ();
        var partyNum = 0;
        var isDead = false;
        foreach (var e in array) {
            if (e.positionId > 0) {
                partyNum++;
                if (e.deadFlg) {
                    isDead = true;
                    break;
                }
            }
        }
		if (isDead) {
			var dialogBuilder = new SimpleDialogBuilder ();
			dialogBuilder.SetHeight (400);
			dialogBuilder.SetTitle (TextManager.Get (TextManager.KEY.DIALOG_TITLE_CONFIRM));
			dialogBuilder.SetMessage (TextManager.Get (TextManager.KEY.DIALOG_MESSAGE_CANNOT_GO_TO_STAGE_BECAUSE_DEAD));
			dialogBuilder.SetPositiveButton (TextManager.Get (TextManager.KEY.LABEL_OK), null);
			dialogBuilder.SetSingleButton (true);
			dialogBuilder.Show(mBackground);
		} else if (partyNum == 0) {
			var dialogBuilder = new SimpleDialogBuilder ();
			dialogBuilder.SetHeight (400);
			dialogBuilder.SetTitle (TextManager.Get (TextManager.KEY.DIALOG_TITLE_CONFIRM));
			dialogBuilder.SetMessage (TextManager.Get (TextManager.KEY.DIALOG_MESSAGE_CANNOT_GO_TO_STAGE));
			dialogBuilder.SetPositiveButton (TextManager.Get (TextManager.KEY.LABEL_OK), null);
			dialogBuilder.SetSingleButton (true);
			dialogBuilder.Show(mBackground);
		} else if (partyNum < Define.MAX_TACTICS) {
			var dialogBuilder = new SimpleDialogBuilder ();
			dialogBuilder.SetTitle (TextManager.Get (TextManager.KEY.DIALOG_TITLE_CONFIRM));
			dialogBuilder.SetMessage (TextManager.Get (TextManager.KEY.DIALOG_MESSAGE_CONFIRM_PARTY_MEMBER_NUM));
			dialogBuilder.SetPositiveButton (TextManager.Get (TextManager.KEY.LABEL_OK), action);
			dialogBuilder.SetNegativeButton (TextManager.Get (TextManager.KEY.LABEL_CANCEL), null);
			dialogBuilder.Show(mBackground);
        } else {
            action ();
        }
    }
}
