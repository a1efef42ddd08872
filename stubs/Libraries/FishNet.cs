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
        public static ClientManager ClientManager { get { var n = NetworkManager.Main; return n == null ? null : n.ClientManager; } }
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
        string boundTo;
        int nextClientId, nextObjectId;

        internal ServerManager(NetworkManager manager) { NetworkManager = manager; }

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
            Listening[key] = this;
            boundTo = key;
            Started = true;
            Debug.Log($"Server listening on {key}.");
            return true;
        }

        /// <summary>
        /// The argument is ignored: each connection is dropped at once and each local client is
        /// told through Dropped, whether or not disconnect messages were asked for.
        /// </summary>
        public bool StopConnection(bool sendDisconnectMessages)
        {
            if (!Started) return false;
            foreach (var conn in Clients.Values.ToList()) conn.Disconnect(true);
            foreach (var nob in Spawned.Values.ToList()) Forget(nob, true);
            Listening.Remove(boundTo);
            Started = false;
            return true;
        }

        // A client (local, or a peer when null) is accepted: a new connection, and its player object.
        internal NetworkConnection Accept(ClientManager local)
        {
            var conn = new NetworkConnection(this, nextClientId++, local);
            Clients[conn.ClientId] = conn;
            if (local != null) local.Connection = conn;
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
        }

        internal void SpawnSceneObject(NetworkObject nob)
        {
            if (!Started || nob.IsSpawned) return;
            Register(nob, null, true);
        }

        void Register(NetworkObject n, NetworkConnection owner, bool sceneObject)
        {
            n.Manager = NetworkManager;
            n.Id = nextObjectId++;
            n.IsSceneObject = sceneObject;
            Spawned[n.Id] = n;
            n.SetOwner(owner);
        }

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
        public event Action<ClientConnectionStateArgs> OnClientConnectionState;
        LocalConnectionState state = LocalConnectionState.Stopped;
        int attempt;

        internal ClientManager(NetworkManager manager) { NetworkManager = manager; Connection = new NetworkConnection(null, -1, null); }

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

    public struct ClientConnectionStateArgs
    {
        public LocalConnectionState ConnectionState;
        public ClientConnectionStateArgs(LocalConnectionState state) { ConnectionState = state; }
    }

    // The transport's settings (Tugboat's): where the client connects, where the server binds, the port.
    public class Transport
    {
        string clientAddress = "localhost", bindAddress = "127.0.0.1";
        ushort port = 7770;
        public void SetClientAddress(string address) => clientAddress = address;
        public string GetClientAddress() => clientAddress;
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
    /// <summary>
    /// Disconnect ignores its immediately argument: the server drops the connection at once either
    /// way, where FishNet, given false, lets pending data go out first.
    /// </summary>
    public class NetworkConnection
    {
        internal static readonly NetworkConnection Empty = new NetworkConnection(null, -1, null);
        internal readonly ServerManager Server;
        internal readonly ClientManager Local;   // the local client this connection belongs to; null for a peer
        public int ClientId { get; }
        public bool IsActive { get; internal set; }
        public bool IsValid => ClientId >= 0;
        public bool IsLocalClient => IsActive && Local != null && Local.Connection == this;
        public NetworkObject FirstObject { get; internal set; }
        public HashSet<NetworkObject> Objects { get; } = new HashSet<NetworkObject>();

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
    /// <summary>
    /// RequireOwnership, BufferLast and RunLocally are never read: no ownership check guards a
    /// ServerRpc and nothing is buffered for clients that join later, as FishNet would do.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)] public class ServerRpcAttribute : Attribute { public bool RequireOwnership = true; }
    [AttributeUsage(AttributeTargets.Method)] public class ObserversRpcAttribute : Attribute { public bool BufferLast, RunLocally; }
    [AttributeUsage(AttributeTargets.Method)] public class TargetRpcAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ServerAttribute : Attribute { }

    public class NetworkObject : MonoBehaviour
    {
        [NonSerialized] internal NetworkManager Manager;
        [NonSerialized] NetworkConnection owner;
        [NonSerialized] internal bool IsSceneObject;
        [NonSerialized] internal int Id = -1;

        public bool IsSpawned => Manager != null && Manager.ServerManager.Spawned.TryGetValue(Id, out var n) && ReferenceEquals(n, this);
        public NetworkConnection Owner => IsSpawned && owner != null ? owner : NetworkConnection.Empty;
        public NetworkManager NetworkManager => Manager != null ? Manager : NetworkManager.Main;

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

        /// <summary>
        /// Always destroys the object (a scene object is disabled instead), unlike FishNet's
        /// Despawn, which can take a DespawnType to pool it.
        /// </summary>
        public void Despawn()
        {
            if (!IsSpawned) { Debug.LogWarning($"Despawn: {name} is not spawned."); return; }
            Manager.ServerManager.Forget(this, true);
        }

        internal NetworkBehaviour[] Behaviours() => GetComponentsInChildren<NetworkBehaviour>(true).Where(b => b.NetworkObject == this).ToArray();

        internal void Stopped()
        {
            foreach (var b in Behaviours()) Call(b.OnStopNetwork);
        }

        static void Call(Action a) { try { a(); } catch (Exception e) { Debug.LogException(e); } }

        // Destroyed without a despawn (its scene went, or Destroy): the server forgets it.
        private void OnDestroy() { if (IsSpawned) Manager.ServerManager.Forget(this, false); }
    }

    /// <summary>
    /// Spawning raises no start or ownership callbacks here, such as FishNet's OnStartServer or
    /// OnStartClient; the only network callback is OnStopNetwork, run when the object is despawned,
    /// destroyed, unloaded with its scene or its server stops.
    /// </summary>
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
        public NetworkManager NetworkManager { get { var n = NetworkObject; return n != null ? n.NetworkManager : NetworkManager.Main; } }
        public ServerManager ServerManager { get { var m = NetworkManager; return m == null ? null : m.ServerManager; } }

        public virtual void Awake() { }
        public virtual void OnStopNetwork() { }

        public void Spawn(GameObject go, NetworkConnection ownerConnection = null, EngineScene scene = default) => ServerManager.Spawn(go, ownerConnection, scene);
    }
}

