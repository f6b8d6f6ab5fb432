// Stand-in for Unity Netcode for GameObjects and Unity Transport (they cannot be had here). Several
// NetworkManagers may live in one process, each playing one player's machine; Singleton is the one
// whose machine the host's part plays. A client reaches, through its relay data, the NetworkManager
// that hosts that allocation.
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Netcode.Transports.UTP;
using Unity.Networking.Transport.Relay;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Unity.Netcode
{
    public class NetworkManager : MonoBehaviour
    {
        private static readonly List<NetworkManager> hosts = new List<NetworkManager>();
        internal readonly List<NetworkManager> clients = new List<NetworkManager>();
        public static NetworkManager Singleton { get; set; }
        public bool IsServer { get; private set; }
        public bool IsClient { get; private set; }
        public ulong LocalClientId { get; private set; }
        public NetworkSceneManager SceneManager { get; private set; }
        public event Action<ulong> OnClientConnectedCallback;

        private void Awake()
        {
            if (Singleton == null) Singleton = this;
            SceneManager = new NetworkSceneManager(this);
        }

        private bool SecureRelay()
        {
            bool secure = GetComponent<UnityTransport>().RelayData?.IsSecure == true;
            if (secure) Debug.LogError("[Netcode] No secure endpoint on this relay.");
            return secure;
        }

        public bool StartHost()
        {
            if (SecureRelay()) return false;
            IsServer = IsClient = true;
            hosts.Add(this);
            Debug.Log("[Netcode] Host started.");
            OnClientConnectedCallback?.Invoke(LocalClientId);
            return true;
        }

        public bool StartClient()
        {
            if (SecureRelay()) return false;
            var relay = GetComponent<UnityTransport>().RelayData;
            var host = hosts.FirstOrDefault(h => h != null && h.GetComponent<UnityTransport>().RelayData?.ConnectionData.SequenceEqual(relay.HostConnectionData) == true);
            if (host == null)
            {
                Debug.LogError("[Netcode] No host for this relay allocation.");
                return false;
            }
            IsClient = true;
            host.clients.Add(this);
            LocalClientId = (ulong)host.clients.Count;
            host.OnClientConnectedCallback?.Invoke(LocalClientId);
            OnClientConnectedCallback?.Invoke(LocalClientId);
            return true;
        }
    }

    public class NetworkSceneManager(NetworkManager manager)
    {
        public string LoadedScene { get; private set; }

        // The server's load takes every connected client to the scene with it.
        public void LoadScene(string sceneName, LoadSceneMode loadSceneMode)
        {
            foreach (var machine in manager.clients.Prepend(manager)) machine.SceneManager.LoadedScene = sceneName;
        }
    }

    public abstract class NetworkBehaviour : MonoBehaviour
    {
        private NetworkManager manager;
        public NetworkManager NetworkManager => manager ??= NetworkManager.Singleton; // the machine it lives on
        public bool IsServer => NetworkManager.IsServer;
        public bool IsOwner => IsServer; // every object here is spawned by the server, which owns it
        public virtual void OnNetworkSpawn() { }
    }

    public class NetworkObject : MonoBehaviour
    {
        public void Spawn()
        {
            Debug.Log("[Netcode] Spawned " + gameObject.name);
            foreach (var behaviour in GetComponents<NetworkBehaviour>()) behaviour.OnNetworkSpawn();
        }
    }

    public class NetworkVariable<T>(T value = default)
    {
        public T Value { get; set; } = value;
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute { }
}

namespace Unity.Networking.Transport.Relay
{
    public class RelayServerData(string host, ushort port, byte[] allocationId, byte[] key, byte[] connectionData, byte[] hostConnectionData, bool isSecure)
    {
        internal readonly byte[] ConnectionData = connectionData, HostConnectionData = hostConnectionData;
        internal readonly bool IsSecure = isSecure; // the relay's endpoint here is plain UDP, not DTLS
    }
}

namespace Unity.Netcode.Transports.UTP
{
    public class UnityTransport : MonoBehaviour
    {
        internal RelayServerData RelayData { get; private set; }
        public void SetRelayServerData(RelayServerData serverData) => RelayData = serverData;
    }
}
