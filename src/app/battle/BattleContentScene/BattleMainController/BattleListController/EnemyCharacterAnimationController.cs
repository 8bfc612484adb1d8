/*
 * Plays an enemy's attack as a short lunge. A coroutine slides the image right by up to 20 units
 * and back, then tells the event listener that the attack has finished. The idle, walk and damage
 * animations do nothing.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 敵キャラクターのアニメーションコントローラー.
/// </summary>
public class EnemyCharacterAnimationController : AbstractBattleCharacterAnimationController
{
	private bool mIsFinishAttackAnimation;
	
	/// <summary>
	/// Seconds for each half of the lunge: one for the move out and one for the move back.
	/// </summary>
	private float mAttackDuration = 0.1f;

	/// <summary>
	/// 攻撃アニメーション
	/// </summary>
	public override void AnimationAttack()
	{
		MyLib.Log.I("EnemyCharacterAnimationController#AnimationAttack");
		StartCoroutine(ShowAttack());
	}

	/// <summary>
	/// 攻撃アニメーション
	/// </summary>
	private IEnumerator ShowAttack()
	{

		MyLib.Log.I("EnemyCharacterAnimationController#ShowAttack");

		bool isFromTo = true;
		bool isRound = false;
		bool isFinish = false;
		
		float time = 0f;
		
		// On the first frame per is 0, which only resets time. isRound becomes true at the peak,
		// and the next return to 0 sets isFinish, so the loop runs exactly one out-and-back.
		while(true) {
			float per;
			
			if(isFromTo){
				per = Mathf.Lerp(0f, 1f, time / mAttackDuration);
			}else{
				per = Mathf.Lerp(1f, 0f, time / mAttackDuration);
			}
			
			// まずは最大値chk
			if(per >= Mathf.Max(0f, 1f)){
				isFromTo = false;
				time = 0f;
				isRound = true;
			}else if(per <= Mathf.Min(0f, 1f)){
				isFromTo = true;
				time = 0f;
				if(isRound){
					isFinish = true;
				}
			}
			
			RectTransform tf = mImage.GetComponent<RectTransform>();

            var anchoredPosition = tf.anchoredPosition;
            anchoredPosition.x = 20 * per;

            tf.anchoredPosition = anchoredPosition;

			if(isFinish){
				break;
			}
			
			// Time advances only after the position is written, so the peak frame sits at x = 20
			// and the final frame at x = 0.
			time += Time.deltaTime;

			yield return 0;
		}
		
		// When no listener is set, the coroutine ends without any notification.
		BattleCharacterAnimationEventListener listener = GetEventListener();

		if (listener != null)
		{
			listener.OnFinishAnimationAttack();
		}
		
	}

	public override void AnimationIdle()
	{
		
	}
	
	public override void AnimationWalk()
	{
		
	}

	public override void OnDamageAnimation()
	{
		
	}
}
