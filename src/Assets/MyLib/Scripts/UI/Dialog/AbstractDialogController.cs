/*
 * Darkens the area behind a dialog. Awake makes the attached Image transparent black, SetBase
 * stores the dialog root and starts FadeIn, and Dismiss stops the fade and destroys that root.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class AbstractDialogController : ViewController {
	private static readonly float MAX_HIGHLIGHT_ALPHA = 0.35f;

	protected GameObject mBase;
	private Color mFadeColor;
	private Image mFade;
	private bool mIsFinish;
	
	void Awake()
	{
		mFadeColor = Color.black;
		mFadeColor.a = 0.0f;
		mFade = gameObject.GetComponent<Image>();
		mFade.color = mFadeColor;
	}

    IEnumerator FadeIn()
	{
		RectTransform rt = gameObject.GetComponent<RectTransform>();
		Vector2 delta = rt.sizeDelta;
		delta.x = 1000;
		delta.y = 1000;
		rt.sizeDelta = delta;
		
		float time = 0.0f;
		while (true)
		{
			// Mathf.Lerp clamps its factor, so alpha lands exactly on 0.35 after half a second and
			// the equality check ends the loop.
			mFadeColor.a = Mathf.Lerp(0.0f, MAX_HIGHLIGHT_ALPHA, time/0.5f);
			mFade.color = mFadeColor;
			time += Time.deltaTime;
			
			if (mFadeColor.a == MAX_HIGHLIGHT_ALPHA || mIsFinish) {
				yield break;
			}
				
			yield return 0;
		}
	}

	public void SetBase (GameObject baseObj)
	{
		mBase = baseObj;
		StartCoroutine(FadeIn());
	}
	
	public virtual void Dismiss()
	{
		mIsFinish = true;
		Destroy(mBase);
	}
}
