using UnityEngine;

/// <summary>
/// タブパネルの吹き出しに並べるアイテム
/// </summary>
public class TabPanelBalloonItem
{
	/// <summary>
	/// Also names the button object, as "BalloonItem" + id.
	/// </summary>
	public int id;
	public Sprite sprite;
}
