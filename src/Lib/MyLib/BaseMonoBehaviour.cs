/*
 * Adds PostDeley to MonoBehaviour, which runs an action once after a delay in seconds through a
 * coroutine on this component.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace MyLib
{
	/// <summary>
	/// MonoBehaviourをワンクッション挟んで
	/// Base系は、共通処理用に使う
	/// </summary>
	public class BaseMonoBehaviour : MonoBehaviour
	{
		/// <summary>
		/// 一定時間後の処理を予約する
		/// </summary>
		public void PostDeley(UnityAction action, float deley)
		{
			StartCoroutine (OneTimeCoroutine (action, deley));
		}

		IEnumerator OneTimeCoroutine (UnityAction action, float deley)
		{
			yield return new WaitForSeconds (deley);
			action ();
		}
	}
}
