/*
 * Shows four language rows. A tap switches TextManager to that language, stores it in UserData and
 * returns to the previous scene. The row order in keyArray must match the languages array in
 * OnClickMenuButton, because the row id is only the array position.
 */
using MyLib;
using System.Text;

/**
 * グローバルメニューの設定画面 言語設定画面のコントローラクラスです.
 */
public class GlobalMenuSettingsSelectLanguageController : AbstractSimpleItemTableViewController 
{
	protected override void Start()
	{
		Log.I("GlobalMenuSettingsSelectLanguageController#Start");

		base.Start();

		StringBuilder builder = new StringBuilder();
		builder.Append(TextManager.Get(TextManager.KEY.MENU_SETTINGS));
		builder.Append(Define.ENTER);
		builder.Append(TextManager.Get(TextManager.KEY.MENU_SELECT_LANGUAGE));

		SetHeaderNaviLabel(builder.ToString());

		MyDatabase db = MyDatabase.Instance;

		var dungeonInfoDataList = db.GetDungeonMasterTable().SelectDungeonInfoFromKindId(1);

		TextManager.KEY[] keyArray = new TextManager.KEY[] { 
			TextManager.KEY.LANGUAGE_ENGLISH, 
			TextManager.KEY.LANGUAGE_KOREAN, 
			TextManager.KEY.LANGUAGE_JAPANESE, 
			TextManager.KEY.LANGUAGE_CHINESE 
		};

		for (int i = 0; i < keyArray.Length; i++) 
		{
			
			// Row id i is later used directly as an index into the languages array.
			AddItemData(i, TextManager.Get(keyArray[i]));
		}

		UpdateContents();
	}
	
	/**
	 * メニューボタンがクリックされた場合に呼ばれます.
	 * 
	 * @param index 選択された場所
	 */
	protected override void OnClickMenuButton(int index)
	{
		Log.I("GlobalMenuSettingsSelectLanguageController#OnClickMenuButton index=" + index);
		
		BgmManager.PlaySound(MyLib.Define.SOUND_DECISION);
		
		TextManager.LANGUAGE[] languages = new TextManager.LANGUAGE[] 
		{ 
			TextManager.LANGUAGE.ENGLISH, 
			TextManager.LANGUAGE.KOREAN, 
			TextManager.LANGUAGE.JAPANESE, 
			TextManager.LANGUAGE.CHINESE
		};
		
		var language = languages[index];
        // Chinese is the only choice that sets UnityEngine.UI.Text.sIsArial; every other choice
        // clears it.
        UnityEngine.UI.Text.sIsArial = (language == TextManager.LANGUAGE.CHINESE);
		
		// Example: tapping row 2 picks JAPANESE. TextManager is initialised with it, and its int
		// value is saved in UserData.UseLanguage before going back.
		TextManager.Init(language);

		UserData.UseLanguage = (int)language;
		UserData.Save();

        LoadSceneManager.BackScene();
    }
	
	/** 戻るボタンがクリックされた場合に呼ばれます. */
	protected override void OnClickReturnButton()
	{
		Log.I("GlobalMenuSettingsSelectLanguageController#OnClickReturnButton");
		
		BgmManager.PlaySound(MyLib.Define.SOUND_CANCEL);
		
        LoadSceneManager.BackScene();
	}
}
