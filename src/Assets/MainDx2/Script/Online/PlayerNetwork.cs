/*
 * Per-player network object through which the owning client asks the server to create, join or
 * leave a room by id. Server RPCs check the scene's RoomManager and set roomId on the server copy.
 * They echo it to the owner through TargetSetRoomId and report the outcome through targeted RPCs.
 * On the client, those RPCs act only when this instance is the owner, and they forward to the
 * HomeOnMn UI found at Start.
 */
using FishNet;
using FishNet.Connection;
using FishNet.Managing;
using FishNet.Managing.Scened;
using FishNet.Object;
using FishNet.Transporting;
using UnityEngine;

public class PlayerNetwork : NetworkBehaviour
{
    public string roomId;
    [SerializeField]
    private HoleControllerOn holeOwner;
    /// <summary>
    /// Found once in Start; while null, the owner-side UI RPCs do nothing.
    /// </summary>
    private HomeOnMn home;
    private RoomManager roomManager;
    private Coroutine showLoadingCoroutine;

    void Start()
    {
        home = FindFirstObjectByType<HomeOnMn>();
        SceneManager.SetMoveClientObjects(true);
    }

    [ServerRpc(RequireOwnership = true)]
    public void SetRoomIdServerRpc(string roomId)
    {
        // Creating needs an unused id: set the id, tell the owner, create the room, then signal
        // completion.
        if (CheckRoomExists(roomId))
        {
            TargetRoomExist(base.Owner);
            return;
        }
        this.roomId = roomId;
        TargetSetRoomId(base.Owner, roomId);
        CreateRoom(roomId);
        TargetCreateRoomComplete(base.Owner);
    }

    [ServerRpc(RequireOwnership = true)]
    public void JoinRoomServerRpc(string roomId)
    {
        // Joining is the reverse of creating: the id must already exist, or the owner is told it
        // does not.
        if (CheckRoomExists(roomId))
        {
            this.roomId = roomId;
            TargetSetRoomId(base.Owner, roomId);
            JoinRoom(roomId);
            return;
        }

        TargetNotRoomExist(base.Owner);
    }

    [ServerRpc(RequireOwnership = true)]
    public void LeaveRoomServerRpc(bool isInRoom = false)
    {
        // An empty roomId means no room, so a repeated leave removes the player only once.
        if (!string.IsNullOrEmpty(roomId))
        {
            RemovePlayerFromRoom(roomId);
            roomId = "";
            TargetSetRoomId(base.Owner, "");
        }
        // isInRoom defaults to false, so only callers passing true unload the online scene for
        // this connection and send the lobby reload.
        if (isInRoom)
        {
            SceneManager.UnloadConnectionScenes(base.Owner, new SceneUnloadData(RoomManager.SCENE_ONLINE));
            TargetReloadUILobby(base.Owner);
        }
    }

    [TargetRpc]
    public void TargetReloadUILobby(NetworkConnection conn)
    {
       if (IsOwner && home != null)
        {
            home.LoadLobbyScene();
        }
    }

    [TargetRpc]
    public void TargetSetRoomId(NetworkConnection conn, string roomId)
    {
        this.roomId = roomId;
        Debug.Log("Player setRoom: " + roomId);
    }

    [TargetRpc]
    void TargetCreateRoomComplete(NetworkConnection conn)
    {
        if (IsOwner && home != null)
            home.CreateRoomComplete();
    }

    [TargetRpc]
    public void TargetSetHoleForPlayer(NetworkConnection conn, HoleControllerOn hole)
    {
        holeOwner = hole;
    }

    [TargetRpc]
    void TargetRoomExist(NetworkConnection conn)
    {
        if (IsOwner && home != null)
            home.RoomExist();
    }

    [TargetRpc]
    void TargetNotRoomExist(NetworkConnection conn)
    {
        if (IsOwner && home != null)
            home.RoomNotExist();
    }

    [TargetRpc]
    public void TargetSetActiveCanvas(NetworkConnection conn, bool active)
    {
        // Unity's bool conversion also treats a destroyed HomeOnMn as absent.
        if (IsOwner && home)
        {
            // true returns to the lobby and false loads the game scene.
            if (active)
            {
                home.LoadLobbyScene();
            }
            else
            {
                home.LoadGameScene();
            }
        }


    }

    [TargetRpc]
    public void TargetShowLoading(NetworkConnection conn)
    {
        // Stopping any running loading coroutine first keeps two loading sequences from
        // overlapping.
        if (showLoadingCoroutine != null)
        {
            StopCoroutine(showLoadingCoroutine);
            showLoadingCoroutine = null;
        }

        if (Singleton<CanvasLoading>.Instance)
        {
            showLoadingCoroutine = StartCoroutine(Singleton<CanvasLoading>.Instance.OpenLoadingGamePlay(null));
        }
    }

    private RoomManager GetRoomManager()
    {
        // Cached after the first successful lookup; while still null, every call searches the
        // scene again.
        if (roomManager == null)
        {
            roomManager = FindFirstObjectByType<RoomManager>();
        }
        return roomManager;
    }

    private bool CheckRoomExists(string roomId)
    {
        return GetRoomManager().CheckRoomExists(roomId);
    }

    private void CreateRoom(string roomId)
    {
        GetRoomManager().CreateRoom(roomId, base.Owner);
    }

    private void RemovePlayerFromRoom(string roomId)
    {
        GetRoomManager().RemovePlayerFromRoom(roomId, base.Owner);
    }

    private void JoinRoom(string roomId)
    {
        GetRoomManager().JoinRoom(roomId, base.Owner);
    }

    public HoleControllerOn GetHoleOwner()
    {
        return holeOwner;
    }
}
