/*
 * Makes an Image breathe vertically by scaling its height back and forth between mFromPer and
 * mToPer of the height captured at start. Each one-way sweep takes mDuration seconds.
 * AnimationStart captures the height and starts the coroutine, which runs until AnimationStop or
 * OnDestroy sets mIsFinish.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ElasticityImageController : MonoBehaviour {

    [SerializeField]
    private float mFromPer = 1.0f;  //変化前のY軸の大きさの割合　0.0～1.0
    [SerializeField]
    private float mToPer = 0.9f;    //変化後のY軸の大きさの割合　0.0～1.0
    private float mDuration = 1.0f; //一方の大きさからもう一方の大きさまでの時間

    private Image mImage;
    /// <summary>
    /// Height read once in AnimationStart; each frame sets the height to this value times the
    /// current fraction.
    /// </summary>
    private float mOrgImageHeight;
    private bool mIsFinish = false;

    void OnDestroy()
    {
        mIsFinish = true;
    }

    public void AnimationStart()
    {
        mImage = gameObject.GetComponent<Image>();
        mOrgImageHeight = mImage.GetComponent<RectTransform>().sizeDelta.y;
        StartCoroutine(ShowElasticity());
    }

    public void AnimationStop()
    {
        mIsFinish = true;
    }

    private IEnumerator ShowElasticity()
    {
        float time = 0;
        bool isFromTo = true;

        while (true)
        {//アニメーション

            float per;

            //g 本体の大きさ(倍率)を割り出す
            if (isFromTo)
            {
                per = Mathf.Lerp(mFromPer, mToPer, time / mDuration);
            }
            else
            {
                per = Mathf.Lerp(mToPer, mFromPer, time / mDuration);
            }
            
            //g 方向転換＆時間をリセットする
            if (per >= Mathf.Max(mFromPer, mToPer))
            {
                isFromTo = (mToPer < mFromPer);
                time = 0;
            }
            else if (per <= Mathf.Min(mFromPer, mToPer))
            {
                isFromTo = (mFromPer < mToPer);
                time = 0;
            }

            RectTransform rt = mImage.GetComponent<RectTransform>();
            Vector2 sizeDelta = rt.sizeDelta;
            sizeDelta.y = mOrgImageHeight * per;
            rt.sizeDelta = sizeDelta;

            //g 時間加算
            time += Time.deltaTime;

            // The finish flag is checked after the size is applied, so the height stays at the
            // last computed fraction instead of being restored.
            if(mIsFinish){
                break;
            } else {
                yield return 0;
            }
        }
    }
}
