/*
 * Shows remaining HP by moving the gauge image's right anchor across its frame.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// HPゲージ（枠の中のゲージを残りHPの割合で伸び縮みさせる）
/// </summary>
public class HpGaugeController : MonoBehaviour
{
	[SerializeField]
	private Image mGauge;

	/// <summary>
	/// ゲージの割合を設定する。値は0.0-1.0以内
	/// </summary>
	public void SetPercent(float percent)
	{
		RectTransform rectTransform = mGauge.rectTransform;
		Vector2 anchorMax = rectTransform.anchorMax;
		// The value is clamped to 0..1, so 1.3 fills the frame and -0.2 empties it. Only
		// anchorMax.x changes.
		anchorMax.x = Mathf.Min(1f, Mathf.Max(0f, percent));
		rectTransform.anchorMax = anchorMax;
	}

	/// <summary>
	/// ゲージの表示/非表示
	/// </summary>
	public void SetVisible(bool visible)
	{
		gameObject.SetActive(visible);
	}
}
