/*
 * Flashes the whole screen in a colour by drawing a full-screen white texture tinted with it from
 * OnGUI while a blink runs. One instance, found through Instance and kept across scene loads, runs
 * the Blink coroutine that StartAnimation launches. The coroutine and OnGUI share isBlink, mColor
 * and mAlpha.
 */
using UnityEngine;
using System.Collections;


namespace MyLib {
	/// <summary>
	/// 凄く簡易的な画面点滅マネージャ
	/// </summary>
	public class BlinkManager : MonoBehaviour {
	
	
		private static readonly float BLINK_INTERVAL = 0.1f;
		private static readonly float DEFAULT_DURATION_SEC = 0.6f;


		private static BlinkManager instance;
		public static BlinkManager Instance {
			get { 
				if (instance == null) {
					// The first access searches the scene, and a failed search logs an error and
					// returns null.
					instance = (BlinkManager)FindObjectOfType (typeof(BlinkManager));
				
					if (instance == null) {
						Debug.LogError (typeof(BlinkManager) + "is nothing"); 
					}
				}
				return instance;
			}
		}	
	
	
	
		// --------------------

		private bool isBlink;
		private float mAlpha;
		private Color mColor;
		

		// --------------------
	
		public void Awake () {
			// Extra copies destroy their GameObject, leaving the found instance as the only one
			// kept.
			if (this != Instance) {
				Destroy (this.gameObject);
				return;
			} 
		
			DontDestroyOnLoad (this.gameObject);
		}
		
		
		public void OnGUI () {
			if (isBlink) {
				mColor.a = mAlpha;
				GUI.color = mColor;
				GUI.DrawTexture(new Rect(0.0f, 0.0f, Screen.width, Screen.height), Texture2D.whiteTexture);
			}
		}

		
		// --------------------
		

		/// <summary>
		/// 画面を光らせる
		/// </summary>
		public static void StartAnimation(Color color){
			StartAnimation(color, DEFAULT_DURATION_SEC);
		}
		public static void StartAnimation(Color color, float duration){
			Instance._StartAnimation (color, duration);
		}
		void _StartAnimation(Color color, float duration){
			StartCoroutine (Blink (color, duration));
		}
		

	
		IEnumerator Blink(Color color, float duration) {

			isBlink = true;
			mColor = color;

			float time = 0f;
			while (time <= duration) {
				// Alpha switches between 0 and 0.5 every 0.1 s, so the default 0.6 s gives a few
				// flashes before the overlay hides.
				mAlpha = mAlpha == 0f ? 0.5f : 0f;

				time += BLINK_INTERVAL;
				yield return new WaitForSeconds(BLINK_INTERVAL);
			}

			isBlink = false;
	
		}

	}
}
