// Stand-in for the Unity engine (not rebuilt): SceneManager (loads run the builders registered with Host).
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { Host.RequestLoad(sceneName, mode, null); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var op = new AsyncOperation();
            return Host.RequestLoad(sceneName, mode, op) ? op : null;
        }
        public static bool UnloadScene(string sceneName) { return Host.UnloadScene(sceneName); }
    }
}
