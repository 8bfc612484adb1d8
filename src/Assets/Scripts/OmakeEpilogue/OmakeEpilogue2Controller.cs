/*
 * Runs the same fade-in, hold and dim sequence as the first epilogue on two character images in
 * step, then shows the second epilogue text. When the role finishes, it restores and leaves
 * according to its static flags, with no further epilogue branch.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using MyLib;

public class OmakeEpilogue2Controller : BaseMonoBehaviour, TextRoleEventListener
{
    static readonly float MAX_HIGHLIGHT_ALPHA = 1f;
    static readonly float FINISH_HIGHLIGHT_ALPHA = 0.7f;

    public static bool sIsOnlyBack;
    public static bool sIsRestorePoint;

    [SerializeField]
    private Image mCharacterImage;

    [SerializeField]
    private Image mCharacterImageLeft;

    [SerializeField]
    protected GameObject mTextRole;

    private Color mFadeColor;

    void Start()
    {
        BgmManager.PlayBgm(Define.BGM_OMAKE_EPILOGUE);
        TweetCanvasController.SetVisibleTweetButton(TweetCanvasController.Size.INVISIBLE);

        StartCoroutine(_StartAnimation());
    }

    private IEnumerator _StartAnimation()
    {
        // Both images take this colour, so the left image gets this image's RGB as well as the
        // shared alpha.
        mFadeColor = mCharacterImage.color;

        float time = 0f;
        while(true)
        {
            // Lerp clamps t at 1, so alpha reaches 1 after one second; halfway it is 0.5.
            mFadeColor.a = Mathf.Lerp(0f, MAX_HIGHLIGHT_ALPHA, time / 1f);
            mCharacterImage.color = mFadeColor;
            mCharacterImageLeft.color = mFadeColor;
            time += Time.deltaTime;

            if(mFadeColor.a == MAX_HIGHLIGHT_ALPHA)
            {
                break;
            }

            yield return 0;
        }

        time = 0f;
        // About 0.8 seconds at full opacity.
        while(time < 0.8f)
        {
            time += Time.deltaTime;

            yield return 0;
        }

        time = 0f;
        while(true)
        {
            // Eases from 1 to 0.7 over about 0.7 seconds, e.g. 0.85 at time 0.35.
            mFadeColor.a = Mathf.Lerp(MAX_HIGHLIGHT_ALPHA, FINISH_HIGHLIGHT_ALPHA, time / 0.7f);
            mCharacterImage.color = mFadeColor;
            mCharacterImageLeft.color = mFadeColor;
            time += Time.deltaTime;

            if(mFadeColor.a == FINISH_HIGHLIGHT_ALPHA)
            {
                break;
            }

            yield return 0;
        }
        
        var textRole = mTextRole.GetComponent<TextRoleController>();
        textRole.SetText(TextManager.Get(TextManager.KEY.OMAKE_EPILOGUE2_TEXT));
        // This controller is passed as the listener whose OnTextRoleFinish handles the exit.
        textRole.StartRole(this);
    }

    public void OnTextRoleFinish()
    {
        // The restore point is taken before either transition; neither flag is cleared here.
        if(sIsRestorePoint)
        {
            LoadSceneManager.RestorePoint();
        }
        
        if(sIsOnlyBack)
        {
            FadeManager.Instance.BackLevel(2f);
        }
        else
        {
            FadeManager.Instance.LoadLevel(Define.SCENE_MENU_MAIN, 2f);
        }
    }
}
