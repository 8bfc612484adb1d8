// Stand-in for Unity's UnityEngine.Animator (engine stand-in): records the state it plays.
namespace UnityEngine
{
	public class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public float speed { get; set; } = 1f;
		internal int mStateHash;

		public static int StringToHash(string name)
		{
			unchecked
			{
				int h = (int)2166136261;
				foreach (char c in name) h = (h ^ c) * 16777619;
				return h;
			}
		}
		public void Play(int stateNameHash) { mStateHash = stateNameHash; }
	}
}
