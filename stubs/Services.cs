// Stand-in for Unity Gaming Services (they cannot be had here): Core, anonymous Authentication, Relay
// allocations and join codes kept in memory, and a Matchmaker that matches a ticket to an open hosted
// game.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Unity.Services.Matchmaker.Models;
using Unity.Services.Relay;
using Unity.Services.Relay.Models;

namespace Unity.Services.Core
{
    public enum ServicesInitializationState { Uninitialized, Initialized }

    public static class UnityServices
    {
        public static ServicesInitializationState State { get; private set; }

        public static Task InitializeAsync()
        {
            State = ServicesInitializationState.Initialized;
            return Task.CompletedTask;
        }
    }
}

namespace Unity.Services.Authentication
{
    public class AuthenticationService
    {
        public static AuthenticationService Instance { get; } = new AuthenticationService();
        public string PlayerId { get; private set; }
        public bool IsSignedIn => PlayerId != null;

        public Task SignInAnonymouslyAsync()
        {
            // No check that UnityServices was initialized, which the real service requires before
            // sign-in; each call gives a new GUID as the player id.
            PlayerId = Guid.NewGuid().ToString("N");
            return Task.CompletedTask;
        }
    }
}

namespace Unity.Services.Relay.Models
{
    public class RelayServer
    {
        /// <summary>
        /// Every allocation gets this fixed loopback address and port, whereas the real Relay gives
        /// the address of the relay server it chose.
        /// </summary>
        public string IpV4 = "127.0.0.1";
        public int Port = 7777;
    }

    public class Allocation
    {
        internal int freeSlots;
        public Guid AllocationId { get; } = Guid.NewGuid();
        public byte[] AllocationIdBytes => AllocationId.ToByteArray();
        public RelayServer RelayServer { get; } = new RelayServer();
        public byte[] Key { get; } = RandomNumberGenerator.GetBytes(64);
        public byte[] ConnectionData { get; } = RandomNumberGenerator.GetBytes(16);
    }

    public class JoinAllocation : Allocation
    {
        public byte[] HostConnectionData { get; internal set; }
    }
}

namespace Unity.Services.Relay
{
    public class RelayService
    {
        private readonly Dictionary<Guid, Allocation> allocations = new Dictionary<Guid, Allocation>();
        private readonly Dictionary<string, Allocation> joinCodes = new Dictionary<string, Allocation>();
        public static RelayService Instance { get; } = new RelayService();

        public Task<Allocation> CreateAllocationAsync(int maxConnections)
        {
            var allocation = new Allocation { freeSlots = maxConnections };
            allocations[allocation.AllocationId] = allocation;
            return Task.FromResult(allocation);
        }

        public Task<string> GetJoinCodeAsync(Guid allocationId)
        {
            string joinCode = Convert.ToHexString(RandomNumberGenerator.GetBytes(3));
            joinCodes[joinCode] = allocations[allocationId];
            return Task.FromResult(joinCode);
        }

        public Task<JoinAllocation> JoinAllocationAsync(string joinCode)
        {
            // An unknown or full code throws ArgumentException here, where the real Relay throws a
            // RelayServiceException.
            if (!joinCodes.TryGetValue(joinCode, out var host) || host.freeSlots == 0) throw new ArgumentException("Join code unknown or full: " + joinCode);
            host.freeSlots--;
            return Task.FromResult(new JoinAllocation { HostConnectionData = host.ConnectionData });
        }

        internal string OpenJoinCode() => joinCodes.FirstOrDefault(c => c.Value.freeSlots > 0).Key;
    }
}

namespace Unity.Services.Matchmaker.Models
{
    public class Player(string id);
    public class CreateTicketOptions(string queueName, Dictionary<string, object> attributes);

    public class CreateTicketResponse
    {
        public string Id { get; } = Guid.NewGuid().ToString();
    }

    public class TicketStatusResponse
    {
        public Type Type { get; internal set; }
        public object Value { get; internal set; }
    }

    public class FailedMatchmakingStatus;

    public class MatchmakingResults
    {
        public string MatchId { get; internal set; }
    }
}

namespace Unity.Services.Matchmaker
{
    public class MatchmakerService
    {
        public static MatchmakerService Instance { get; } = new MatchmakerService();

        /// <summary>
        /// The players and options are ignored, and the ticket id is just a new GUID.
        /// </summary>
        public Task<CreateTicketResponse> CreateTicketAsync(List<Player> players, CreateTicketOptions options) => Task.FromResult(new CreateTicketResponse());

        // The match is an open hosted game, its relay join code the MatchId; with none the ticket fails.
        public Task<TicketStatusResponse> GetTicketAsync(string ticketId)
        {
            string joinCode = RelayService.Instance.OpenJoinCode();
            if (joinCode == null) return Task.FromResult(new TicketStatusResponse { Type = typeof(FailedMatchmakingStatus) });
            return Task.FromResult(new TicketStatusResponse { Type = typeof(MatchmakingResults), Value = new MatchmakingResults { MatchId = joinCode } });
        }
    }
}
