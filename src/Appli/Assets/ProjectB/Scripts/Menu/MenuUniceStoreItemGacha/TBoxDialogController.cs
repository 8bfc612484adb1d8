/*
 * Adds a treasure-box image to the simple dialog, picked from two icons by the normal/rare flag.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 宝箱（ガチャ結果）ダイアログ
/// </summary>
public class TBoxDialogController : SimpleDialogController
{
	[SerializeField] private Image mTBoxImage;

	/// <summary>
	/// 宝箱の種類を設定する（通常:0番の宝箱、希少:1番の宝箱）
	/// </summary>
	public void SetKind(bool isNormal)
	{
		mTBoxImage.sprite = ResourceManager.GetTreasureBoxIcon(isNormal ? 0 : 1);
	}
}
