// Stand-in for FishNet networking, in one process: the server and its clients live in the host's process.
// A server started on a port listens on 127.0.0.1 and that port; ClientManager.StartConnection connects only
// where the transport's client address and port name a listening server. On connect the server spawns the
// NetworkManager's PlayerPrefab for the connection, owned by it. A second client with no screen joins through
// ClientManager.ConnectPeer(). RPC attributes are markers: an RPC method runs where it is called.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using FishNet.Connection;
using FishNet.Managing;
using FishNet.Managing.Scened;
using FishNet.Object;
using FishNet.Transporting;
using EngineScenes = UnityEngine.SceneManagement.SceneManager;
using EngineScene = UnityEngine.SceneManagement.Scene;

namespace FishNet
{
    public static class InstanceFinder
    {
        public static NetworkManager NetworkManager => NetworkManager.Main;
        public static ServerManager ServerManager { get { var n = NetworkManager.Main; return n == null ? null : n.ServerManager; } }
        public static ClientManager ClientManager { get { var n = NetworkManager.Main; return n == null ? null : n.ClientManager; } }
        public static TransportManager TransportManager { get { var n = NetworkManager.Main; return n == null ? null : n.TransportManager; } }
        public static SceneManager SceneManager { get { var n = NetworkManager.Main; return n == null ? null : n.SceneManager; } }
        public static bool IsServerStarted => ServerManager != null && ServerManager.Started;
        public static bool IsClientStarted => ClientManager != null && ClientManager.Started;
        public static bool IsHostStarted => IsServerStarted && IsClientStarted;
    }
}

namespace FishNet.Managing
{
    public class NetworkManager : MonoBehaviour
    {
        // Spawned for each connection when it connects, owned by it (FishNet's PlayerSpawner).
        public NetworkObject PlayerPrefab;
        public ServerManager ServerManager { get; }
        public ClientManager ClientManager { get; }
        public TransportManager TransportManager { get; }
        public SceneManager SceneManager { get; }
        public bool IsServerStarted => ServerManager.Started;
        public bool IsClientStarted => ClientManager.Started;
        public bool IsHostStarted => IsServerStarted && IsClientStarted;

        internal static readonly List<NetworkManager> Instances = new List<NetworkManager>();
        static NetworkManager() { LibraryFrames.OnReset(() => { Instances.Clear(); ServerManager.Listening.Clear(); }); }

        public NetworkManager()
        {
            TransportManager = new TransportManager();
            ServerManager = new ServerManager(this);
            ClientManager = new ClientManager(this);
            SceneManager = new SceneManager(this);
        }

        internal static NetworkManager Main
        {
            get
            {
                Instances.RemoveAll(n => n == null);
                return Instances.Count > 0 ? Instances[0] : UnityEngine.Object.FindFirstObjectByType<NetworkManager>();
            }
        }

        private void Awake()
        {
            Instances.RemoveAll(n => n == null);
            if (Instances.Count > 0 && !Instances.Contains(this)) { Destroy(gameObject); return; }  // keeps the first, as FishNet does
            if (!Instances.Contains(this)) Instances.Add(this);
            DontDestroyOnLoad(transform.root.gameObject);
        }

        private void OnDestroy()
        {
            if (!Instances.Remove(this)) return;
            ClientManager.StopConnection();
            ServerManager.StopConnection(false);
        }
    }

    public class TransportManager
    {
        public Transport Transport { get; set; } = new Transport();
    }

    public class ServerManager
    {
        internal static readonly Dictionary<string, ServerManager> Listening = new Dictionary<string, ServerManager>();
        public NetworkManager NetworkManager { get; }
        public bool Started { get; private set; }
        public Dictionary<int, NetworkConnection> Clients { get; } = new Dictionary<int, NetworkConnection>();
        public Dictionary<int, NetworkObject> Spawned { get; } = new Dictionary<int, NetworkObject>();
        public event Action<ServerConnectionStateArgs> OnServerConnectionState;
        public event Action<NetworkConnection, RemoteConnectionStateArgs> OnRemoteConnectionState;
        string boundTo;
        int nextClientId, nextObjectId;

