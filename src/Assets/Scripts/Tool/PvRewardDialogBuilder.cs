/*
 * Builds the reward list dialog from the Prefabs/PvRewardDialog resource under a given parent and
 * hands it the listener so it can load reward info. SetListener must be called before Show, since
 * Show passes the current listener along.
 */
using UnityEngine;

/**
 * 御礼品リストダイアログビルダー
 * 
 * Pvのやつはストアと同じQuaintの中に表示したいので
 * 普通のダイアログとは違う作り方にする
 */
public class PvRewardDialogBuilder
{
	/// <summary>
	/// タイトル
	/// </summary>
	private string mTitle;
	
	/// <summary>
	/// 高さ
	/// </summary>
	private int mHeight;

	/// <summary>
	/// リスナー
	/// </summary>
	private PvRewardDialogEventListener mListener;
	
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public PvRewardDialogBuilder()
	{
	}

	///
	/// 表示
	///
	public PvRewardDialogController Show(GameObject parent)
	{
		GameObject prefab = Resources.Load("Prefabs/PvRewardDialog") as GameObject;
		GameObject instance = Object.Instantiate(prefab);
		RectTransform instanceTransform = instance.transform as RectTransform;
		// SetParent keeps the world position by default, so the offsets, scale and local position
		// are copied back from the prefab afterwards.
		instanceTransform.SetParent(parent.transform);
		instanceTransform.offsetMin = prefab.GetComponent<RectTransform>().offsetMin;
		instanceTransform.offsetMax = prefab.GetComponent<RectTransform>().offsetMax;
		instanceTransform.localScale = prefab.transform.localScale;
		instanceTransform.localPosition = prefab.transform.localPosition;
		
		PvRewardDialogController controller = instance.GetComponent<PvRewardDialogController>();
		controller.SetBase(instance);
		// The height is fixed at 1000 here rather than taken from the builder.
		controller.SetHeight(1000);
		controller.SetTitle(MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_REWARD));
		controller.GetRewardInfo(mListener);
		
		return controller;
	}
	
	/// <summary>
	/// リスナーを設定
	/// </summary>
	public void SetListener(PvRewardDialogEventListener listener)
	{
		mListener = listener;
	}
}
