/*
 * Builds a header bar from a prefab inside the header area when the scene starts, caches its four
 * Text labels, and gives subclasses setters that format and write them. Start calls SetHeaderBar,
 * which clones the prefab, finds the labels by child name under "Background", then calls
 * OnSetHeaderBar so a subclass can read more children. The setters write through the cached
 * labels, so they need SetHeaderBar to have run first.
 */
using Text = UnityEngine.UI.Text;
using UnityEngine;
using System.Text;
using MyLib;

public class AbstractBattleSceneController : BaseMonoBehaviour
{
	[SerializeField]
	protected GameObject mBackground;
	[SerializeField]
	protected GameObject mHeaderSpace;
	[SerializeField]
	protected GameObject mPrefabHeaderBar;

	private Text mNameLabel;
	private Text mFloorLabel;
	private Text mTurnLabel;
	private Text mRestableLabel;

	protected virtual void Start ()
	{
		SetHeaderBar ();
	}

	protected void SetHeaderBar ()
	{
		// Without both references no header is built and all four label fields stay null.
		if (mHeaderSpace == null || mPrefabHeaderBar == null) {
			return;
		}

		var headerBarObj = Instantiate (mPrefabHeaderBar) as GameObject;
		var headerBarTransform = headerBarObj.transform;
		headerBarTransform.SetParent (mHeaderSpace.transform);
		// SetParent keeps the world transform, so the prefab's local scale and position are copied
		// back to lay the clone out as the prefab is.
		headerBarTransform.localScale = mPrefabHeaderBar.transform.localScale;
		headerBarTransform.localPosition = mPrefabHeaderBar.transform.localPosition;
		var headerBackground = headerBarTransform.FindChild ("Background").gameObject.transform;

		mNameLabel = headerBackground.FindChild ("NameLabel").gameObject.GetComponent<Text> ();
		mFloorLabel = headerBackground.FindChild ("FloorLabel").gameObject.GetComponent<Text> ();
		mTurnLabel = headerBackground.FindChild ("TurnLabel").gameObject.GetComponent<Text> ();
		mRestableLabel = headerBackground.FindChild ("RestableLabel").gameObject.GetComponent<Text> ();
		// Runs after the four labels are cached, so an override can already use the setters.
		OnSetHeaderBar (headerBackground);
	}

	protected virtual void OnSetHeaderBar (Transform headerBackground)
	{
	}

	protected void SetHeaderDungeonNameLabel (string text)
	{
		mNameLabel.text = text;
	}

	protected string GetHeaderDungeonNameLabel ()
	{
		return mNameLabel.text;
	}

	/// <summary>
	/// Example: num 3 and max 10 give the floor label text, Define.SPACE, 3, Define.SLASH, 10.
	/// </summary>
	protected void SetHeaderFloorLabel (int num, int max)
	{
		mFloorLabel.text = new StringBuilder ()
			.Append (TextManager.Get (TextManager.KEY.LABEL_FLOOR))
			.Append (Define.SPACE)
			.Append (num)
			.Append (Define.SLASH)
			.Append (max)
			.ToString ();
	}

	/// <summary>
	/// set and turn are zero-based but shown one-based: set 0, turn 2 gives the turn label text,
	/// Define.SPACE, 1, Define.HYPHEN, 3.
	/// </summary>
	protected void SetHeaderTurnLabel (int set, int turn)
	{
		mTurnLabel.text = new StringBuilder ()
			.Append (TextManager.Get (TextManager.KEY.LABEL_TURN))
			.Append (Define.SPACE)

			.Append (set + 1)
			.Append (Define.HYPHEN)
			.Append (turn + 1)
			.ToString ();
	}

	protected void SetHeaderRestableLabel (int num, int max)
	{
		mRestableLabel.text = new StringBuilder ()
			.Append (TextManager.Get (TextManager.KEY.LABEL_REST_NUM))
			.Append (Define.SPACE)
			.Append (num)
			.Append (Define.SLASH)
			.Append (max)
			.ToString ();
	}
}
