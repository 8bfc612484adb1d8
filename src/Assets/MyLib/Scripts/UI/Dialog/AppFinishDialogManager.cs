/*
 * Asks the user to confirm quitting, then quits. When SelfAdManager is enabled, Show uses an image
 * dialog with a tappable ad banner; otherwise it uses a plain confirm dialog. In both, OK leads to
 * AppFinish and Cancel has no handler. AppFinish turns off the tweet button, deletes the tweet
 * temp directory, shows a wait dialog without buttons, and then quits.
 */
using TextManager = MyLib.TextManager;
using NativeLauncher = MyLib.NativeLauncher;
using SelfAdManager = MyLib.SelfAdManager;
using BaseMonoBehaviour = MyLib.BaseMonoBehaviour;
using UnityEngine;
using UnityEngine.Events;

public static class AppFinishDialogManager {
    public static void Show(BaseMonoBehaviour mono, GameObject parent) {
        if(SelfAdManager.IsEnable())
        {
            ImageDialogBuilder builder = new ImageDialogBuilder();
            builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_APP_FINISH));
            builder.SetImage(SelfAdManager.GetAdBanner(),
            delegate()
            {
                // Tapping the banner opens the ad URL through NativeLauncher.
                NativeLauncher.Instance.OpenWebPage(SelfAdManager.GetAdUrl());
            });
            builder.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_OK),
                delegate () {
                    AppFinish(mono, parent);
                });
            builder.SetNegativeeButton(TextManager.Get(TextManager.KEY.LABEL_CANCEL), null);
            builder.Show(parent);
        }
        else
        {
            SimpleDialogBuilder builder = new SimpleDialogBuilder();
            builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_CONFIRM));
            builder.SetMessage(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_APP_FINISH));
            builder.SetPositiveButton(TextManager.Get(TextManager.KEY.LABEL_OK),
                delegate () {
                    AppFinish(mono, parent);
                });
            builder.SetNegativeButton(TextManager.Get(TextManager.KEY.LABEL_CANCEL), null);
            builder.Show(parent);
        }
    }

    public static void AppFinish(BaseMonoBehaviour mono, GameObject parent) {
        TweetCanvasController.SetEnableTweetButton(false);
        TweetCanvasController.DeleteTmpDirectory();

        NoButtonDialogBuilder builder = new NoButtonDialogBuilder();
        builder.SetTitle(TextManager.Get(TextManager.KEY.DIALOG_TITLE_APP_FINISH));
        builder.SetMessage(TextManager.Get(TextManager.KEY.DIALOG_MESSAGE_PLEASE_WAIT));
        builder.Show(parent);

        // The quit goes through PostDeley with 0.1 after the wait dialog has been shown, not at
        // once. Application.Quit has no effect in the Unity editor.
        mono.PostDeley(
            delegate (){
                Application.Quit();
            },
            0.1f);
    }
}
