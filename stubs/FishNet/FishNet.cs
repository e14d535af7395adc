// Stand-in for FishNet: the server and every client connection live in this one process with no
// sockets, so an RPC runs in place, as the host's server would run it, and IsOwner holds whenever
// the object has an owner. Written from how src/ calls it.
using System;
using System.Collections.Generic;
using System.Linq;
using FishNet.Connection;
using FishNet.Managing;
using FishNet.Managing.Scened;
using FishNet.Object;
using FishNet.Transporting.Bayou;
using UnityEngine;

namespace FishNet
{
    public static class InstanceFinder
    {
        private static NetworkManager networkManager;

        /// <summary>
        /// The first live NetworkManager; once none is left, the last one found.
        /// </summary>
        public static NetworkManager NetworkManager => networkManager != null ? networkManager : networkManager = UnityEngine.Object.FindAnyObjectByType<NetworkManager>() ?? networkManager;
        public static ServerManager ServerManager => NetworkManager?.ServerManager;
        public static ClientManager ClientManager => NetworkManager?.ClientManager;
        public static Managing.Scened.SceneManager SceneManager => NetworkManager?.SceneManager;
        public static TimeManager TimeManager => NetworkManager?.TimeManager;
        public static bool IsServerStarted => ServerManager?.Started == true;
        public static bool IsClientStarted => ClientManager?.Started == true;
        public static bool IsHostStarted => IsServerStarted && IsClientStarted;
    }
}

namespace FishNet.Connection
{
    public class NetworkConnection
    {
        internal NetworkConnection(int clientId) => ClientId = clientId;

        public int ClientId { get; }
        public NetworkObject FirstObject { get; internal set; }
    }
}

namespace FishNet.Managing
{
    public class NetworkManager : MonoBehaviour
    {
        public NetworkObject PlayerPrefab;

        public NetworkManager() => ClientManager = new ClientManager(this);

        public ServerManager ServerManager { get; } = new();
        public ClientManager ClientManager { get; }
        public Scened.SceneManager SceneManager { get; } = new();
        public TimeManager TimeManager { get; } = new();

        private void FixedUpdate() => TimeManager.Tick(Engine.FixedStep);
    }

    public class ServerManager
    {
        private readonly List<NetworkObject> spawned = new();

        internal bool Started { get; private set; }

        public void StartConnection() => Started = true;

        /// <summary>
        /// Despawns every spawned object while the server still counts as started, then stops.
        /// </summary>
        public void StopConnection(bool sendDisconnectMessage)
        {
            // This stub ignores sendDisconnectMessage. In FishNet, passing true sends a disconnect
            // message to the clients before the server stops.
            foreach (var behaviour in spawned.SelectMany(Behaviours).ToList())
            {
                behaviour.OnStopNetwork();
            }
            spawned.Clear();
            Started = false;
        }

        public void Spawn(GameObject go, NetworkConnection ownerConnection = null, UnityEngine.SceneManagement.Scene scene = null)
        {
            if (scene != null)
            {
                UnityEngine.SceneManagement.SceneManager.MoveGameObjectToScene(go, scene);
            }
            var networkObject = go.GetComponent<NetworkObject>();
            spawned.Add(networkObject);
            networkObject.GiveOwnership(ownerConnection);
            if (ownerConnection != null)
            {
                ownerConnection.FirstObject ??= networkObject;
            }
            var behaviours = Behaviours(networkObject);
            behaviours.ForEach(behaviour => behaviour.OnStartNetwork());
            behaviours.ForEach(behaviour => behaviour.OnStartServer());
            if (InstanceFinder.IsClientStarted)
            {
                behaviours.ForEach(behaviour => behaviour.OnStartClient());
            }
        }

        private static List<NetworkBehaviour> Behaviours(NetworkObject networkObject) => networkObject.gameObject.components.OfType<NetworkBehaviour>().ToList();
    }

    public class ClientManager
    {
        private readonly NetworkManager networkManager;
        private int connections;

        internal ClientManager(NetworkManager networkManager) => this.networkManager = networkManager;

        internal bool Started => connections > 0;

        /// <summary>
        /// Opens one more client connection of this process to the transport's client address; the
        /// server spawns the player prefab owned by it.
        /// </summary>
        public void StartConnection()
        {
            var connection = new NetworkConnection(connections++);
            Debug.Log($"Client {connection.ClientId} connected to {networkManager.GetComponent<Bayou>().GetClientAddress()}");
            if (networkManager.ServerManager.Started)
            {
                networkManager.ServerManager.Spawn(UnityEngine.Object.Instantiate(networkManager.PlayerPrefab, null).gameObject, connection);
            }
        }
    }

    public class TimeManager
    {
        /// <summary>
        /// Raised on each fixed step, before the default physics scene is simulated.
        /// </summary>
        public event Action<float> OnPrePhysicsSimulation;

        internal void Tick(float delta) => OnPrePhysicsSimulation?.Invoke(delta);
    }
}

namespace FishNet.Managing.Scened
{
    public class SceneLookupData
    {
        public SceneLookupData(string name) => Name = name;

        public string Name { get; }
    }

