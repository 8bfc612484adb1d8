/*
 * Builds the tactics menu as a simple list and maps each row index to the scene it opens. Start
 * adds the deploy entry, with the pub label in parentheses, as index 0 and the enemy book as index
 * 1. It adds a second enemy book as index 2 only when UserData.OmakeDungeonFlg is set, then
 * refreshes the list. OnClickMenuButton sets GlobalMenuTacticsEnemysBookController.sKind before
 * loading the book scene, because that controller reads the static in its Start to pick which
 * enemies to list.
 */
using System.Text;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using MyLib;
using Master = MyDatabase;

/**
 * メニュー画面＞作戦コントローラ
 */
public class GlobalMenuTacticsController : AbstractSimpleItemTableViewController
{
	/**
	 * [Unity Event] Start
	 * <pre>
	 * 初回のみ1回呼び出される
	 * </pre>
	 */
	protected override void Start()
	{
		Log.I("GlobalMenuTacticsController#Start");
		// 親クラス初期化
		base.Start();

		// ナビラベル
		StringBuilder navi = new StringBuilder();
		navi.Append(TextManager.Get(TextManager.KEY.MENU_GLOBAL));
		navi.Append(Define.ENTER);
		navi.Append(TextManager.Get(TextManager.KEY.MENU_TACTICS));
		SetHeaderNaviLabel(navi.ToString());

		/////////////////////////////
		// メニュー

		// メンバー配置
		navi = new StringBuilder();
		navi.Append(TextManager.Get(TextManager.KEY.MENU_DEPLOY_PARTY_MEMBER));
		navi.Append(Define.ENTER);
		navi.Append("(");
		navi.Append(TextManager.Get(TextManager.KEY.MENU_ADAS_PUB));
		navi.Append(")");
		// Row ids passed to AddItemData are the indices OnClickMenuButton switches on, so the two
		// must change together.
		AddItemData(0, navi.ToString());
		AddItemData(1, TextManager.Get(TextManager.KEY.MENU_ENEMYS_BOOK));

		// オマケダンジョン開放済みの場合
		if (UserData.OmakeDungeonFlg)
		{
			AddItemData(2, TextManager.Get(TextManager.KEY.MENU_ENEMYS_BOOK) + " 2");
		}

		// アイテムのリストを更新する
		UpdateContents();
	}

	/**
	 * [Override] 戻るボタン イベント
	 */
	protected override void OnClickReturnButton()
	{
		Log.I("GlobalMenuTacticsController#OnClickReturnButton");
		BgmManager.PlaySound(Define.SOUND_CANCEL);
		LoadSceneManager.BackScene();
	}

	/**
	 * [Override] 各メニューボタン イベント
	 * @param index Indexボタン（０～）
	 */
	protected override void OnClickMenuButton(int index)
	{
		Log.I("GlobalMenuTacticsController#OnClickMenuButton index=" + index);
		BgmManager.PlaySound(Define.SOUND_BUTTON);

		switch (index)
		{
			case 0:
				LoadSceneManager.LoadScene(Define.SCENE_MENU_ADAS_PUB_TACTICS);
				break;
			case 1:
				GlobalMenuTacticsEnemysBookController.sKind = 0;  // 0:BearsBringを指定
				LoadSceneManager.LoadScene(Define.SCENE_GLOBAL_MENU_TACTICS_ENEMYS_BOOK);
				break;
			case 2:
				GlobalMenuTacticsEnemysBookController.sKind = 1;  // 1:おまけダンジョンを指定
				LoadSceneManager.LoadScene(Define.SCENE_GLOBAL_MENU_TACTICS_ENEMYS_BOOK);
				break;
		}
	}
}
