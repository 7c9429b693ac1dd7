// Stand-in for the Unity engine (UnityEngine.SceneManagement.SceneManager): scene loads are queued and run by EngineLoop at the start of the next frame.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static int sceneCountInBuildSettings { get { return EngineLoop.SceneCountInBuild; } }

        public static Scene GetActiveScene() { return new Scene(EngineLoop.CurrentActiveScene); }

        public static Scene GetSceneByBuildIndex(int buildIndex) { return new Scene(buildIndex); }

        public static Scene GetSceneByName(string name) { return new Scene(EngineLoop.SceneIndexByName(name)); }

        public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { EngineLoop.RequestLoad(sceneBuildIndex, mode); }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

        public static void LoadScene(string sceneName, LoadSceneMode mode) { EngineLoop.RequestLoad(IndexOf(sceneName), mode); }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single); }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) { return EngineLoop.RequestLoad(sceneBuildIndex, mode); }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return EngineLoop.RequestLoad(IndexOf(sceneName), mode); }

        static int IndexOf(string sceneName)
        {
            int i = EngineLoop.SceneIndexByName(sceneName);
            if (i < 0) Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
            return i;
        }
    }
}
