/*
 * Scrolls a text upward one unit per frame, or four while the speed button is held, until it has
 * moved the combined heights of the parent, the text area and the text, then tells the listener it
 * has finished. StartRole clears the skip flag and starts the coroutine; the skip button ends the
 * scroll early, and the listener is still notified.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using MyLib;

public class TextRoleController : BaseMonoBehaviour, UGuiLongPressEventListener {
	/// <summary>
	/// テキスト領域オブジェクト
	/// </summary>
	[SerializeField] protected GameObject mTextArea;
	/// <summary>
	/// テキスト
	/// </summary>
	[SerializeField] protected Text mText;
	/// <summary>
	/// 速さボタン
	/// </summary>
	[SerializeField] protected Button mSpeedButton;
	/// <summary>
	/// スキップボタン
	/// </summary>
	[SerializeField] protected Button mSkipButton;
	/// <summary>
	/// プレスコントローラ
	/// </summary>
	private UGuiLongPress mPressController;
	/// <summary>
	/// スキップフラグ
	/// </summary>
	private bool mIsSkip;

	private void Start() {
		this.mPressController = mSpeedButton.gameObject.GetComponent<UGuiLongPress>();
		this.mPressController.SetUGuiLongPressEventListener(0, this);
		mSkipButton.onClick.AddListener(this.OnClickSkipButton);
	}

	/// <summary>
	/// テキストのセット
	/// </summary>
	/// <param name="text">テキスト</param>
	public void SetText(string text) {
		this.mText.text = text;
	}

	/// <summary>
	/// 説明の開始
	/// </summary>
	public void StartRole(TextRoleEventListener listener) {
		// skipの初期化
		this.mIsSkip = false;
		// 文字をスクロールする
		this.StartCoroutine(this.TextRole(listener));
	}

	private IEnumerator TextRole(TextRoleEventListener listener) {
		int parentHeight = 0;
		int textAreatOffset = 0;
		int textHeight = 0;

		// 親と自身の値を取得するまで回す
		while(parentHeight == 0 || textHeight == 0) {
			yield return null;

			parentHeight = GetObjectHeight(this.transform.parent.gameObject);
			textAreatOffset = GetObjectHeight(this.mTextArea);
			textHeight = GetObjectHeight(this.mText.gameObject);
		}

		// 総移動距離を計算
		int totalLen = parentHeight + textAreatOffset + textHeight; 
		int moveLen = 0;

		// 文字をスクロールさせる
		while(moveLen < totalLen) {
			if(this.mIsSkip) {
				break;
			}
			int len = 1;
			// moveLen can pass totalLen by up to 3 when the last steps are held ones.
			if(this.mPressController.IsPointerDown()) {
				len *= 4;
			}
			RectTransform tf = this.mText.GetComponent<RectTransform>();
			Vector2 pos = tf.anchoredPosition;
			pos.y += len;
			moveLen += len;
			tf.anchoredPosition = pos;
			yield return null;
		}
		if(listener != null) {
			listener.OnTextRoleFinish();
		}
	}

	/// <summary>
	/// Skipボタンを押した時のイベント
	/// </summary>
	private void OnClickSkipButton() {
		BgmManager.PlaySound(Define.SOUND_BUTTON);
		this.mIsSkip = true;
	}

	private int GetObjectHeight(GameObject o) {
		// sizeDelta.y is truncated to int; with stretched anchors it is the difference from the
		// anchor span, not the full height.
		return (int)(o.GetComponent<RectTransform>().sizeDelta.y);
	}

	/// <summary>
	/// The long-press callbacks are empty; the coroutine only polls IsPointerDown.
	/// </summary>
	public void OnClick(int id) {
	}
	
	public void OnLongPress(int id) {
	}
}
