/*
 * Runs a player-controlled hole in an online match over FishNet. The owning client reads a
 * floating joystick, smooths the direction, turns the skin and moves a CharacterController. It
 * sends rotation changes through the server to the other players in the room. Swallowing an item
 * takes two calls: the server adds the item's exp and score, then the owner is told to check
 * whether exp reached the size table's threshold, which asks the server to grow the hole and
 * broadcast the new size, scale and speed. Boosters are timed by a start DateTime that each
 * FixedUpdate compares with the wall clock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using FishNet.Connection;
using FishNet.Object;
using FishNet.Transporting;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Network behaviour for one hole. Every client holds an instance, but only the owner's copy reads
/// input, runs boosters and sends ServerRpcs.
/// </summary>
public class HoleControllerOn : NetworkBehaviour
{
    [Header("Move")]
    private FloatingJoystick floatingJoystick;
    [Header("Level Upgrade")]
    [SerializeField] private Slider sliderLevel;
    /// <summary>
    /// Row index into GameData.cSVHoleDatas. OnInit sets it to 1, ServerUpSize raises it by one per
    /// level, and ClientUpSize copies the server's value to clients.
    /// </summary>
    [SerializeField] private int m_currentSize;
    /// <summary>
    /// Exp collected toward the next size. The server adds item bonuses and subtracts the threshold
    /// on level-up, and the owner gets the server total through ClientUpdateExp.
    /// </summary>
    public int m_currentExp;
    /// <summary>
    /// Killed before each new slider tween so only one animation drives the level slider.
    /// </summary>
    private Tween tweenSlider;

    [SerializeField] private CharacterController characterController;
    [SerializeField] private ParticleSystem VFX_Flash, VFX_AddTime, VFX_LevelUp, 
        VFX_BoosterMagnet, VFX_BoosterFreeze, VFX_StunByBomb;
    [SerializeField] private TextMeshProUGUI txtSize;
    [SerializeField] private Slider sliderStun;
    [SerializeField] private TextMeshProUGUI txttimeStun;
    [SerializeField] private LayerMask layerItem;
    [SerializeField] private ParticleSystem VFX_EndGame;

    [SerializeField] private GameObject arrow;
    /// <summary>
    /// Horizontal scale of the hole, applied to x and z while y stays 1. It comes from the table's
    /// Scale, plus 0.5 while the upsize booster runs, and it also sets the magnet radius and the
    /// camera size.
    /// </summary>
    public float m_scale;
    public bool isMagnet;
    [SerializeField] private Transform tf_Hole;
    /// <summary>
    /// Each booster has a flag and a start time. CheckBooster compares start plus duration with
    /// DateTime.Now, so durations follow the wall clock and not game time.
    /// </summary>
    private DateTime dateTimeStart_Magnet;
    public bool isUpSize;
    private DateTime dateTimeStart_UpSize;
    public bool isIndicator;
    private DateTime dateTimeStart_Indicator;
    public bool isFreeze;
    private DateTime dateTimeStart_Freeze;
    public bool isFlash;
    private DateTime dateTimeStart_Flash;
    /// <summary>
    /// Units moved per second at full joystick. The 0.045 set at startup lasts only until OnInit
    /// replaces it with the table speed.
    /// </summary>
    [SerializeField] private float m_speed;

    /// <summary>
    /// Blocks the owner's movement while true. StunByBomb sets it, its tween clears it, and
    /// OnEnable resets it.
    /// </summary>
    private bool isStun;

    [SerializeField] private Animator animHoleEating;
    [SerializeField] private Transform TF_Skin;
    
    [SerializeField] private Collider colliderBorder;
    [SerializeField] private UIRender uiRender;
    private bool isGameStarted;
    private GameControllerOn gameControllerOn;

    /// <summary>
    /// Set when this hole's collider hits another HoleControllerOn.
    /// </summary>
    public bool isCollisingWithHole;

    /// <summary>
    /// Room key the server uses in SendSkinRotationServerRpc to find which connections get the
    /// rotation. The owner receives it through ClientUpdateRoomID.
    /// </summary>
    public string roomId;
    /// <summary>
    /// Holds the running startup coroutine, so Start and RestartGame can stop it before starting a
    /// new one and avoid two overlapping inits.
    /// </summary>
    private Coroutine waitSceneLoad;

    private Tween tweenStun, tweenScale;
    /// <summary>
    /// Clears stun and hides the end-game effect each time the object is enabled, so a reused hole
    /// starts clean.
    /// </summary>
    private void OnEnable()
    {
        isStun = false;
        VFX_EndGame.gameObject.SetActive(false);
    }

    public void Start()
    {
        // Stops any earlier run so the scene wait and OnInit happen once per start.
        if (waitSceneLoad != null)
        {
            StopCoroutine(waitSceneLoad);
            waitSceneLoad = null;
        }

        waitSceneLoad = StartCoroutine(WaitToGameSceneLoad());
    }

    IEnumerator WaitToGameSceneLoad()
    {
        // Non-owners stop here, so joystick lookup, camera follow, event subscription and OnInit
        // happen only for the local player's hole.
        if (!IsOwner)
        {
            yield break;
        }

        // Checked once per frame until the online scene is valid and loaded, because the joystick
        // and UIRender are looked up there.
        yield return new WaitUntil(() =>
        {
            var scene = SceneManager.GetSceneByName(RoomManager.SCENE_ONLINE);
            return scene.IsValid() && scene.isLoaded;
        });

        if (!floatingJoystick)
        {
            floatingJoystick = FindFirstObjectByType<FloatingJoystick>();
        }

        if (uiRender == null)
        {
            uiRender = FindFirstObjectByType<UIRender>();
        }

        m_speed = 0.045f;

        // The camera follows only a hole owned by this local client.
        if (Singleton<CameraController>.Instance != null &&
            Singleton<CameraController>.Instance.GetVirtualCam() != null && Owner.IsLocalClient)
        {
            Singleton<CameraController>.Instance.GetVirtualCam().Follow =
                transform;
        }

        sliderLevel.value = 0;

        // Removing before adding keeps the handler from being registered twice when RestartGame
        // runs this coroutine again.
        NetworkManager.ClientManager.OnClientConnectionState -= HandleClientConnectionState;
        NetworkManager.ClientManager.OnClientConnectionState += HandleClientConnectionState;
        // Non-owners have already exited, so on this path IsOwner is true and the arrow is shown.
        arrow.SetActive(IsOwner);
        // Waits half a second before OnInit, which runs on the server and resets size and exp.
        yield return new WaitForSeconds(0.5f);
        OnInit();
        // Set last on purpose: FixedUpdate returns while this is null, so the hole cannot move
        // before init.
        gameControllerOn = GameControllerOn.Instance;
    }

    public override void OnStopNetwork()
    {
        base.OnStopNetwork();
        NetworkManager.ClientManager.OnClientConnectionState -= HandleClientConnectionState;
    }

    /// <summary>
    /// When the local client's connection stops, the score UI is reset to zero.
    /// </summary>
    private void HandleClientConnectionState(ClientConnectionStateArgs args)
    {
        if (args.ConnectionState == LocalConnectionState.Stopped)
        {
            OnDisconnected();
        }
    }

    /// <summary>
    /// Same restart sequence as Start, used after the server moves the hole to a new position.
    /// </summary>
    private void RestartGame()
    {
        if (waitSceneLoad != null)
        {
            StopCoroutine(waitSceneLoad);
            waitSceneLoad = null;
        }

        waitSceneLoad = StartCoroutine(WaitToGameSceneLoad());
    }

    private void OnDisconnected()
    {
        if (uiRender)
        {
            uiRender.UpdateScore(0, 0);
        }
        
    }

    /// <summary>
    /// Waits until the game controller says the game has started and a joystick exists. Since only
    /// the owner finds a joystick, both movement and CheckBooster run only on the owner.
    /// </summary>
    void FixedUpdate()
    {
        if (gameControllerOn == null || !gameControllerOn.isGameStarted)
        {
            return;
        }

        if (floatingJoystick == null)
        {
            return;
        }
        if (IsOwner && !isStun)
        {
            // The joystick's 2D direction maps onto the XZ plane, so y movement is always zero.
            Vector3 targetDirection =
                new Vector3(floatingJoystick.Direction.x, 0, floatingJoystick.Direction.y);
                
            // Mượt hóa hướng
            currentDirection = Vector3.SmoothDamp(currentDirection, targetDirection, ref directionVelocity, directionSmoothTime);

            // SmoothDamp pulls the direction toward zero after the stick is released, so the hole
            // keeps moving briefly until it stops.
            if (currentDirection != Vector3.zero)
            {
                // Xoay dần đến hướng di chuyển
                Quaternion targetRotation = Quaternion.LookRotation(currentDirection, Vector3.up);
                // Turns at most 360 degrees per second, for example 7.2 degrees per step at a 0.02
                // s fixed step.
                TF_Skin.rotation = Quaternion.RotateTowards(TF_Skin.rotation, targetRotation, 360f * Time.fixedDeltaTime);

                // Di chuyển nhân vật
                if (Quaternion.Angle(lastSentRotation, TF_Skin.rotation) > 1f)
                {
                    lastSentRotation = TF_Skin.rotation;
                    SendSkinRotationServerRpc(TF_Skin.rotation);
                }
                
                // Inside FixedUpdate, Unity returns the fixed step from Time.deltaTime. For
                // example, speed 0.045 at full stick with a 0.02 s step moves 0.0009 units per
                // step.
                characterController.Move(currentDirection * m_speed * Time.deltaTime);
            }
        }

        CheckBooster();
    }

    /// <summary>
    /// Kept between steps because SmoothDamp needs the previous direction. directionVelocity below
    /// is the velocity state it updates by reference.
    /// </summary>
    private Vector3 currentDirection = Vector3.zero;
    /// <summary>
    /// Larger values make direction changes slower to take effect.
    /// </summary>
    public float directionSmoothTime = 0.8f; // Thời gian mượt hóa

    private Vector3 directionVelocity = Vector3.zero;

    /// <summary>
    /// On the server, sends the rotation to every other connection in the room. The owner is
    /// skipped because it already turned locally.
    /// </summary>
    [ServerRpc]
    void SendSkinRotationServerRpc(Quaternion rotation)
    {
        
        foreach(NetworkConnection conn in RoomManager.Instance.GetRoomById(roomId).Players)
        {
            if (conn != Owner)
            {
                SendSkinRotationTargetRpc(conn, rotation);
            }
        }
    }

    [TargetRpc]
    void SendSkinRotationTargetRpc(NetworkConnection conn, Quaternion rotation)
    {
        TF_Skin.rotation = rotation;
    }

    private Quaternion lastSentRotation;

    /// <summary>
    /// Moves the hole, then reruns the startup coroutine, which ends in OnInit and resets size and
    /// exp.
    /// </summary>
    [TargetRpc]
    public void ClientSetPosAndRestart(NetworkConnection conn, Vector3 pos)
    {
        transform.position = pos;
        RestartGame();
    }

    /// <summary>
    /// Shows the start notification, then re-inits only if the scene named OnlineMode is loaded.
    /// </summary>
    [TargetRpc]
    public void ClientStartGame(NetworkConnection ownerConn)
    {
        Debug.Log("GameStart ->true!");
        isGameStarted = true;
        if (uiRender == null)
        {
            uiRender = FindFirstObjectByType<UIRender>();
        }

        if (uiRender)
        {
            uiRender.ShowGameStartNotification();
        }
        Scene onlineModeScene = SceneManager.GetSceneByName("OnlineMode");
        if (!(onlineModeScene.IsValid() && onlineModeScene.isLoaded))
        {
            return;
        }
        OnInit();
    }

    [TargetRpc]
    public void ClientSetPos(NetworkConnection owner, Vector3 pos)
    {
        transform.position = pos;
    }

    [TargetRpc]
    public void ClientWaitGame(NetworkConnection ownerConn)
    {
        // Runs only on the owner's client and only if the target connection is this hole's owner.
        if (!IsOwner || ownerConn != Owner)
        {
            return;
        }
        Debug.Log("GameStart ->false!");
        isGameStarted = false;
        if (uiRender == null)
        {
            uiRender = FindFirstObjectByType<UIRender>();
        }

        if (uiRender)
        {
            uiRender.ShowWaitNotification();
        }
    }

    /// <summary>
    /// Owner side: animates the slider to the current exp and, once exp reaches the current row's
    /// ExpToUpSize, asks the server to level up. It passes the upsize flag so the server can add
    /// the bonus scale.
    /// </summary>
    public void CheckSize()
    {
        tweenSlider?.Kill();
        tweenSlider = sliderLevel.DOValue(m_currentExp, 0.3f);

        // The server checks the threshold again, so a stale client value cannot grow the hole by
        // itself.
        if (m_currentExp >= Singleton<GameData>.Instance.cSVHoleDatas[m_currentSize].ExpToUpSize)
        {
            ServerUpSize(isUpSize);
        }
    }

    /// <summary>
    /// Recomputes m_scale from the table row, adding 0.5 while the upsize booster is active.
    /// </summary>
    private void CheckUseBoosterSize()
    {
        if (isUpSize)
        {
            m_scale = Singleton<GameData>.Instance.cSVHoleDatas[m_currentSize].Scale + 0.5f;
        }
        else
        {
            m_scale = Singleton<GameData>.Instance.cSVHoleDatas[m_currentSize].Scale;
        }
    }

    public void AddTime()
    {
        VFX_AddTime.Clear();
        VFX_AddTime.Play();
    }

    /// <summary>
    /// Runs every fixed step on the owner. Each active booster updates its UI slider and switches
    /// itself off once its duration has passed.
    /// </summary>
    private void CheckBooster()
    {
        if (isMagnet)
        {
            // Pull radius grows with the hole, for example scale 1.5 gives a radius of 3.
            float radius = 2f * m_scale;
            float suckPower = 12f;
            float minDistanceToStopSuck = 1f;

            // The magnet lasts 8 seconds from dateTimeStart_Magnet.
            if (TimeUntilReset(dateTimeStart_Magnet, 8f) > TimeSpan.Zero)
            {
                BoosterInGameCTL.Instance.UpdateSlider(TimeUntilReset(dateTimeStart_Magnet, 8f), TypeItem.BOOSTER_MAGNET);
                // Only colliders on layerItem inside the sphere are pulled.
                Collider[] listCollision = Physics.OverlapSphere(transform.position, radius, layerItem);

                // Prepare lists to store server-side updates to send to clients
                List<NetworkObject> networkObjectsList = new List<NetworkObject>();
                List<Vector3> targetPositionsList = new List<Vector3>();

                foreach (var item in listCollision)
                {
                    Transform itemTransform = item.transform;
                    NetworkObject networkObject = itemTransform.GetComponent<NetworkObject>();

                    // Ignore items without a Rigidbody
                    if (itemTransform.GetComponent<Rigidbody>() == null)
                    {
                        continue;
                    }

                    // Items within 1 unit of the hole centre are left alone so they can drop in on
                    // their own.
                    if (Vector3.Distance(itemTransform.position, tf_Hole.position) <= minDistanceToStopSuck)
                    {
                        continue;
                    }

                    Vector3 directionToHole = (tf_Hole.position - itemTransform.position).normalized;
                    // The downward part is removed so items are pulled sideways or up, never into
                    // the ground, and the direction is normalized again afterwards.
                    if (directionToHole.y < 0)
                    {
                        directionToHole.y = 0;
                    }
                    directionToHole.Normalize();

                    // Calculate the new position for the item
                    Vector3 targetPosition = itemTransform.position + directionToHole * suckPower * Time.fixedDeltaTime;
                    // With suckPower 12 and a 0.02 s step, the target lies 0.24 units ahead and
                    // the lerp covers 0.24 of that, about 0.058 units per step.
                    Vector3 smoothedPosition = Vector3.Lerp(itemTransform.position, targetPosition,
                        Time.fixedDeltaTime * suckPower);

                    // Store the network object and its target position
                    networkObjectsList.Add(networkObject);
                    targetPositionsList.Add(smoothedPosition);
                    
                }

                // Send movement data to the server if there are any objects to update
                if (networkObjectsList.Count > 0)
                {
                    // All pulled items go in one RPC per step instead of one RPC per item.
                    MoveItemsServerRpc(networkObjectsList.ToArray(), targetPositionsList.ToArray());
                }
            }
            else
            {
                // When time runs out, the local effect is hidden and the server is told, so other
                // clients turn their effect off too.
                isMagnet = false;

                VFX_BoosterMagnet.gameObject.SetActive(false);

                ServerBooster_Magnet(false);
            }
        }

        if (isFreeze)
        {
            // Freeze lasts 10 seconds. The slider is updated before the expiry check.
            BoosterInGameCTL.Instance.UpdateSlider(TimeUntilReset(dateTimeStart_Freeze, 10f), TypeItem.BOOSTER_FREEZE);
            if (TimeUntilReset(dateTimeStart_Freeze, 10f) <= TimeSpan.Zero)
            {
                isFreeze = false;
                // Stops the freeze visuals on all clients and clears the freeze state in the game
                // controller.
                ServerStopBooster_FreezeTimeRpc();
                GameControllerOn.Instance.ServerSetFreezeTime(false);
            }
        }

        if (isUpSize)
        {
            if(BoosterInGameCTL.Instance)
            {
                BoosterInGameCTL.Instance.UpdateSlider(TimeUntilReset(dateTimeStart_UpSize, 10f), TypeItem.BOOSTER_UPSIZE);
            }
            if (TimeUntilReset(dateTimeStart_UpSize, 10f) <= TimeSpan.Zero)
            {
                // On expiry, scale goes back to the plain table value. The hole animates over 1.5
                // s, the camera resizes, and the server relays the size to the others.
                isUpSize = false;
                CheckUseBoosterSize();
                tweenScale?.Kill();
                tweenScale = null;
                tweenScale = transform.DOScale(new Vector3(m_scale, 1, m_scale), 1.5f);
                Singleton<CameraController>.Instance.SetOrthorSizeCamera(m_scale);
                ServerEndUpSizeRpc(m_scale);
            }
        }
        
        if (isIndicator)
        {
            // The indicator lasts 15 seconds, then BoosterInGameCTL turns it off.
            BoosterInGameCTL.Instance.UpdateSlider(TimeUntilReset(dateTimeStart_Indicator, 15f), TypeItem.BOOSTER_INDICATOR);
            if (TimeUntilReset(dateTimeStart_Indicator, 15f) <= TimeSpan.Zero)
            {
                isIndicator = false;
                BoosterInGameCTL.Instance.OffInidicator();
            }
        }

        if (isFlash)
        {
            if (TimeUntilReset(dateTimeStart_Flash, 15f) > TimeSpan.Zero)
            {
                // Flash lasts 15 seconds and sets speed to table speed plus 0.03 on every step, so
                // a level-up during flash still gets the bonus.
                m_speed = Singleton<GameData>.Instance.cSVHoleDatas[m_currentSize].Speed + 0.03f;
            }
            else
            {
                isFlash = false;
                VFX_Flash.gameObject.SetActive(false);

                m_speed = Singleton<GameData>.Instance.cSVHoleDatas[m_currentSize].Speed;
            }
        }
    }

    /// <summary>
    /// The server moves each item's Rigidbody to its target, then sends the same arrays to all
    /// observers. It relies on both arrays having equal length and matching order.
    /// </summary>
    [ServerRpc]
    private void MoveItemsServerRpc(NetworkObject[] itemNetworkObjects, Vector3[] targetPositions)
    {
        // Process the server-side physics update
        for (int i = 0; i < itemNetworkObjects.Length; i++)
        {
            if (itemNetworkObjects[i] == null)
            {
                continue;
            }

            Rigidbody rb = itemNetworkObjects[i].GetComponent<Rigidbody>();
            if (rb != null)
            {
                rb.MovePosition(targetPositions[i]);
            }
        }

        // Broadcast the movement to all clients using ObserversRpc
        MoveItemObserverRpc(itemNetworkObjects, targetPositions);
    }

    /// <summary>
    /// Every client, the owner included, applies the same target positions to its copy of each
    /// item.
    /// </summary>
    [ObserversRpc]
    private void MoveItemObserverRpc(NetworkObject[] itemNetworkObjects, Vector3[] targetPositions)
    {
        // Client-side logic to apply the update received from the server
        for (int i = 0; i < itemNetworkObjects.Length; i++)
        {
            if (itemNetworkObjects[i] == null)
            {
                continue;
            }

            Rigidbody rb = itemNetworkObjects[i].GetComponent<Rigidbody>();
            if (rb != null)
            {
                rb.MovePosition(targetPositions[i]);
            }
        }
    }

    

    /// <summary>
    /// Starts or restarts the 15 second speed boost and its effect. Unlike the other boosters, it
    /// has no guard against running twice.
    /// </summary>
    public void Flash()
    {
        dateTimeStart_Flash = DateTime.Now;
        isFlash = true;
        VFX_Flash.gameObject.SetActive(true);

        VFX_Flash.Clear();
        VFX_Flash.Play();
    }

    /// <summary>
    /// Returns start plus duration minus now, which stays positive while the booster runs. For
    /// example, a start at 10:00:00 with 8 s, checked at 10:00:05, leaves 3 s.
    /// </summary>
    private TimeSpan TimeUntilReset(DateTime dateTimeStart, float time)
    {
        DateTime dateTimeNow = DateTime.Now;
        DateTime nextReset = dateTimeStart.AddSeconds(time);
        return nextReset - dateTimeNow;
    }

    /// <summary>
    /// Ignored while already active, so a second pickup does not restart the 10 second timer.
    /// </summary>
    public void Booster_UpSize()
    {
        if (!isUpSize)
        {
            isUpSize = true;
            dateTimeStart_UpSize = DateTime.Now;
            CheckUseBoosterSize();
            tweenScale?.Kill();
            tweenScale = null;
            tweenScale = transform.DOScale(new Vector3(m_scale, 1, m_scale), 1.5f);
            Singleton<CameraController>.Instance?.SetOrthorSizeCamera(m_scale);
            // The owner has already tweened its own scale. The server only stores the value and
            // relays it.
            ServerBooster_UpsizeRpc(m_scale);
        }
    }

    [ServerRpc(RequireOwnership = true)]
    private void ServerBooster_UpsizeRpc(float newScale)
    {
        m_scale = newScale;
        ObserversApplySizeRpc(newScale);
    }

    /// <summary>
    /// BufferLast makes clients that join later still get the latest scale. The owner skips it
    /// because it already animated locally.
    /// </summary>
    [ObserversRpc(BufferLast = true)]
    private void ObserversApplySizeRpc(float newScale)
    {
        // Client-side logic to apply the update received from the server
        if (IsOwner)
        {
            return;
        }
        //Scale of player that other already know in owner client instead
        m_scale = newScale;
        tweenScale?.Kill();
        tweenScale = null;
        tweenScale = transform.DOScale(new Vector3(m_scale, 1, m_scale), 1.5f);
    }

    [ServerRpc(RequireOwnership = true)]
    private void ServerEndUpSizeRpc(float newScale)
    {
        m_scale = newScale;
        ObserversApplySizeRpc(newScale);
    }

    /// <summary>
    /// Only the first use starts the 10 second freeze. The server then shows freeze visuals on
    /// every client and sets freeze in the game controller.
    /// </summary>
    public void Booster_Freeze()
    {
        if (!isFreeze)
        {
            dateTimeStart_Freeze = DateTime.Now;

            isFreeze = true;
            ServerBooster_FreezeTimeRpc();
            GameControllerOn.Instance.ServerSetFreezeTime(true);
        }  
    }

    [ServerRpc(RequireOwnership = true)]
    private void ServerBooster_FreezeTimeRpc()
    {
        // Broadcast the effect to all clients
        ObserverBooster_FreezeTime();
    }

    /// <summary>
    /// Each freeze overlay image is turned on and faded in from 0 to 1 over 0.7 s.
    /// </summary>
    [ObserversRpc]
    private void ObserverBooster_FreezeTime()
    {
        // Client-side logic to apply the effect
        foreach (Image item in BoosterInGameCTL.Instance.listImgFreeze)
        {
            item.gameObject.SetActive(true);
            item.DOFade(1, 0.7f).From(0);
        }

        VFX_BoosterFreeze.gameObject.SetActive(true);
        VFX_BoosterFreeze.Clear();
        VFX_BoosterFreeze.Play();
    }

    [ServerRpc(RequireOwnership = true)]
    private void ServerStopBooster_FreezeTimeRpc()
    {
        // Broadcast the effect to all clients
        ObserverStopBooster_FreezeTime();
    }

    [ObserversRpc]
    private void ObserverStopBooster_FreezeTime()
    {
        VFX_BoosterFreeze.gameObject.SetActive(false);
        foreach (Image item in BoosterInGameCTL.Instance.listImgFreeze)
        {
            item.DOFade(0, 0.5f).From(1).OnComplete(() =>
            {
                item.gameObject.SetActive(false);
            });
        }
    }

    /// <summary>
    /// Plays the effect locally first, then has the server relay the state so other clients show
    /// it.
    /// </summary>
    public void Booster_Magnet()
    {
        if (!isMagnet)
        {
            VFX_BoosterMagnet.gameObject.SetActive(true);
            VFX_BoosterMagnet.Clear();
            VFX_BoosterMagnet.Play();
            ServerBooster_Magnet(true);

            dateTimeStart_Magnet = DateTime.Now;
            isMagnet = true;
        }
    }

    [ServerRpc(RequireOwnership = true)]
    private void ServerBooster_Magnet(bool isActive)
    {
        ObserversBooster_Magnet(isActive);
    }

    /// <summary>
    /// BufferLast gives late joiners the current magnet state. The owner returns because it already
    /// set its own effect.
    /// </summary>
    [ObserversRpc(BufferLast = true)]
    private void ObserversBooster_Magnet(bool isActive)
    {
        // Client-side logic to apply the update received from the server
        if (IsOwner)
        {
            return;
        }
        VFX_BoosterMagnet.gameObject.SetActive(isActive);
        if (!isActive)
        {
            return;
        }
        VFX_BoosterMagnet.Clear();
        VFX_BoosterMagnet.Play();
    }

    /// <summary>
    /// Each call restarts the 15 second indicator timer, even when the indicator is already on.
    /// </summary>
    public void Booster_Indicator()
    {
        dateTimeStart_Indicator = DateTime.Now;
        isIndicator = true;
    }

    /// <summary>
    /// Moving a start time later adds time seconds to that booster's remaining duration, for
    /// example 3 s left plus time 5 gives 8 s. Only active boosters change, and flash is not
    /// included.
    /// </summary>
    public void ReturnTimeBooster(float time)
    {
        if (isFreeze)
        {
            dateTimeStart_Freeze = dateTimeStart_Freeze.AddSeconds(time);
        }
        if (isIndicator)
        {
            dateTimeStart_Indicator = dateTimeStart_Indicator.AddSeconds(time);
        }
        if (isMagnet)
        {
            dateTimeStart_Magnet = dateTimeStart_Magnet.AddSeconds(time);
        }
        if (isUpSize)
        {
            dateTimeStart_UpSize = dateTimeStart_UpSize.AddSeconds(time);
        }
    }

    public void StunByBomb()
    {

        // A pooled bomb effect spawns 0.5 units above the hole.
        ObjectPoolingManager.Instance.SpawnPooling("VFX_Bomb", new Vector3(transform.position.x, transform.position.y + 0.5f, transform.position.z));
        // Killing any running stun tween means a second bomb restarts the countdown rather than
        // stacking.
        tweenStun.Kill();

        sliderStun.gameObject.SetActive(true);
        VFX_StunByBomb.gameObject.SetActive(true);
        sliderStun.maxValue = 5;

        txttimeStun.text = 5 + "";
        sliderStun.value = 5;
        VFX_StunByBomb.Clear();
        VFX_StunByBomb.Play();
        
        isStun = true;
        // The slider runs from 5 to 0 over 6 seconds, and the label shows the rounded value.
        // Movement comes back only when the tween completes.
        tweenStun = sliderStun.DOValue(0, 6).OnUpdate(() =>
        {
            txttimeStun.text = Mathf.Round(sliderStun.value) + "";
        }).OnComplete(() =>
        {
            sliderStun.gameObject.SetActive(false);
            VFX_StunByBomb.gameObject.SetActive(false);
            isStun = false;
        });

    }

    public void EndGame()
    {
        // Shows and restarts the end-game effect and plays the firework sound once.
        VFX_EndGame.gameObject.SetActive(true);

        VFX_EndGame.Clear();
        VFX_EndGame.Play();

        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.FireWork);
    }
    
    //=================
    // CLIENT call this
    //=================
    [ServerRpc(RequireOwnership = true)]
    public void OnInit()
    {
        // Runs on the server at the owner's request: resets to size 1 with zero exp and reads
        // scale and speed from row 1. ClientUpSize then sends these to every client, and
        // ObserversUpdateUI updates the non-owners' size text and slider.
        m_currentExp = 0;
        m_currentSize = 1;

        m_scale = Singleton<GameData>.Instance.cSVHoleDatas[m_currentSize].Scale;
        m_speed = Singleton<GameData>.Instance.cSVHoleDatas[m_currentSize].Speed;
        ClientUpSize(Owner, m_currentSize, m_scale, m_currentExp, m_speed);
        ObserversUpdateUI(m_currentSize, m_currentExp, Singleton<GameData>.Instance.cSVHoleDatas[m_currentSize].ExpToUpSize);
    }
    
    [ServerRpc(RequireOwnership = true)]
    public void ServerUpSize(bool isUpsizing)
    {
        // Checks again against the server's own exp and returns if the threshold is not met.
        if (m_currentExp < Singleton<GameData>.Instance.cSVHoleDatas[m_currentSize].ExpToUpSize)
        {
            return;
        }

        // Extra exp carries over, for example 15 exp against a threshold of 10 leaves 5 at the
        // next size. Only one level is gained per call.
        m_currentExp -= Singleton<GameData>.Instance.cSVHoleDatas[m_currentSize].ExpToUpSize;
        m_currentSize++;
        
        // The flag comes from the owner's upsize booster, so the new size keeps the extra 0.5
        // scale while it lasts.
        if (isUpsizing)
        {
            m_scale = Singleton<GameData>.Instance.cSVHoleDatas[m_currentSize].Scale + 0.5f;
        }
        else
        {
            m_scale = Singleton<GameData>.Instance.cSVHoleDatas[m_currentSize].Scale;
        }
        
        m_speed = Singleton<GameData>.Instance.cSVHoleDatas[m_currentSize].Speed;
        
        // Only the owner's camera follows the new scale.
        TargetUpdateCamSize(Owner, m_scale);
        ClientUpSize(Owner,m_currentSize, m_scale, m_currentExp, m_speed);
        ObserversUpdateUI(m_currentSize, m_currentExp, Singleton<GameData>.Instance.cSVHoleDatas[m_currentSize].ExpToUpSize);
    }

    [TargetRpc]
    private void TargetUpdateCamSize(NetworkConnection ownerConn, float newScale)
    {
        if (!IsOwner || ownerConn != Owner)
        {
            return;
        }
        Singleton<CameraController>.Instance.SetOrthorSizeCamera(newScale);
    }

    /// <summary>
    /// Runs on every client: copies the server state, sets the slider's maximum from the new row
    /// and plays the level-up effect. The scale pops to 1.2 times the target after 0.4 s, then
    /// settles back.
    /// </summary>
    [ObserversRpc]
    private void ClientUpSize(NetworkConnection ownerConn, int newSize, float newScale, int exp, float speed)
    {
        VFX_LevelUp.Clear();
        VFX_LevelUp.Play();

        m_currentSize = newSize;
        m_currentExp = exp;
        m_speed = speed;
        m_scale = newScale;

        sliderLevel.maxValue = Singleton<GameData>.Instance.cSVHoleDatas[newSize].ExpToUpSize;

        tweenSlider?.Kill();
        tweenSlider = sliderLevel.DOValue(m_currentExp, 0.3f);

        txtSize.text = "Size " + newSize;

        tweenScale?.Kill();
        tweenScale = null;
        // tweenScale holds only the delayed call, so killing it in the first 0.4 s cancels the
        // pop. Once the pop has started, its inner tweens are not tracked.
        tweenScale = DOVirtual.DelayedCall((0.4f), () =>
        {
            transform.DOScale(new Vector3(newScale * 1.2f, 1, newScale * 1.2f), 0.2f).OnComplete(() =>
            {
                transform.DOScale(new Vector3(newScale, 1, newScale), 0.1f).OnComplete(() =>
                {
                    transform.localScale = new Vector3(newScale, 1, newScale);
                });
            });
        });
    }

    [ServerRpc(RequireOwnership = true)]
    public void ServerClaimExp(NetworkObject playerIdentity, ItemControllerOn item, float scale)
    {
        // Rejects the call unless the given object is this hole and the item exists. After this
        // check, holeControllerOn is this same component.
        if (playerIdentity != NetworkObject || item == null || !playerIdentity.TryGetComponent<HoleControllerOn>(out var holeControllerOn))
        {
            return;
        }
        // Exp comes from the server's copy of the item, not from a client-sent number.
        int expBonus = item.m_expBonus;

        holeControllerOn.m_currentExp += expBonus;
        
        // Update exp visuals and also count score
        holeControllerOn.ClientUpdateExp(holeControllerOn.Owner, holeControllerOn.m_currentExp);
        // The same bonus is added to the owner's score in the game controller.
        GameControllerOn.Instance.UpdatePlayerScore(holeControllerOn.Owner, expBonus);

        // Every client shows the floating exp text, sized by the hole's scale.
        ObserversSpawnTextExp(playerIdentity, expBonus, scale);
        ObserversUpdateUI(m_currentSize, m_currentExp,
            Singleton<GameData>.Instance.cSVHoleDatas[m_currentSize].ExpToUpSize);
    }

    [TargetRpc]
    public void ClientShowWaitNotification(NetworkConnection ownerConn)
    {
        if (!IsOwner || ownerConn != Owner)
        {
            return;
        }
        if (uiRender != null)
        {
            uiRender.ShowWaitNotification();
        }
    }

    /// <summary>
    /// Spawns pooled exp text at the player's position, tilted 65 degrees on X, and passes it the
    /// value and scale.
    /// </summary>
    [ObserversRpc]
    private void ObserversSpawnTextExp(NetworkObject playerIdentity, int expValue, float scale)
    {
        // Spawn the exp text effect on every client component
        if (playerIdentity != null && playerIdentity.gameObject != null)
        {
            Vector3 position = playerIdentity.gameObject.transform.position;
            GameObject obj = ObjectPoolingManager.Instance.SpawnPooling("TxtExp", position, Quaternion.Euler(65, 0, 0));
            obj.GetComponent<TxtBonusExp>().Spawn(expValue, scale);
        }
        else
        {
            Debug.LogWarning("PlayerIdentity not found or GameObject is null!");
        }

    }

    /// <summary>
    /// The owner skips this because CheckSize and ClientUpSize already update its own slider and
    /// text.
    /// </summary>
    [ObserversRpc]
    private void ObserversUpdateUI(int newSize, float newExp, float maxExp)
    {
        if (IsOwner)
        {
            return;
        }
        txtSize.text = "Size " + newSize;
        sliderLevel.maxValue = maxExp;
        tweenSlider?.Kill();
        tweenSlider = sliderLevel.DOValue(newExp, 0.3f);
    }

    [TargetRpc]
    public void ClientClaimExp(NetworkConnection ownerConn)
    {
        if (!IsOwner || ownerConn != Owner)
        {
            return;
        }
        // Checks for a level-up first, then snaps the scale to m_scale without animation.
        CheckSize();
        transform.localScale = new Vector3(m_scale, 1, m_scale);
    }

    /// <summary>
    /// Second step of a pickup: sends the owner back to ClientClaimExp so the size check runs on
    /// the owner's side.
    /// </summary>
    [ServerRpc(RequireOwnership = true)]
    public void ServerClaimExp()
    {
        ClientClaimExp(Owner);
    }

    [TargetRpc]
    private void ClientUpdateExp(NetworkConnection ownerConn, int currentExp)
    {
        if (!IsOwner || ownerConn != Owner)
        {
            return;
        }
        m_currentExp = currentExp;
    }

    /// <summary>
    /// Only the owner reacts to items. It sends the exp claim, then the size-check request, then
    /// tells the item to claim and destroy itself.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        ItemControllerOn item = other.GetComponent<ItemControllerOn>();
        if (!IsOwner || item == null) return;
        ServerClaimExp(NetworkObject, item, m_scale);
        ServerClaimExp();
        item.ClaimAndDestroy();
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.transform.GetComponent<HoleControllerOn>())
        {
            isCollisingWithHole = true;
        }
    }

    /// <summary>
    /// Only the owner's copy stores the room id.
    /// </summary>
    [TargetRpc]
    public void ClientUpdateRoomID(NetworkConnection ownerConn, string roomId)
    {
        if (!IsOwner || ownerConn != Owner)
        {
            return;
        }
        this.roomId = roomId;
    }
}