        internal ServerManager(NetworkManager manager) { NetworkManager = manager; }

        public bool StartConnection() => StartConnection(NetworkManager.TransportManager.Transport.GetPort());

        // Listens on the transport's bind address (127.0.0.1) and this port.
        public bool StartConnection(ushort port)
        {
            if (Started) return false;
            var transport = NetworkManager.TransportManager.Transport;
            transport.SetPort(port);
            string key = Transport.Endpoint(transport.GetServerBindAddress(), port);
            if (Listening.TryGetValue(key, out var other) && other != this && other.Started && other.NetworkManager != null)
            {
                Debug.LogError($"Server failed to start: {key} is in use.");
                return false;
            }
            OnServerConnectionState?.Invoke(new ServerConnectionStateArgs(LocalConnectionState.Starting));
            Listening[key] = this;
            boundTo = key;
            Started = true;
            Debug.Log($"Server listening on {key}.");
            OnServerConnectionState?.Invoke(new ServerConnectionStateArgs(LocalConnectionState.Started));
            return true;
        }

        public bool StopConnection(bool sendDisconnectMessages)
        {
            if (!Started) return false;
            OnServerConnectionState?.Invoke(new ServerConnectionStateArgs(LocalConnectionState.Stopping));
            foreach (var conn in Clients.Values.ToList()) conn.Disconnect(true);
            foreach (var nob in Spawned.Values.ToList()) Forget(nob, true);
            Listening.Remove(boundTo);
            Started = false;
            OnServerConnectionState?.Invoke(new ServerConnectionStateArgs(LocalConnectionState.Stopped));
            return true;
        }

        // A client (local, or a peer when null) is accepted: a new connection, and its player object.
        internal NetworkConnection Accept(ClientManager local)
        {
            var conn = new NetworkConnection(this, nextClientId++, local);
            Clients[conn.ClientId] = conn;
            if (local != null) local.Connection = conn;
            OnRemoteConnectionState?.Invoke(conn, new RemoteConnectionStateArgs(RemoteConnectionState.Started, conn.ClientId));
            var prefab = NetworkManager.PlayerPrefab;
            if (prefab != null)
            {
                var go = UnityEngine.Object.Instantiate(prefab.gameObject);
                UnityEngine.Object.DontDestroyOnLoad(go);
                Spawn(go.GetComponent<NetworkObject>(), conn);
            }
            return conn;
        }

        internal void Drop(NetworkConnection conn)
        {
            if (!Clients.Remove(conn.ClientId)) return;
            OnRemoteConnectionState?.Invoke(conn, new RemoteConnectionStateArgs(RemoteConnectionState.Stopped, conn.ClientId));
            conn.IsActive = false;
            foreach (var nob in conn.Objects.ToList()) nob.Despawn();
            NetworkManager.SceneManager.Leave(conn);
            conn.Local?.Dropped(conn);
        }

        public void Spawn(GameObject go, NetworkConnection ownerConnection = null, EngineScene scene = default)
            => Spawn(go == null ? null : go.GetComponent<NetworkObject>(), ownerConnection, scene);

        // Spawns an instantiated object: gives it its id and owner, moves it to the scene if one is given,
        // activates it and runs the network callbacks of its behaviours.
        public void Spawn(NetworkObject nob, NetworkConnection ownerConnection = null, EngineScene scene = default)
        {
            if (nob == null) { Debug.LogError("Spawn: the object has no NetworkObject."); return; }
            if (!Started) { Debug.LogWarning($"Cannot spawn {nob.name}: the server is not started."); return; }
            if (nob.IsSpawned) return;
            if (scene.IsValid() && nob.transform.parent == null) EngineScenes.MoveGameObjectToScene(nob.gameObject, scene);
            var all = nob.GetComponentsInChildren<NetworkObject>(true);
            foreach (var n in all) Register(n, ownerConnection, false);
            if (!nob.gameObject.activeSelf) nob.gameObject.SetActive(true);
            foreach (var n in all) n.Started();
        }

        internal void SpawnSceneObject(NetworkObject nob)
        {
            if (!Started || nob.IsSpawned) return;
            Register(nob, null, true);
            nob.Started();
        }

