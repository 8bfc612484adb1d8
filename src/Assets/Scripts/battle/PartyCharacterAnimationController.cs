/*
 * Drives a party character's battle animations by playing hashed Animator states on the image. For
 * an attack it also runs a coroutine that slides the image out and back, then tells the event
 * listener the attack has finished. Awake caches the Animator and whether the object is mirrored,
 * and the mirrored flag later flips the slide direction.
 */
using System.Collections;
using MyLib;
using UnityEngine;

public class PartyCharacterAnimationController : AbstractBattleCharacterAnimationController
{

  // アニメーションの状態名を参照用に定義
  private static readonly int HASH_STATE_IDLE = Animator.StringToHash("Idle");
  private static readonly int HASH_STATE_WALK = Animator.StringToHash("Walk");
  private static readonly int HASH_STATE_ATTACK = Animator.StringToHash("Attack");
  private static readonly int HASH_STATE_DAMAGE = Animator.StringToHash("Damage");

  private Animator mAnimator;
  private bool mIsReverse;
  private float mAttackDuration = 0.1f;

  void Awake()
  {
    mAnimator = mImage.gameObject.GetComponent<Animator>();
    var rectTransform = GetComponent<RectTransform>();
    // Only an x scale of exactly -1 counts as mirrored; any other scale, including other negative
    // values, leaves mIsReverse false.
    if (rectTransform.localScale.x == -1)
    {
      mIsReverse = true;
    }
  }

  public override void AnimationIdle()
  {
    Log.I("PartyBattleCharacterController#AnimationIdle");
    mAnimator.Play(HASH_STATE_IDLE);
  }

  public override void AnimationWalk()
  {
    Log.I("PartyBattleCharacterController#AnimationWalk");
    mAnimator.Play(HASH_STATE_WALK);
  }

  public override void AnimationAttack()
  {
    Log.I("PartyBattleCharacterController#AnimationAttack");
    mAnimator.Play(HASH_STATE_ATTACK);

    StartCoroutine(ShowAttack());
  }
  IEnumerator ShowAttack()
  {
    Log.I("EnemyCharacterAnimationController#ShowAttack");

    // The offset is -20 normally and +20 when mirrored.
    var to = -20 * (mIsReverse ? -1 : 1);

    var isFromTo = true;
    var isRound = false;
    var isFinish = false;
    var time = 0.0f;
    while (true)
    {
      float per;
      if (isFromTo)
      {
        per = Mathf.Lerp(0f, 1f, time / mAttackDuration);
      }
      else
      {
        per = Mathf.Lerp(1f, 0f, time / mAttackDuration);
      }

      // Mathf.Max(0, 1) is 1 and Mathf.Min(0, 1) below is 0, so these test the two ends of the
      // clamped Lerp. With mAttackDuration 0.1 the image reaches the offset after about 0.1 s,
      // holds for one frame because time resets to 0, and comes back over another 0.1 s. The loop
      // ends once per reaches 0 after the outward leg.
      if (per >= Mathf.Max(0, 1))
      {
        isFromTo = false;
        time = 0.0f;
        isRound = true;
      }
      else if (per <= Mathf.Min(0, 1))
      {
        isFromTo = true;
        time = 0.0f;
        if (isRound)
        {
          isFinish = true;
        }
      }

      var tf = mImage.GetComponent<RectTransform>();
      var p = tf.anchoredPosition;
      p.x = to * per;
      tf.anchoredPosition = p;

      if (isFinish)
      {
        break;
      }

      time += Time.deltaTime;
      yield return 0;
    }

    var listener = GetEventListener();
    if (listener != null)
    {
      listener.OnFinishAnimationAttack();
    }
  }

  public override void OnDamageAnimation()
  {
    Log.I("PartyBattleCharacterController#OnDamageAnimation");
    mAnimator.Play(HASH_STATE_DAMAGE);
  }
}
