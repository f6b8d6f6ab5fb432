/*
 * On Start, starts a Netcode host unless this process is already a client or server. It then loads
 * the Addressable level prefab, instantiates it and spawns its NetworkObject so the session shares
 * it.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using Unity.Netcode;

public class StartMultiplayer : MonoBehaviour
{
    [SerializeField] private AssetReference multiplayerLevelPrefab;  // Assign in Inspector

    private void Start()
    {
        Debug.Log("Starting Multiplayer Mode...");

        // Start as Host unless a session is already running
        if (NetworkManager.Singleton != null && (NetworkManager.Singleton.IsClient || NetworkManager.Singleton.IsServer))
        {
            Debug.Log("Multiplayer session already running.");
        }
        else
        {
            NetworkManager.Singleton.StartHost();
        }

        // Load Multiplayer Level from Addressables
        LoadMultiplayerLevel();
    }

    private void LoadMultiplayerLevel()
    {
        Debug.Log("Loading Multiplayer Level from Addressables...");
        // The load finishes later, so Start returns before the level exists, and a failed load
        // only logs an error.
        AsyncOperationHandle<GameObject> handle = multiplayerLevelPrefab.LoadAssetAsync<GameObject>();

        handle.Completed += (AsyncOperationHandle<GameObject> handle) =>
        {
            if (handle.Status == AsyncOperationStatus.Succeeded)
            {
                GameObject level = Instantiate(handle.Result);
                // The prefab root must carry a NetworkObject, and spawning is only allowed where
                // this process is acting as the server.
                level.GetComponent<NetworkObject>().Spawn(); // Spawn over the network
                Debug.Log("Multiplayer Level Loaded Successfully.");
            }
            else
            {
                Debug.LogError("Failed to Load Multiplayer Level.");
            }
        };
    }
}