        void Register(NetworkObject n, NetworkConnection owner, bool sceneObject)
        {
            n.Manager = NetworkManager;
            n.Id = nextObjectId++;
            n.IsSceneObject = sceneObject;
            Spawned[n.Id] = n;
            n.SetOwner(owner);
        }

        public void Despawn(GameObject go) { if (go != null) Despawn(go.GetComponent<NetworkObject>()); }
        public void Despawn(NetworkObject nob) { if (nob != null) nob.Despawn(); }

        // Forgets a spawned object: stop callbacks, off its owner; destroys it (a scene object is disabled) when asked.
        internal void Forget(NetworkObject nob, bool destroy)
        {
            if (!nob.IsSpawned) return;
            nob.Stopped();
            nob.SetOwner(null);
            Spawned.Remove(nob.Id);
            if (!destroy || nob == null) return;
            if (nob.IsSceneObject) nob.gameObject.SetActive(false);
            else UnityEngine.Object.Destroy(nob.gameObject);
        }
    }

    public class ClientManager
    {
        public NetworkManager NetworkManager { get; }
        public NetworkConnection Connection { get; internal set; }
        public bool Started => state == LocalConnectionState.Started;
        public event Action<ClientConnectionStateArgs> OnClientConnectionState;
        LocalConnectionState state = LocalConnectionState.Stopped;
        int attempt;

        internal ClientManager(NetworkManager manager) { NetworkManager = manager; Connection = new NetworkConnection(null, -1, null); }

        public bool StartConnection(string address, ushort port)
        {
            NetworkManager.TransportManager.Transport.SetClientAddress(address);
            NetworkManager.TransportManager.Transport.SetPort(port);
            return StartConnection();
        }

        // Connects to the server that listens at the transport's client address and port, reporting
        // Starting on the next frame, then Started (or Stopped where nothing listens) on the one after.
        public bool StartConnection()
        {
            if (state != LocalConnectionState.Stopped) return false;
            var transport = NetworkManager.TransportManager.Transport;
            string key = Transport.Endpoint(transport.GetClientAddress(), transport.GetPort());
            state = LocalConnectionState.Starting;
            int id = ++attempt;
            LibraryFrames.Call(1, () =>
            {
                if (id != attempt) return;
                Raise(LocalConnectionState.Starting);
                LibraryFrames.Call(1, () =>
                {
                    if (id != attempt || state != LocalConnectionState.Starting) return;
                    if (ServerManager.Listening.TryGetValue(key, out var server) && server.Started && server.NetworkManager != null)
                    {
                        state = LocalConnectionState.Started;
                        server.Accept(this);
                        Raise(LocalConnectionState.Started);
                    }
                    else
                    {
                        Debug.Log($"Client could not connect: nothing listens on {key}.");
                        state = LocalConnectionState.Stopped;
                        Raise(LocalConnectionState.Stopped);
                    }
                });
            });
            return true;
        }

        public bool StopConnection()
        {
            if (state == LocalConnectionState.Stopped) return false;
            attempt++;
            if (Connection.IsActive) { Connection.Disconnect(true); return true; }
            state = LocalConnectionState.Stopped;
            Raise(LocalConnectionState.Stopping);
            Raise(LocalConnectionState.Stopped);
            return true;
        }

        // The server dropped this client's connection.
        internal void Dropped(NetworkConnection conn)
        {
            if (Connection != conn) return;
            Connection = new NetworkConnection(null, -1, null);
            state = LocalConnectionState.Stopped;
            Raise(LocalConnectionState.Stopping);
            Raise(LocalConnectionState.Stopped);
        }

        // A second client, with no screen, connects at once to this host's server; returns its connection
        // (FirstObject is its player object; objects it owns are not owned by the local client).
        public NetworkConnection ConnectPeer()
        {
            var server = NetworkManager.ServerManager;
            if (!server.Started) { Debug.LogError("ConnectPeer: the server is not started."); return null; }
            return server.Accept(null);
        }

        void Raise(LocalConnectionState s) => OnClientConnectionState?.Invoke(new ClientConnectionStateArgs(s));
    }
}

