/*
 * Prepares startup: makes sure the managers that live across scenes exist, settles the UI
 * language, then starts database initialisation with itself as the listener. MyDatabase reports
 * back through OnDatabaseMargeStart, IsMargeStartable and OnDatabaseMargeProgress, which drive a
 * progress dialog, and then through OnDatabaseInit, which picks the next step. A first launch
 * offers either the prologue or taking over data by user ID. A known user ID fetches compensation
 * first. Both that path and the plain path end in LoadFirstScene.
 */
using UnityEngine;
using MyLib;

/// <summary>
/// 起動シーン。シーンをまたぐマネージャを置き、言語とDBを準備して最初のシーンへ進む
/// </summary>
public class TitleController : BaseMonoBehaviour, MyDatabaseListener, ListDialogEventListener, GetGameDataEventListener, GetCompensationHelperEventListener
{
	[SerializeField]
	private GameObject mBackground;

	private NoButtonDialogController mMargeDialog;
	private NoButtonDialogController mWaitDialog;

	void Start()
	{
		// シーンをまたぐマネージャ
		foreach (System.Type type in new System.Type[] {
			typeof(FadeManager), typeof(BlinkManager), typeof(NotificationManager), typeof(TweetCanvasController) })
		{
			// Each manager is created only if none exists, so running Start again does not
			// duplicate them.
			if (FindObjectOfType(type) == null)
			{
				var manager = new GameObject(type.Name);
				DontDestroyOnLoad(manager);
				manager.AddComponent(type);
			}
		}

		// 言語
		var language = (TextManager.LANGUAGE)UserData.UseLanguage;
		// NONE means no saved choice, so the device language is chosen and saved, and later
		// launches skip detection.
		if (language == TextManager.LANGUAGE.NONE)
		{
			language = GetDeviceLanguage();
			UserData.UseLanguage = (int)language;
			UserData.Save();
		}
		UnityEngine.UI.Text.sIsArial = (language == TextManager.LANGUAGE.CHINESE);
		TextManager.Init(language);

		UserData.CheckAndRollbackIfNeededGold();
		UserData.CheckAndRollbackIfNeededExp();

		// The rest of startup continues in the MyDatabaseListener callbacks below.
		MyDatabase.Init(this, this);
	}

	private static TextManager.LANGUAGE GetDeviceLanguage()
	{
		switch (Application.systemLanguage)
		{
		case SystemLanguage.Japanese: return TextManager.LANGUAGE.JAPANESE;
		case SystemLanguage.Korean: return TextManager.LANGUAGE.KOREAN;
		case SystemLanguage.Chinese:
		case SystemLanguage.ChineseSimplified:
		case SystemLanguage.ChineseTraditional: return TextManager.LANGUAGE.CHINESE;
		// Every other system language falls back to English.
		default: return TextManager.LANGUAGE.ENGLISH;
		}
	}

