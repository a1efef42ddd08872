/*
 * Drives the lobby menu by wiring button listeners in Awake, then connecting to a FishNet server
 * with the typed address and port or the serialized fallbacks. When the client connection starts
 * or stops, it swaps between a connect view and a room panel. Creating, joining and leaving rooms
 * go through the PlayerNetwork component on the connection's first object, which sends server
 * RPCs. The public outcome methods (CreateRoomComplete, RoomExist, RoomNotExist, LoadGameScene,
 * LoadLobbyScene) only change the notify text and panels. A separate bot path opens a difficulty
 * popup, stores the choice in PlayerPrefs and loads the bot scene behind a loading screen.
 */
using UnityEngine;
using UnityEngine.UI;
using FishNet;
using FishNet.Transporting;
using TMPro;
using static UnityEngine.UI.Button;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;

/// <summary>
/// Pairs a difficulty button with the background image that OnBtnModeClick tints to show which
/// difficulty is selected.
/// </summary>
[System.Serializable]
public class ButtonMode
{
    public Button btn;
    public Image bgBtn;
    public BotDifficulty difficult;
}
public class HomeOnMn : MonoBehaviour
{
    [SerializeField] private Button playBtn;
    [SerializeField] private TextMeshProUGUI notify;

    [SerializeField] private GameObject roomPanel;
    [SerializeField] private TMP_InputField ipAddressInputField;
    [SerializeField] private TMP_InputField portInputField;
    [SerializeField] private Button createRoomBtn;
    [SerializeField] private Button leaveRoomBtn;
    [SerializeField] private Button joinRoomBtn;
    [SerializeField] private Button playBotBtn;
    [SerializeField] private TMP_InputField roomInputField;

    [SerializeField] private GameObject canvasLobbyObject;
    /// <summary>
    /// Each entry gets its own listener in Awake; entries that share one difficulty would all be
    /// highlighted together.
    /// </summary>
    [SerializeField] private List<ButtonMode> buttonModes;
    [SerializeField] private GameObject popupModeChoosen;
    [SerializeField] private Button botModePlayBtn;

    [SerializeField] private Button settingBtn;

    /// <summary>
    /// Fallback address, used when the address field is blank or whitespace.
    /// </summary>
    [SerializeField] private string ipAddress = "203.0.113.10";
    /// <summary>
    /// Fallback port, used when the port field text does not parse as a ushort.
    /// </summary>
    [SerializeField] private ushort port = 7777;

    private void Awake()
    {
        Application.targetFrameRate = 60;

        // RemoveAllListeners clears only runtime listeners, so each button ends up with exactly
        // one code-added handler while Inspector-set listeners stay in place.
        playBotBtn.onClick.RemoveAllListeners();
        playBotBtn.onClick.AddListener(OnPlayBotClick);

        playBtn.onClick.RemoveAllListeners();
        playBtn.onClick.AddListener(OnPlayButtonClicked);

        createRoomBtn.onClick.RemoveAllListeners();
        createRoomBtn.onClick.AddListener(OnCreateRoomClicked);

        joinRoomBtn.onClick.RemoveAllListeners();
        joinRoomBtn.onClick.AddListener(OnJoinRoomClicked);

        leaveRoomBtn.onClick.RemoveAllListeners();
        leaveRoomBtn.onClick.AddListener(OnLeaveRoomClick);

        SetNotifyText("");

        // The lambda captures each buttonMode separately, so every button reports its own
        // difficulty rather than the last one in the list.
        buttonModes.ForEach(buttonMode =>
        {
            buttonMode.btn.onClick.RemoveAllListeners();
            buttonMode.btn.onClick.AddListener(() =>
            {
                OnBtnModeClick(buttonMode.difficult);
            });
        });

        botModePlayBtn.onClick.RemoveAllListeners();
        botModePlayBtn.onClick.AddListener(OnLoadScenePlayBot);
    }

    private void Start()
    {
        // The connection-state handler is attached here and detached in OnDestroy; the null check
        // there lets teardown go ahead when ClientManager is unavailable.
        InstanceFinder.ClientManager.OnClientConnectionState += OnClientConnectionState;
    }

    private void OnDestroy()
    {
        if (InstanceFinder.ClientManager != null)
        {
            InstanceFinder.ClientManager.OnClientConnectionState -= OnClientConnectionState;
        }
    }

    private void OnSettingBtnClick()
    {
    }

    private void OnPlayButtonClicked()
    {
        Transport transport = InstanceFinder.NetworkManager.TransportManager.Transport;
        transport.SetClientAddress(string.IsNullOrWhiteSpace(ipAddressInputField.text) ? ipAddress : ipAddressInputField.text.Trim());
        // For example, "8000" gives 8000, while "70000" or "abc" fails the ushort parse and falls
        // back to 7777.
        transport.SetPort(ushort.TryParse(portInputField.text, out ushort typedPort) ? typedPort : port);
        InstanceFinder.ClientManager.StartConnection();
        // This only reports that a connection attempt began; success or failure arrives later
        // through OnClientConnectionState.
        SetNotifyText("Connecting...");
    }

    public void OnBtnModeClick(BotDifficulty difficult)
    {
        // The difficulty is stored as its integer value under the key "BotDifficulty".
        PlayerPrefs.SetInt("BotDifficulty", (int)difficult);

        // The selected difficulty's background goes full white, and all others are greyed to 140.
        foreach(var b in buttonModes)
        {
            if(b.difficult == difficult)
            {
                b.bgBtn.color = new Color32(255, 255, 255, 255);
            }
            else
            {
                b.bgBtn.color = new Color32(140, 140, 140, 255);
            }
        }
    }