namespace FishNet.Transporting
{
    public enum LocalConnectionState { Stopped, Starting, Started, Stopping }
    public enum RemoteConnectionState { Stopped, Started }
    public enum Channel : byte { Reliable = 0, Unreliable = 1 }

    public struct ClientConnectionStateArgs
    {
        public LocalConnectionState ConnectionState;
        public int TransportIndex;
        public ClientConnectionStateArgs(LocalConnectionState state, int transportIndex = 0) { ConnectionState = state; TransportIndex = transportIndex; }
    }

    public struct ServerConnectionStateArgs
    {
        public LocalConnectionState ConnectionState;
        public int TransportIndex;
        public ServerConnectionStateArgs(LocalConnectionState state, int transportIndex = 0) { ConnectionState = state; TransportIndex = transportIndex; }
    }

    public struct RemoteConnectionStateArgs
    {
        public RemoteConnectionState ConnectionState;
        public int ConnectionId;
        public int TransportIndex;
        public RemoteConnectionStateArgs(RemoteConnectionState state, int connectionId, int transportIndex = 0) { ConnectionState = state; ConnectionId = connectionId; TransportIndex = transportIndex; }
    }

    // The transport's settings (Tugboat's): where the client connects, where the server binds, the port.
    public class Transport
    {
        string clientAddress = "localhost", bindAddress = "127.0.0.1";
        ushort port = 7770;
        public void SetClientAddress(string address) => clientAddress = address;
        public string GetClientAddress() => clientAddress;
        public void SetServerBindAddress(string address) => bindAddress = address;
        public string GetServerBindAddress() => bindAddress;
        public void SetPort(ushort value) => port = value;
        public ushort GetPort() => port;

        internal static string Endpoint(string address, ushort port)
        {
            address = (address ?? "").Trim();
            if (address.Equals("localhost", StringComparison.OrdinalIgnoreCase)) address = "127.0.0.1";
            return address + ":" + port;
        }
    }
}

namespace FishNet.Connection
{
    public class NetworkConnection
    {
        internal static readonly NetworkConnection Empty = new NetworkConnection(null, -1, null);
        internal readonly ServerManager Server;
        internal readonly ClientManager Local;   // the local client this connection belongs to; null for a peer
        public int ClientId { get; }
        public bool IsActive { get; internal set; }
        public bool IsValid => ClientId >= 0;
        public bool IsLocalClient => IsActive && Local != null && Local.Connection == this;
        public bool IsHost => IsLocalClient && Server.Started;
        public NetworkObject FirstObject { get; internal set; }
        public HashSet<NetworkObject> Objects { get; } = new HashSet<NetworkObject>();
        public NetworkManager NetworkManager => Server?.NetworkManager;

        internal NetworkConnection(ServerManager server, int clientId, ClientManager local)
        {
            Server = server; ClientId = clientId; Local = local; IsActive = server != null && clientId >= 0;
        }

        // The server drops this connection: its objects are despawned and its scenes left.
        public void Disconnect(bool immediately) { if (IsActive) Server.Drop(this); }

        public override string ToString() => $"Id [{ClientId}]" + (IsLocalClient ? " (local)" : "");
    }
}

namespace FishNet.Object
{
    [AttributeUsage(AttributeTargets.Method)] public class ServerRpcAttribute : Attribute { public bool RequireOwnership = true; public bool RunLocally; public int DataLength = -1; }
    [AttributeUsage(AttributeTargets.Method)] public class ObserversRpcAttribute : Attribute { public bool BufferLast; public bool ExcludeOwner; public bool ExcludeServer; public bool RunLocally; public int DataLength = -1; }
    [AttributeUsage(AttributeTargets.Method)] public class TargetRpcAttribute : Attribute { public bool ExcludeServer; public bool ValidateTarget = true; public bool RunLocally; public int DataLength = -1; }
    [AttributeUsage(AttributeTargets.Method)] public class ServerAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ClientAttribute : Attribute { public bool RequireOwnership; }

    public enum DespawnType : byte { Destroy = 0, Pool = 1 }

    public class NetworkObject : MonoBehaviour
    {
        [NonSerialized] internal NetworkManager Manager;
        [NonSerialized] NetworkConnection owner;
        [NonSerialized] internal bool IsSceneObject;
        [NonSerialized] internal int Id = -1;

