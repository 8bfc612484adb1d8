/*
 * Lists the enemies already released for one of two books, chosen by the static sKind: 0 uses
 * SelectAlreadyReleased and any other value uses the bonus-dungeon query. Both statics outlive
 * scene loads, so the list kind and the scroll position survive a trip to the detail scene and
 * back. Selecting a row stores the scroll position, then hands sKind and the row index to the
 * detail controller before loading it.
 */
using System.Collections.Generic;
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
 * メニュー画面＞作戦＞敵図鑑コントローラ
 */
public class GlobalMenuTacticsEnemysBookController : AbstractSimpleItemTableViewController
{
    /** 図鑑の種類　＊敵個体図鑑から戻った際にも保持しておきたい */
    public static int sKind;

	/** スクロール位置　＊敵個体図鑑から戻った際にも保持しておきたい */
	public static int sScrollPosition;

	/**
	 * [Unity Event] Start<br>
	 * 初回のみ1回呼び出される
	 */
	protected override void Start()
	{
		Log.I("GlobalMenuTacticsController#Start");
		// 親クラス初期化
		base.Start();

		/////////////////////////////
		// ヘッダー

		// ナビラベル
		StringBuilder naviLabel = new StringBuilder();
		naviLabel.Append(TextManager.Get(TextManager.KEY.MENU_TACTICS));
		naviLabel.Append(Define.ENTER);
		naviLabel.Append(TextManager.Get(TextManager.KEY.MENU_ENEMYS_BOOK));
		SetHeaderNaviLabel(naviLabel.ToString());

		/////////////////////////////
		// メニュー

		Master master = Master.Instance;
		TextMasterTable textMasterTable = master.GetTextMasterTable();
		List<EnemyMasterData> enemyMasterDataList;

		// BearsBring室内の場合
		if (sKind == 0)
		{
 			enemyMasterDataList = master.GetEnemyMasterTable().SelectAlreadyReleased();
		}
		// おまけダンジョンの場合
		else
		{
 			enemyMasterDataList = master.GetEnemyMasterTable().SelectAlreadyReleasedInOmakeDungeon();
		}

		// 敵IDを指定する
		for (int i = 0; i < enemyMasterDataList.Count; i++)
		{
			// The row id is the position in the selected list, not an enemy id, so the index
			// handed to the detail scene is a position in this same query's result.
			AddItemData(i, TextManager.Get(textMasterTable.SelectFromPrimaryKey(enemyMasterDataList[i].nameId).define));
		}

		// アイテムのリストを更新する
		UpdateContents();
		// スクロール位置を設定する
		SetScrollPosition(sScrollPosition);
		// Reset after use, so only a return from the detail scene, which stores the position in
		// OnClickMenuButton, restores a scroll position; other entries start at 0.
		sScrollPosition = 0;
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

		// スクロール位置を保持する
		sScrollPosition = this.GetScrollPosition();
		GlobalMenuTacticsEnemysBookDetailController.sKind = sKind;
		GlobalMenuTacticsEnemysBookDetailController.sSelectedIndex = index;
		LoadSceneManager.LoadScene(Define.SCENE_GLOBAL_MENU_TACTICS_ENEMYS_BOOK_DETAIL);
	}
}
