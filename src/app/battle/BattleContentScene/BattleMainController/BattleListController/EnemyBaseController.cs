/*
 * Sizes an enemy icon in two steps: the sprite's native size is first enlarged by 1.4, then shrunk
 * with its aspect kept so it fits a 100×120 box, or a 150×180 box when the native width is at
 * least 120.
 */
using UnityEngine.UI;

/// <summary>
/// 敵の基本コントローラー
/// </summary>
public class EnemyBaseController : AbstractBattleBaseController
{
	
	protected override void SetImage(int imageId, Image imageBase)
	{
		imageBase.sprite = ResourceManager.GetEnemyIcon(imageId);
		imageBase.SetNativeSize();

		float multiple = 1.4f;

		var sizeDelta = imageBase.rectTransform.sizeDelta;
		float coef = (120.0f <= sizeDelta.x)? 1.5f : 1.0f;

		sizeDelta.x *= multiple;
		sizeDelta.y *= multiple;

		float limitX = 100.0f * coef;
		float limitY = 120.0f * coef;

		float per1 = 1.0f;
		float per2 = 1.0f;

		if (limitX < sizeDelta.x)
		{
			per1 = limitX / sizeDelta.x;
		}

		if (limitY < sizeDelta.y)
		{
			per2 = limitY / sizeDelta.y;
		}

		// Taking the smaller ratio makes both sides fit. For example, native 80×100 becomes
		// 112×140, which gives ratios 0.893 and 0.857, so the final size is 96×120.
		float per = UnityEngine.Mathf.Min(per1, per2);

		sizeDelta.x *= per;
		sizeDelta.y *= per;

		imageBase.rectTransform.sizeDelta = sizeDelta;
	}
}
