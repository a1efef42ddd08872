/*
 * Drives the online level's four booster buttons, their progress bars and the list of target items
 * to eat. Awake records the single Instance, binds each button and hides every bar and freeze
 * image. Each frame, Update ticks off target items whose objects are gone or inactive and shows a
 * bar while the local player's hole has that booster on. InitItemsTargetList rebuilds the targets
 * from GameControllerOn's level data and spawned items, and UpdateSlider sets a bar's fill from
 * the time left. Every button goes through UseBooster, which gives back the local player's hole
 * only while the match has started.
 */
using System;
using System.Collections.Generic;
using FishNet;
using UnityEngine;
using UnityEngine.UI;

// The online level's booster bar and item targets; the boosters act on the local player's hole
public class BoosterInGameCTL : MonoBehaviour
{
    /// <summary>
    /// Set in Awake. It is cleared on destroy only while it still points here, so an older object
    /// being destroyed never clears a newer one.
    /// </summary>
    public static BoosterInGameCTL Instance { get; private set; }

    [SerializeField] private GameObject prefabItemTarget;
    [SerializeField] private Transform TF_ListItemTarget;
    public List<ItemTarget> itemTargets = new List<ItemTarget>();

    [SerializeField] private OffScreenIndicator offScreenIndicator;
    public List<Image> listImgFreeze = new List<Image>();

    /// <summary>
    /// These indexes into ListProgressBooster are the ones used by Update, UpdateSlider and
    /// OffInidicator.
    /// </summary>
    [Header("Boosters: 0 up size, 1 indicator, 2 magnet, 3 freeze")]
    [SerializeField] private Button btnUpSize;
    [SerializeField] private Button btnIndicator;
    [SerializeField] private Button btnMagnet;
    [SerializeField] private Button btnFreeze;
    public List<Image> ListProgressBooster = new List<Image>();

