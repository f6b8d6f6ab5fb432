/*
 * Signs the player into Unity Gaming Services when the component starts. On request, it queues a
 * Matchmaker ticket for that player and polls it until a match is found or the ticket fails, then
 * joins a Relay allocation keyed by the match id and starts a Netcode client through it.
 * StartMatchmakingAsync reads the signed-in player id, so it relies on the sign-in begun in Start
 * having finished, and the queueName field picks the queue.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Unity.Services.Authentication;
using Unity.Services.Core;
using Unity.Services.Matchmaker;
using Unity.Services.Matchmaker.Models;
using UnityEngine;
using Unity.Services.Relay;
using Unity.Services.Relay.Models;
using Unity.Netcode;
using Unity.Networking.Transport.Relay;
using Unity.Netcode.Transports.UTP;

public class ClientMatchmaking : MonoBehaviour
{
    public async Task StartMatchmakingAsync()
    {
        Debug.Log("🎯 Starting Matchmaker ticket...");

        var players = new List<Player>
        {
            new Player(AuthenticationService.Instance.PlayerId)
        };

        // Ticket attributes: carId is the stored garage choice, or 0 when that key was never
        // saved, and mode is fixed.
        var properties = new Dictionary<string, object>
        {
            { "carId", PlayerPrefs.GetInt("selectedOption", 0) },
            { "mode", "classic" }
        };

        var ticketOptions = new CreateTicketOptions(queueName, properties);
        // Exceptions from this call or from the polling below are not caught here, so they reach
        // whoever awaits StartMatchmakingAsync.
        var ticket = await MatchmakerService.Instance.CreateTicketAsync(players, ticketOptions);
        Debug.Log("📝 Matchmaker Ticket Created: " + ticket.Id);

        TicketStatusResponse status;

        // Polls once per second until results arrive or the ticket fails.
        do
        {
            await Task.Delay(1000); // Wait 1 second between polls
            status = await MatchmakerService.Instance.GetTicketAsync(ticket.Id);

            // Any status other than a match result or a failure, such as one still in progress,
            // keeps the loop polling.
            if (status.Type == typeof(MatchmakingResults))
            {
                var result = (MatchmakingResults)status.Value;
                Debug.Log("✅ Match Found! MatchID: " + result.MatchId);

                await JoinAndConnectToMatch(result.MatchId);
                return;
            }
        }
        while (status.Type != typeof(FailedMatchmakingStatus));

        Debug.LogError("❌ Matchmaker ticket failed.");
    }


    private async Task JoinAndConnectToMatch(string matchId)
    {
        try
        {
            // The match id is passed as the Relay join code; any failure from here on is logged by
            // the catch below and not passed back.
            JoinAllocation allocation = await RelayService.Instance.JoinAllocationAsync(matchId);
            Debug.Log("🔌 Joining Relay Allocation from Matchmaker...");

            var relayServerData = new RelayServerData(
                allocation.RelayServer.IpV4,
                (ushort)allocation.RelayServer.Port,
                allocation.AllocationIdBytes,
                allocation.Key,
                allocation.ConnectionData,
                allocation.HostConnectionData,
                isSecure: false
            );

            // Relay data must be on the transport before StartClient so the client connects
            // through this allocation.
            NetworkManager.Singleton.GetComponent<UnityTransport>().SetRelayServerData(relayServerData);
            NetworkManager.Singleton.StartClient();

            Debug.Log("✅ Client connected using Relay.");
        }
        catch (System.Exception e)
        {
            Debug.LogError("❌ Error joining match: " + e.Message);
        }
    }

    public string queueName = "classic-mode-queue";

    async void Start()
    {
        // Initialize Unity Gaming Services
        await InitializeUnityServicesAsync();
    }

    private async Task InitializeUnityServicesAsync()
    {
        // Initialization and sign-in are each skipped when already done, so calling this again
        // repeats nothing.
        if (UnityServices.State == ServicesInitializationState.Uninitialized)
        {
            await UnityServices.InitializeAsync();
        }

        // Sign in anonymously
        if (!AuthenticationService.Instance.IsSignedIn)
        {
            await AuthenticationService.Instance.SignInAnonymouslyAsync();
            Debug.Log("✅ Signed in anonymously.");
        }
    }
}