	public void OnDatabaseMargeStart(int max)
	{
		var builder = new NoButtonDialogBuilder();
		builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_WAIT_A_MOMENT));
		builder.SetMessage("0/" + max);
		mMargeDialog = builder.Show(mBackground);
	}

	public bool IsMargeStartable()
	{
		// Merging may start only after OnDatabaseMargeStart has created the progress dialog.
		return mMargeDialog != null;
	}

	public void OnDatabaseMargeProgress(int progress, int max)
	{
		// Relies on mMargeDialog set by OnDatabaseMargeStart; for example, progress 3 of 10 shows
		// "3/10".
		mMargeDialog.SetMessage(progress + "/" + max);
	}

	public void OnDatabaseInit(int oldDbVersion, int newDbVersion)
	{
		if (mMargeDialog != null)
		{
			mMargeDialog.Dismiss();
		}

		LoadSceneManager.Init(Define.SCENE_TITLE);
		if (UserData.OpeningFlg)
		{
			// On a first launch both compensation and battle resume are skipped, and the list
			// choice decides the next scene.
			ShowStartSelectDialog();
			return;
		}

		// 補填があれば受け取ってから進む
		if (!string.IsNullOrEmpty(UserData.UserId))
		{
			// Startup continues in OnGetCompensation, which ends in LoadFirstScene.
			GetCompensationHelper.GetCompensation(this, UserData.UserId, this);
			return;
		}
		LoadFirstScene();
	}

	private void LoadFirstScene()
	{
		// アプリ中断時の戦闘へ戻る
		int battleNowFlg = UserData.BattleNowFlg;
		// Dungeon IDs of 301 and above resume into the omake battle scene and lower IDs into the
		// quest battle scene; for example, 305 selects SCENE_OMAKE_BATTLE.
		string battleScene = (UserData.BattleDungeonId >= 301) ? Define.SCENE_OMAKE_BATTLE : Define.SCENE_QUEST_BATTLE;
		if (battleNowFlg == BattleUtil.BATTLE_NOW_FLG_QUEST)
		{
			// With the quest flag, the battle scene is only registered through Init and the rest
			// scene is opened with the saved dungeon ID.
			QuestBattleRestController.sSelectedDungeonId = UserData.BattleDungeonId;
			LoadSceneManager.Init(battleScene);
			LoadSceneManager.LoadScene(Define.SCENE_QUEST_BATTLE_REST);
		}
		else if (battleNowFlg == BattleUtil.BATTLE_NOW_FLG_SOUL_CATCH)
		{
			LoadSceneManager.LoadScene(battleScene);
		}
		else if (battleNowFlg != BattleUtil.BATTLE_NOW_FLG_OFF)
		{
			// Any flag that is not quest, soul catch or off is treated as a PV battle.
			LoadSceneManager.LoadScene(Define.SCENE_PV_BATTLE);
		}
		else
		{
			LoadSceneManager.LoadScene(Define.SCENE_MENU_MAIN);
		}
	}

	/// <summary>
	/// 初回起動: 新しく始めるか、他の端末のデータを引き継ぐか
	/// </summary>
	private void ShowStartSelectDialog()
	{
		var builder = new ListDialogBuilder();
		builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_START_SELECT));
		builder.SetListItemArray(TextManager.Get(TextManager.KEY.DIALOG_LISTITEM_START_SELECT_1), TextManager.Get(TextManager.KEY.DIALOG_LISTITEM_START_SELECT_2));
		builder.SetCancelButton(string.Empty, false);
		builder.SetListDialogEventListener(this);
		builder.Show(mBackground);
	}

	public void OnClickListDialogItemButton(int tag, int index)
	{
		// Index 0 (new start) goes to the prologue; any other index starts the takeover flow.
		if (index == 0)
		{
			PrologueController.sIsOnlyBack = false;
			LoadSceneManager.LoadScene(Define.SCENE_PROLOGUE);
			return;
		}

		// 引き継ぎ: ユーザーIDを入力してデータを受け取る
		var builder = new InputUserIdDialogBuilder();
		// Declared before the lambdas and assigned by Show below, so the OK handler reads the text
		// from the dialog that was actually shown.
		InputUserIdDialogController dialog = null;
		builder.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_OK), () => {
			var waitBuilder = new NoButtonDialogBuilder();
			waitBuilder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_CONNECTING));
			waitBuilder.SetMessage(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_PLEASE_WAIT));
			mWaitDialog = waitBuilder.Show(mBackground);
			// The result arrives in OnFinishGetGameData or OnErrorGetGameData, and both dismiss
			// mWaitDialog.
			new DataTakeoverHelper().GetGameData(this, dialog.GetInputText(), this);
		});
		builder.SetNegativeButton(TextManager.Get(TextManager.KEY.LABEL_CANCEL), () => {
			ShowStartSelectDialog();
		});
		dialog = builder.Show(mBackground);
	}

	public void OnClickListDialogReturnButton(int tag)
	{
	}

	public void OnFinishGetGameData()
	{
		mWaitDialog.Dismiss();
		var builder = new SimpleDialogBuilder();
		builder.SetHeight(400);
		builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_CONFIRM));
		builder.SetMessage(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_RESTART_APP_FOR_TAKEOVER));
		builder.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_OK), () => {
			// No scene is loaded after a successful takeover; the only way forward is quitting.
			Application.Quit();
		});
		builder.SetSingleButton(true);
		builder.Show(mBackground);
	}

	public void OnErrorGetGameData()
	{
		mWaitDialog.Dismiss();
		var builder = new SimpleDialogBuilder();
		builder.SetHeight(400);
		builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_ERROR));
		builder.SetMessage(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_RETRY_GET_DATA_FOR_TAKEOVER));
		builder.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_RETRY), () => {
			// Passing index 1 re-enters the takeover branch and reopens the user ID input.
			OnClickListDialogItemButton(0, 1);
		});
		builder.SetNegativeButton(TextManager.Get(TextManager.KEY.LABEL_CANCEL), () => {
			ShowStartSelectDialog();
		});
		builder.Show(mBackground);
	}

	public void OnGetCompensation(bool giftExists, bool giftConfirmed, long giftScCost, long giftAbilityCost, long giftMedalCost, System.Collections.Generic.List<long[]> giftItemGachaData)
	{
		// まだ受け取っていない補填を付与する (ゴールド、経験値、メダル、アイテム: ID.レベル.個数)
		if (giftExists && !giftConfirmed)
		{
			UserData.AddGold(giftScCost);
			UserData.AddExp(giftAbilityCost);
			UserData.HaveMedal += giftMedalCost;
			UserData.Save();
			// Elements 0, 1 and 2 go to CheckAndAddItem in that order, and the kind flag comes
			// from the item master row for element 0.
			foreach (long[] item in giftItemGachaData)
			{
				int itemKindFlg = MyDatabase.Instance.GetItemMasterTable().SelectFromPrimaryKey((int)item[0]).itemKindFlg;
				StatusUtil.CheckAndAddItem((int)item[0], (int)item[1], (int)item[2], itemKindFlg);
			}
		}
		LoadFirstScene();
	}
}
