// Stand-in for Unity's UnityEngine.AndroidJavaClass (engine stand-in).
namespace UnityEngine
{
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
