/*
 * Shows the party members in a status menu list and opens the detail screen for the member picked.
 * Start builds the header, adds one row per stored party row and restores the scroll offset saved
 * in a static field. A row click saves the current offset and passes the row index on as the
 * selected member id, so the list comes back at the same place after the detail scene returns.
 */
using System.Text;

using UnityEngine;

using MyLib;

public class GlobalMenuStatusController : AbstractCharacterListTableViewController
{
	/// <summary>
	/// Static so it outlives the scene change to the detail screen. It holds the offset to restore
	/// on the next Start, and 0 means the top.
	/// </summary>
	public static int sScrollPosition = 0;

	public GlobalMenuStatusController()
		: base()
	{
	}

	protected override void Start()
	{
		Log.I("GlobalMenuStatusController#Start");

		base.Start();

		bool isNeedNotice = false;
		// When a level-up or skill-learn notice is pending, every row is added with the notice
		// flag set and the status button highlight is turned off.
		if (isNeedNoticeLevelUpAction() || isNeedNoticeSkillLearnAction()) {
			isNeedNotice = true;
			SetStatusButtonHighlight(false);
		}

		StringBuilder strBuilder = new StringBuilder();
		strBuilder.Append(TextManager.Get(TextManager.KEY.MENU_GLOBAL));
		strBuilder.Append(Define.ENTER);
		strBuilder.Append(TextManager.Get(TextManager.KEY.MENU_STATUS));
		SetHeaderNaviLabel(strBuilder.ToString());

		MyDatabase db = MyDatabase.Instance;

		PartyCaptureTable partyCaptureTable = db.GetPartyCaptureTable();
		System.Collections.Generic.List<PartyCaptureData> partyCaptureDataList = partyCaptureTable.SelectAll();
		foreach (PartyCaptureData data in partyCaptureDataList) {
			AddItemData(data.id, data.positionId, data.name, data.sexId, data.level, data.soulPoint, data.raceId, data.jobId, isNeedNotice);
		}

		UpdateContents();

		// The rows are built before the saved offset is applied, and the contents are refreshed
		// again afterwards.
		SetScrollPosition(sScrollPosition);

		// The saved offset is cleared after use, so a later fresh entry opens at the top unless a
		// row click saves a new offset.
		sScrollPosition = 0;

		UpdateContents();
	}

	protected override void OnClickReturnButton()
	{
		Log.I("GlobalMenuStatusController#OnClickReturnButton");

		BgmManager.PlaySound(Define.SOUND_CANCEL);

		LoadSceneManager.BackScene();
	}

	protected override void OnClickMenuButton(int index)
	{
		Log.I("GlobalMenuStatusController#OnClickMenuButton index=" + index);

		BgmManager.PlaySound(Define.SOUND_BUTTON);

		sScrollPosition = GetScrollPosition();

		// The row index from the base list is passed on as the member's id.
		GlobalMenuStatusDetailController.sSelectedMemberId = index;
		LoadSceneManager.LoadScene(Define.SCENE_GLOBAL_MENU_STATUS_DETAIL);
	}
}
