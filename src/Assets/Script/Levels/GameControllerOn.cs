/*
 * Runs one two-player networked round on the FishNet server and mirrors its state to clients. The
 * server loads map and level JSON through Addressables, spawns tile and item network objects into
 * the room's scene, then half a second later sends the item and tile lists, room id and start flag
 * to observers. A coroutine counts the round down one second at a time and pauses while the freeze
 * flag is set. The round ends when time runs out or when the eaten count reaches the spawned
 * count. Scores live only in a server-side dictionary; observers get the final list and work out
 * win, loss or draw locally. Retry requests from both players clear the map, swap the holes to new
 * start points and start a fresh round.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using FishNet.Connection;
using FishNet.Object;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using UnityEngine.AddressableAssets;
using FishNet.Managing;

public class GameControllerOn : NetworkBehaviour
{
    public List<ItemControllerOn> listItem = new();
    public List<Transform> listGrid = new();
    public static UnityAction CreateItemTargetAction;

    [SerializeField] private Transform TF_ListItem, TF_ListTileMap;

    public Dictionary<NetworkObject, ItemController> spawnedItems = new();
    public static GameControllerOn Instance { get; private set; }
    public int totalItemsSpawned;
    public int totalItemsEaten;
    public string roomId;
    public bool isGameStarted;
    public LevelData levelData;

    private UIRender uiRender;
    private Room currentRoom;
    private Scene currentScene;
    /// <summary>
    /// Server-only scores keyed by connection: filled in InitializeGameForRoom, emptied by ResetMap
    /// and refilled by RestartGame.
    /// </summary>
    private Dictionary<NetworkConnection, int> playerScores = new();
    /// <summary>
    /// A set, so repeated retry requests from the same connection count once toward the two needed.
    /// </summary>
    private HashSet<NetworkConnection> retryRequests = new();

    /// <summary>
    /// Seconds left in the round; it starts at TIMEPLAY and drops by whole seconds.
    /// </summary>
    private float timeRemaining;
    private bool isTimerRunning;
    private Coroutine timerCoroutine;
    /// <summary>
    /// Round length in seconds, read each time a round starts.
    /// </summary>
    public static int TIMEPLAY = 30;
    /// <summary>
    /// Read by TimerCountdown on the server; it is set through ServerSetFreezeTime and mirrored to
    /// clients.
    /// </summary>
    public bool isFreezingTime = false;
    public override void Awake()
    {
        base.Awake();
        // Each controller overwrites the static reference when it wakes, so Instance points at the
        // most recently awakened one.
        Instance = this;
    }

    #region Scene 

    [ObserversRpc]
    public void SetRoomId(string roomId)
    {
        this.roomId = roomId;
    }

    [ObserversRpc]
    public void SetListItem(List<ItemControllerOn> listItem, List<Transform> listTileMap, int numOfItemSpawn, LevelData levelData=null)
    {
        // On a mismatch, such as 5 against 4, it returns before touching any state, so the client
        // keeps its previous lists.
        if (numOfItemSpawn != listItem.Count)
        {
            Debug.LogError($"Mismatch in number of items spawned: {numOfItemSpawn} != {listItem.Count}");
            return;
        }
         this.levelData = levelData;
        // Falls back to a tag lookup when no serialized parent is set; if the tag is not found,
        // the reference stays null and the reparenting below is skipped.
        if (TF_ListItem == null)
        {
            var itemGroup = GameObject.FindGameObjectWithTag("ListItem");
            TF_ListItem = itemGroup ? itemGroup.transform : null;
        }

        if (TF_ListTileMap == null)
        {
            var gridGroup = GameObject.FindGameObjectWithTag("ListGrid");
            TF_ListTileMap = gridGroup ? gridGroup.transform : null;
        }

        this.listItem = listItem;
        if (TF_ListItem)
        {
            foreach (var item in listItem)
                item.transform.parent = TF_ListItem;
        }

        this.listGrid = listTileMap;
        if (TF_ListTileMap)
        {
            foreach (var gridTile in listTileMap)
                gridTile.parent = TF_ListTileMap;
        }

        totalItemsSpawned = numOfItemSpawn;
       
        Debug.Log("1");
        BoosterInGameCTL.Instance.InitItemsTargetList();
        Debug.Log("2");



    }

    [ObserversRpc]
    private void RpcShowResultPanel(List<PlayerScore> scores)
    {
        // The UIRender lookup is done once and cached for later result, timer and score updates.
        if (uiRender == null)
        {
            uiRender = FindFirstObjectByType<UIRender>();
        }
        if (uiRender != null)
        {
            int localClientId = NetworkManager.ClientManager.Connection.ClientId;
            int localScore = scores.FirstOrDefault(s => s.clientId == localClientId).score;
            int maxScore = scores.Max(s => s.score);
            bool isWinner = localScore == maxScore && scores.Count(s => s.score == maxScore) == 1;
            bool isDraw = scores.Count(s => s.score == maxScore) > 1;

            uiRender.ShowResultPopup(isWinner, isDraw);
        }
        else
        {
            Debug.LogError($"UIRender not found on client {NetworkManager.ClientManager.Connection.ClientId} for room {roomId}");
        }
    }

    [ObserversRpc]
    private void SetGameStart(bool started)
    {
        isGameStarted = started;
    }

    [ObserversRpc]
    private void UpdateTimerUI(float time)
    {
        if (uiRender == null)
        {
            uiRender = FindFirstObjectByType<UIRender>();
        }
        if (uiRender != null)
        {
            // Rounds up, so a remaining time of 0.4 would show as 1; the countdown only uses whole
            // seconds.
            uiRender.UpdateTimeText(Mathf.CeilToInt(time));
        }
        else
        {
            Debug.LogError("uiRender is null when updating timer UI!");
        }
    }

    #endregion
    #region Server-side logic
    [Server]
    public void InitializeGameForRoom(string roomId, Scene loadScene, Room room)
    {
        Singleton<GameData>.Instance.m_currentLevel = 1;
        
        SpawnInitialItems(loadScene, roomId);
        playerScores.Clear();
        this.currentRoom = room;
        this.currentScene = loadScene;
        foreach (var conn in currentRoom.Players)
        {
            playerScores[conn] = 0;
        }

        timeRemaining = TIMEPLAY;
        isTimerRunning = true;

        if (timerCoroutine != null)
        {
            StopCoroutine(timerCoroutine);
            timerCoroutine = null;
        }
        timerCoroutine = StartCoroutine(TimerCountdown());
    }

    [Server]
    private IEnumerator TimerCountdown()
    {
        // The server flag is set at once, while clients only get true after the one-second wait
        // below.
        isGameStarted = true;
        UpdateTimerUI(timeRemaining);

        yield return new WaitForSeconds(1f);

        SetGameStart(true);

        while (timeRemaining > 0 && isTimerRunning){
         // When the wait ends, the loop still subtracts a second right away, without a fresh
         // one-second delay.
         if(isFreezingTime)
            yield return new WaitUntil(()=>!isFreezingTime);
           timeRemaining -= 1f;
            UpdateTimerUI(timeRemaining);

            if (timeRemaining <= 0)
            {
                isTimerRunning = false;
                // This is skipped if the round already ended because every item was eaten, which
                // cleared isGameStarted, so the result is not sent twice.
                if (isGameStarted) EndGameAndShowResult();
            }

            yield return new WaitForSeconds(1f); // Mỗi giây cập nhật quả thời gian
        }
    }
    
    [ServerRpc(RequireOwnership = false)]
    public void ServerSetFreezeTime(bool isFreezing)
    {
        isFreezingTime = isFreezing;
        Debug.Log("ServerBeginStopTimeCD");
        ObserverSetFreezeTime(isFreezing);
    }
    
    [ObserversRpc]
    private void ObserverSetFreezeTime(bool isFreezing)
    {
        isFreezingTime = isFreezing;
        Debug.Log("ClientBeginStopTimeCD");
    }
    private bool CheckFreezingTime()
    {
        return !isFreezingTime;
    }

    

    [Server]
    public void UpdatePlayerScore(NetworkConnection playerConn, int scoreDelta)
    {
        if (!playerScores.ContainsKey(playerConn))
        {
            Debug.LogWarning($"Player {playerConn.ClientId} not found in room {roomId}");
            return;
        }
        playerScores[playerConn] += scoreDelta;
        totalItemsEaten++;
        if(currentRoom!=null)
        foreach (var conn in currentRoom.Players)
        {
            // The opponent is the first other player in the room; if a player is alone, the
            // opponent is null and the enemy score sent is 0.
            var enemyConn = currentRoom.Players.FirstOrDefault(c => c != conn);
            var yourScore = playerScores[conn];
            var enemyScore = enemyConn != null ? playerScores[enemyConn] : 0;
            UpdateScoreUI(conn, yourScore, enemyScore, totalItemsEaten);
        }
        else
        {
            Debug.Log("Room null!");
        }

        // Example: with 40 spawned items, the 40th call ends the round.
        if (totalItemsEaten >= totalItemsSpawned)
        {
            EndGameAndShowResult();
        }
    }

    [Server]
    private void EndGameAndShowResult()
    {
        if (currentRoom == null || currentRoom.Players.Count != 2)
        {
            Debug.LogError($"Invalid room state for room {roomId}: Player count = {currentRoom?.Players.Count}");
            return;
        }

        isGameStarted = false;
        isTimerRunning = false;
        SetGameStart(false);

        // Tạo danh sách PlayerScore từ playerScores
        var playerScoreList = new List<PlayerScore>();
        foreach (var conn in currentRoom.Players)
        {
            var score = playerScores.ContainsKey(conn) ? playerScores[conn] : 0;
            playerScoreList.Add(new PlayerScore(conn.ClientId, score));
        }

        // Gửi danh sách score tới client
        RpcShowResultPanel(playerScoreList);
    }

    [TargetRpc]
    private void UpdateScoreUI(NetworkConnection conn, int yourScore, int enemyScore, int newTotalItemEaten)
    {
        totalItemsEaten = newTotalItemEaten;
        if (conn != NetworkManager.ClientManager.Connection) return;
        if (uiRender == null)
        {
            uiRender = FindFirstObjectByType<UIRender>();
        }
        if (uiRender != null)
        {
            uiRender.UpdateScore(yourScore, enemyScore);
        }
        else
        {
            Debug.LogError("uiRender is null on client!");
        }
    }
    #endregion

    #region Restar game

    [Server]
    public void DespawnAllItems()
    {
        foreach (var itemController in listItem)
        {
            // Unity's null check skips entries whose objects are already destroyed, such as items
            // despawned during play.
            if (itemController != null && itemController.gameObject != null)
            {
                var netObj = itemController.GetComponent<NetworkObject>();
                if (netObj != null)
                {
                    netObj.Despawn();
                }
            }
        }
        listItem.Clear();
        totalItemsSpawned = 0;

        foreach (var grid in listGrid)
        {
            if (grid != null && grid.gameObject != null)
            {
                var netObj = grid.GetComponent<NetworkObject>();
                if (netObj != null)
                {
                    netObj.Despawn();
                }
            }
        }
        listGrid.Clear();

        SetListItem(listItem, listGrid, 0);
    }

    [ServerRpc(RequireOwnership = false)]
    public void RequestRetryServerRpc(NetworkConnection conn)
    {
        if (currentRoom == null || !currentRoom.Players.Contains(conn))
        {
            Debug.LogWarning($"Player {conn.ClientId} not in room {roomId}");
            return;
        }

        if (currentRoom.Players.Count < 2) return;

        retryRequests.Add(conn);
        if (retryRequests.Count >= 2 && currentRoom.Players.Count == 2)
        {
            RestartGame();
        }
    }

    [Server]
    public void ResetMap()
    {
        totalItemsEaten = 0;
        playerScores.Clear();
        retryRequests.Clear();
        DespawnAllItems();

        if (timerCoroutine != null)
        {
            StopCoroutine(timerCoroutine);
            timerCoroutine = null;
        }
        if (isGameStarted)
        {
            isGameStarted = false;
            SetGameStart(false);
        }
    }

    [Server]
    private void RestartGame()
    {
        if (currentRoom == null)
        {
            Debug.LogError($"Cannot restart game: Room {roomId} is null");
            return;
        }

        ResetMap();

        foreach (var conn in currentRoom.Players)
        {
            playerScores[conn] = 0;
            UpdateScoreUI(conn, 0, 0, 0);
        }

        List<HoleControllerOn> lsHole = currentRoom.holeObjects.Values?.ToList();
        if (lsHole != null && lsHole.Count == 2)
        {
            // Chọn hố ngẫu nhiên cho mỗi client
            var firstHoleStartIndex = UnityEngine.Random.Range(0, 2);
            lsHole[0].transform.position = RoomManager.beginHolePos[firstHoleStartIndex];
            lsHole[0].ClientSetPosAndRestart(lsHole[0].Owner, lsHole[0].transform.position);
            lsHole[1].transform.position = RoomManager.beginHolePos[firstHoleStartIndex == 0 ? 1 : 0];
            lsHole[1].ClientSetPosAndRestart(lsHole[1].Owner, lsHole[1].transform.position);
       }
        else
        {
            Debug.LogError($"Invalid hole list for room {roomId}");
        }

        // This schedules another delayed SetListItem, SetRoomId and SetGameStart(true) for half a
        // second later.
        SpawnInitialItems(currentScene, roomId);
        foreach (var hole in lsHole)
        {
            hole.ClientStartGame(hole.Owner);
        }
        timeRemaining = TIMEPLAY;
        isTimerRunning = true;
        timerCoroutine = StartCoroutine(TimerCountdown());
    }
    #endregion



    #region Spawn logic
    [Server]
    public List<NetworkObject> SpawnInitialItems(Scene loadScene, string roomID)
    {
        List<NetworkObject> networkObjects = new List<NetworkObject>();

        Singleton<GameData>.Instance.m_currentLevel = 1;
        RoomManager.Instance.GetRoomById(roomID);

        // Tải MapData
        MapData mapData = new MapData();
        bool mapLoaded = false;
        // Both asset paths come from the cSVLevelData entry for the current level.
        string mapPath = Singleton<GameData>.Instance.cSVLevelData[Singleton<GameData>.Instance.m_currentLevel].URLMap;
        var mapHandle = Addressables.LoadAssetAsync<TextAsset>(mapPath);
        TextAsset mapJson = mapHandle.WaitForCompletion();
        if (mapJson != null)
        {
            mapData = JsonUtility.FromJson<MapData>(mapJson.text);
            mapLoaded = true;
            Addressables.Release(mapHandle);
        }
        else
        {
            Debug.LogError($"[Addressables] Load map JSON failed: " + mapPath);
        }

        // Tải LevelData
        LevelData levelData = new LevelData();
     
        bool levelLoaded = false;
        string levelPath = Singleton<GameData>.Instance.cSVLevelData[Singleton<GameData>.Instance.m_currentLevel].URLLevel;
        var levelHandle = Addressables.LoadAssetAsync<TextAsset>(levelPath);
        TextAsset levelJson = levelHandle.WaitForCompletion();
        if (levelJson != null)
        {
            levelData = JsonUtility.FromJson<LevelData>(levelJson.text);
            levelLoaded = true;
            Addressables.Release(levelHandle);
        }
        else
        {
            Debug.LogError($"[Addressables] Load level JSON failed: " + levelPath);
        }

        // Spawn TileMap
        if (mapLoaded)
        {
            foreach (var tile in mapData.tiles)
            {
                GameObject prefab = ObjectPoolingManager.Instance.GetPrefabOnByName(tile.name);
                if (prefab == null)
                {
                    Debug.LogError($"Prefab not found for name: {tile.name}");
                    continue;
                }

                foreach (var gridTile in tile.posObject)
                {
                    var go = UnityEngine.Object.Instantiate(prefab, gridTile.position, Quaternion.Euler(gridTile.rotation));
                    go.transform.localScale = gridTile.scale;
                    // Passing loadScene puts the spawned object in the room's scene.
                    Spawn(go, null, loadScene);
                    go.GetComponent<ItemGridControllerOn>().Init(gridTile.scale, gridTile.rotation);
                    listGrid.Add(go.transform);
                    networkObjects.Add(go.GetComponent<NetworkObject>());
                }
            }
        }

        // Spawn Object Items
        if (levelLoaded)
        {
            foreach (var obj in levelData.objects)
            {
                // Every item is initialised with index -1 and the room id.
                int index = -1;
                GameObject prefab = ObjectPoolingManager.Instance.GetPrefabOnByName(obj.name);
                if (prefab == null)
                {
                    Debug.LogError($"Prefab not found for name: {obj.name}");
                    continue;
                }

                foreach (var objectTile in obj.posObject)
                {
                    var go = UnityEngine.Object.Instantiate(prefab, objectTile.position, Quaternion.Euler(objectTile.rotation));
                    go.transform.localScale = objectTile.scale;
                    Spawn(go, null, loadScene);
                    var item = go.GetComponent<ItemControllerOn>();
                    listItem.Add(item);
                    item.Init(objectTile.scale, objectTile.exp, objectTile.rotation, index, roomID);
                    networkObjects.Add(go.GetComponent<NetworkObject>());
                }
            }
        }

        // listItem is appended to, not cleared, here. The count covers only this round's items
        // when DespawnAllItems has emptied the list beforehand, as RestartGame does through
        // ResetMap.
        totalItemsSpawned = listItem.Count;
        StartCoroutine(WaitSceneLoad(listItem, listGrid, roomID, totalItemsSpawned, levelData));
        return networkObjects;
    }


    [Server]
    private IEnumerator WaitSceneLoad(List<ItemControllerOn> items, List<Transform> listGrid, string roomID, int totalItemSpawn, LevelData lvData)
    {
        yield return new WaitForSeconds(0.5f);
        SetListItem(items, listGrid, totalItemSpawn, lvData);
        SetRoomId(roomID);
        SetGameStart(true);
    }
    #endregion

    [Server]
    public void DespawnItem(ItemControllerOn item)
    {
        if (item != null && listItem.Contains(item))
        {
            var netObj = item.GetComponent<NetworkObject>();
            if (netObj != null)
            {
                netObj.Despawn();
            }
        }
    }
}
