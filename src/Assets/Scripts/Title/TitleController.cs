using UnityEngine;
using MyLib;

/// <summary>
/// 起動シーン。シーンをまたぐマネージャを置き、言語とDBを準備して最初のシーンへ進む
/// </summary>
public class TitleController : BaseMonoBehaviour, MyDatabaseListener
{
	[SerializeField]
	private GameObject mBackground;

	private NoButtonDialogController mMargeDialog;

	void Start()
	{
		// シーンをまたぐマネージャ
		foreach (System.Type type in new System.Type[] {
			typeof(FadeManager), typeof(BlinkManager), typeof(NotificationManager), typeof(TweetCanvasController) })
		{
			if (FindObjectOfType(type) == null)
			{
				var manager = new GameObject(type.Name);
				DontDestroyOnLoad(manager);
				manager.AddComponent(type);
			}
		}

		// 言語
		var language = (TextManager.LANGUAGE)UserData.UseLanguage;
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
		return mMargeDialog != null;
	}

	public void OnDatabaseMargeProgress(int progress, int max)
	{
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
			PrologueController.sIsOnlyBack = false;
			LoadSceneManager.LoadScene(Define.SCENE_PROLOGUE);
			return;
		}

		// アプリ中断時の戦闘へ戻る
		int battleNowFlg = UserData.BattleNowFlg;
		string battleScene = (UserData.BattleDungeonId >= 301) ? Define.SCENE_OMAKE_BATTLE : Define.SCENE_QUEST_BATTLE;
		if (battleNowFlg == BattleUtil.BATTLE_NOW_FLG_QUEST)
		{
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
			LoadSceneManager.LoadScene(Define.SCENE_PV_BATTLE);
		}
		else
		{
			LoadSceneManager.LoadScene(Define.SCENE_MENU_MAIN);
		}
	}
}
