/*
 * Drives the on-screen figure of one battle unit, ally or enemy. SetBase wires up the image, the
 * HP gauge and the listener, stacks the gauge and the skill-name label above the image, and starts
 * the toast loop. Animation calls go to the animation controller found on the image, and its
 * finish callbacks are passed on to the battle listener, so SetBase must run before any animation,
 * gauge or callback use. The public ShowToast overloads only queue floating texts; a coroutine
 * releases them one at a time, and each rises and is then destroyed.
 */
using System.Collections;
using System.Text;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using MyLib;
using System.Collections.Generic;


/// 戦闘時における、敵・味方ユニット共通の情報へアクセスするためのアブストラクトクラス
public abstract class AbstractBattleBaseController : MonoBehaviour, IBattleCharacterAnimation, BattleCharacterAnimationEventListener
{
    [SerializeField]
    Button mButton;

    [SerializeField]
    Image mImage;

    [SerializeField]
    Image mGaugeFrame;

    [SerializeField]
    Text mSkillNameDummy;

    [SerializeField]
    Text mSkillName;

    [SerializeField]
    Image mSkillNameBg;

    [SerializeField]
    Text mToastBase;

    /// <summary>
    /// Taken from the image in SetBase; every Animation method below goes through it, so none of
    /// them can run before SetBase.
    /// </summary>
    private AbstractBattleCharacterAnimationController mAnimationController;

    private HpGaugeController mHpGaugeController;

    /// <summary>
    /// Receiver for the OnFinish callbacks at the end of the class; it stays null until SetBase
    /// runs.
    /// </summary>
    private BattleBaseEventListener mListener;

    /// <summary>
    /// Seconds a toast takes to rise, and also the base for the gap between toasts in
    /// ShowToastLoop.
    /// </summary>
    private float mToastDuration = 0.7f;

    protected abstract void SetImage(int imageId, Image imageBase);

    /// <summary>
    /// First-in, first-out queue: ShowToast adds at the end, and ShowToastLoop takes from index 0.
    /// </summary>
    private List<ToastInfo> mToastInfoList = new List<ToastInfo>();

    private class ToastInfo
    {
        public string text;
        public Color color;
        public int size;
    }

    public void SetBase(int imageId, BattleBaseEventListener listener, bool isActive)
    {
        mListener = listener;

        mImage.gameObject.SetActive(isActive);
        mAnimationController = mImage.GetComponent<AbstractBattleCharacterAnimationController>();
        // Hands this object to the animation controller; the OnFinish methods at the end of the
        // class pass those events on to mListener.
        mAnimationController.InitAnimation(this);
        mGaugeFrame.gameObject.SetActive(isActive);
        mHpGaugeController = mGaugeFrame.GetComponent<HpGaugeController>();

        SetImage(imageId, mImage);

        RectTransform rectTransform = mGaugeFrame.rectTransform;
        Vector2 anchoredPosition = rectTransform.anchoredPosition;
        // Places the gauge 15 units above the image height, so for an image 200 high the gauge
        // sits at y 215.
        anchoredPosition.y = mImage.rectTransform.sizeDelta.y + 15;
        rectTransform.anchoredPosition = anchoredPosition;

        float y = anchoredPosition.y;
        rectTransform = mSkillNameDummy.rectTransform;
        anchoredPosition = rectTransform.anchoredPosition;
        // The skill name label goes 22 units above the gauge, which is y 237 in the same example.
        anchoredPosition.y = y + 22;
        mSkillNameDummy.rectTransform.anchoredPosition = anchoredPosition;

        if (isActive)
        {
            // The stretch effect is optional and starts only when the unit is active and the image
            // carries that component.
            ElasticityImageController elasticityImageController = mImage.GetComponent<ElasticityImageController>();
            if (elasticityImageController != null)
            {
                elasticityImageController.AnimationStart();
            }
        }

        // Without this coroutine, ShowToast would only fill the queue and nothing would appear.
        StartCoroutine(ShowToastLoop());
    }

    private IEnumerator ShowToastLoop()
    {
        while (true)
        {
            if (mToastInfoList.Count > 0)
            {
                ToastInfo info = mToastInfoList[0];
                mToastInfoList.RemoveAt(0);
                ShowToast(info);
                // Waits 0.7 × 0.57 = 0.399 seconds, so consecutive toasts start about 0.4 seconds
                // apart and partly overlap while rising.
                yield return new WaitForSeconds(mToastDuration * 0.57f);
            }
            // Yields one frame on every pass, even when the queue is empty, so the endless loop
            // never holds up a frame.
            yield return 0;
        }
    }

    public void SetOnClickButtonListener(UnityAction listener)
    {
        RemoveOnClickButtonListener();
        mButton.onClick.AddListener(listener);
    }

    public void RemoveOnClickButtonListener()
    {
        mButton.onClick.RemoveAllListeners();
    }

    /// HPゲージを変化させる。値は0.0-1.0以内。
    public void SetHpGaugePercent(float per)
    {
        mHpGaugeController.SetPercent(per);
    }

    public void SetHpGaugeVisible(bool visible)
    {
        mHpGaugeController.SetVisible(visible);
    }

