// Stand-in for the Unity engine's scene manager (the engine cannot be had here): it records the scene
// loaded, which the host's part may read; the scenes themselves are not written.
namespace UnityEngine.SceneManagement;

public enum LoadSceneMode { Single, Additive }

public static class SceneManager
{
    public static string LoadedScene { get; private set; }
    public static void LoadScene(int sceneBuildIndex) => LoadedScene = sceneBuildIndex.ToString();

    public static AsyncOperation LoadSceneAsync(string sceneName)
    {
        LoadedScene = sceneName;
        return new AsyncOperation();
    }
}
