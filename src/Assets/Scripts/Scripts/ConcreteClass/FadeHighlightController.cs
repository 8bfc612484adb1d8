/*
 * Pulses a highlight image while it is visible, taking its alpha from 0 up to 0.4 and back with
 * one second for each direction. SetFadeHighlight(true) restarts the pulse from transparent, and
 * false hides the image and stops the coroutine. The coroutine also ends by itself once
 * mIsHighlight turns false.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class FadeHighlightController : MonoBehaviour
{
	[SerializeField] private Image mHighlight;

    private static readonly float MAX_HIGHLIGHT_ALPHA = 0.4f;

    private bool mIsHighlight = false;
    private Coroutine mHighlightCoroutine = null;

    private Color mHighlightColor;

    void Awake()
    {
        // The color is cached once so the pulse changes only the alpha and keeps the image's RGB.
        mHighlightColor = mHighlight.color;
    }

    public void SetFadeHighlight(bool visible)
    {
        // If the highlight is already on, the running coroutine is stopped first so only one
        // coroutine drives the alpha, and the new one starts from 0.
        if (mIsHighlight && visible)
        {
            StopHighlightCoroutine();
        }

        mIsHighlight = visible;

        if (mIsHighlight)
        {
            mHighlightColor.a = 0f;
            mHighlight.color = mHighlightColor;
            mHighlight.gameObject.SetActive(true);
            mHighlightCoroutine = StartCoroutine(ShowHighlight());
        }
        else
        {
            mHighlight.gameObject.SetActive(false);
            StopHighlightCoroutine();
        }
    }

    private void StopHighlightCoroutine()
    {
        if (mHighlightCoroutine != null)
        {
            StopCoroutine(mHighlightCoroutine);
            mHighlightCoroutine = null;
        }
    }

    public bool IsVisibleHighlight()
    {
        return mIsHighlight;
    }

    private IEnumerator ShowHighlight()
    {
        float time = 0;
        float duration = 1f;

        bool isIncrement = true;

        while (true)
        {
            if (isIncrement)
            {
                mHighlightColor.a = Mathf.Lerp(0f, MAX_HIGHLIGHT_ALPHA, time / duration);
            }
            else
            {
                mHighlightColor.a = Mathf.Lerp(MAX_HIGHLIGHT_ALPHA, 0f, time / duration);
            }

            // Lerp clamps t, so after one second the alpha lands exactly on 0.4 or 0 and the
            // direction flips. On the first frame the alpha is 0, so the pulse begins by rising.
            if (mHighlightColor.a >= MAX_HIGHLIGHT_ALPHA)
            {
                isIncrement = false;
                time = 0;
            }
            else if (mHighlightColor.a <= 0f)
            {
                isIncrement = true;
                time = 0;
            }

            mHighlight.color = mHighlightColor;

            time += Time.deltaTime;

            // Checked after the color is applied, so a coroutine that was not stopped sets one
            // more frame and then ends.
            if (!mIsHighlight)
            {
                break;
            }
            else
            {
                yield return 0;
            }
        }
    }
}
