/*
 * Plays the title music and starts the prologue text role as soon as the scene starts. When the
 * role finishes, the static flag decides whether to step back to the previous level or load the
 * town gate menu.
 */
using UnityEngine;
using MyLib;

public class PrologueController : BaseMonoBehaviour, TextRoleEventListener
{
    public static bool sIsOnlyBack;

    [SerializeField]
    protected GameObject mTextRole;

    void Start()
    {
        BgmManager.PlayBgm(Define.BGM_GAME_TITLE);
        var textRole = mTextRole.GetComponent<TextRoleController>();
        textRole.SetText(TextManager.Get(TextManager.KEY.PROLOGUE_TEXT));
        textRole.StartRole(this);

        TweetCanvasController.SetVisibleTweetButton(TweetCanvasController.Size.INVISIBLE);
    }

    public void OnTextRoleFinish()
    {
        if(sIsOnlyBack)
        {
            FadeManager.Instance.BackLevel(2f);
        }
        else
        {
            FadeManager.Instance.LoadLevel(Define.SCENE_MENU_TOWN_GATE, 2f);
        }
    }
}