    public void ShowSkillName(string text)
    {
        // Both texts get the same string, but only the dummy's object is switched on and off, here
        // and in HideSkillName.
        mSkillNameDummy.text = text;
        mSkillName.text = text;
        mSkillNameDummy.gameObject.SetActive(true);

        StartCoroutine(HideSkillName());
    }

    private IEnumerator HideSkillName()
    {
        // Hidden after a fixed 0.5 seconds, whatever the length of the text.
        yield return new WaitForSeconds(0.5f);
        mSkillNameDummy.gameObject.SetActive(false);
    }

    public void ShowToast(string text, Color color)
    {
        // Default font size is 42.
        ShowToast(text, color, 42);
    }

    public void ShowToast(string text, Color color, int size)
    {
        ToastInfo info = new ToastInfo();
        info.text = text;
        info.color = color;
        info.size = size;

        // Only queues the toast; it appears when ShowToastLoop next reaches it.
        mToastInfoList.Add(info);
    }

    private void ShowToast(ToastInfo info)
    {
        // Clones the template text; the clone is activated, while the template itself is left as
        // it is.
        Text text = Instantiate(mToastBase);
        text.gameObject.SetActive(true);

        RectTransform tfDefault = mToastBase.GetComponent<RectTransform>();
        Vector3 defaultLocalScale = tfDefault.localScale;
        Vector2 defaultSizeDelta = tfDefault.sizeDelta;
        Vector2 defaultOffsetMin = tfDefault.offsetMin;
        Vector2 defaultOffsetMax = tfDefault.offsetMax;

        // After moving the clone to the template's parent, the scale, size and offsets are copied
        // from the template so the clone gets the same layout.
        text.transform.SetParent(mToastBase.transform.parent);

        RectTransform tf = text.GetComponent<RectTransform>();
        tf.localScale = defaultLocalScale;
        tf.sizeDelta = defaultSizeDelta;
        tf.offsetMin = defaultOffsetMin;
        tf.offsetMax = defaultOffsetMax;

        // Wraps the text in rich-text bold tags.
        text.text = new StringBuilder ().Append ("<b>").Append (info.text).Append ("</b>").ToString();
        text.color = info.color;
        text.fontSize = info.size;

        StartCoroutine(ShowToast(text));
    }

    private IEnumerator ShowToast(Text text)
    {
        text.gameObject.SetActive(true);

        float time = 0;
        while (true)
        {
            // Lerp clamps its factor, so per goes from 0 to 1 over mToastDuration; at 0.35 seconds
            // per is 0.5 and y is 15.
            float per = Mathf.Lerp(0, 1, time / mToastDuration);

            RectTransform tf = text.GetComponent<RectTransform>();
            Vector2 anchoredPosition = tf.anchoredPosition;
            // Sets y outright instead of adding to the template's y, so the toast rises from 0 to
            // 30.
            anchoredPosition.y = 30 * per;
            tf.anchoredPosition = anchoredPosition;

            time += Time.deltaTime;

            // Checked after the position update, so the last frame draws the toast at y 30 before
            // the clone is destroyed.
            if (per >= 1.0f)
            {
                break;
            }

            yield return 0;
        }

        Destroy(text.gameObject);
    }

    public void AnimationIdle()
    {
        mAnimationController.AnimationIdle();
    }

    public void AnimationWalk()
    {
        mAnimationController.AnimationWalk();
    }

    public void AnimationAttack()
    {
        mAnimationController.AnimationAttack();
    }

    public void AnimationDamage()
    {
        mAnimationController.AnimationDamage();
    }

    public void AnimationDamageFire()
    {
        mAnimationController.AnimationDamageFire();
    }

    public void AnimationDamageWater()
    {
        mAnimationController.AnimationDamageWater();
    }

    public void AnimationDamageThunder()
    {
        mAnimationController.AnimationDamageThunder();
    }

    public void AnimationDamageWind()
    {
        mAnimationController.AnimationDamageWind();
    }

    public void AnimationDamageEarth()
    {
        mAnimationController.AnimationDamageEarth();
    }

    public void AnimationDamageLight()
    {
        mAnimationController.AnimationDamageLight();
    }

    public void AnimationDamageDark()
    {
        mAnimationController.AnimationDamageDark();
    }

    public void AnimationCounter()
    {
        mAnimationController.AnimationCounter();
    }

    public void AnimationHeal()
    {
        mAnimationController.AnimationHeal();
    }

    public void AnimationHide()
    {
        mAnimationController.AnimationHide();
    }

    public void AnimationDead()
    {
        // Stops the looping stretch effect first so it does not keep running during the death
        // animation.
        ElasticityImageController elasticityImageController = mImage.GetComponent<ElasticityImageController>();
        if (elasticityImageController != null)
        {
            elasticityImageController.AnimationStop();
        }

        mAnimationController.AnimationDead();
    }

    public void OnFinishAnimationAttack()
    {
        mListener.OnFinishAnimationAttack();
    }

    public void OnFinishAnimationEffect()
    {
        mListener.OnFinishAnimationEffect();
    }

    public void OnFinishAnimationHide()
    {
        mListener.OnFinishAnimationHide();
    }

    public void OnFinishAnimationDead()
    {
        mListener.OnFinishAnimationDead();
    }
}
