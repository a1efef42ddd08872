/*
 * Keeps the server's rooms by id, each with its connections, their holes and the match's
 * GameControllerOn. CreateRoom adds a room with its creator. JoinRoom adds a player, and the join
 * that fills the room starts StartMatch. StartMatch shows loading on each client, loads the online
 * scene for those connections and waits for it with a timeout. It then spawns or moves one hole
 * per player and starts the game. RemovePlayerFromRoom despawns the leaver's hole, sends the
 * others back to waiting and drops the room once it is empty.
 */
using System.Collections;
using System.Collections.Generic;
using FishNet;
using FishNet.Connection;
using FishNet.Managing.Scened;
using FishNet.Object;
using UnityEngine;
using Scene = UnityEngine.SceneManagement.Scene;
using USceneManager = UnityEngine.SceneManagement.SceneManager;

// Server side: keeps the rooms, and starts the match when a room fills
public class RoomManager : MonoBehaviour
{
    /// <summary>
    /// The first instance stays; any later one destroys its own object in Awake.
    /// </summary>
    public static RoomManager Instance { get; private set; }

    // The two start points of the holes
    public static Vector3[] beginHolePos = { new Vector3(-3f, 0f, 0f), new Vector3(3f, 0f, 0f) };

    public const string SCENE_ONLINE = "GamePlay_Online";

    [SerializeField] private GameObject holePrefab;     // a NetworkObject with HoleControllerOn
    /// <summary>
    /// Seconds of unscaled time StartMatch waits for the online scene before giving up.
    /// </summary>
    [SerializeField] private float sceneLoadTimeout = 10f;

    private readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        // DontDestroyOnLoad is called only for a root object. When this object has a parent, it
        // stays across scenes only if its parent does.
        if (transform.parent == null)
        {
            DontDestroyOnLoad(gameObject);
        }
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public bool CheckRoomExists(string roomId)
    {
        // A null or empty id never counts as an existing room.
        return !string.IsNullOrEmpty(roomId) && rooms.ContainsKey(roomId);
    }

    public Room GetRoomById(string roomId)
    {
        return !string.IsNullOrEmpty(roomId) && rooms.TryGetValue(roomId, out Room room) ? room : null;
    }

    public void CreateRoom(string roomId, NetworkConnection conn)
    {
        // Creating an id that is already taken does nothing, and the caller is not added to that
        // room.
        if (CheckRoomExists(roomId))
        {
            return;
        }
        Room room = new Room(roomId);
        room.Players.Add(conn);
        rooms[roomId] = room;
        Debug.Log($"Room '{roomId}' created by client {conn.ClientId}");
    }

    public void JoinRoom(string roomId, NetworkConnection conn)
    {
        Room room = GetRoomById(roomId);
        // An unknown room, or a player already in it, is ignored.
        if (room == null || room.Players.Contains(conn))
        {
            return;
        }
        if (room.IsFull)
        {
            Debug.Log($"Room '{roomId}' is full");
            return;
        }

        room.Players.Add(conn);
        Debug.Log($"Client {conn.ClientId} joined room '{roomId}'");
        // Only the join that fills the room starts the match, since a full room turns away any
        // further joins above.
        if (room.IsFull)
        {
            StartCoroutine(StartMatch(room));
        }
    }

    public void RemovePlayerFromRoom(string roomId, NetworkConnection conn)
    {
        Room room = GetRoomById(roomId);
        // Remove returns false when the connection was not in the room, and then nothing else
        // changes.
        if (room == null || !room.Players.Remove(conn))
        {
            return;
        }

        if (room.holeObjects.TryGetValue(conn, out HoleControllerOn hole))
        {
            room.holeObjects.Remove(conn);
            if (hole != null)
            {
                hole.GetComponent<NetworkObject>().Despawn();
            }
        }

        // The match stops; whoever is left waits in the room
        if (room.GameController != null)
        {
            // Only a room whose match was set up has a controller. Its map is reset, and every
            // remaining hole owner is sent back to waiting.
            room.GameController.ResetMap();
            foreach (var other in room.holeObjects.Values)
            {
                if (other != null)
                {
                    other.ClientWaitGame(other.Owner);
                }
            }
        }

        // The room is dropped only once its last player has left.
        if (room.Players.Count == 0)
        {
            rooms.Remove(roomId);
            Debug.Log($"Room '{roomId}' removed");
        }
    }