// The next three namespaces are named by scripts' using directives; one type each keeps the namespace.
namespace FishNet.Object.Delegating
{
    public delegate void ClientRpcDelegate(FishNet.Serializing.Reader reader);
}

namespace FishNet.Serializing
{
    // In one process nothing is serialized: RPC arguments are passed as they are.
    public class Reader { }
}

namespace GameKit.Dependencies.Utilities.Types
{
    // Marks a string field that names a scene (an inspector aid).
    [AttributeUsage(AttributeTargets.Field)] public class SceneAttribute : Attribute { }
}

namespace FishNet.Managing.Scened
{
    public class SceneLookupData
    {
        public string Name;
        public SceneLookupData(string name) { Name = name; }
    }

    /// <summary>
    /// Only scene names are carried, with none of the options, replace mode or moved objects that
    /// FishNet's SceneLoadData also holds.
    /// </summary>
    public class SceneLoadData
    {
        public SceneLookupData[] SceneLookupDatas = new SceneLookupData[0];
        public SceneLoadData(string sceneName) : this(new[] { sceneName }) { }
        public SceneLoadData(string[] sceneNames) { SceneLookupDatas = sceneNames.Select(n => new SceneLookupData(n)).ToArray(); }
    }

    public class SceneUnloadData
    {
        public SceneLookupData[] SceneLookupDatas = new SceneLookupData[0];
        public SceneUnloadData(string sceneName) : this(new[] { sceneName }) { }
        public SceneUnloadData(string[] sceneNames) { SceneLookupDatas = sceneNames.Select(n => new SceneLookupData(n)).ToArray(); }
    }

    // FishNet's scene manager in one process: a scene named for connections is loaded additively into the
    // engine once (every connection that has it shares it) and unloaded when no connection still has it.
    // The static forms act on InstanceFinder's NetworkManager (or the one given), for scripts that name the class.
    public class SceneManager
    {
        public NetworkManager NetworkManager { get; }
        readonly Dictionary<string, HashSet<NetworkConnection>> present = new Dictionary<string, HashSet<NetworkConnection>>();
        readonly HashSet<string> loading = new HashSet<string>();

        internal SceneManager(NetworkManager manager) { NetworkManager = manager; }

        // A setting only: in one process an unloaded scene's objects go with it.
        public void SetMoveClientObjects(bool value) { }
        public void LoadConnectionScenes(NetworkConnection[] conns, SceneLoadData sceneLoadData) => NetworkManager.StartCoroutine(Load(conns, sceneLoadData));
        public void UnloadConnectionScenes(NetworkConnection conn, SceneUnloadData sceneUnloadData) => UnloadConnectionScenes(new[] { conn }, sceneUnloadData);
        public void UnloadConnectionScenes(NetworkConnection[] conns, SceneUnloadData sceneUnloadData)
        {
            foreach (var look in sceneUnloadData.SceneLookupDatas)
                if (present.TryGetValue(look.Name, out var set))
                {
                    foreach (var c in conns) if (c != null) set.Remove(c);
                    UnloadIfEmpty(look.Name);
                }
        }

        static SceneManager Of(NetworkManager nm) => (nm != null ? nm : NetworkManager.Main).SceneManager;
        public static void SetMoveClientObjects(bool value, NetworkManager networkManager = null) => Of(networkManager).SetMoveClientObjects(value);
        public static void UnloadConnectionScenes(NetworkConnection conn, SceneUnloadData sceneUnloadData, NetworkManager networkManager = null) => Of(networkManager).UnloadConnectionScenes(conn, sceneUnloadData);

        IEnumerator Load(NetworkConnection[] conns, SceneLoadData data)
        {
            conns = conns.Where(c => c != null && c.IsActive).ToArray();
            var names = data.SceneLookupDatas.Select(l => l.Name).ToList();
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
            }
        }

        // A dropped connection leaves every scene it had.
        internal void Leave(NetworkConnection conn)
        {
            foreach (var name in present.Where(p => p.Value.Remove(conn)).Select(p => p.Key).ToList()) UnloadIfEmpty(name);
        }

        EngineScene? UnloadIfEmpty(string name)
        {
            if (present[name].Count > 0) return null;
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
