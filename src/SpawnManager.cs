using UnityEngine;

/// <summary>
/// Holds the game's cars; the garage asks it for the ones the player owns.
/// </summary>
public class SpawnManager : MonoBehaviour
{
    public static SpawnManager Instance;

    [SerializeField] private Car[] cars;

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

    // Every car when includeLocked is set, else only the cars the player owns.
    public Car[] GetPlayerCars(bool includeLocked)
    {
        return includeLocked ? cars : System.Array.FindAll(cars, c => c.IsOwned);
    }
}
