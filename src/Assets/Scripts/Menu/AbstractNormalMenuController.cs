/*
 * Extends the menu scene with a scene window and a vertical column of menu buttons. Start runs the
 * base setup, then builds the window from the values GetWindowInfo returns, then creates one
 * button per text key from GetMenuButtonTextTags. Each button's click passes its array index to
 * OnClickMenuButton. The talk button is shown only when an NPC name is given, and its click calls
 * OnClickTalkButton.
 */
using MyLib;
using UnityEngine;
using UnityEngine.UI;

public abstract class AbstractNormalMenuController : AbstractReturnButtonController
{
    [SerializeField]
    protected UnityEngine.GameObject mPrefabSceneWindow;
    [SerializeField]
    protected Button mPrefabMenuButton;

    private GameObject mTalkButton;

    protected override void Start()
    {
        base.Start();
        SetSceneWindow();
        SetMenuButtons();
    }

    protected abstract TextManager.KEY[] GetMenuButtonTextTags();

    protected void SetMenuButtons()
    {
        var tagArray = GetMenuButtonTextTags();
        // A null or empty tag array, or a missing background or button prefab, creates no buttons.
        if (mBackground == null || mPrefabMenuButton == null || tagArray ==null || tagArray.Length <= 0) return;

        // Each button is placed at the prefab's y plus ypos, then ypos drops by the button height
        // plus 10. With a 60-unit height the offsets run 30, -40, -110.
        var ypos = GetFirstYpos();

        for (int i = 0; i < tagArray.Length; i++)
        {
            //インスタンス生成
            var button = Instantiate(mPrefabMenuButton);
            var buttonTransform = button.transform;
            buttonTransform.SetParent(mBackground.transform);
            buttonTransform.localScale = mPrefabMenuButton.transform.localScale;
            buttonTransform.localPosition = new Vector3(mPrefabMenuButton.transform.position.x, mPrefabMenuButton.transform.position.y + ypos, mPrefabMenuButton.transform.position.z);

            var label = buttonTransform.FindChild("Text").gameObject.GetComponent<Text>();
            label.text = TextManager.Get(tagArray[i]);

            //タッチイベント登録
            var buttonIndex = i;
            // buttonIndex is a per-iteration copy, so each listener keeps its own array index.
            button.onClick.AddListener( () => OnClickMenuButton(buttonIndex));

            ypos -= (int) button.GetComponent<RectTransform>().sizeDelta.y + 10;
        }
    }

    protected abstract void OnClickMenuButton(int index);

    protected int GetFirstYpos() {
        return 30;
    }

    protected abstract void GetWindowInfo(out string npcName, out string npcImagePath, out string sceneImagePath);

    protected void SetSceneWindow()
    {
        string npcName;
        string npcImagePath;
        string sceneImagePath;
        GetWindowInfo(out npcName, out npcImagePath, out sceneImagePath);

        //インスタンス生成
        GameObject go = Instantiate(mPrefabSceneWindow);

        Transform goTransform = go.transform;
        goTransform.SetParent(mBackground.transform);
        goTransform.localScale = mPrefabSceneWindow.transform.localScale;
        goTransform.localPosition = mPrefabSceneWindow.transform.localPosition;

        GameObject npcObject = go.transform.FindChild("Npc").gameObject;
        GameObject npcNameLabel = go.transform.FindChild("NameLabel").gameObject;
        mTalkButton = go.transform.FindChild("TalkButton").gameObject;

        //背景画像をセット
        if (sceneImagePath != null && sceneImagePath.Equals(string.Empty) == false)
        {
            // Reached only with a non-empty path; otherwise the window keeps the sprite its prefab
            // already has.
            go.gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>(sceneImagePath);
        }

        //NPC画像と名前ラベルをセット
        if (npcName != null && npcName.Equals(string.Empty) == false)
        {
            // Reached only with a non-empty NPC name. The NPC image is loaded and set to its
            // native size, the name and talk labels are filled, and the talk listener is added.
            npcObject.SetActive(true);
            npcNameLabel.SetActive(true);
            mTalkButton.SetActive(true);
            Image img = npcObject.gameObject.GetComponent<Image>();
            img.sprite = Resources.Load<Sprite>(npcImagePath);
            img.SetNativeSize();

            var nameLabel = npcNameLabel.transform.FindChild("Text").gameObject.GetComponent<Text>();
            nameLabel.text = npcName;

            var talkLabel = mTalkButton.transform.FindChild("Text").gameObject.GetComponent<Text>();
            talkLabel.text = TextManager.Get(TextManager.KEY.LABEL_DO_TALK);

            mTalkButton.GetComponent<Button>().onClick.AddListener(OnClickTalkButton);
        }
        else
        {
            // Without a name all three objects are hidden and no talk listener is added here.
            npcObject.SetActive(false);
            npcNameLabel.SetActive(false);
            mTalkButton.SetActive(false);
        }
    }

    protected void SetTalkButtonHighLight(bool visible) {
        // Acts only while the talk button is active, that is, when SetSceneWindow was given an NPC
        // name. It relies on SetSceneWindow having already assigned mTalkButton.
        if (mTalkButton.activeSelf) {
            mTalkButton.GetComponent<FadeHighlightController>().SetFadeHighlight(visible);
        }
    }

    protected abstract void OnClickTalkButton();
}
