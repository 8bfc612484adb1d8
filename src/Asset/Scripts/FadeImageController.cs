/*
 * Pulses an Image's alpha between 0.2 and 1 in two-second legs inside a coroutine, and leaves it
 * fully opaque when stopped. AnimationStart clears the finish flag and starts ShowFade.
 * AnimationStop or destruction sets that flag, and the loop checks it once per frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;



public class FadeImageController : MonoBehaviour
{
    private Image mImage;
    private bool mIsFinish;
    
    private static readonly float DURATION = 2f;
    private static readonly float MIN_HIGHLIGHT_ALPHA = 0.2f;
    private static readonly float MAX_HIGHLIGHT_ALPHA = 1f;
    private Color mColor;
    


    void Awake()
    {
        mImage = gameObject.GetComponent<Image>();
        // The colour is cached once, so the coroutine keeps the Image's original RGB and only
        // rewrites alpha.
        mColor = mImage.color;
    }
    
	void OnDestroy()
    {
        mIsFinish = true;
    }
    
    public void AnimationStart()
    {
        mIsFinish = false;
        StartCoroutine(ShowFade());
    }
    
    public void AnimationStop()
    {
        mIsFinish = true;
    }
    
    public bool IsStop()
    {
        return mIsFinish;
    }
    
    private IEnumerator ShowFade()
    {
        float time = 0;
        var isIncrement = false;
        while (true)
        {
            if (isIncrement){
                mColor.a = Mathf.Lerp(MIN_HIGHLIGHT_ALPHA, MAX_HIGHLIGHT_ALPHA, time/DURATION);
            } else {
                mColor.a = Mathf.Lerp(MAX_HIGHLIGHT_ALPHA, MIN_HIGHLIGHT_ALPHA, time/DURATION);
            }
            
            if (mColor.a >= MAX_HIGHLIGHT_ALPHA) {
                isIncrement = false;
                // The first pass has time 0 while fading down, so alpha starts at 1 and lands
                // here. One second later alpha is Lerp(1, 0.2, 0.5) = 0.6.
                time = 0;
            } else if (mColor.a <= MIN_HIGHLIGHT_ALPHA){
                isIncrement = true;
                time = 0;
            }
            
            mImage.color = mColor;
                        
            time += Time.deltaTime;
            
            
            // The frame's fade step has already been applied, so alpha is forced back to 1 before
            // leaving.
            if (mIsFinish){
                mColor.a = MAX_HIGHLIGHT_ALPHA;
                mImage.color = mColor;
                break;
            }
            
            yield return null;
        }
    }
}
