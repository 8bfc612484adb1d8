/*
 * Fills a dialog's table from a list and sets up its close button: SetItemList finds the table
 * controller on mTableView, calls ClearItemData(true), adds the list and calls UpdateContents,
 * then labels the close button with a callback that does nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using MyLib;

public class TableViewDialogController : AlertDialogController {
	/// <summary>
	/// ボタン（閉じる）
	/// </summary>
	[SerializeField] private Button mCloseButton;
	/// <summary>
	/// 対象となるテーブルビュー
	/// </summary>
	[SerializeField] private GameObject mTableView;

	/// <summary>
	/// テーブルのコントローラ
	/// </summary>
	private TableViewDialogTableViewController mTvc;
	
	/// <summary>
	/// データを追加する
	/// </summary>
	public void SetItemList(System.Collections.Generic.List<SimpleItemTableData> list) {
		mTvc = mTableView.GetComponent<TableViewDialogTableViewController>();
		mTvc.ClearItemData(true);
		mTvc.AddItemData(list);
		mTvc.UpdateContents();

		// 閉じるボタンの準備
		SetButton(ref mCloseButton, TextManager.Get(TextManager.KEY.LABEL_CLOSE), Define.SOUND_CANCEL, () => {
		});
	}
}
