// Stands in for the Unity engine's scene management (UnityEngine.SceneManagement).
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        /// Loads the scene at the end of the frame: every object not kept by DontDestroyOnLoad goes.
        public static void LoadScene(string sceneName) => EngineHost.RequestLoad(sceneName);
        public static void LoadScene(int sceneBuildIndex) => EngineHost.RequestLoad(EngineHost.SceneName(sceneBuildIndex));
        public static Scene GetActiveScene() => new Scene { name = EngineHost.activeScene, buildIndex = EngineHost.SceneIndex(EngineHost.activeScene) };
    }
}
