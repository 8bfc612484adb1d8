// Stand-in for Unity's UnityEngine.AudioSource (engine stand-in): records what plays.
using UnityEngine.StandIn;

namespace UnityEngine
{
	/// <summary>
	/// Records plays and plays no sound; isPlaying stays true until Stop or Pause, whereas in Unity
	/// it turns false when a clip that does not loop ends.
	/// </summary>
	public class AudioSource : Behaviour
	{
		bool mPlaying;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public bool isPlaying { get { return mPlaying; } }

		public void Play() { mPlaying = clip != null; Runner.Record("Sound play " + (clip == null ? "(none)" : clip.name) + (loop ? " loop" : "") + " volume " + volume.ToString("0.##")); }
		public void Stop() { if (mPlaying) Runner.Record("Sound stop " + (clip == null ? "(none)" : clip.name)); mPlaying = false; }
		public void Pause() { mPlaying = false; Runner.Record("Sound pause " + (clip == null ? "(none)" : clip.name)); }
		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
		public void PlayOneShot(AudioClip clip, float volumeScale) { Runner.Record("Sound once " + (clip == null ? "(none)" : clip.name) + " volume " + (volume * volumeScale).ToString("0.##")); }
	}
}
