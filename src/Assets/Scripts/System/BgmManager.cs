/*
 * Plays music and sound effects through two AudioSources on one persistent object, which Init
 * creates on demand. Clips are loaded from Resources by name and cached, so PreloadAudioClip only
 * fills the cache. UserData decides whether music starts, whether effects play, and at what
 * volume. sBgmName holds the current track, so repeated PlayBgm calls keep it running and
 * EnableBgm can resume it.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// BGMと効果音の再生を管理する（ユーザーデータのBGM/SEフラグと音量に従う）
/// </summary>
public static class BgmManager
{
	/// <summary>
	/// BGM用のAudioSource
	/// </summary>
	private static AudioSource sBgmSource;
	/// <summary>
	/// 効果音用のAudioSource
	/// </summary>
	private static AudioSource sSoundSource;
	/// <summary>
	/// 読み込み済みのAudioClip
	/// </summary>
	private static Dictionary<string, AudioClip> sAudioClips = new Dictionary<string, AudioClip>();
	/// <summary>
	/// 現在のBGM名
	/// </summary>
	private static string sBgmName;

	/// <summary>
	/// 再生用のオブジェクトを用意する（シーンをまたいで残す）
	/// </summary>
	private static void Init()
	{
		// Both sources sit on the same object, so a missing source means the pair is rebuilt on a
		// new object.
		if (sBgmSource == null || sSoundSource == null) {
			GameObject obj = new GameObject("BgmManager");
			Object.DontDestroyOnLoad(obj);
			sBgmSource = obj.AddComponent<AudioSource>();
			sSoundSource = obj.AddComponent<AudioSource>();
		}
	}

	/// <summary>
	/// AudioClipを取得する（未読み込みならResourcesから読み込む）
	/// </summary>
	private static AudioClip GetAudioClip(string name)
	{
		AudioClip clip;
		// A cached null from a failed load is not kept as final; the next request tries Resources
		// again.
		if (!sAudioClips.TryGetValue(name, out clip) || clip == null) {
			clip = Resources.Load<AudioClip>(name);
			sAudioClips[name] = clip;
		}
		return clip;
	}

	/// <summary>
	/// AudioClipを先に読み込んでおく
	/// </summary>
	public static void PreloadAudioClip(string name)
	{
		GetAudioClip(name);
	}

	/// <summary>
	/// BGMをループ再生する
	/// </summary>
	public static void PlayBgm(string name)
	{
		PlayBgm(name, true);
	}

	/// <summary>
	/// BGMを再生する。同じBGMを再生中ならそのまま続ける
	/// </summary>
	public static void PlayBgm(string name, bool loop)
	{
		Init();
		// The same name while playing returns early, so the track does not restart; a stopped or
		// muted track is set up again.
		if (name.Equals(sBgmName) && sBgmSource.isPlaying) {
			return;
		}
		// Name, clip and volume are stored even when BGM is off, so EnableBgm(true) can start this
		// track later.
		sBgmSource.Stop();
		sBgmName = name;
		sBgmSource.clip = GetAudioClip(name);
		sBgmSource.loop = loop;
		sBgmSource.volume = UserData.BgmVolume;
		if (UserData.EnableBgmFlg) {
			sBgmSource.Play();
		}
	}

	/// <summary>
	/// 効果音を再生する
	/// </summary>
	public static void PlaySound(string name)
	{
		if (!UserData.EnableSoundFlg) {
			return;
		}
		Init();
		sSoundSource.volume = UserData.SoundVolume;
		sSoundSource.PlayOneShot(GetAudioClip(name));
	}

	/// <summary>
	/// BGMを止める
	/// </summary>
	public static void Stop()
	{
		Init();
		sBgmSource.Stop();
		// With the name cleared, EnableBgm(true) has nothing to resume.
		sBgmName = null;
	}

	/// <summary>
	/// BGMの有効/無効を切り替える。有効にした時は今のBGMを再生し直す
	/// </summary>
	public static void EnableBgm(bool enable)
	{
		Init();
		if (enable) {
			if (sBgmName != null && !sBgmSource.isPlaying) {
				sBgmSource.volume = UserData.BgmVolume;
				sBgmSource.Play();
			}
		} else {
			sBgmSource.Stop();
		}
	}

	/// <summary>
	/// 効果音の有効/無効を切り替える
	/// </summary>
	public static void EnableSound(bool enable)
	{
		Init();
		// Enabling needs no action here because PlaySound checks UserData.EnableSoundFlg on each
		// call.
		if (!enable) {
			sSoundSource.Stop();
		}
	}

	/// <summary>
	/// ユーザーデータの音量を反映する
	/// </summary>
	public static void ApplyVolume()
	{
		Init();
		sBgmSource.volume = UserData.BgmVolume;
		sSoundSource.volume = UserData.SoundVolume;
	}
}