    public class PreferredScene
    {
        /// <summary>
        /// This stub drops both lookups, so no preferred active scene results. FishNet keeps them
        /// to choose the active scene on the client and on the server.
        /// </summary>
        public PreferredScene(SceneLookupData client, SceneLookupData server)
        {
        }
    }

    public enum ReplaceOption
    {
        All
    }

    public class LoadOptions
    {
        public bool AutomaticallyUnload;
        public bool AllowStacking;
        public UnityEngine.SceneManagement.LocalPhysicsMode LocalPhysics;
    }

    public class SceneLoadData
    {
        public SceneLoadData(SceneLookupData sceneLookupData) => SceneLookupDatas = new[] { sceneLookupData };

        public SceneLookupData[] SceneLookupDatas;
        public LoadOptions Options = new();
        public NetworkObject[] MovedNetworkObjects = Array.Empty<NetworkObject>();
        public ReplaceOption ReplaceScenes;
        public PreferredScene PreferredActiveScene;
    }

    public struct ClientPresenceChangeEventArgs
    {
        public UnityEngine.SceneManagement.Scene Scene;
        public NetworkConnection Connection;
        public bool Added;
    }

    public class SceneManager
    {
        private readonly Dictionary<NetworkConnection, UnityEngine.SceneManagement.Scene> connectionScenes = new();

        public event Action<ClientPresenceChangeEventArgs> OnClientPresenceChangeStart;

        public void LoadConnectionScenes(SceneLoadData sceneLoadData) => LoadConnectionScenes(Array.Empty<NetworkConnection>(), sceneLoadData);

        /// <summary>
        /// Makes a new scene per load (every caller allows stacking), spawns its network objects,
        /// moves MovedNetworkObjects into it, then raises the presence change for each connection.
        /// Each caller replaces all scenes: a connection first leaves the scene of its previous load,
        /// which stays loaded.
        /// </summary>
        public void LoadConnectionScenes(NetworkConnection[] conns, SceneLoadData sceneLoadData)
        {
            foreach (var conn in conns.Where(connectionScenes.ContainsKey))
            {
                OnClientPresenceChangeStart?.Invoke(new ClientPresenceChangeEventArgs { Scene = connectionScenes[conn], Connection = conn });
            }
            var scene = UnityEngine.SceneManagement.SceneManager.LoadScene(sceneLoadData.SceneLookupDatas[0].Name, sceneLoadData.Options.LocalPhysics);
            foreach (var networkObject in UnityEngine.Object.FindObjectsByType<NetworkObject>(FindObjectsSortMode.None).Where(n => n.gameObject.scene == scene))
            {
                InstanceFinder.ServerManager.Spawn(networkObject.gameObject);
            }
            foreach (var moved in sceneLoadData.MovedNetworkObjects)
            {
                UnityEngine.SceneManagement.SceneManager.MoveGameObjectToScene(moved.gameObject, scene);
            }
            foreach (var conn in conns)
            {
                connectionScenes[conn] = scene;
                OnClientPresenceChangeStart?.Invoke(new ClientPresenceChangeEventArgs { Scene = scene, Connection = conn, Added = true });
            }
        }
    }
}

namespace FishNet.Object
{
    public sealed class ServerRpcAttribute : Attribute
    {
    }

    public sealed class TargetRpcAttribute : Attribute
    {
    }

    public class NetworkObject : MonoBehaviour
    {
        public NetworkConnection Owner { get; private set; }

        public void GiveOwnership(NetworkConnection newOwner) => Owner = newOwner;

        /// <summary>
        /// This stub ignores includeNested and clears only this object's owner. In FishNet, true
        /// also removes ownership from nested network objects.
        /// </summary>
        public void RemoveOwnership(bool includeNested) => Owner = null;
    }

    public abstract class NetworkBehaviour : MonoBehaviour
    {
        public NetworkObject NetworkObject => GetComponent<NetworkObject>();
        public NetworkConnection Owner => NetworkObject.Owner;
        public int OwnerId => Owner?.ClientId ?? -1;
        public bool IsOwner => Owner != null;
        public bool IsServerStarted => InstanceFinder.IsServerStarted;
        public TimeManager TimeManager => InstanceFinder.TimeManager;

        public virtual void Awake()
        {
        }

        public virtual void OnStartNetwork()
        {
        }

        public virtual void OnStopNetwork()
        {
        }

        public virtual void OnStartServer()
        {
        }

        public virtual void OnStartClient()
        {
        }

        public void Spawn(GameObject go, NetworkConnection ownerConnection, UnityEngine.SceneManagement.Scene scene) => InstanceFinder.ServerManager.Spawn(go, ownerConnection, scene);
    }
}

namespace FishNet.Object.Synchronizing
{
    public class SyncVar<T>
    {
        /// <summary>
        /// In this stub Value is a plain property: setting it raises no change callback and sends
        /// nothing, unlike FishNet's SyncVar, which replicates the value to clients.
        /// </summary>
        public T Value { get; set; }
    }
}

namespace FishNet.Transporting.Bayou
{
    public class Bayou : MonoBehaviour
    {
        [SerializeField] private string _clientAddress = "localhost";

        public void SetClientAddress(string address) => _clientAddress = address;

        public string GetClientAddress() => _clientAddress;
    }
}
