// Stand-in for Unity's SceneManager: scenes are built by the builders the host registers.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Runtime.QueueSceneLoad(sceneName, mode == LoadSceneMode.Additive, false);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            // Progress here rises a fixed 0.3 a frame, whatever the scene; in Unity it follows the
            // real load.
            return Runtime.QueueSceneLoad(sceneName, mode == LoadSceneMode.Additive, true);
        }
    }
}