        public int ObjectId => IsSpawned ? Id : -1;
        public bool IsSpawned => Manager != null && Manager.ServerManager.Spawned.TryGetValue(Id, out var n) && ReferenceEquals(n, this);
        public NetworkConnection Owner => IsSpawned && owner != null ? owner : NetworkConnection.Empty;
        public bool IsOwner => Owner.IsLocalClient;
        public NetworkManager NetworkManager => Manager != null ? Manager : NetworkManager.Main;
        public bool IsServerInitialized => IsSpawned && Manager.ServerManager.Started;
        public bool IsClientInitialized => IsSpawned && Manager.ClientManager.Started;

        internal void SetOwner(NetworkConnection conn)
        {
            var previous = owner;
            if (previous != null)
            {
                previous.Objects.Remove(this);
                if (previous.FirstObject == this) previous.FirstObject = previous.Objects.FirstOrDefault();
            }
            owner = conn != null && conn.IsValid ? conn : null;
            if (owner != null)
            {
                owner.Objects.Add(this);
                if (owner.FirstObject == null) owner.FirstObject = this;
            }
        }

        public void GiveOwnership(NetworkConnection newOwner)
        {
            if (!IsSpawned) return;
            var previous = Owner;
            SetOwner(newOwner);
            foreach (var b in Behaviours()) { b.OnOwnershipServer(previous); b.OnOwnershipClient(previous); }
        }

        public void RemoveOwnership() => GiveOwnership(null);

        public void Despawn(DespawnType? despawnType = null)
        {
            if (!IsSpawned) { Debug.LogWarning($"Despawn: {name} is not spawned."); return; }
            Manager.ServerManager.Forget(this, true);
        }

        internal NetworkBehaviour[] Behaviours() => GetComponentsInChildren<NetworkBehaviour>(true).Where(b => b.NetworkObject == this).ToArray();

        internal void Started()
        {
            foreach (var b in Behaviours()) Call(b.OnStartNetwork);
            foreach (var b in Behaviours()) { Call(b.OnStartServer); Call(() => b.OnOwnershipServer(NetworkConnection.Empty)); }
            foreach (var b in Behaviours()) { Call(b.OnStartClient); Call(() => b.OnOwnershipClient(NetworkConnection.Empty)); }
        }

        internal void Stopped()
        {
            foreach (var b in Behaviours()) Call(b.OnStopClient);
            foreach (var b in Behaviours()) Call(b.OnStopServer);
            foreach (var b in Behaviours()) Call(b.OnStopNetwork);
        }

        static void Call(Action a) { try { a(); } catch (Exception e) { Debug.LogException(e); } }

        // Destroyed without a despawn (its scene went, or Destroy): the server forgets it.
        private void OnDestroy() { if (IsSpawned) Manager.ServerManager.Forget(this, false); }
    }

