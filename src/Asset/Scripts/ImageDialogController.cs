/*
 * Alert dialog variant that shows a picture decoded from encoded image bytes above one or two
 * buttons, at a fixed size. It skips the base Start, ignores message and height requests, and
 * reports 732 as its minimum height.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class ImageDialogController : AlertDialogController
{
    // サイズ調整用
    public static readonly int MIN_HEIGHT = 732;
    
    [SerializeField] private Image mImage;
    [SerializeField] private Button mPositiveButton;
    [SerializeField] private Button mNegativeButton;


    
    protected override void Start()
    {
        // AlertDialogControllerのStart()は処理しない
    }
    
    protected override int GetMinHeight()
    {
        return MIN_HEIGHT;
    }

    public void SetImage(byte[] image, UnityAction clickEvent)
    {
        var _imageRect = mImage.GetComponent<RectTransform>();
        // LoadImage resizes this 0x0 texture to the decoded image. The sprite then covers the
        // whole texture with a centred pivot.
        var _texture2D = new Texture2D(0, 0);
        _texture2D.LoadImage(image);
        _texture2D.Compress(false);
        mImage.sprite = Sprite.Create(_texture2D, new Rect(0, 0, _texture2D.width, _texture2D.height), new Vector2(0.5f, 0.5f));
        // The image needs an EventTrigger. Each call adds one more PointerClick entry, so calling
        // this twice runs both actions on a click.
        var trigger = mImage.GetComponent<EventTrigger>();
        var pointerUp = new EventTrigger.Entry();
        pointerUp.eventID = EventTriggerType.PointerClick;
        pointerUp.callback.AddListener((eventData) => {
            clickEvent();
        });
        trigger.triggers.Add(pointerUp);
    }
    
    public void SetPositiveButton(string text, string soundName, UnityAction clickEvent){
        SetButton(ref mPositiveButton, text, soundName, clickEvent);
    }
    
	public void SetNegativeButton(string text, string soundName, UnityAction clickEvent)
	{
        SetButton(ref mNegativeButton, text, soundName, clickEvent);
    }
    
    public void SetSingleButton(bool isSingle)
    {
        var _negativeGameObject = mNegativeButton.gameObject;
        var _positiveRectTransform = mPositiveButton.GetComponent<RectTransform>();
        
        // Single mode hides the negative button and stretches the positive one to the full width
        // less 180 units. Two-button mode anchors the positive button's right edge at half width,
        // less 35 units, shifted 12.5 across.
        if (isSingle){
            _negativeGameObject.SetActive(false);
            _positiveRectTransform.anchoredPosition = new Vector2(0, 30);
            _positiveRectTransform.anchorMax = new Vector2(1, 0);
            _positiveRectTransform.sizeDelta = new Vector2(-180, 80);
        } else {
            _negativeGameObject.SetActive(true);
            _positiveRectTransform.anchoredPosition = new Vector2(12.5f, 30);
            _positiveRectTransform.anchorMax = new Vector2(0.5f, 0);
            _positiveRectTransform.sizeDelta = new Vector2(-35, 80);
        }
    }
    
    public override void SetMessage(string message)
    {
        // 使わない
    }
    
	public override void SetHeight(int height)
    {
        // このダイアログは固定サイズなので処理しない
    }
}
