/*
 * Networked pickup item. On enable it resets its physics, and after one second a coroutine makes
 * the rigidbody non-kinematic. Init is an observers RPC that also runs on the caller, so scale,
 * rotation, exp, index and room are set on each instance. ClaimAndDestroy plays the local effect
 * for the item's type string, then asks the server to despawn the item through a ServerRpc that
 * any client may call. MoveToPos is a similar ownership-free ServerRpc that moves the rigidbody on
 * the server.
 */
using FishNet.Object;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ItemControllerOn : NetworkBehaviour
{
    public string m_id;
    public int m_index;
    public int m_expBonus;
    public int m_coinBonus;
    public bool isMission;
    public Collider coll;
    public Rigidbody rgItem;
    /// <summary>
    /// An empty string marks a plain item; listed strings pick an effect in ClaimAndDestroy, and
    /// any other value only triggers the despawn.
    /// </summary>
    public string type;
    public string roomId;
    public bool isCollide2Player;

    /// <summary>
    /// Kept so a pending timer can be stopped before a new one starts or when the item is disabled.
    /// </summary>
    private Coroutine turnOffKinematic;
    private HoleControllerOn holeDisableBorder;
    private HoleControllerOn holeswitchLayer;

    /// <summary>
    /// On first activation OnEnable runs before Start, so if coll and rgItem were not set in the
    /// Inspector the reset there is skipped and Start supplies the kinematic timer instead.
    /// </summary>
    protected virtual void Start()
    {
        coll = transform.GetComponent<Collider>();
        rgItem = transform.GetComponent<Rigidbody>();

        if (turnOffKinematic != null)
        {
            StopCoroutine(turnOffKinematic);
            turnOffKinematic = null;
        }
        if (rgItem.isKinematic)
        {
            turnOffKinematic = StartCoroutine(TurnOffKinematic());
        }
    }

    protected virtual void OnEnable()
    {
        if (coll != null) coll.enabled = true;
        // Clears old motion and re-freezes rotation so a re-enabled item starts at rest;
        // UnFreezeRot releases the rotation again.
        if (rgItem != null)
        {
            rgItem.freezeRotation = true;
            rgItem.linearVelocity = Vector3.zero;
            rgItem.angularVelocity = Vector3.zero;

            if (turnOffKinematic != null)
            {
                StopCoroutine(turnOffKinematic);
                turnOffKinematic = null;
            }
            turnOffKinematic = StartCoroutine(TurnOffKinematic());
        }

        gameObject.layer = LayerMask.NameToLayer("Item");
    }

    public virtual void UnFreezeRot()
    {
        if (rgItem != null)
        {
            rgItem.freezeRotation = false;
        }
    }

    /// <summary>
    /// RunLocally makes the caller apply the same values it sends to observers; index defaults to
    /// -1 and roomName to "".
    /// </summary>
    [ObserversRpc(RunLocally = true)]
    public virtual void Init(Vector3 scl, int exp, Vector3 eulers, int index = -1, string roomName = "")
    {
        transform.localScale = scl;
        transform.rotation = Quaternion.Euler(eulers);
        m_expBonus = exp;
        m_index = index;
        roomId = roomName;
    }

    private void OnDisable()
    {
        if (turnOffKinematic != null)
        {
            StopCoroutine(turnOffKinematic);
            turnOffKinematic = null;
        }

        // Only linear velocity is cleared here; angular velocity is reset on the next OnEnable.
        if (rgItem) rgItem.linearVelocity = Vector3.zero;
    }

    public virtual void ClaimAndDestroy()
    {
        // Only the plain item disables its collider right away, which stops repeated contacts
        // before the despawn.
        if (type == "")
        {
            coll.enabled = false;
            Singleton<SoundManager>.Instance.PlaySoundContinuous(SoundType.Eating_1);
            Singleton<VibrationManager>.Instance.LightVibrationContinuous();
        }
        else if (type == "Bomb")
        {
            Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.Bomb);
            Singleton<GameController>.Instance.holeController.StunByBomb();
            Singleton<VibrationManager>.Instance.HeavyVibration();
        }
        else if (type == "Flash")
        {
            Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.Flash);
            Singleton<GameController>.Instance.holeController.Flash();
            Singleton<VibrationManager>.Instance.HeavyVibration();
        }
        else if (type == "Magnet")
        {
            Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.Magnet);
            Singleton<MainCanvas>.Instance.popupGameplay.Magnet();
            Singleton<VibrationManager>.Instance.HeavyVibration();
        }
        else if (type == "Freeze")
        {
            Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.Snow);
            Singleton<MainCanvas>.Instance.popupGameplay.Freeze();
            Singleton<VibrationManager>.Instance.HeavyVibration();
        }
        else if (type == "UpSize")
        {
            Singleton<MainCanvas>.Instance.popupGameplay.UpSize();
            Singleton<VibrationManager>.Instance.HeavyVibration();
        }
        else if (type == "Coin")
        {
            Singleton<MainCanvas>.Instance.popupGameplay.isClaimCoin = true;
            Singleton<MainCanvas>.Instance.popupGameplay.UpdateClaimCoin();
            Singleton<CoinManager>.Instance.SpawnCoin(1);
            // The saved coin total grows by m_coinBonus, while SpawnCoin is always called with 1.
            DataSaveManager.playerSaveData.m_coin += m_coinBonus;
            DataSaveManager.SavePlayerData();
            Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.Eating_1);
            Singleton<VibrationManager>.Instance.LightVibration();
        }
        else if (type == "AddTime")
        {
            // Resumes the game controller before adding time to the hole.
            Singleton<GameController>.Instance.OnResume();
            Singleton<GameController>.Instance.holeController.AddTime();
            Singleton<VibrationManager>.Instance.LightVibration();
        }

        // A despawn is requested for every type, including unrecognized ones.
        RequestDespawnServerRpc();
    }

    /// <summary>
    /// Any client may request a despawn; the request is ignored when GameControllerOn.Instance is
    /// null.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    public void RequestDespawnServerRpc()
    {
        if (GameControllerOn.Instance != null)
        {
            GameControllerOn.Instance.DespawnItem(this);
        }
    }

    /// <summary>
    /// Runs on the server for any caller and moves the server's rigidbody; it returns quietly if
    /// there is none.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    public void MoveToPos(Vector3 pos)
    {
        if (rgItem == null)
        {
            return;
        }

        rgItem.MovePosition(pos);
    }

    /// <summary>
    /// Waits one second of scaled game time, so a zero time scale delays the switch to
    /// non-kinematic.
    /// </summary>
    IEnumerator TurnOffKinematic()
    {
        if (rgItem == null)
        {
            yield break;
        }
        yield return new WaitForSeconds(1f);
        rgItem.isKinematic = false;
    }
}