    private void Awake()
    {
        Instance = this;
        Bind(btnUpSize, Booster_UpSize);
        Bind(btnIndicator, Booster_Indicator);
        Bind(btnMagnet, Booster_Magnet);
        Bind(btnFreeze, Booster_Freeze);
        foreach (var item in ListProgressBooster)
        {
            item.gameObject.SetActive(false);
        }
        foreach (var item in listImgFreeze)
        {
            item.gameObject.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    private static void Bind(Button btn, UnityEngine.Events.UnityAction action)
    {
        // Runtime listeners are cleared first, so binding the same button again does not make one
        // tap run the booster twice.
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(action);
    }

    private void Update()
    {
        // Tick off the target items that have been eaten (despawned)
        foreach (var itemTarget in itemTargets)
        {
            // Destroyed targets and targets with no items left are passed over.
            if (itemTarget == null || itemTarget.listTF_Item.Count == 0)
            {
                continue;
            }
            bool isChanged = false;
            // The loop runs over a copy, so ClaimItem may change listTF_Item without breaking it.
            foreach (var tf in itemTarget.listTF_Item.ToArray())
            {
                // An item counts as eaten once it is destroyed or no longer active in the
                // hierarchy, as a despawned pooled object is.
                if (tf == null || !tf.gameObject.activeInHierarchy)
                {
                    itemTarget.ClaimItem(tf, null);
                    isChanged = true;
                }
            }
            // The target's display is refreshed at most once per frame, and only when an item was
            // ticked off.
            if (isChanged)
            {
                itemTarget.UpdateUI();
            }
        }

        // A booster's bar shows while the hole has it on
        HoleControllerOn hole = GetHole();
        // All four bars must exist, since index 3 is read.
        if (hole != null && ListProgressBooster.Count >= 4)
        {
            SetProgressActive(0, hole.isUpSize);
            SetProgressActive(1, hole.isIndicator);
            SetProgressActive(2, hole.isMagnet);
            SetProgressActive(3, hole.isFreeze);
        }
    }

    private void SetProgressActive(int index, bool isActive)
    {
        // The bar is toggled only when its state differs from the wanted one.
        if (ListProgressBooster[index].gameObject.activeSelf != isActive)
        {
            ListProgressBooster[index].gameObject.SetActive(isActive);
        }
    }

    // Built from the level's target ids and the items spawned for them
    public void InitItemsTargetList()
    {
        // Earlier targets go back to the pool before the list is cleared.
        foreach (var itemTarget in itemTargets)
        {
            if (itemTarget != null)
            {
                ObjectPoolingManager.Instance.DespawnPool(itemTarget.gameObject);
            }
        }
        itemTargets.Clear();

        GameControllerOn gameController = GameControllerOn.Instance;
        // With no controller or no level loaded, the target list stays empty.
        if (gameController == null || gameController.levelData == null)
        {
            return;
        }

        foreach (string id in gameController.levelData.listIdObjectTarget)
        {
            // An id repeated in the level's target list makes only one target.
            if (itemTargets.FindIndex(x => x.m_ID == id) != -1)
            {
                continue;
            }
            // Spawned at this object's position, then reparented. Reparenting keeps the world
            // scale, so localScale is reset to one afterwards.
            ItemTarget itemTarget = ObjectPoolingManager.Instance.SpawnPooling(prefabItemTarget.name, transform.position).GetComponent<ItemTarget>();
            itemTarget.Init(id);
            itemTarget.transform.SetParent(TF_ListItemTarget);
            itemTarget.transform.localScale = Vector3.one;
            // A pooled target may still hold items from an earlier use.
            itemTarget.listTF_Item.Clear();
            foreach (var item in gameController.listItem)
            {
                // An item matches by its id or by its object name without "(Clone)". For example,
                // "Tree(Clone)" matches the id "Tree".
                if (item != null && (item.m_id == id || ItemName(item.gameObject) == id))
                {
                    itemTarget.listTF_Item.Add(item.transform);
                }
            }
            itemTarget.UpdateUI();
            itemTargets.Add(itemTarget);
        }
    }

    private static string ItemName(GameObject go)
    {
        return go.name.Replace("(Clone)", "").Trim();
    }

    public void UpdateSlider(TimeSpan timeLeft, TypeItem typeItem)
    {
        int index;
        float duration;
        switch (typeItem)
        {
            // Fill is time left over the booster's full time. Magnet with 4 s left gives 4 / 8 =
            // 0.5, and 12 s left on up-size clamps to 1.
            case TypeItem.BOOSTER_UPSIZE: index = 0; duration = 10f; break;
            case TypeItem.BOOSTER_INDICATOR: index = 1; duration = 15f; break;
            case TypeItem.BOOSTER_MAGNET: index = 2; duration = 8f; break;
            case TypeItem.BOOSTER_FREEZE: index = 3; duration = 10f; break;
            default: return;
        }
        if (index >= ListProgressBooster.Count)
        {
            return;
        }
        ListProgressBooster[index].fillAmount = Mathf.Clamp01((float)timeLeft.TotalSeconds / duration);
    }

    public void OffInidicator()
    {
        offScreenIndicator.OffIndicator();
        if (ListProgressBooster.Count > 1)
        {
            SetProgressActive(1, false);
        }
    }

    public void Booster_UpSize()
    {
        HoleControllerOn hole = UseBooster();
        // While a booster is already on, a tap only plays the tap sound and vibration.
        if (hole == null || hole.isUpSize)
        {
            return;
        }
        hole.Booster_UpSize();
        PlaySound(SoundType.LevelUp);
    }

    public void Booster_Magnet()
    {
        HoleControllerOn hole = UseBooster();
        if (hole == null || hole.isMagnet)
        {
            return;
        }
        hole.Booster_Magnet();
        PlaySound(SoundType.Magnet);
    }

    public void Booster_Freeze()
    {
        HoleControllerOn hole = UseBooster();
        if (hole == null || hole.isFreeze)
        {
            return;
        }
        hole.Booster_Freeze();
        PlaySound(SoundType.Snow);
    }

    public void Booster_Indicator()
    {
        HoleControllerOn hole = UseBooster();
        if (hole == null || hole.isIndicator)
        {
            return;
        }
        hole.Booster_Indicator();
        // The indicator booster also switches the off-screen indicator on and builds its online
        // list.
        offScreenIndicator.isAvailable = true;
        offScreenIndicator.InitListIndicatorOnline();
        PlaySound(SoundType.Indicator);
    }

    // The local player's hole, when its match is running
    private HoleControllerOn UseBooster()
    {
        // Sound and vibration run on every tap, even when no hole is returned.
        PlaySound(SoundType.UI_Tap);
        if (Singleton<VibrationManager>.Instance)
        {
            Singleton<VibrationManager>.Instance.LightVibration();
        }
        HoleControllerOn hole = GetHole();
        if (hole == null || GameControllerOn.Instance == null || !GameControllerOn.Instance.isGameStarted)
        {
            return null;
        }
        return hole;
    }

    private static HoleControllerOn GetHole()
    {
        // The local player's PlayerNetwork sits on the connection's first object. With no client
        // manager, an inactive connection or no first object, no hole is returned.
        var conn = InstanceFinder.ClientManager != null ? InstanceFinder.ClientManager.Connection : null;
        if (conn == null || !conn.IsActive || conn.FirstObject == null)
        {
            return null;
        }
        PlayerNetwork player = conn.FirstObject.GetComponent<PlayerNetwork>();
        return player != null ? player.GetHoleOwner() : null;
    }

    private static void PlaySound(SoundType soundType)
    {
        if (Singleton<SoundManager>.Instance)
        {
            Singleton<SoundManager>.Instance.PlaySoundOneShotButton(soundType);
        }
    }
}

