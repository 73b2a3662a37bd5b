// Stand-in for the Unity engine (UnityEngine.SceneManagement.SceneManager): the host builds scenes through Engine.SceneLoader.
namespace UnityEngine.SceneManagement
{
	public class SceneManager
	{
		public static void LoadScene(string sceneName) { Engine.RequestScene(sceneName); }
		public static void LoadScene(int sceneBuildIndex) { Engine.RequestScene(sceneBuildIndex.ToString()); }
	}
}