    public abstract class NetworkBehaviour : MonoBehaviour
    {
        public NetworkObject NetworkObject
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var n = t.GetComponent<NetworkObject>();
                    if (n != null) return n;
                }
                return null;
            }
        }

        public NetworkConnection Owner { get { var n = NetworkObject; return n != null ? n.Owner : NetworkConnection.Empty; } }
        public bool IsOwner => Owner.IsLocalClient;
        public bool IsSpawned { get { var n = NetworkObject; return n != null && n.IsSpawned; } }
        public int ObjectId { get { var n = NetworkObject; return n != null ? n.ObjectId : -1; } }
        public NetworkManager NetworkManager { get { var n = NetworkObject; return n != null ? n.NetworkManager : NetworkManager.Main; } }
        public ServerManager ServerManager { get { var m = NetworkManager; return m == null ? null : m.ServerManager; } }
        public ClientManager ClientManager { get { var m = NetworkManager; return m == null ? null : m.ClientManager; } }
        public NetworkConnection LocalConnection { get { var c = ClientManager; return c != null ? c.Connection : NetworkConnection.Empty; } }
        public bool IsServerStarted { get { var s = ServerManager; return s != null && s.Started; } }
        public bool IsClientStarted { get { var c = ClientManager; return c != null && c.Started; } }
        public bool IsServerInitialized => IsSpawned && IsServerStarted;
        public bool IsClientInitialized => IsSpawned && IsClientStarted;
        public bool IsServer => IsServerInitialized;
        public bool IsClient => IsClientInitialized;
        public bool IsHost => IsServerInitialized && IsClientInitialized;

        public virtual void Awake() { }
        public virtual void OnStartNetwork() { }
        public virtual void OnStopNetwork() { }
        public virtual void OnStartServer() { }
        public virtual void OnStopServer() { }
        public virtual void OnStartClient() { }
        public virtual void OnStopClient() { }
        public virtual void OnOwnershipServer(NetworkConnection prevOwner) { }
        public virtual void OnOwnershipClient(NetworkConnection prevOwner) { }

        public void Spawn(GameObject go, NetworkConnection ownerConnection = null, EngineScene scene = default) => ServerManager.Spawn(go, ownerConnection, scene);
        public void Spawn(NetworkObject nob, NetworkConnection ownerConnection = null, EngineScene scene = default) => ServerManager.Spawn(nob, ownerConnection, scene);
        public void Despawn(GameObject go, DespawnType? despawnType = null) => ServerManager.Despawn(go);
        public void Despawn(NetworkObject nob, DespawnType? despawnType = null) => ServerManager.Despawn(nob);
        public void Despawn(DespawnType? despawnType = null) { var n = NetworkObject; if (n != null) n.Despawn(despawnType); }
        public void GiveOwnership(NetworkConnection newOwner) { var n = NetworkObject; if (n != null) n.GiveOwnership(newOwner); }
        public void RemoveOwnership() { var n = NetworkObject; if (n != null) n.RemoveOwnership(); }
    }
}

namespace FishNet.Object.Delegating
{
    public delegate void ServerRpcDelegate(FishNet.Serializing.Reader reader, Channel channel, NetworkConnection sender);
    public delegate void ClientRpcDelegate(FishNet.Serializing.Reader reader, Channel channel);
}

namespace FishNet.Serializing
{
    // In one process nothing is serialized: RPC arguments are passed as they are.
    public class Reader { }
    public class Writer { }
}

namespace GameKit.Dependencies.Utilities.Types
{
    // Marks a string field that names a scene (an inspector aid).
    [AttributeUsage(AttributeTargets.Field)] public class SceneAttribute : Attribute { }
}

namespace FishNet.Managing.Scened
{
    public enum ReplaceOption { None, OnlineOnly, All }

    public class SceneLookupData
    {
        public string Name;
        public int Handle;
        public SceneLookupData(string name) { Name = name; }
        public static implicit operator SceneLookupData(string name) => new SceneLookupData(name);
    }

    public class LoadOptions { public bool AutomaticallyUnload = true; public bool AllowStacking; public bool ReloadScenes; public bool Addressables; }

    public class SceneLoadData
    {
        public SceneLookupData PreferredActiveScene;
        public SceneLookupData[] SceneLookupDatas = new SceneLookupData[0];
        public NetworkObject[] MovedNetworkObjects = new NetworkObject[0];
        public ReplaceOption ReplaceScenes = ReplaceOption.None;
        public LoadOptions Options = new LoadOptions();
        public SceneLoadData() { }
        public SceneLoadData(string sceneName) : this(new[] { sceneName }) { }
        public SceneLoadData(string[] sceneNames) { SceneLookupDatas = sceneNames.Select(n => new SceneLookupData(n)).ToArray(); }
        public SceneLoadData(EngineScene scene) : this(scene.name) { }
    }

    public class SceneUnloadData
    {
        public SceneLookupData[] SceneLookupDatas = new SceneLookupData[0];
        public SceneUnloadData() { }
        public SceneUnloadData(string sceneName) : this(new[] { sceneName }) { }
        public SceneUnloadData(string[] sceneNames) { SceneLookupDatas = sceneNames.Select(n => new SceneLookupData(n)).ToArray(); }
        public SceneUnloadData(EngineScene scene) : this(scene.name) { }
    }

