/*
 * Counts connected clients on the server and shows the total in the lobby text on every client.
 * Once maxPlayers have connected, the server counts down and loads the race scene for the whole
 * session. JoinOrCreateLobby readies the UI and hands off to the relay connector, whose
 * connections then reach OnClientConnected through the callback subscribed while this component is
 * enabled.
 */
using System.Collections;
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class LobbyManager : NetworkBehaviour
{
    public static LobbyManager Instance;

    [Header("Settings")]
    public int maxPlayers = 4;
    public float countdownTime = 10f;

    [Header("UI")]
    public TMP_Text playersReadyText;
    public GameObject lobbyPanel;

    private NetworkVariable<int> playerCount = new NetworkVariable<int>(0);
    /// <summary>
    /// Server-side guard so only one countdown is started, even if more clients join after the
    /// limit.
    /// </summary>
    private bool countdownStarted = false;

    private void Awake()
    {
        Debug.Log("[LobbyManager] Awake called.");
        // The first instance becomes the shared Instance; any later copy destroys its whole
        // GameObject.
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void JoinOrCreateLobby()
    {
        if (lobbyPanel == null)
        {
            Debug.LogError("lobbyPanel is NULL.");
        }
        else
        {
            Debug.Log($" lobbyPanel is valid. Name: {lobbyPanel.name}, ActiveSelf: {lobbyPanel.activeSelf}");
            lobbyPanel.SetActive(true); // <--- Force it active if needed
        }

        if (playersReadyText == null)
        {
            Debug.LogError(" playersReadyText is NULL.");
        }
        else
        {
            Debug.Log($"playersReadyText is valid. Text: {playersReadyText.text}");
            playersReadyText.text = "Connecting..."; // <--- Should appear in UI
        }

        RelayConnectorModern.Instance.Connect();
    }


    private void OnEnable()
    {
        NetworkManager.OnClientConnectedCallback += OnClientConnected;
    }

    private void OnDisable()
    {
        NetworkManager.OnClientConnectedCallback -= OnClientConnected;
    }

    private void OnClientConnected(ulong clientId)
    {
        Debug.Log($"[Relay][Server] Client connected: {clientId}");

        if (IsServer)
        {
            playerCount.Value += 1;
            Debug.Log($"[Relay][Server] Player count: {playerCount.Value}/{maxPlayers}");

            UpdatePlayersReadyClientRpc(playerCount.Value);

            // With maxPlayers 4, the fourth connection starts the countdown; a fifth still updates
            // the text, but the flag stops a second countdown.
            if (playerCount.Value >= maxPlayers && !countdownStarted)
            {
                StartCoroutine(StartCountdown());
                countdownStarted = true;
            }
        }
    }

    [ClientRpc]
    private void UpdatePlayersReadyClientRpc(int count)
    {
        playersReadyText.text = $"Players Ready {count}/{maxPlayers}";
    }

    /// <summary>
    /// Runs only on the server, so only the server's text shows the countdown while clients keep
    /// the last Players Ready text. With countdownTime 10 it shows 10 down to 1, one number per
    /// second, then loads.
    /// </summary>
    private IEnumerator StartCountdown()
    {
        float timer = countdownTime;
        while (timer > 0)
        {
            playersReadyText.text = $"Game starting in {timer:F0}s";
            yield return new WaitForSeconds(1f);
            timer--;
        }

        // Loading through the network scene manager makes connected clients follow the server into
        // the race scene.
        NetworkManager.Singleton.SceneManager.LoadScene("MultiplayerRaceScene", LoadSceneMode.Single);
    }
}
