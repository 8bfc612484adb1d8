/*
 * Shows a character's icon on a highlightable position button; null data hides the icon object,
 * and otherwise the sprite is chosen from race and sex ids.
 */
using UnityEngine;
using UnityEngine.UI;

public class TacticsPositionButtonController : FadeHighlightController {
	/// <summary>
	/// キャラクターのアイコン
	/// </summary>
	[SerializeField] private Image mIcon;

	/// <summary>
	/// キャラクターのデータをセットし反映する
	/// </summary>
	/// <param name="data">キャラクターのデータ</param>
	public void SetCharaData(PartyCaptureData data) {
		if(data != null) {
			mIcon.gameObject.SetActive(true);
			mIcon.sprite = StatusUtil.GetCharactersIcon(data.raceId, data.sexId);
		}
		else {
			mIcon.gameObject.SetActive(false);
		}
	}
}
