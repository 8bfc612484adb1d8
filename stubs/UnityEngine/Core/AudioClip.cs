// Stand-in for Unity's UnityEngine.AudioClip (engine stand-in): a named blank.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get { return 0f; } }
	}
}
