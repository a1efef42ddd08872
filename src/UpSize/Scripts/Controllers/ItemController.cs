/*
 * Holds an eatable item's bonuses and, when claimed, runs the effect chosen by its type string. It
 * then removes the item from the game controller's list and returns it to the pool. Init
 * configures the item on each spawn, and OnEnable restores collider and rotation lock for reuse.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemController : MonoBehaviour
{
    public string m_id;
    /// <summary>
    /// Slot in the gameplay target list, or -1 when the item is not a target; set by Init.
    /// </summary>
    public int m_index;
    public int m_expBonus;
    public int m_coinBonus;
    public bool isMission;
    public Collider coll;
    public Rigidbody rgItem;
    public string type;
    protected virtual void Start()
    {
        coll = GetComponent<Collider>();
        rgItem = GetComponent<Rigidbody>();
    }

    /// <summary>
    /// Pooled items are re-enabled, not recreated, so this undoes a prior claim or UnFreezeRot. On
    /// the first enable Start has not run yet, hence the null checks.
    /// </summary>
    protected virtual void OnEnable()
    {
        if (coll != null)
        {
            coll.enabled = true;
        }
        if (rgItem != null)
        {
            rgItem.freezeRotation = true;
        }
    }

    public virtual void UnFreezeRot()
    {
        if (rgItem != null)
        {
            rgItem.freezeRotation = false;
        }
    }

    public virtual void Init(Vector3 scl, int exp, Vector3 eulers, int index = -1)
    {
        transform.localScale = scl;
        transform.rotation = Quaternion.Euler(eulers);
        m_expBonus = exp;
        m_index = index;
    }

    /// <summary>
    /// An empty type is a plain item whose collider is turned off. Bomb, Flash and AddTime act on
    /// the game controller's holeController even when a bot ate the item. An unknown type gets no
    /// effect but is still despawned.
    /// </summary>
    public virtual void ClaimAndDestroy()
    {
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
            // Coins are added and saved at once, so the reward persists on disk immediately.
            DataSaveManager.playerSaveData.m_coin += m_coinBonus;
            DataSaveManager.SavePlayerData();
            Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.Eating_1);
            Singleton<VibrationManager>.Instance.LightVibration();
        }
        else if (type == "AddTime")
        {

            Singleton<GameController>.Instance.OnResume();
            Singleton<GameController>.Instance.holeController.AddTime();
            Singleton<VibrationManager>.Instance.LightVibration();

        }

        // Every type ends here: the item leaves listTF and goes back to the pool.
        Singleton<GameController>.Instance.listTF.Remove(transform);
        ObjectPoolingManager.Instance.DespawnPool(gameObject);
    }
}
