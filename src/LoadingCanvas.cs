/*
 * Keeps one loading canvas, the first to wake; later copies destroy their object. The two methods
 * show and hide its gear screen.
 */
using UnityEngine;

public class LoadingCanvas : MonoBehaviour
{
    public static LoadingCanvas Instance;

    [SerializeField] private GameObject gearLoadingScreen;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void EnableGearLoadingScreen()
    {
        gearLoadingScreen.SetActive(true);
    }

    public void DisableAllLoadingScreens()
    {
        gearLoadingScreen.SetActive(false);
    }
}
