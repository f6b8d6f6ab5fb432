/*
 * Loads the Multiplayer scene asynchronously, replacing the current one, when LoadNextScene runs.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class StartMPScene : MonoBehaviour
{
    public void LoadNextScene()
    {
        SceneManager.LoadSceneAsync("Multiplayer");
    }
}
