/*
 * Shows a list in a two-column virtual scroll view inside a ScrollRect: even data indices sit in
 * the left half, odd ones in the right, and each pair shares a row. Data lives in tableData, while
 * cells cloned from a hidden template cover only a padded visible rectangle. UpdateContents places
 * the cells, FillVisibleRectWithCells adds cells below them, and ReuseCells moves cells that leave
 * the rectangle to the other end as scrolling goes on. Subclasses supply heights, padding, spacing
 * and a scrollbar threshold, read once in Awake. Update fades an idle scrollbar, and the drag
 * handlers cancel a reserved click.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Data changes need a call to UpdateContents afterwards, because only UpdateContents resizes the
/// content and rebinds cells to their indices.
/// </summary>
[RequireComponent(typeof(ScrollRect))]
public abstract class TwinTableViewController<T> : ViewController, IBeginDragHandler, IDragHandler, IEndDragHandler, TableViewCellEventListener {
	[SerializeField]
	private GameObject cellBase;
	/// <summary>
	/// These values come from the subclass and are cached once in Awake, so later changes to what
	/// the overrides return are not picked up.
	/// </summary>
	private RectOffset padding;
	private float spacingHeight;
	private RectOffset visibleRectPadding;

	/// <summary>
	/// Backing data; a cell's DataIndex indexes into this list.
	/// </summary>
	private List<T> tableData = new List<T>();
	/// <summary>
	/// Live cells ordered by DataIndex, so First is the topmost and Last the lowest; reuse moves
	/// nodes between the two ends to keep this order.
	/// </summary>
	private LinkedList<TableViewCell<T>> cells = new LinkedList<TableViewCell<T>>();

	private ScrollRect cachedScrollRect;

	/// <summary>
	/// Last normalized position seen by OnScrollPosChanged, used only to tell the scroll direction.
	/// </summary>
	private Vector2 prevScrollPos;
	/// <summary>
	/// Area in content coordinates where cells must exist; y is its top edge and y - height its
	/// bottom, since positions go negative downward.
	/// </summary>
	private Rect visibleRect;

	/// <summary>
	/// スクロールバー
	/// </summary>
	[SerializeField]
	private Scrollbar mScrollBar;
	/// <summary>
	/// スクロールバーのGraphic
	/// </summary>
	private Image mScrollBarImage;
	/// <summary>
	/// スクロールバーのハンドル部分のGraphic
	/// </summary>
	private Image mScrollBarHandleImage;
	/// <summary>
	/// スクロール中かどうか
	/// </summary>
	private bool mIsScrolling = true;
	/// <summary>
	/// スクロールしていない時間
	/// </summary>
	private float mNonScrollTime;
	/// <summary>
	/// アクションしていない時間
	/// </summary>
	private float mNonActionTime;

	/// <summary>
	/// クリック予約
	/// </summary>
	private bool mIsClickReserved;
	/// <summary>
	/// クリックの予約イベント
	/// </summary>
	private UnityAction mClickReservedEvent;

	/// <summary>
	/// ドラッグ監視中
	/// </summary>
	private bool mIsDragMonitoring;
	/// <summary>
	/// ドラッグを開始した時のy座標
	/// </summary>
	private float mDragStartPosY;
	/// <summary>
	/// クリック予約キャンセルに変わるドラッグの移動量
	/// </summary>
	private static readonly float MAX_DISTANCE = 20f;

	public void AddItemData(T itemData) {
		this.tableData.Add(itemData);
	}

	/// <summary>
	/// index may run from 0 to Count; List.Insert throws ArgumentOutOfRangeException outside that
	/// range.
	/// </summary>
	public void AddItemData(T itemData, int index) {
		this.tableData.Insert(index, itemData);
	}

	/// <summary>
	/// Removes only the first equal item and does nothing if none is found.
	/// </summary>
	public void RemoveItemData(T itemData) {
		this.tableData.Remove(itemData);
	}

	/// <summary>
	/// Without the reset, existing cells stay in place until the next UpdateContents rebinds them.
	/// With it, Destroy is called on each cell, the list is emptied and the content returns to the
	/// top, so the next UpdateContents takes its first-time path and builds cells again.
	/// </summary>
	public void ClearItemData(bool isScrollPosReset) {
		this.tableData.Clear();
		if(isScrollPosReset) {
			foreach(var cell in cells) {
				cell.Destroy();
			}
			this.cells.Clear();
			Vector2 pos = CachedScrollRect.content.anchoredPosition;
			pos.y = 0;
			CachedScrollRect.content.anchoredPosition = pos;
		}
	}
	
	public T GetItemData(int index) {
		return this.tableData[index];
	}
	
	/// <summary>
	/// Returns the live list, so changes made through it affect the table directly.
	/// </summary>
	public List<T> GetItemDataList() {
		return this.tableData;
	}
	
	public int GetItemDataCount() {
		return this.tableData.Count;
	}

	public ScrollRect CachedScrollRect {
		get {
			if (this.cachedScrollRect == null) {
				this.cachedScrollRect = GetComponent<ScrollRect>();
			}
			return this.cachedScrollRect;
		}
	}

	protected abstract float CellHeightAtIndex(int index);

	protected abstract RectOffset GetScrollContentPadding();

	protected abstract RectOffset GetVisibleRectPadding();

	protected abstract float GetSpacingHeight();

	protected abstract int GetThresholdItemNumForScrollBarDisable();

	protected virtual void Awake() {
		this.padding = this.GetScrollContentPadding();
		this.spacingHeight = this.GetSpacingHeight();
		this.visibleRectPadding = this.GetVisibleRectPadding();
	}

	/// <summary>
	/// Hiding the template keeps it out of the layout. The scrollbar needs a "Sliding Area/Handle"
	/// child with an Image, or FindChild returns null and this line throws.
	/// </summary>
	protected virtual void Start() {
		this.cellBase.SetActive(false);
		this.CachedScrollRect.onValueChanged.AddListener(this.OnScrollPosChanged);
		// スクロールバー初期化
		this.mScrollBarImage = this.mScrollBar.gameObject.GetComponent<Image>();
		this.mScrollBarHandleImage = this.mScrollBar.transform.FindChild("Sliding Area").FindChild("Handle").gameObject.GetComponent<Image>();
		this.mScrollBar.onValueChanged.AddListener(this.OnScrollBarPosChanged);
	}
	
	/// <summary>
	/// スクロールバー位置の変更
	/// </summary>
	/// <param name="pos">位置</param>
	private void OnScrollBarPosChanged(float pos) {
		// Any move of the scrollbar shows it again over 0.25 seconds and flags scrolling, which
		// restarts the idle logic in Update.
		this.mScrollBarImage.CrossFadeAlpha(1.0f, 0.25f, true);
		this.mScrollBarHandleImage.CrossFadeAlpha(1.0f, 0.25f, true);
		this.mIsScrolling = true;
	}

	/// <summary>
	/// Treats a vertical velocity below 10 as stopped. mNonScrollTime and mNonActionTime hold 0
	/// while no timer runs, so the first stopped frame records Time.time and later frames compare
	/// against it.
	/// </summary>
	private void Update() {
		// 移動が停止しているとき
		if(Mathf.Abs(this.CachedScrollRect.velocity.y) < 10f) {
			// スクロールしているとき
			if(this.mIsScrolling) {
				if(this.mNonScrollTime == 0) {
					this.mNonScrollTime = Time.time;
				} else {
					float diffTime = Time.time - this.mNonScrollTime;
					// 前回スクロールしてから2秒経過したらスクロールバーを薄くする
					if(diffTime >= 2) {
						this.mScrollBarImage.CrossFadeAlpha(0f, 0.25f, true);
						this.mScrollBarHandleImage.CrossFadeAlpha(0f, 0.25f, true);
						this.mNonScrollTime = 0f;
						this.mIsScrolling = false;
					}
				}
				// スクロールしていないとき
			} else {
				// スクロールバーが見えているとき
				if(this.mScrollBarHandleImage.transform.GetComponent<CanvasRenderer>().GetAlpha() > 0) {
					if(this.mNonActionTime == 0) {
						this.mNonActionTime = Time.time;
					} else {
						float diffTime = Time.time - this.mNonActionTime;
						// 前回アクションしてから2秒経過したら使っていないスクロールバーを消す
						if(diffTime >= 2) {
							this.mScrollBarHandleImage.CrossFadeAlpha(0f, 0.25f, true);
							this.mNonActionTime = 0f;
						}
					}
				}
			}
		} else
			// 移動中か
			if(!this.mIsScrolling) {
				// スクロールバーの明度を上げる
			this.mScrollBarImage.CrossFadeAlpha(1.0f, 0.25f, true);
			if(this.mScrollBarHandleImage.transform.GetComponent<CanvasRenderer>().GetAlpha() < 1) {
				this.mScrollBarHandleImage.CrossFadeAlpha(1.0f, 0.25f, true);
			}
			this.mIsScrolling = true;
		}
	}

	/// <summary>
	/// Resizes the content and recomputes visibleRect first, since the placement below reads both,
	/// then fills down to the bottom of visibleRect.
	/// </summary>
	public void UpdateContents() {
		this.UpdateContentSize();
		this.UpdateVisibleRect();
		
		// リストの要素が閾値より多い場合はスクロールバー表示
		this.mScrollBar.gameObject.SetActive(this.tableData.Count > this.GetThresholdItemNumForScrollBarDisable());

		// First-time path: scans items from the top until one has its top or bottom edge inside
		// visibleRect, creates a single cell for it and stops; FillVisibleRectWithCells then adds
		// the cells after it.
		if(this.cells.Count < 1) {
			Vector2 topPosOdd = new Vector2(0, -padding.top); // 奇数番目
			for(int i = 0; i < this.tableData.Count; ++i) {
				float cellHeight = this.CellHeightAtIndex(i);
				Vector2 bottomPos = topPosOdd + new Vector2(0, -cellHeight);

				if((topPosOdd.y <= this.visibleRect.y &&
						topPosOdd.y >= this.visibleRect.y - this.visibleRect.height) ||
						(bottomPos.y <= this.visibleRect.y &&
						 bottomPos.y >= this.visibleRect.y - this.visibleRect.height)) {

					var cell = this.CreateCellForIndex(i);
					cell.Top = topPosOdd;
					break;
				}
				if(i != 0 && i % 2 == 0) {
					topPosOdd = bottomPos + new Vector2(0, this.spacingHeight);
				}
			}
		} else {
			// Rebind path: the first cell keeps its DataIndex and each later cell takes the next
			// index, so cells stay consecutive after inserts or removals; indices past the end
			// hide their cells.
			LinkedListNode<TableViewCell<T>> node = this.cells.First;
			this.UpdateCellForIndex(node.Value, node.Value.DataIndex);
			node = node.Next;

			while(node != null) {
				int dataIndex = node.Previous.Value.DataIndex + 1;
				this.UpdateCellForIndex(node.Value, dataIndex);

				// An even index starts a new row below the previous cell's bottom by
				// spacingHeight; an odd index shares the row of the even item before it, so it
				// takes that item's top.
				if(dataIndex % 2 == 0) {
					node.Value.Top = node.Previous.Value.Bottom + new Vector2(0, -this.spacingHeight);
				} else {
					node.Value.Top = node.Previous.Value.Top; 
				}
				
				node = node.Next;
			}
		}

		this.FillVisibleRectWithCells();
	}

	/// <summary>
	/// Counts one row per even index at that item's height, adds spacingHeight between rows and the
	/// top and bottom padding. Example: 5 items of height 96, spacing 3 and no padding give rows at
	/// 0, 2 and 4, so 3 × 96 + 2 × 3 = 294.
	/// </summary>
	private void UpdateContentSize() {
		float size = 0;

		for(int i = 0; i < this.tableData.Count; ++i) {
			if(i % 2 == 0) {
				size += this.CellHeightAtIndex(i);
				if(i > 0) {
					size += this.spacingHeight;
				}
			}
		}

		Vector2 sizeDelta = CachedScrollRect.content.sizeDelta;
		sizeDelta.y = padding.top + size + padding.bottom;
		CachedScrollRect.content.sizeDelta = sizeDelta;
	}

	private TableViewCell<T> CreateCellForIndex(int index) {
		// Scale, size and offsets are read before SetParent because reparenting keeps the world
		// position and can alter these local values; they are written back after it.
		GameObject cellObj = Instantiate(this.cellBase) as GameObject;
		cellObj.SetActive(true);

		TableViewCell<T> cell = cellObj.GetComponent<TableViewCell<T>>();
		Vector3 localScale = cell.transform.localScale;
		Vector2 sizeDelta = cell.CachedRectTransform.sizeDelta;
		Vector2 offsetMin = cell.CachedRectTransform.offsetMin;
		Vector2 offsetMax = cell.CachedRectTransform.offsetMax;
		cell.transform.SetParent(this.cellBase.transform.parent);

		// アンカーの設定
		bool isOdd = index % 2 == 0;
		var anchorMin = cell.CachedRectTransform.anchorMin;
		anchorMin.x = isOdd ? 0.0f : 0.5f;
		cell.CachedRectTransform.anchorMin = anchorMin;
		var anchorMax = cell.CachedRectTransform.anchorMax;
		anchorMax.x = isOdd ? 0.5f : 1.0f;
		cell.CachedRectTransform.anchorMax = anchorMax;
		cell.transform.localScale = localScale;
		cell.CachedRectTransform.sizeDelta = sizeDelta;
		offsetMin.x = isOdd ? 15 : 3;
		cell.CachedRectTransform.offsetMin = offsetMin;
		offsetMax.x = isOdd ? -3 : -15;
		cell.CachedRectTransform.offsetMax = offsetMax;

		// Appending keeps cells sorted, because cells are only created into an empty list or after
		// the current last cell.
		cell.SetTableViewCellEventListener(this);
		this.UpdateCellForIndex(cell, index);
		this.cells.AddLast(cell);

		return cell;
	}

	/// <summary>
	/// An index out of range, such as -1 above the first item or Count below the last, hides the
	/// cell but leaves it in the list for later reuse; an index in range gets fresh content and the
	/// height for that index.
	/// </summary>
	private void UpdateCellForIndex(TableViewCell<T> cell, int index) {
		cell.DataIndex = index;

		if(cell.DataIndex >= 0 && cell.DataIndex <= this.tableData.Count - 1) {
			cell.gameObject.SetActive(true);
			cell.UpdateContent(this.tableData[cell.DataIndex]);
			cell.Height = this.CellHeightAtIndex(cell.DataIndex);
		} else {
			cell.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Turns the scroll offset into content coordinates and widens the area by the subclass
	/// padding. Example: offset y 200, view height 600 and padding 80 above and below give y = -120
	/// and height 760, covering content from -120 down to -880, 80 units beyond each edge of the
	/// view.
	/// </summary>
	private void UpdateVisibleRect() {
		this.visibleRect.x = this.CachedScrollRect.content.anchoredPosition.x + this.visibleRectPadding.left;
		this.visibleRect.y = -this.CachedScrollRect.content.anchoredPosition.y + this.visibleRectPadding.top;
		this.visibleRect.width = this.CachedRectTransform.rect.width + this.visibleRectPadding.left + this.visibleRectPadding.right;
		this.visibleRect.height = this.CachedRectTransform.rect.height + this.visibleRectPadding.top + this.visibleRectPadding.bottom;
	}

	/// <summary>
	/// Continues from the last cell: the next index goes below it if even or beside it if odd, and
	/// cells are created until data runs out or the next top falls below visibleRect. With no cells
	/// it does nothing, so a first cell has to exist already.
	/// </summary>
	private void FillVisibleRectWithCells() {
		if(this.cells.Count < 1) {
			return;
		}

		TableViewCell<T> lastCell = this.cells.Last.Value;
		int dataIndex = lastCell.DataIndex + 1;
		Vector2 topPos;
		if(dataIndex % 2 == 0) {
			topPos = lastCell.Bottom + new Vector2(0, -this.spacingHeight);
		} else {
			topPos = lastCell.Top;
		}
		
		while(dataIndex < this.tableData.Count && topPos.y >= this.visibleRect.y - this.visibleRect.height) {
			var cell = this.CreateCellForIndex(dataIndex);
			cell.Top = topPos;
			lastCell = cell;

			dataIndex = lastCell.DataIndex + 1;
			topPos = lastCell.Bottom + new Vector2(0, -this.spacingHeight);
			if(dataIndex % 2 == 0) {
				topPos = lastCell.Bottom + new Vector2(0, -this.spacingHeight);
			} else {
				topPos = lastCell.Top;
			}
		}
	}

	/// <summary>
	/// ScrollRect reports a normalized position with 1 at the top and 0 at the bottom, so a falling
	/// y means moving toward later items (direction 1) and anything else counts as -1.
	/// </summary>
	private void OnScrollPosChanged(Vector2 scrollPos) {
		this.UpdateVisibleRect();
		this.ReuseCells(scrollPos.y < this.prevScrollPos.y ? 1 : -1);
		this.prevScrollPos = scrollPos;
	}

	private void ReuseCells(int scrollDirection) {
		if(this.cells.Count < 1) {
			return;
		}
		
		// Toward later items: while the first cell lies wholly above visibleRect, it is rebound to
		// the index after the last cell, placed as in UpdateContents, re-anchored to its new
		// column and moved to the end; FillVisibleRectWithCells then adds cells if room remains.
		if(scrollDirection > 0) {
			TableViewCell<T> firstCell = this.cells.First.Value;
			while(firstCell.Bottom.y > this.visibleRect.y) {
				TableViewCell<T> lastCell = this.cells.Last.Value;
				int dataIndex = lastCell.DataIndex + 1;
				this.UpdateCellForIndex(firstCell, dataIndex);

				if(dataIndex % 2 == 0) {
					firstCell.Top = lastCell.Bottom + new Vector2(0, -this.spacingHeight);
				} else {
					firstCell.Top = lastCell.Top;
				}
				
				// アンカーの設定
				bool isOdd = dataIndex % 2 == 0;
				var anchorMin = firstCell.CachedRectTransform.anchorMin;
				anchorMin.x = isOdd ? 0.0f : 0.5f;
				firstCell.CachedRectTransform.anchorMin = anchorMin;
				var anchorMax = firstCell.CachedRectTransform.anchorMax;
				anchorMax.x = isOdd ? 0.5f : 1.0f;
				firstCell.CachedRectTransform.anchorMax = anchorMax;

				this.cells.AddLast(firstCell);
				this.cells.RemoveFirst();
				firstCell = this.cells.First.Value;
			}
			
			FillVisibleRectWithCells();
		} else if(scrollDirection < 0) {
			TableViewCell<T> lastCell = this.cells.Last.Value;
			while(lastCell.Top.y < this.visibleRect.y - this.visibleRect.height) {
				TableViewCell<T> firstCell = this.cells.First.Value;
				int dataIndex = firstCell.DataIndex - 1;
				this.UpdateCellForIndex(lastCell, dataIndex);
				lastCell.Bottom = firstCell.Top + new Vector2(0, this.spacingHeight);

				if(dataIndex % 2 == 0) {
					lastCell.Bottom = firstCell.Bottom;
				} else {
					lastCell.Bottom = firstCell.Top + new Vector2(0, this.spacingHeight);
				}
				
				// アンカーの設定
				bool isOdd = dataIndex % 2 == 0;
				var anchorMin = lastCell.CachedRectTransform.anchorMin;
				anchorMin.x = isOdd ? 0.0f : 0.5f;
				lastCell.CachedRectTransform.anchorMin = anchorMin;
				var anchorMax = lastCell.CachedRectTransform.anchorMax;
				anchorMax.x = isOdd ? 0.5f : 1.0f;
				lastCell.CachedRectTransform.anchorMax = anchorMax;

				this.cells.AddFirst(lastCell);
				this.cells.RemoveLast();
				lastCell = this.cells.Last.Value;
			}
		}
	}
	
	/// <summary>
	/// クリックのイベントを予約する
	/// </summary>
	public void OnClickReserve(UnityAction clickEvent) {
		// クリックを予約する
		mIsClickReserved = true;
		// クリックのイベントを登録する
		mClickReservedEvent = clickEvent;
	}
	
	/// <summary>
	/// 予約されたクリックのイベントをinvokeする
	/// </summary>
	public void OnClickInquiry() {
		// ドラッグ監視中ならイベントを起こさない
		if(mIsDragMonitoring) {
			// While a drag is monitored the click is held back; OnEndDrag runs it if the drag
			// stayed short.
			return;
		}
		// クリックが予約されていたら、clickを実行
		if(mIsClickReserved && mClickReservedEvent != null) {
			mClickReservedEvent.Invoke();
		}
	}

	/// <summary>
	/// Starts monitoring and records the screen y, so OnClickInquiry holds back the reserved click
	/// during the drag.
	/// </summary>
	public void OnBeginDrag(PointerEventData eventData) {
		var pos = eventData.position;
		mIsDragMonitoring = true;
		mDragStartPosY = pos.y;
	}

	/// <summary>
	/// Only vertical movement counts. Example: a drag from y 300 to 315 moves 15 and keeps the
	/// click; reaching 321 moves 21, over MAX_DISTANCE, which drops the reservation and the
	/// monitoring, so neither OnEndDrag nor OnClickInquiry runs it.
	/// </summary>
	public void OnDrag(PointerEventData eventData) {
		var pos = eventData.position;
		float distance = Mathf.Abs(mDragStartPosY - pos.y);
		if(mIsClickReserved && distance > MAX_DISTANCE) {
			mIsDragMonitoring = false;
			mIsClickReserved = false;
		}
	}
	
	/// <summary>
	/// Ends monitoring and runs the click if the drag never went past MAX_DISTANCE.
	/// </summary>
	public void OnEndDrag(PointerEventData eventData) {
		mIsDragMonitoring = false;
		if(mIsClickReserved && mClickReservedEvent != null) {
			mClickReservedEvent.Invoke();
		}
	}
}