    public class LoadQueueData { public NetworkConnection[] Connections; public SceneLoadData SceneLoadData; public bool AsServer = true; }
    public class UnloadQueueData { public NetworkConnection[] Connections; public SceneUnloadData SceneUnloadData; public bool AsServer = true; }
    public struct SceneLoadEndEventArgs { public LoadQueueData QueueData; public EngineScene[] LoadedScenes; public string[] SkippedSceneNames; }
    public struct SceneUnloadEndEventArgs { public UnloadQueueData QueueData; public List<EngineScene> UnloadedScenes; }

    // FishNet's scene manager in one process: a scene named for connections is loaded additively into the
    // engine once (every connection that has it shares it) and unloaded when no connection still has it.
    // The static forms act on InstanceFinder's NetworkManager (or the one given), for scripts that name the class.
    public class SceneManager
    {
        public NetworkManager NetworkManager { get; }
        public bool MoveClientObjects { get; private set; }
        public event Action<SceneLoadEndEventArgs> OnLoadEnd;
        public event Action<SceneUnloadEndEventArgs> OnUnloadEnd;
        readonly Dictionary<string, HashSet<NetworkConnection>> present = new Dictionary<string, HashSet<NetworkConnection>>();
        readonly HashSet<string> loading = new HashSet<string>(), kept = new HashSet<string>();

        internal SceneManager(NetworkManager manager) { NetworkManager = manager; }

        // Which connections have the scene (empty when it is not loaded through this manager).
        public NetworkConnection[] ConnectionsIn(string sceneName) => present.TryGetValue(sceneName, out var s) ? s.ToArray() : new NetworkConnection[0];

        // Kept as a setting: in one process an unloaded scene's objects go with it.
        public void SetMoveClientObjects(bool value) => MoveClientObjects = value;
        public void LoadConnectionScenes(NetworkConnection conn, SceneLoadData sceneLoadData) => LoadConnectionScenes(new[] { conn }, sceneLoadData);
        public void LoadConnectionScenes(NetworkConnection[] conns, SceneLoadData sceneLoadData) => NetworkManager.StartCoroutine(Load(conns, sceneLoadData));
        public void LoadGlobalScenes(SceneLoadData sceneLoadData) => LoadConnectionScenes(NetworkManager.ServerManager.Clients.Values.ToArray(), sceneLoadData);
        public void UnloadConnectionScenes(NetworkConnection conn, SceneUnloadData sceneUnloadData) => UnloadConnectionScenes(new[] { conn }, sceneUnloadData);
        public void UnloadConnectionScenes(NetworkConnection[] conns, SceneUnloadData sceneUnloadData)
        {
            var unloaded = new List<EngineScene>();
            foreach (var look in sceneUnloadData.SceneLookupDatas)
                if (present.TryGetValue(look.Name, out var set))
                {
                    foreach (var c in conns) if (c != null) set.Remove(c);
                    var s = UnloadIfEmpty(look.Name);
                    if (s.HasValue) unloaded.Add(s.Value);
                }
            OnUnloadEnd?.Invoke(new SceneUnloadEndEventArgs { QueueData = new UnloadQueueData { Connections = conns, SceneUnloadData = sceneUnloadData }, UnloadedScenes = unloaded });
        }
        public void UnloadGlobalScenes(SceneUnloadData sceneUnloadData)
        {
            foreach (var look in sceneUnloadData.SceneLookupDatas) kept.Remove(look.Name);
            UnloadConnectionScenes(sceneUnloadData.SceneLookupDatas.SelectMany(l => ConnectionsIn(l.Name)).Distinct().ToArray(), sceneUnloadData);
        }

