/*
 * Drives a battle character's visuals. Damage, counter and heal effects play as Animator states on
 * a separate effect image. Hide and death are coroutines that shrink the character image frame by
 * frame and then notify the listener given to InitAnimation. Each damage variant also calls the
 * OnDamageAnimation hook, which subclasses implement along with attack, idle and walk.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using MyLib;

public abstract class AbstractBattleCharacterAnimationController : MonoBehaviour, IBattleCharacterAnimation
{
    [SerializeField]
    protected Image mImage;

    [SerializeField]
    protected Image mEffectImage;

    /// <summary>
    /// Taken from the effect image in InitAnimation, or fetched on the first play if it is still
    /// null.
    /// </summary>
    private Animator mEffectAnimator;

    /// <summary>
    /// State hashes are computed once. Play needs states with these exact names in the effect
    /// image's Animator controller.
    /// </summary>
    private static readonly int HASH_STATE_DAMAGE = Animator.StringToHash("Damage");

    private static readonly int HASH_STATE_DAMAGE_FIRE = Animator.StringToHash("DamageFire");

    private static readonly int HASH_STATE_DAMAGE_WATER = Animator.StringToHash("DamageWater");

    private static readonly int HASH_STATE_DAMAGE_THUNDER = Animator.StringToHash("DamageThunder");

    private static readonly int HASH_STATE_DAMAGE_WIND = Animator.StringToHash("DamageWind");

    private static readonly int HASH_STATE_DAMAGE_EARTH = Animator.StringToHash("DamageEarth");

    private static readonly int HASH_STATE_DAMAGE_LIGHT = Animator.StringToHash("DamageLight");

    private static readonly int HASH_STATE_DAMAGE_DARK = Animator.StringToHash("DamageDark");

    private static readonly int HASH_STATE_COUNTER = Animator.StringToHash("Counter");

    private static readonly int HASH_STATE_HEAL = Animator.StringToHash("Heal");

    private BattleCharacterAnimationEventListener mEventListener;

    /// <summary>
    /// Time in seconds that both the hide and the death shrink take.
    /// </summary>
    private float mDeadDuration = 0.2f;

    public void InitAnimation(BattleCharacterAnimationEventListener listener)
    {
        mEventListener = listener;
        // Caches the effect animator so each play avoids a component lookup.
        mEffectAnimator = mEffectImage.gameObject.GetComponent<Animator>();
    }

    protected BattleCharacterAnimationEventListener GetEventListener()
    {
        return mEventListener;
    }

    public void AnimationDamage()
    {
        Log.I("AbstractBattleCharacterAnimationController#AnimationDamage");
        PlayAnimation(HASH_STATE_DAMAGE);
        // The hook runs right after the effect state starts, in the same frame.
        OnDamageAnimation();
    }
    public void AnimationDamageFire()
    {
        Log.I("AbstractBattleCharacterAnimationController#AnimationDamageFire");
        PlayAnimation(HASH_STATE_DAMAGE_FIRE);
        OnDamageAnimation();
    }

    public void AnimationDamageWater()
    {
        Log.I("AbstractBattleCharacterAnimationController#AnimationDamageWater");
        PlayAnimation(HASH_STATE_DAMAGE_WATER);
        OnDamageAnimation();

    }

    public void AnimationDamageThunder()
    {
        Log.I("AbstractBattleCharacterAnimationController#AnimationDamageThunder");
        PlayAnimation(HASH_STATE_DAMAGE_THUNDER);
        OnDamageAnimation();
    }

    public void AnimationDamageWind()
    {
        Log.I("AbstractBattleCharacterAnimationController#AnimationDamageWind");
        PlayAnimation(HASH_STATE_DAMAGE_WIND);
        OnDamageAnimation();
    }

    public void AnimationDamageEarth()
    {
        Log.I("AbstractBattleCharacterAnimationController#AnimationDamageEarth");
        PlayAnimation(HASH_STATE_DAMAGE_EARTH);
        OnDamageAnimation();
    }
    public void AnimationDamageLight()
    {
        Log.I("AbstractBattleCharacterAnimationController#AnimationDamageLight");
        PlayAnimation(HASH_STATE_DAMAGE_LIGHT);
        OnDamageAnimation();
    }

    public void AnimationDamageDark()
    {
        Log.I("AbstractBattleCharacterAnimationController#AnimationDamageDark");
        PlayAnimation(HASH_STATE_DAMAGE_DARK);
        OnDamageAnimation();
    }

    public void AnimationCounter()
    {
        Log.I("AbstractBattleCharacterAnimationController#AnimationCounter");
        // Counter and heal play only the effect state and do not call OnDamageAnimation.
        PlayAnimation(HASH_STATE_COUNTER);
    }

    public void AnimationHeal()
    {
        Log.I("AbstractBattleCharacterAnimationController#AnimationHeal");
        PlayAnimation(HASH_STATE_HEAL);
    }

    private void PlayAnimation(int hashCode)
    {
        // Only on this lazy path is the animator speed set to 1; an animator found in
        // InitAnimation keeps its own speed.
        if (mEffectAnimator == null)
        {
            mEffectAnimator = mEffectImage.gameObject.GetComponent<Animator>();
            mEffectAnimator.speed = 1;
        }
        mEffectAnimator.Play(hashCode);
    }

    public abstract void AnimationAttack();

    public abstract void AnimationIdle();

    public abstract void AnimationWalk();

    public void AnimationHide()
    {
        Log.I("AbstractBattleCharacterAnimationController#AnimationHide");
        // Runs as a coroutine on this MonoBehaviour, so it stops if the object is disabled or
        // destroyed.
        StartCoroutine(ShowHide());
    }
    private IEnumerator ShowHide()
    {
        Log.I("AbstractBattleCharacterAnimationController#ShowHide mDuration=" + mDeadDuration);
        // The width is read once, so each frame scales from the starting size and not from the
        // already shrunken one.
        float fromWidth = mImage.GetComponent<RectTransform>().sizeDelta.x;
        float time = 0;
        Color imageColor = mImage.color;
        while (true)
        {
            // Mathf.Lerp clamps its fraction, so per falls from 1 to 0 once time reaches
            // mDeadDuration. With 0.05 s frames over 0.2 s, per runs about 1, 0.75, 0.5, 0.25, 0.
            float per = Mathf.Lerp(1f, 0.0f, time / mDeadDuration);
            imageColor.a = Mathf.Lerp(0f, 1f, time / mDeadDuration);
            RectTransform tf = mImage.GetComponent<RectTransform>();
            Vector2 sizeDelta = tf.sizeDelta;
            sizeDelta.x = fromWidth * per;
            tf.sizeDelta = sizeDelta;

            mImage.color = imageColor;
            time += Time.deltaTime;
            // The check comes after the size is applied, so the last frame shows zero width before
            // the loop ends.
            if (per <= 0)
            {
                break;
            }

            // Waits one frame between steps.
            yield return 0;
        }

        // The listener is told only after the shrink finishes; with no listener the coroutine
        // simply ends.
        BattleCharacterAnimationEventListener listener = GetEventListener();
        if (listener != null)
        {
            listener.OnFinishAnimationHide();
        }
    }

    public void AnimationDead()
    {
        Log.I("AbstractBattleCharacterAnimationController#AnimationDead");
        StartCoroutine(ShowDead());
    }
    private IEnumerator ShowDead()
    {
        Log.I("AbstractBattleCharacterAnimationController#ShowDead mDeadDuration=" + mDeadDuration);
        // Same steps as ShowHide, but the height collapses instead of the width, and
        // OnFinishAnimationDead is reported.
        float fromHeight = mImage.GetComponent<RectTransform>().sizeDelta.y;
        float time = 0;
        Color imageColor = mImage.color;
        while (true)
        {
            float per = Mathf.Lerp(1f, 0.0f, time / mDeadDuration);
            imageColor.a = Mathf.Lerp(0f, 1f, time / mDeadDuration);
            RectTransform tf = mImage.GetComponent<RectTransform>();
            Vector2 sizeDelta = tf.sizeDelta;
            sizeDelta.y = fromHeight * per;
            tf.sizeDelta = sizeDelta;

            mImage.color = imageColor;
            time += Time.deltaTime;
            if (per <= 0)
            {
                break;
            }

            yield return 0;
        }

        BattleCharacterAnimationEventListener listener = GetEventListener();
        if (listener != null)
        {
            listener.OnFinishAnimationDead();
        }
    }

    /// <summary>
    /// Called after each plain or elemental damage effect starts.
    /// </summary>
    public abstract void OnDamageAnimation();
}
