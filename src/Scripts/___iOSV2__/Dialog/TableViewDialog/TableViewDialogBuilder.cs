/*
 * Collects a title, a height and an item list through setters, then Show clones a dialog prefab
 * from Resources under a parent and passes the stored values to its TableViewDialogController. The
 * setters have to run before Show, since Show only reads the stored fields.
 */
using UnityEngine;
using MyLib;

/// <summary>
/// TableViewダイアログを組み立てる
/// </summary>
public class TableViewDialogBuilder 
{
	/// <summary>
	/// アイテムのデータ
	/// </summary>
	private System.Collections.Generic.List<SimpleItemTableData> mList;
	/// <summary>
	/// タイトル
	/// </summary>
	private string mTitle;
	/// <summary>
	/// 高さ
	/// </summary>
	private int mHeight;

	/// <summary>
	/// Offsets, scale and local position are copied from the prefab after SetParent, because
	/// reparenting keeps the world position and changes these local values. If the prefab path does
	/// not load, prefab is null and Instantiate throws.
	/// </summary>
	public TableViewDialogController Show(GameObject parent)
	{
		// プレハブのロード
		GameObject prefab = Resources.Load("Prefabs/TableViewDialog") as GameObject;
		GameObject obj = GameObject.Instantiate(prefab) as GameObject;
		// 親に対して設定をする
		RectTransform rect = obj.transform as RectTransform;
		rect.SetParent(parent.transform);
		rect.offsetMin = prefab.GetComponent<RectTransform>().offsetMin;
		rect.offsetMax = prefab.GetComponent<RectTransform>().offsetMax;
		rect.localScale = prefab.transform.localScale;
		rect.localPosition = prefab.transform.localPosition;
		TableViewDialogController alertController = obj.GetComponent<TableViewDialogController>();
		alertController.SetBase(obj);
		alertController.SetHeight(mHeight);
		alertController.SetTitle(mTitle);
		alertController.SetItemList(mList);
		return alertController;
	}
	
	public void SetTitle(string title)
	{
		this.mTitle = title;
	}
	
	public void SetHeight(int height)
	{
		this.mHeight = height;
	}
	
	public void SetItemList(System.Collections.Generic.List<SimpleItemTableData> list)
	{
		this.mList = list;
	}
}
