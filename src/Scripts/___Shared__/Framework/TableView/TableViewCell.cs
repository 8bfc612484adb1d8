/*
 * Base cell for TableViewController. Subclasses render one data item through UpdateContent. The
 * controller places cells through Height, Top and Bottom and records in DataIndex which item each
 * cell shows. A click is not run directly: it is reserved with the listener, which then decides
 * whether to invoke it now or when a drag ends.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// テーブルビューのセル
/// </summary>
public abstract class TableViewCell<T> : ViewController {
	/// <summary>
	/// クリックを受けるリスナー
	/// </summary>
	private TableViewCellEventListener mListener;

	/// <summary>
	/// セルが表示しているデータのインデックス
	/// </summary>
	public int DataIndex { get; set; }

	/// <summary>
	/// セルの内容を更新する
	/// </summary>
	public virtual void UpdateContent(T itemData) {
	}

	/// <summary>
	/// セルがクリックされた時の処理
	/// </summary>
	protected virtual void OnClickInvoke() {
	}

	/// <summary>
	/// リスナーを設定して、セルのボタンのクリックを渡す
	/// </summary>
	public void SetTableViewCellEventListener(TableViewCellEventListener listener) {
		this.mListener = listener;
		Button button = GetComponent<Button>();
		// Clearing first keeps repeated calls from stacking duplicate OnClick handlers on the
		// button.
		button.onClick.RemoveAllListeners();
		button.onClick.AddListener(this.OnClick);
	}

	private void OnClick() {
		// クリックを予約してから、予約されたクリックを実行してもらう
		this.mListener.OnClickReserve(this.OnClickInvoke);
		this.mListener.OnClickInquiry();
	}

	/// <summary>
	/// セルを破棄する
	/// </summary>
	public void Destroy() {
		Destroy(this.gameObject);
	}

	/// <summary>
	/// セルの高さ
	/// </summary>
	public float Height {
		get {
			return CachedRectTransform.sizeDelta.y;
		}
		set {
			Vector2 sizeDelta = CachedRectTransform.sizeDelta;
			sizeDelta.y = value;
			CachedRectTransform.sizeDelta = sizeDelta;
		}
	}

	/// <summary>
	/// セルの上端の位置
	/// </summary>
	public Vector2 Top {
		get {
			Rect rect = CachedRectTransform.rect;
			// rect.y is the bottom edge relative to the pivot. For a 100-high cell with pivot 0.5,
			// rect.y is -50, so Top is anchoredPosition.y + 50 and Bottom below is
			// anchoredPosition.y - 50. Each setter inverts its getter.
			return CachedRectTransform.anchoredPosition + new Vector2(0.0f, rect.y + rect.height);
		}
		set {
			Rect rect = CachedRectTransform.rect;
			CachedRectTransform.anchoredPosition = value - new Vector2(0.0f, rect.y + rect.height);
		}
	}

	/// <summary>
	/// セルの下端の位置
	/// </summary>
	public Vector2 Bottom {
		get {
			Rect rect = CachedRectTransform.rect;
			return CachedRectTransform.anchoredPosition + new Vector2(0.0f, rect.y);
		}
		set {
			Rect rect = CachedRectTransform.rect;
			CachedRectTransform.anchoredPosition = value - new Vector2(0.0f, rect.y);
		}
	}
}
