using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using MyLib;

/// <summary>
/// シーン遷移時のフェードイン・アウトを制御する（シーンをまたいで1つだけ存在する）
/// </summary>
public class FadeManager : SingletonMonoBehaviour<FadeManager>
{
	/// <summary>
	/// フェード中の透明度
	/// </summary>
	private float mFadeAlpha = 0;
	/// <summary>
	/// フェード中かどうか
	/// </summary>
	private bool mIsFading = false;
	/// <summary>
	/// フェード色
	/// </summary>
	private Color mFadeColor = Color.black;

	public void Awake()
	{
		// A second instance, such as one placed in a later scene, removes itself so only one
		// survives.
		if (this != Instance) {
			Destroy(this.gameObject);
			return;
		}

		DontDestroyOnLoad(this.gameObject);
	}

	public void OnGUI()
	{
		// Fade
		if (mIsFading) {
			// The tint is applied to a full-screen white texture, so the fade colour and alpha are
			// drawn as is.
			mFadeColor.a = mFadeAlpha;
			GUI.color = mFadeColor;
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), Texture2D.whiteTexture);
		}
	}

	/// <summary>
	/// 画面遷移
	/// </summary>
	/// <param name="scene">シーン名</param>
	/// <param name="interval">暗転にかかる時間(秒)</param>
	public void LoadLevel(string scene, float interval)
	{
		StartCoroutine(TransScene(() => {
			LoadSceneManager.LoadScene(scene);
		}, interval));
	}

	/// <summary>
	/// 一つ前のシーンに戻る画面遷移
	/// </summary>
	/// <param name="interval">暗転にかかる時間(秒)</param>
	public void BackLevel(float interval)
	{
		StartCoroutine(TransScene(() => {
			LoadSceneManager.BackScene();
		}, interval));
	}

	/// <summary>
	/// シーン遷移用コルーチン
	/// </summary>
	/// <param name="loadScene">シーンを移動する処理</param>
	/// <param name="interval">暗転にかかる時間(秒)</param>
	private IEnumerator TransScene(UnityAction loadScene, float interval)
	{
		// だんだん暗く
		mIsFading = true;
		float time = 0;
		// Example: an interval of 0.5 at 60 frames per second takes about 30 frames to darken, and
		// the same again to brighten.
		while (time <= interval) {
			mFadeAlpha = Mathf.Lerp(0f, 1f, time / interval);
			time += Time.deltaTime;
			yield return null;
		}

		// シーン切替
		loadScene();

		// だんだん明るく
		time = 0;
		while (time <= interval) {
			mFadeAlpha = Mathf.Lerp(1f, 0f, time / interval);
			time += Time.deltaTime;
			yield return null;
		}

		mIsFading = false;
	}
}