    public void OnLoadScenePlayBot()
    {
        // The scene load is passed as a callback, so the loading canvas coroutine, run on this
        // MonoBehaviour, decides when it happens.
        base.StartCoroutine(Singleton<CanvasLoading>.Instance.OpenLoadingGamePlay(() => SceneManager.LoadScene("GamePlay_Bot")));
    }

    private void OnClientConnectionState(ClientConnectionStateArgs args)
    {
        // Only Started and Stopped change the UI; intermediate states are ignored.
        if (args.ConnectionState == LocalConnectionState.Started)
        {
            ConnectedServer();
        }
        else if (args.ConnectionState == LocalConnectionState.Stopped)
        {
            // Khi ngắt kết nối
            SetNotifyText("Disconnected from Server!");
            // Restores the connect view, the reverse of ConnectedServer.
            playBtn.gameObject.SetActive(true);
            ipAddressInputField.gameObject.SetActive(true);
            portInputField.gameObject.SetActive(true);
            roomPanel.gameObject.SetActive(false);
        }
    }
    private void ConnectedServer()
    {
        SetNotifyText("Connected to Server!");
        playBtn.gameObject.SetActive(false);
        ipAddressInputField.gameObject.SetActive(false);
        portInputField.gameObject.SetActive(false);
        roomPanel.gameObject.SetActive(true);
    }
    public void OnClosePopupModeChoosen()
    {
        popupModeChoosen.SetActive(false);
    }


    private void OnCreateRoomClicked()
    {
        // The text is trimmed before validation, so "  abc  " is checked as "abc" (3 characters).
        string name = roomInputField.text.Trim();
        if (!ValidateRoomName(name)) return;

        // Assumes the connection's first object carries PlayerNetwork; if it does not, nothing is
        // sent and no message is shown.
        if (InstanceFinder.ClientManager.Connection.IsActive)
        {
            PlayerNetwork player = InstanceFinder.ClientManager.Connection.FirstObject.GetComponent<PlayerNetwork>();
            if (player != null)
            {
                // The text only confirms the request was sent; the outcome appears when a public
                // outcome method such as CreateRoomComplete or RoomExist is invoked.
                SetNotifyText($"Creating room '{name}'...");
                // Gửi lệnh tạo phòng từ client dưới dạng ServerRPC
                player.SetRoomIdServerRpc(name);
            }
        }
        else
        {
            SetNotifyText("Not connected to server!");
        }
    }

    private void OnJoinRoomClicked()
    {
        string name = roomInputField.text.Trim();
        if (!ValidateRoomName(name)) return;

        if (InstanceFinder.ClientManager.Connection.IsActive)
        {
            PlayerNetwork player = InstanceFinder.ClientManager.Connection.FirstObject.GetComponent<PlayerNetwork>();
            if (player != null)
            {
                SetNotifyText($"Joining room '{name}'...");
                // Gửi lệnh tham gia phòng từ client dưới dạng ServerRPC
                player.JoinRoomServerRpc(name);
            }
        }
        else
        {
            SetNotifyText("Not connected to server!");
        }
    }

    private void OnLeaveRoomClick()
    {
        // When the client is not connected, this does nothing and shows no message.
        if (InstanceFinder.ClientManager.Connection.IsActive)
        {
            PlayerNetwork player = InstanceFinder.ClientManager.Connection.FirstObject.GetComponent<PlayerNetwork>();
            // Leaving requires a non-empty roomId on the player.
            if (player != null && !string.IsNullOrEmpty(player.roomId))
            {
                // Gửi lệnh rời phòng từ client dưới dạng ServerRPC
                player.LeaveRoomServerRpc(false);

                SetNotifyText("Left Room!");
                // The UI switches back immediately, without waiting for any server reply.
                roomPanel.SetActive(true);
                leaveRoomBtn.gameObject.SetActive(false);
            }
            else
            {
                SetNotifyText("No room assigned!");
            }
        }
    }
    
    public void OnPlayBotClick()
    {
        popupModeChoosen.SetActive(true);
        // The selection is reset to Easy every time the popup opens.
        OnBtnModeClick(BotDifficulty.Easy);
    }

    /// <summary>
    /// A name is valid at 1 to 15 characters after trimming; a 16-character name is rejected with a
    /// message.
    /// </summary>
    private bool ValidateRoomName(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            SetNotifyText("Room name cannot be empty!");
            return false;
        }

        if (name.Length > 15)
        {
            SetNotifyText("Room name must be 15 characters or fewer!");
            return false;
        }

        return true;
    }

    private void SetNotifyText(string text)
    {
        // The notify label is optional; without it, every status message is dropped silently.
        if (notify != null)
        {
            notify.text = text;
        }
    }

    /// <summary>
    /// Hides the room panel and shows the leave button while waiting in the room.
    /// </summary>
    public void CreateRoomComplete()
    {
        SetNotifyText("Room created successfully! Waiting for other players...");
        roomPanel.SetActive(false);
        leaveRoomBtn.gameObject.SetActive(true);
    }

    public void RoomExist()
    {
        SetNotifyText("Room already exists!");
    }

    public void RoomNotExist()
    {
        SetNotifyText("Room not exists!");
    }

    /// <summary>
    /// Only hides the lobby canvas and loads no scene itself.
    /// </summary>
    public void LoadGameScene()
    {
        canvasLobbyObject.SetActive(false);
    }

    /// <summary>
    /// Returns to the lobby state: canvas shown, room panel open, leave button hidden.
    /// </summary>
    public void LoadLobbyScene()
    {
        canvasLobbyObject.SetActive(true);
        leaveRoomBtn.gameObject.SetActive(false);
        roomPanel.SetActive(true);
    }
}
