/*
 * Keeps the player's server record and car ownership. On Start it copies the stored token and
 * fetches the player record. CarAsNFTGarage fetches the owned car ids, marks the cars SpawnManager
 * holds, then raises OnRefreshUi. Both requests share one coroutine, which sends the token as a
 * bearer header and calls its handler only on success, so after a failure data stays null and
 * CarDataLoaded stays false. DownloadProfileImage hands the decoded picture to
 * SetProfileImageDelegate.
 */
using System;
using System.Collections;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Persistent singleton holding the player's data from the game's server.
/// </summary>
public class GameDataManager : MonoBehaviour
{
    public static GameDataManager instance;

    public ServerLinks Link = new ServerLinks();
    public PlayerDataHolder DataHolder = new PlayerDataHolder();
    public bool CarDataLoaded;
    public Action OnRefreshUi;
    public Action<Texture2D> SetProfileImageDelegate;

    private void Awake()
    {
        // The first instance is kept; any later one destroys its whole GameObject, other
        // components included.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        // Loads the record at once, so the profile has data when it opens.
        GetToken();
        // This must follow GetToken: the request reads access_token as soon as its coroutine
        // starts, so the order decides which token is sent.
        PlayerDataUpdate();
    }

    public void GetToken()
    {
        DataHolder.access_token = PlayerPrefs.GetString("Token");
    }

    public void PlayerDataUpdate()
    {
        StartCoroutine(Cor_ServerGet(Link.Link_PlayerData(), "Player data", SetPlayerData));
    }

    public void UpdateProfile()
    {
        PlayerDataUpdate();
    }

    public void RefreshUI()
    {
        OnRefreshUi?.Invoke();
    }

    public void CarAsNFTGarage()
    {
        StartCoroutine(Cor_ServerGet(Link.Link_OwnedCars(), "Owned cars", SetOwnedCars));
    }

    public void DownloadProfileImage(string url)
    {
        StartCoroutine(Cor_DownloadProfileImage(url));
    }

    private void SetPlayerData(string json)
    {
        DataHolder.data = JsonConvert.DeserializeObject<PlayerData>(json);
        Debug.Log("Player data loaded: " + DataHolder.data.username);
    }

    private void SetOwnedCars(string json)
    {
        int[] ownedCarIds = JsonConvert.DeserializeObject<int[]>(json);
        // Every car is checked, owned or not. Ids [1, 3] make cars 1 and 3 owned and car 2 not,
        // and an id with no matching car is ignored.
        foreach (Car car in SpawnManager.Instance.GetPlayerCars(true))
        {
            car.IsOwned = Array.IndexOf(ownedCarIds, car.carId) >= 0;
        }
        Debug.Log("Owned cars loaded: " + ownedCarIds.Length);

        // Set before RefreshUI, so a listener reacting to the refresh already sees the cars as
        // loaded.
        CarDataLoaded = true;
        RefreshUI();
    }

    IEnumerator Cor_ServerGet(string url, string what, Action<string> onLoaded)
    {
        using UnityWebRequest webRequest = UnityWebRequest.Get(url);
        webRequest.SetRequestHeader("Authorization", "Bearer " + DataHolder.access_token);
        yield return webRequest.SendWebRequest();

        // On failure the handler never runs, so whatever it would set keeps its old value.
        if (webRequest.result != UnityWebRequest.Result.Success)
        {
            Debug.LogError(what + " not loaded: " + webRequest.error);
            yield break;
        }
        onLoaded(webRequest.downloadHandler.text);
    }

    IEnumerator Cor_DownloadProfileImage(string url)
    {
        using UnityWebRequest webRequest = UnityWebRequest.Get(url);
        yield return webRequest.SendWebRequest();

        // The 2x2 size is only a starting size that LoadImage replaces. When either the request or
        // the decoding fails, the delegate is not called.
        Texture2D texture = new Texture2D(2, 2);
        if (webRequest.result != UnityWebRequest.Result.Success || !texture.LoadImage(webRequest.downloadHandler.data))
        {
            Debug.LogError("Profile image not loaded: " + url);
            yield break;
        }
        SetProfileImageDelegate?.Invoke(texture);
    }
}

[Serializable]
public class ServerLinks
{
    public string baseUrl;  // The game server's address, set in the Inspector

    public string Link_PlayerData() { return baseUrl + "/player"; }
    public string Link_OwnedCars() { return baseUrl + "/cars"; }
    public string Link_SaveProfileImage() { return baseUrl + "/profile/"; }
}

[Serializable]
public class PlayerDataHolder
{
    public string access_token;
    public PlayerData data;
}

[Serializable]
public class PlayerData
{
    public string _id;
    public string user_id;
    public string username;
    public string img_url;
    public PlayerProfileData player_profile;
}

[Serializable]
public class PlayerProfileData
{
    public XPData xp;
}

[Serializable]
public class XPData
{
    public int current_xp;
    public int next_xp_reward;
    public int previous_xp_reward;
}
