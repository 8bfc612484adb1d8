/*
 * One enchant row in the change dialog: it shows the enchant name, its value and an optional bold
 * max value, and forwards clicks on its two reroll buttons to a listener together with the row's
 * tag. Disabling is one-way: SetDisableRerollButtons only turns buttons off, and
 * SetEnablePointButton never re-enables a point button that gold has disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnchantChangeDialogItemController : MonoBehaviour
{
    [SerializeField]
    private Text mKind;
    [SerializeField]
    private Text mPoint;
    [SerializeField]
    private Text mPointMaxLabel;
    [SerializeField]
    private Text mPointMax;
    [SerializeField]
    private Button mKindButton;
    [SerializeField]
    private Button mPointButton;

    /// <summary>
    /// Remembers that the point button was disabled for lack of gold so SetEnablePointButton does
    /// not switch it back on.
    /// </summary>
    private bool mIsDisablePointButton = false;

    private int mTag;
    private EnchantChangeDialogItemClickListener mListener;

    /// <summary>
    /// Sets the bold max caption and both button labels; each button's text is read from its child
    /// object named "Text".
    /// </summary>
    void Start()
    {
        mPointMaxLabel.text = "<b>" + MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_MAX) + "</b>";

        mKindButton.onClick.AddListener(OnClickKindButton);
        mKindButton.transform.FindChild("Text").gameObject.GetComponent<Text>().text = MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_REROLLE);

        mPointButton.onClick.AddListener(OnClickPointButton);
        mPointButton.transform.FindChild("Text").gameObject.GetComponent<Text>().text = MyLib.TextManager.Get(MyLib.TextManager.KEY.LABEL_ONLY_POINT);
    }

    public void SetEventListener(int tag, EnchantChangeDialogItemClickListener listener)
    {
        mTag = tag;
        mListener = listener;
    }


    public void SetKind(string text)
    {
        mKind.text = text;
    }

    public void SetPoint(string text)
    {
        mPoint.text = text;
    }

    public void SetPointMax(string text)
    {
        // Null or empty text hides both the max caption and its value, which is how empty slots
        // appear.
        if (string.IsNullOrEmpty(text))
        {
            mPointMaxLabel.gameObject.SetActive(false);
            mPointMax.gameObject.SetActive(false);
        }
        else
        {
            mPointMaxLabel.gameObject.SetActive(true);
            mPointMax.gameObject.SetActive(true);

            mPointMax.text = "<b>" + text + "</b>";
        }
    }

    public void SetDisableRerollButtons(bool kind, bool point)
    {
        mIsDisablePointButton = point;

        // A false flag leaves the button's current state as it is instead of enabling it.
        if (kind)
        {
            mKindButton.interactable = false;
        }
        if (point)
        {
            mPointButton.interactable = false;
        }
    }

    public void SetEnablePointButton(bool enable)
    {
        if (!mIsDisablePointButton)
        {//もともと無効にされていない場合
            mPointButton.interactable = enable;
        }
    }

    /// <summary>
    /// Reports this row's tag, so SetEventListener must have been called before the first click.
    /// </summary>
    private void OnClickKindButton()
    {
        mListener.OnClickKindButton(mTag);
    }

    private void OnClickPointButton()
    {
        mListener.OnClickPointButton(mTag);
    }
}
