/*
 * Turns pointer presses on a Unity UI element into either a single click or repeating long-press
 * callbacks. A press arms a 0.4-second start delay. While the element is held, Update fires
 * OnLongPress every mIntervalAction seconds and cancels the pending click. Release reports OnClick
 * only if no long-press fired.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Unity用の長押しボタンコンポーネント
/// </summary>
public class UGuiLongPress : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
    /// <summary>
    /// 長押し連続アクションの間隔時間
    /// </summary>
    public float mIntervalAction = 0.1F;

    /// <summary>
    /// 長押し開始扱いの時間
    /// </summary>
    private static readonly float INTERVAL_FOR_LONGPRESS_START = 0.4F;

    private float nextTime = 0F;
    private bool mIsPressed = false;
    private bool mIsClick = false;
    private int mId;
    private UGuiLongPressEventListener mListener;

    public void SetUGuiLongPressEventListener(int id, UGuiLongPressEventListener listener) {
        this.mId = id;
        this.mListener = listener;
    }

    void Update() {
        // Real time ignores Time.timeScale. For example, pressed at 10.0s, the first OnLongPress
        // comes after 10.4s, then about every 0.1s.
        if (this.IsPointerDown() && this.nextTime < Time.realtimeSinceStartup) {
            // 長押し中はクリックイベントの発火を抑制
            mIsClick = false;
            if (this.mListener != null) {
                this.mListener.OnLongPress(this.mId);
            }
            // Counted from now rather than the previous target, so a slow frame delays later
            // repeats instead of bunching them.
            this.nextTime = Time.realtimeSinceStartup + this.mIntervalAction;
        }
    }

    public void OnPointerDown(PointerEventData eventData) {
        this.mIsPressed = true;
        this.mIsClick = true;
        this.nextTime = Time.realtimeSinceStartup + INTERVAL_FOR_LONGPRESS_START;
    }

    public void OnPointerUp(PointerEventData eventData) {
        this.mIsPressed = false;
        // A release before the long-press delay leaves mIsClick true, so it counts as a click.
        if (mIsClick) {
            mIsClick = false;
            if (this.mListener != null) {
                this.mListener.OnClick(this.mId);
            }
        }
    }

    public bool IsPointerDown() {
        return this.mIsPressed;
    }
}
