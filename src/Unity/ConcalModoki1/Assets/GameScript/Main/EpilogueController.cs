/*
 * Plays the game-clear BGM, loads the epilogue text into the text-roll component and starts it
 * with this object as the listener, then hides the tweet button. When the roll finishes, two
 * static flags, which keep their values across scene loads, decide whether a restore point runs
 * and which scene comes next.
 */
using UnityEngine;

/**
 * エピローグコントローラ.
 */
public class EpilogueController : MyLib.BaseMonoBehaviour, TextRoleEventListener {

    /** 戻るだけかどうか. */
    public static bool sIsOnlyBack = false;

    /** リスタートポイントに戻るかどうか. */
    public static bool sIsRestorePoint = false;

    /** テキストロール. */
    [SerializeField]
    protected GameObject mTextRole;

    // 初期化
    void Start () {

        // BGM再生
        BgmManager.PlayBgm (MyLib.Define.BGM_GAME_CLEAR);

        // テキストセット
        TextRoleController trc = mTextRole.GetComponent<TextRoleController> ();
        trc.SetText (MyLib.TextManager.Get (MyLib.TextManager.KEY.EPILOGUE_TEXT));

        // ロール開始.
        trc.StartRole (this);

        // ツイートボタンを不可視にする.
        TweetCanvasController.SetVisibleTweetButton (TweetCanvasController.Size.INVISIBLE);
    }

    // テキストロール終了時に呼ばれる
    public void OnTextRoleFinish () {

        // リスタートポイント
        if (sIsRestorePoint) {
            // RestorePoint does not end the method, so one of the two fades below still runs
            // afterwards.
            MyLib.LoadSceneManager.RestorePoint ();
        }

        // ダンジョンへ
        if (sIsOnlyBack == true) {
            // When sIsOnlyBack is true it fades back to the previous level; otherwise it loads the
            // main menu scene, both with a 2f fade argument.
            FadeManager.Instance.BackLevel (2f);
        } else {
            // メインメニューへ
            FadeManager.Instance.LoadLevel (
                MyLib.Define.SCENE_MENU_MAIN, 2f);
        }
    }

}
