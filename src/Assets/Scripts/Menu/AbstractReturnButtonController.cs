/*
 * Adds a return button to the menu scene. Start runs the base setup, then instantiates the button
 * prefab under the background, sets its label from TextManager and wires its click to
 * OnClickReturnButton.
 */
using MyLib;
using UnityEngine;
using UnityEngine.UI;

public abstract class AbstractReturnButtonController : AbstractMenuSceneController
{
    [SerializeField]
    protected Button mPrefabReturnButton;

    private Button mReturnButton;

    protected override void Start()
    {
        base.Start();
        SetReturnButton();
    }

    protected void SetReturnButton()
    {
        // With no prefab no button exists, and SetVisibleReturnButton then does nothing.
        if (mPrefabReturnButton == null) return;

        mReturnButton = Instantiate(mPrefabReturnButton);
        Transform buttonTransform = mReturnButton.transform;
        buttonTransform.SetParent(mBackground.transform);
        buttonTransform.localScale = mPrefabReturnButton.transform.localScale;
        buttonTransform.localPosition = mPrefabReturnButton.transform.localPosition;

        buttonTransform.FindChild("Text").gameObject.GetComponent<Text>().text = TextManager.Get(TextManager.KEY.LABEL_RETURN);

        //タッチイベント登録
        mReturnButton.onClick.AddListener(OnClickReturnButton);
    }

    protected void SetVisibleReturnButton(bool visible) {
        if (mReturnButton != null) {
            mReturnButton.gameObject.SetActive(visible);
        }
    }

    protected abstract void OnClickReturnButton();
}
