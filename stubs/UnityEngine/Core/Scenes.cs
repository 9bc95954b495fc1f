// Stand-in for the engine's scene manager: scenes are builders registered by the host, loaded at the end of the frame.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        readonly string m_Name;
        internal Scene(string name, int index) { m_Name = name; buildIndex = index; }
        public string name => m_Name ?? "";
        public int buildIndex { get; }
        public bool isLoaded => m_Name != null;
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => Engine.ActiveScene;

        public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName);
        public static void LoadScene(int sceneBuildIndex)
        {
            if (sceneBuildIndex >= 0 && sceneBuildIndex < Engine.Scenes.Count) LoadScene(Engine.Scenes[sceneBuildIndex].name);
            else Debug.LogError("Cannot load scene: Invalid scene index " + sceneBuildIndex);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (!Engine.Scenes.Exists(s => s.name == sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            Engine.PendingScene = sceneName;
            // The operation reports progress 0.9 at once, while in Unity progress rises from 0 as
            // the load goes on.
            return Engine.PendingOp = new AsyncOperation { progress = 0.9f };
        }
    }
}
