// Stand-in for Unity's UnityEngine.SceneManagement.SceneManager (engine stand-in): DESIGN rule 1.
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
	public class SceneManager
	{
		public static void LoadScene(string sceneName) { Engine.RequestScene(sceneName); }
	}
}
