/*
 * Starts this machine as the Relay host. It initializes Unity Services and signs in anonymously
 * only when these are still needed, allocates room for the lobby's other players, and logs the
 * join code. It then points the NetworkManager's transport at the allocation and starts the host.
 * Any failure is caught and logged, since an async void method has no caller to receive it.
 */
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using Unity.Networking.Transport.Relay;
using Unity.Services.Authentication;
using Unity.Services.Core;
using Unity.Services.Relay;
using Unity.Services.Relay.Models;
using UnityEngine;

/// <summary>
/// Hosts the lobby's game through Relay; the other players join it through matchmaking.
/// </summary>
public class RelayConnectorModern : MonoBehaviour
{
    public static RelayConnectorModern Instance;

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

    public async void Connect()
    {
        try
        {
            if (UnityServices.State == ServicesInitializationState.Uninitialized)
            {
                await UnityServices.InitializeAsync();
            }
            if (!AuthenticationService.Instance.IsSignedIn)
            {
                await AuthenticationService.Instance.SignInAnonymouslyAsync();
            }

            // One connection for each of the lobby's other players
            Allocation allocation = await RelayService.Instance.CreateAllocationAsync(LobbyManager.Instance.maxPlayers - 1);
            string joinCode = await RelayService.Instance.GetJoinCodeAsync(allocation.AllocationId);
            Debug.Log("[Relay] Join code: " + joinCode);

            // The host passes the allocation's connection data as both its own and the host's.
            var relayServerData = new RelayServerData(
                allocation.RelayServer.IpV4,
                (ushort)allocation.RelayServer.Port,
                allocation.AllocationIdBytes,
                allocation.Key,
                allocation.ConnectionData,
                allocation.ConnectionData,
                isSecure: false
            );

            NetworkManager.Singleton.GetComponent<UnityTransport>().SetRelayServerData(relayServerData);
            // The host is started only after the transport holds the Relay data, so it listens
            // through Relay.
            NetworkManager.Singleton.StartHost();
        }
        catch (System.Exception e)
        {
            Debug.LogError("[Relay] Hosting failed: " + e.Message);
        }
    }
}
