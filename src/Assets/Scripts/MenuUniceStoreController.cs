/*
 * Runs the store's top menu, which sends each button to a buy, sell, rare-exchange or gacha scene.
 * It also offers an NPC talk list whose choices open matching message dialogs. The header, the
 * button labels and the NPC window come from the overridden hooks of the normal-menu base class.
 */
using UnityEngine;
using System;
using System.Text;
using MyLib;

public class MenuUniceStoreController : AbstractNormalMenuController, ListDialogEventListener
{

    public MenuUniceStoreController()
    {
    }

    protected override void Start()
    {
        Log.I("MenuUniceStoreController#Start");
        base.Start();
        var urlString = new StringBuilder();
        urlString.Append(TextManager.Get(TextManager.KEY.TOWN_NAME));
        urlString.Append(Define.ENTER);
        urlString.Append(TextManager.Get(TextManager.KEY.MENU_UNICE_STORE));
        SetHeaderNaviLabel(urlString.ToString());
    }

    /// <summary>
    /// The order of these keys sets the button index that OnClickMenuButton switches on, so the two
    /// must change together.
    /// </summary>
    protected override TextManager.KEY[] GetMenuButtonTextTags()
    {
        var menuButtonTextTags = new TextManager.KEY[] { TextManager.KEY.MENU_BUY_ITEM, TextManager.KEY.MENU_SELL_ITEM, TextManager.KEY.MENU_EXCHANGE_RARE_ITEM, TextManager.KEY.MENU_ITEM_GACHA };
        return menuButtonTextTags;
    }

    protected override void OnClickMenuButton(Int32 index)
    {
        Log.I("MenuUniceStoreController#OnClickMenuButton index=" + index);
        BgmManager.PlaySound(Define.SOUND_BUTTON);
        // Indexes 0 to 3 match the four buttons, and any other index does nothing.
        switch (index)
        {
            case 0:
                LoadSceneManager.LoadScene(Define.SCENE_MENU_UNICE_STORE_BUY_ITEM);
                break;
            case 1:
                LoadSceneManager.LoadScene(Define.SCENE_MENU_UNICE_STORE_SELL_ITEM);
                break;
            case 2:
                LoadSceneManager.LoadScene(Define.SCENE_MENU_UNICE_STORE_BUY_RARE_ITEM);
                break;
            case 3:
                // Only the gacha entry restores the saved point and then records a new one before
                // the scene loads.
                LoadSceneManager.RestorePoint();
                LoadSceneManager.SavePoint();
                LoadSceneManager.LoadScene(Define.SCENE_MENU_UNICE_STORE_ITEM_GACHA);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Return plays the cancel sound and goes back to the previous scene.
    /// </summary>
    protected override void OnClickReturnButton()
    {
        Log.I("MenuUniceStoreController#OnClickReturnButton");
        BgmManager.PlaySound(Define.SOUND_CANCEL);
        LoadSceneManager.BackScene();
    }

    protected override void OnClickTalkButton()
    {
        Log.I("MenuUniceStoreController#OnClickTalkButton");
        BgmManager.PlaySound(Define.SOUND_BUTTON);
        var listDialogBuilder = new ListDialogBuilder();
        listDialogBuilder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_TALK_TO_NPC));
        // The six list entries are parallel to the six message keys in
        // OnClickListDialogItemButton, so the position of an entry picks its message.
        listDialogBuilder.SetListItemArray(new String[] { TextManager.Get(TextManager.KEY.DIALOG_LISTITEM_UNICE_STORE_1), TextManager.Get(TextManager.KEY.DIALOG_LISTITEM_UNICE_STORE_2), TextManager.Get(TextManager.KEY.DIALOG_LISTITEM_UNICE_STORE_3), TextManager.Get(TextManager.KEY.DIALOG_LISTITEM_UNICE_STORE_4), TextManager.Get(TextManager.KEY.DIALOG_LISTITEM_UNICE_STORE_5), TextManager.Get(TextManager.KEY.DIALOG_LISTITEM_UNICE_STORE_6) });
        listDialogBuilder.SetListDialogEventListener(this);
        listDialogBuilder.SetCancelButton(TextManager.Get(TextManager.KEY.LABEL_CLOSE), true);
        listDialogBuilder.Show(mBackground);
    }

    public void OnClickListDialogItemButton(Int32 tag, Int32 index)
    {
        Log.I("MenuUniceStoreController#OnClickListDialogItemButton index=" + index);
        // index goes straight into this array, so a value outside 0 to 5 would throw.
        var keys = new TextManager.KEY[] { TextManager.KEY.DIALOG_MESSAGE_UNICE_STORE_1, TextManager.KEY.DIALOG_MESSAGE_UNICE_STORE_2, TextManager.KEY.DIALOG_MESSAGE_UNICE_STORE_3, TextManager.KEY.DIALOG_MESSAGE_UNICE_STORE_4, TextManager.KEY.DIALOG_MESSAGE_UNICE_STORE_5, TextManager.KEY.DIALOG_MESSAGE_UNICE_STORE_6 };
        var alertDialogBuilder = new SimpleDialogBuilder();
        // The message dialog is made taller (720) to fit the longer talk texts.
        alertDialogBuilder.SetHeight(720);
        alertDialogBuilder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_TALKINK_IN_THE_UNICE_STORE));
        alertDialogBuilder.SetMessage(TextManager.Get(keys[index]));
        alertDialogBuilder.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_OK), null);
        alertDialogBuilder.SetSingleButton(true);
        alertDialogBuilder.Show(mBackground);
    }

    /// <summary>
    /// Supplies the NPC name from the text table plus fixed image paths for the NPC and scene
    /// windows.
    /// </summary>
    protected override void GetWindowInfo(out String npcName, out String npcImagePath, out String sceneImagePath)
    {
        npcName = TextManager.Get(TextManager.KEY.NPC_MENU_UNICE_STORE);
        npcImagePath = "Images/npc_menu_unice_store";
        sceneImagePath = "Images/scenewindow_menu_unice_store";
    }

    /// <summary>
    /// Closing the talk list needs no action beyond logging.
    /// </summary>
    public void OnClickListDialogReturnButton(Int32 tag)
    {
        Log.I("MenuUniceStoreController#OnClickListDialogReturnButton");
    }
}