    private IEnumerator StartMatch(Room room)
    {
        foreach (var conn in room.Players)
        {
            PlayerNetwork player = GetPlayer(conn);
            if (player != null)
            {
                player.TargetShowLoading(conn);
            }
        }

        // Both players get the online level (one scene instance in this process)
        room.SceneLoadData = new SceneLoadData(SCENE_ONLINE);
        // The online level is loaded for the room's connections only.
        InstanceFinder.NetworkManager.SceneManager.LoadConnectionScenes(room.Players.ToArray(), room.SceneLoadData);

        float timeout = sceneLoadTimeout;
        Scene scene = USceneManager.GetSceneByName(SCENE_ONLINE);
        // Polled once per frame with unscaled time, so a zero time scale cannot stall the timeout.
        while (!(scene.IsValid() && scene.isLoaded))
        {
            timeout -= Time.unscaledDeltaTime;
            if (timeout <= 0)
            {
                Debug.LogError($"Scene {SCENE_ONLINE} did not load for room '{room.RoomId}'");
                yield break;
            }
            yield return null;
            scene = USceneManager.GetSceneByName(SCENE_ONLINE);
        }
        // One more frame passes after the scene reports loaded, before its objects are looked up.
        yield return null;

        // A player may have left while the level loaded
        if (!room.IsFull || GetRoomById(room.RoomId) != room)
        {
            yield break;
        }

        // Searches the scene's roots, inactive children included, and falls back to
        // GameControllerOn.Instance.
        GameControllerOn gameController = FindGameController(scene);
        if (gameController == null)
        {
            Debug.LogError($"No GameControllerOn in {SCENE_ONLINE} for room '{room.RoomId}'");
            yield break;
        }
        room.SetGameController(gameController);

        for (int i = 0; i < room.Players.Count; i++)
        {
            NetworkConnection conn = room.Players[i];
            // A hole is spawned when the player has none or it was destroyed. Otherwise the
            // existing hole is moved to its start point and clients are told its new position.
            if (!room.holeObjects.TryGetValue(conn, out HoleControllerOn hole) || hole == null)
            {
                GameObject go = Instantiate(holePrefab, beginHolePos[i % beginHolePos.Length], Quaternion.identity);
                gameController.Spawn(go, conn, scene);
                hole = go.GetComponent<HoleControllerOn>();
                room.holeObjects[conn] = hole;
            }
            else
            {
                hole.transform.position = beginHolePos[i % beginHolePos.Length];
                hole.ClientSetPos(conn, hole.transform.position);
            }
            hole.roomId = room.RoomId;

            PlayerNetwork player = GetPlayer(conn);
            if (player != null)
            {
                player.TargetSetHoleForPlayer(conn, hole);
                player.TargetSetActiveCanvas(conn, false);
            }
            hole.ClientUpdateRoomID(conn, room.RoomId);
        }

        // The game is initialized only after every player has a hole, a room id and a hidden
        // canvas.
        gameController.InitializeGameForRoom(room.RoomId, scene, room);

        // Each hole's owner is told to start once initialization is done.
        foreach (var pair in room.holeObjects)
        {
            pair.Value.ClientStartGame(pair.Key);
        }
    }

    private static GameControllerOn FindGameController(Scene scene)
    {
        foreach (GameObject root in scene.GetRootGameObjects())
        {
            GameControllerOn controller = root.GetComponentInChildren<GameControllerOn>(true);
            if (controller != null)
            {
                return controller;
            }
        }
        return GameControllerOn.Instance;
    }

    private static PlayerNetwork GetPlayer(NetworkConnection conn)
    {
        // A connection's player is the PlayerNetwork on its first object. A null connection or a
        // missing first object gives null.
        return conn != null && conn.FirstObject != null ? conn.FirstObject.GetComponent<PlayerNetwork>() : null;
    }
}
