/*
 * Lists every row of the help master table and opens a dialog with the chosen entry's title and
 * description. Each row's item id is the help record's primary key, so OnClickMenuButton looks the
 * same record up again with SelectFromPrimaryKey(index). All text goes from a text-master id to
 * its define value, then through TextManager.Get.
 */
using System.Collections.Generic;
using MyLib;
using System.Text;

/**
 * グローバルメニューの設定画面 ヘルプ画面のコントローラクラスです.
 */
public class GlobalMenuSettingsHelpController : AbstractSimpleItemTableViewController 
{
	protected override void Start()
	{
		Log.I("GlobalMenuSettingsHelpController#Start");
		
		base.Start();
		
		StringBuilder builder = new StringBuilder();
		builder.Append(TextManager.Get(TextManager.KEY.MENU_SETTINGS));
		builder.Append(Define.ENTER);
		builder.Append(TextManager.Get(TextManager.KEY.MENU_HELP));
		
		SetHeaderNaviLabel(builder.ToString());
		
		MyDatabase db = MyDatabase.Instance;
		
		List<HelpMasterData> helpDataList = db.GetHelpMasterTable().SelectAll();

		// ヘルプは 登録済みのものを全て表示する
        foreach (var helpData in helpDataList) {
            // Row id is helpData.id, and the label follows nameId to a text master row, then to
            // define and TextManager.Get; rows appear in SelectAll order.
            AddItemData(helpData.id, TextManager.Get(db.GetTextMasterTable().SelectFromPrimaryKey(helpData.nameId).define));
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
		Log.I("GlobalMenuSettingsHelpController#OnClickMenuButton index=" + index);
		
		BgmManager.PlaySound(MyLib.Define.SOUND_BUTTON);

		MyDatabase db = MyDatabase.Instance;
		// index is the id given in Start, so this returns the record the row was built from.
		HelpMasterData helpMasterData = db.GetHelpMasterTable().SelectFromPrimaryKey(index);
		
		SimpleDialogBuilder builder = new SimpleDialogBuilder();
		builder.SetHeight(720);
		builder.SetTitle(TextManager.Get(db.GetTextMasterTable().SelectFromPrimaryKey(helpMasterData.nameId).define));
		// The description uses descriptionId through the same text-master lookup as the title.
		builder.SetMessage(TextManager.Get(db.GetTextMasterTable().SelectFromPrimaryKey(helpMasterData.descriptionId).define));
		builder.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_CLOSE), null);
		builder.SetSingleButton(true);
		builder.Show(mBackground);
	}	
	
	/** 戻るボタンがクリックされた場合に呼ばれます. */
	protected override void OnClickReturnButton()
	{
		Log.I("GlobalMenuSettingsHelpController#OnClickReturnButton");
		
		BgmManager.PlaySound(Define.SOUND_CANCEL);

		LoadSceneManager.BackScene();
	}
}
