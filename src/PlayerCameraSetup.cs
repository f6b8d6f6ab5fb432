using Unity.Netcode;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

public class PlayerCameraSetup : NetworkBehaviour
{
    public AssetReferenceGameObject cityCameraPrefab;  // Addressable reference for City Map Camera
    public AssetReferenceGameObject desertCameraPrefab; // Addressable reference for Desert Map Camera

    private GameObject spawnedCamera;
    private string selectedMap;

    /// <summary>
    /// Only the owner loads a camera, so each player gets a single camera and AudioListener for
    /// their own car.
    /// </summary>
    public override void OnNetworkSpawn()
    {
        if (IsOwner)  // Only run this for the owning player
        {
            selectedMap = GetCurrentMap();  // Get the selected map
            LoadCameraForMap(selectedMap);  // Load the correct camera based on the map
        }
    }

    // This function retrieves the selected map from PlayerPrefs (or any global variable where the map choice is stored)
    private string GetCurrentMap()
    {
        // Unknown names fall back to the City camera in LoadCameraForMap, so any stored string
        // still yields a camera.
        return PlayerPrefs.GetString("SelectedMap", "City");  // Default to City map if no selection is found
    }

    // This function loads the correct camera prefab using Addressables
    private void LoadCameraForMap(string mapName)
    {
        AssetReferenceGameObject selectedCameraPrefab = null;

        // Determine which camera to load based on the selected map
        switch (mapName)
        {
            case "City":
                selectedCameraPrefab = cityCameraPrefab;
                break;
            case "Desert":
                selectedCameraPrefab = desertCameraPrefab;
                break;
            default:
                Debug.LogError("Invalid map name! Loading default City Camera.");
                selectedCameraPrefab = cityCameraPrefab;
                break;
        }

        // Load the selected camera prefab using Addressables
        if (selectedCameraPrefab != null)
        {
            // The instance is created with no parent and is attached to this player once loading
            // completes.
            Addressables.InstantiateAsync(selectedCameraPrefab, null).Completed += OnCameraLoaded;
        }
    }

    // Handle the completion of the Addressables loading process
    private void OnCameraLoaded(AsyncOperationHandle<GameObject> handle)
    {
        if (handle.Status == AsyncOperationStatus.Succeeded)
        {
            spawnedCamera = handle.Result;  // Store the instantiated camera object
            // The prefab must have both a Camera and an AudioListener, otherwise GetComponent
            // returns null and this call throws.
            spawnedCamera.GetComponent<Camera>().enabled = true;  // Enable the camera
            spawnedCamera.GetComponent<AudioListener>().enabled = true;  // Enable audio listener

            // Attach the camera to the player object and set its position
            spawnedCamera.transform.SetParent(transform);  // Make the camera a child of the player
            // Fixed offset in the player's local space: 5 units up and 10 units behind.
            spawnedCamera.transform.localPosition = new Vector3(0f, 5f, -10f);  // Set a fixed position relative to the player
        }
        else
        {
            Debug.LogError("Failed to load the map-specific camera!");
        }
    }
}