        static SceneManager Of(NetworkManager nm) => (nm != null ? nm : NetworkManager.Main).SceneManager;
        public static void SetMoveClientObjects(bool value, NetworkManager networkManager = null) => Of(networkManager).SetMoveClientObjects(value);
        public static void LoadConnectionScenes(NetworkConnection conn, SceneLoadData sceneLoadData, NetworkManager networkManager = null) => Of(networkManager).LoadConnectionScenes(conn, sceneLoadData);
        public static void LoadConnectionScenes(NetworkConnection[] conns, SceneLoadData sceneLoadData, NetworkManager networkManager = null) => Of(networkManager).LoadConnectionScenes(conns, sceneLoadData);
        public static void LoadGlobalScenes(SceneLoadData sceneLoadData, NetworkManager networkManager = null) => Of(networkManager).LoadGlobalScenes(sceneLoadData);
        public static void UnloadConnectionScenes(NetworkConnection conn, SceneUnloadData sceneUnloadData, NetworkManager networkManager = null) => Of(networkManager).UnloadConnectionScenes(conn, sceneUnloadData);
        public static void UnloadConnectionScenes(NetworkConnection[] conns, SceneUnloadData sceneUnloadData, NetworkManager networkManager = null) => Of(networkManager).UnloadConnectionScenes(conns, sceneUnloadData);
        public static void UnloadGlobalScenes(SceneUnloadData sceneUnloadData, NetworkManager networkManager = null) => Of(networkManager).UnloadGlobalScenes(sceneUnloadData);

        IEnumerator Load(NetworkConnection[] conns, SceneLoadData data)
        {
            conns = conns.Where(c => c != null && c.IsActive).ToArray();
            var names = data.SceneLookupDatas.Select(l => l.Name).ToList();
            if (data.ReplaceScenes != ReplaceOption.None)
                foreach (var c in conns)
                    foreach (var other in present.Where(p => p.Value.Contains(c) && !names.Contains(p.Key)).Select(p => p.Key).ToList())
                        UnloadConnectionScenes(c, new SceneUnloadData(other));
            var loaded = new List<EngineScene>();
            foreach (var name in names)
            {
                if (!present.ContainsKey(name))
                {
                    if (loading.Add(name))
                    {
                        var op = EngineScenes.LoadSceneAsync(name, UnityEngine.SceneManagement.LoadSceneMode.Additive);
                        while (op != null && !op.isDone) yield return null;
                        loading.Remove(name);
                        present[name] = new HashSet<NetworkConnection>();
                        if (!data.Options.AutomaticallyUnload) kept.Add(name);
                        var fresh = EngineScenes.GetSceneByName(name);
                        if (fresh.IsValid())
                            foreach (var root in fresh.GetRootGameObjects())
                                foreach (var nob in root.GetComponentsInChildren<NetworkObject>(false))
                                    NetworkManager.ServerManager.SpawnSceneObject(nob);
                    }
                    else while (loading.Contains(name)) yield return null;
                }
                if (!present.TryGetValue(name, out var set)) continue;
                foreach (var c in conns) if (c.IsActive) set.Add(c);
                var scene = EngineScenes.GetSceneByName(name);
                if (scene.IsValid()) loaded.Add(scene);
            }
            if (loaded.Count > 0)
                foreach (var nob in data.MovedNetworkObjects)
                    if (nob != null && nob.transform.parent == null) EngineScenes.MoveGameObjectToScene(nob.gameObject, loaded[0]);
            if (data.PreferredActiveScene != null)
            {
                var active = EngineScenes.GetSceneByName(data.PreferredActiveScene.Name);
                if (active.IsValid()) EngineScenes.SetActiveScene(active);
            }
            OnLoadEnd?.Invoke(new SceneLoadEndEventArgs { QueueData = new LoadQueueData { Connections = conns, SceneLoadData = data }, LoadedScenes = loaded.ToArray(), SkippedSceneNames = new string[0] });
        }

        // A dropped connection leaves every scene it had.
        internal void Leave(NetworkConnection conn)
        {
            foreach (var name in present.Where(p => p.Value.Remove(conn)).Select(p => p.Key).ToList()) UnloadIfEmpty(name);
        }

        EngineScene? UnloadIfEmpty(string name)
        {
            if (present[name].Count > 0 || kept.Contains(name)) return null;
            present.Remove(name);
            var scene = EngineScenes.GetSceneByName(name);
            if (!scene.IsValid()) return null;
            foreach (var nob in NetworkManager.ServerManager.Spawned.Values.Where(n => n != null && n.gameObject.scene.name == name).ToList())
                NetworkManager.ServerManager.Forget(nob, false);
            EngineScenes.UnloadSceneAsync(scene);
            return scene;
        }
    }
}
