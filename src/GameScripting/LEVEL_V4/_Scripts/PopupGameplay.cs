/*
 * In-level HUD holding the countdown text, one pooled ItemTarget per target ID, four booster
 * buttons with their counts and progress images, score labels for bot matches, and the coin claim
 * bar. Each booster follows the same path. The public Booster_ method gives tap feedback and
 * returns if holeController reports the effect already running. It then spends one through the
 * matching method when the count is positive, or otherwise opens the buy popup for that booster
 * type. Spending decrements and saves the count, bumps the daily usage counter, shows the
 * booster's progress image, starts the effect on holeController and redraws the counts, and
 * UpdateSlider then drives that image's fill.
 */
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;

public class PopupGameplay : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI txtTimeCount;
    [SerializeField] private GameObject prefabItemTarget;
    [SerializeField] private Transform TF_ListItemTarget;

    public List<ItemTarget> itemTargets = new List<ItemTarget>();

    public OffScreenIndicator offScreenIndicator;
    [SerializeField] private TextMeshProUGUI txtAmountUpsize;
    [SerializeField] private TextMeshProUGUI txtAmountIndicator;
    [SerializeField] private TextMeshProUGUI txtAmountMagnet;
    [SerializeField] private TextMeshProUGUI txtFreezeTime;
    public bool isClaimCoin = false;

    /// <summary>
    /// Progress images are indexed by booster: 0 UpSize, 1 Indicator, 2 Magnet, 3 Freeze, as used
    /// by the spend methods. Callers of UpdateSlider must use the same indices.
    /// </summary>
    public List<Image> ListProgressBooster = new List<Image>();
    public List<Image> listImgIce;

    [SerializeField] private GameObject GO_CoinClaimBar;
    [SerializeField] private TextMeshProUGUI txtCoinClaim;

    [SerializeField] private GameObject GO_Lock_Upsize;
    [SerializeField] private GameObject GO_Lock_Indicator;
    [SerializeField] private GameObject GO_Lock_Magnet;
    [SerializeField] private GameObject GO_Lock_Freeze;

    [SerializeField] private GameObject GO_Amount_Upsize;
    [SerializeField] private GameObject GO_Amount_Indicator;
    [SerializeField] private GameObject GO_Amount_Magnet;
    [SerializeField] private GameObject GO_Amount_Freeze;

    [SerializeField] private Button btnUpSize;
    [SerializeField] private Button btnIndicator;
    [SerializeField] private Button btnMagnet;
    [SerializeField] private Button btnFreeze;
    [SerializeField] private Button btnRetry;
    [SerializeField] private Button btnSetting;
    [SerializeField] private GameObject GO_Score;
    [SerializeField] private GameObject GO_ResultPanel;
    [SerializeField] private TextMeshProUGUI txtScore;
    [SerializeField] private TextMeshProUGUI txtBotScore;
    [SerializeField] private TextMeshProUGUI txtResultPopup;
    public bool isOnlineMode = false;
    /// <summary>
    /// All progress images start hidden and appear only when their booster is used; the counts are
    /// drawn from save data right away.
    /// </summary>
    void Start()
    {
        isClaimCoin = false;
        foreach (var item in ListProgressBooster)
        {
            item.gameObject.SetActive(false);
        }
        UpdateAmountBooster();
    }
    /// <summary>
    /// Shows at most one tutorial per call. Entry i opens only when the current level equals its
    /// m_levelShow and m_stepTutorial equals i, so tutorials play in list order and each plays
    /// once. The step is advanced and saved before opening, so a later call won't reopen it.
    /// Returns whether a tutorial opened.
    /// </summary>
    public bool CheckToShowTutorials()
    {

        for (int i = 0; i < Singleton<GameData>.Instance.SO_Tutorial.itemBonusDatas.Count; i++)
        {
            if (DataSaveManager.playerSaveData.m_level == Singleton<GameData>.Instance.SO_Tutorial.itemBonusDatas[i].m_levelShow && DataSaveManager.playerSaveData.m_stepTutorial == i)
            {
                DataSaveManager.playerSaveData.m_stepTutorial++;
                DataSaveManager.SavePlayerData();
                Singleton<MainCanvas>.Instance.popupTutorials.Open(i);
                return true;
            }
        }
        return false;
    }
    public void SetActiveBtnSetting(bool isActive)
    {
        // Unity's bool conversion skips the assignment when no button is assigned in the
        // inspector.
        if (btnSetting)
        {
            btnSetting.interactable = isActive;
        }
    }
    /// <summary>
    /// Keeps one ItemTarget per ID, so a repeated ID is ignored. The local scale is reset after
    /// parenting because SetParent keeps world scale by default, which can leave a pooled item
    /// mis-sized in the list.
    /// </summary>
    public void CreateItemTargetLevel(string id)
    {
        int index = itemTargets.FindIndex(x => x.m_ID == id);
        if (index == -1)
        {
            var itemTarget = ObjectPoolingManager.Instance.SpawnPooling(prefabItemTarget.name, transform.position).GetComponent<ItemTarget>();
            itemTarget.Init(id);
            itemTarget.transform.SetParent(TF_ListItemTarget);
            itemTarget.transform.localScale = Vector3.one;
            itemTargets.Add(itemTarget);
        }
    }
    public void CheckClaim(int index)
    {
        // Levels whose Difficulty is 3 skip this check entirely, so they never win through target
        // completion here. Otherwise the target at index is redrawn, and the game is won once
        // every target's listTF_Item is empty; the first non-empty list stops the scan.
        if (Singleton<GameData>.Instance.cSVLevelData[Singleton<GameData>.Instance.m_currentLevel].Difficulty == 3) return;
        itemTargets[index].UpdateUI();
        bool isWin = true;
        foreach (var it in itemTargets)
        {
            if (it.listTF_Item.Count > 0)
            {
                isWin = false;
                break;
            }
        }
        if (isWin)
        {
            Singleton<GameController>.Instance.WinGame();
        }
    }
    public void OnRetryClick()
    {
        // Acts only when a retry button is assigned; it hides the result panel and reloads the bot
        // scene with SceneManager directly.
        if (btnRetry)
        {
            GO_ResultPanel.SetActive(false);
            SceneManager.LoadScene("GamePlay_Bot");
        }
    }
    public void UpdatePlayerScore(int score)
    {
        if (txtScore)
        {
            txtScore.text = "Your score: " + score.ToString();
        }
    }
    public void UpdateBotScore(int score)
    {
        if (txtBotScore)
        {
            txtBotScore.text = "Bot score: " + score.ToString();
        }
    }
    public void UpdateUITime(string time)
    {
        txtTimeCount.text = time;
    }
    public void UpdateClaimCoin()
    {
        // When isClaimCoin is set, the bar shows the player's whole saved coin balance, not a
        // per-level amount.
        if (isClaimCoin)
        {
            GO_CoinClaimBar.SetActive(true);
            txtCoinClaim.text = DataSaveManager.playerSaveData.m_coin.ToString();
        }
        else
        {
            GO_CoinClaimBar.SetActive(false);
        }

    }
    public void Booster_UpSize()
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();
        // Pressing again while the effect is active does nothing, so a second tap cannot spend a
        // second booster. With none left, the buy popup opens for this booster type instead.
        if (Singleton<GameController>.Instance.holeController.isUpSize) return;
        if (DataSaveManager.playerSaveData.m_booster_UpSize > 0)
        {
            UpSize();
            Singleton<FirebaseEventManager>.Instance.game_Event.booster_UpSize++;
        }
        else
        {
            Singleton<MainCanvas>.Instance.popupBuyBooster.Open(TypeItem.BOOSTER_UPSIZE, 1500);
        }
    }
    /// <summary>
    /// Spends one UpSize: the daily usage counter and the stock are saved before the effect starts,
    /// then progress image 0 is shown and the counts are redrawn.
    /// </summary>
    public void UpSize()
    {
        DataSaveManager.dailyRewardSaveData.Today_UseBooster_UpSize++;
        DataSaveManager.SaveDailyRewardData();
        DataSaveManager.playerSaveData.m_booster_UpSize--;
        DataSaveManager.SavePlayerData();
        ListProgressBooster[0].gameObject.SetActive(true);
        Singleton<GameController>.Instance.holeController.Booster_UpSize();
        UpdateAmountBooster();
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.LevelUp);
    }
    public void Booster_Freeze()
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();
        if (Singleton<GameController>.Instance.holeController.isFreeze) return;
        if (DataSaveManager.playerSaveData.m_booster_Freeze > 0)
        {
            Freeze();
            Singleton<FirebaseEventManager>.Instance.game_Event.booster_Freeze++;
        }
        else
        {
            Singleton<MainCanvas>.Instance.popupBuyBooster.Open(TypeItem.BOOSTER_FREEZE, 1200);
        }
    }
    public void Freeze()
    {
        // Each ice overlay is shown and faded from transparent to opaque over 0.7 s.
        foreach (var item in listImgIce)
        {
            item.gameObject.SetActive(true);
            item.DOFade(1, 0.7f).From(0);
        }
        DataSaveManager.playerSaveData.m_booster_Freeze--;
        DataSaveManager.SavePlayerData();
        DataSaveManager.dailyRewardSaveData.Today_UseBooster_Freeze++;
        DataSaveManager.SaveDailyRewardData();
        ListProgressBooster[3].gameObject.SetActive(true);
        Singleton<GameController>.Instance.holeController.Booster_Freeze();
        UpdateAmountBooster();
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.Snow);
    }
    public void Booster_Magnet()
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();
        if (Singleton<GameController>.Instance.holeController.isMagnet) return;
        if (DataSaveManager.playerSaveData.m_booster_Magnet > 0)
        {
            Magnet();
            Singleton<FirebaseEventManager>.Instance.game_Event.booster_Magnet++;
        }
        else
        {
            Singleton<MainCanvas>.Instance.popupBuyBooster.Open(TypeItem.BOOSTER_MAGNET, 2000);
        }

    }
    public void Magnet()
    {
        DataSaveManager.playerSaveData.m_booster_Magnet--;
        DataSaveManager.SavePlayerData();
        DataSaveManager.dailyRewardSaveData.Today_UseBooster_Magnet++;
        DataSaveManager.SaveDailyRewardData();
        ListProgressBooster[2].gameObject.SetActive(true);
        Singleton<GameController>.Instance.holeController.Booster_Magnet();
        UpdateAmountBooster();
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.Magnet);
    }
    public void Booster_Indicator()
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();
        if (Singleton<GameController>.Instance.holeController.isIndicator) return;
        if (DataSaveManager.playerSaveData.m_booster_Indicator > 0)
        {
            Indicator();
        }
        else
        {
            Singleton<MainCanvas>.Instance.popupBuyBooster.Open(TypeItem.BOOSTER_INDICATOR, 1000);
        }
    }
    /// <summary>
    /// Besides the common spend steps, this enables offScreenIndicator and builds its indicator
    /// list; OffInidicator later turns it off.
    /// </summary>
    public void Indicator()
    {
        DataSaveManager.playerSaveData.m_booster_Indicator--;
        DataSaveManager.SavePlayerData();
        DataSaveManager.dailyRewardSaveData.Today_UseBooster_Indicator++;
        DataSaveManager.SaveDailyRewardData();
        ListProgressBooster[1].gameObject.SetActive(true);
        Singleton<GameController>.Instance.holeController.Booster_Indicator();
        offScreenIndicator.isAvailable = true;
        offScreenIndicator.InitListIndicator();
        UpdateAmountBooster();
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.Indicator);
    }
    public void UpdateAmountBooster()
    {
        txtAmountIndicator.text = DataSaveManager.playerSaveData.m_booster_Indicator.ToString();
        txtAmountMagnet.text = DataSaveManager.playerSaveData.m_booster_Magnet.ToString();
        txtAmountUpsize.text = DataSaveManager.playerSaveData.m_booster_UpSize.ToString();
        // txtFreezeTime shows the freeze booster count, like the other three labels.
        txtFreezeTime.text = DataSaveManager.playerSaveData.m_booster_Freeze.ToString();
    }
    public void OffInidicator()
    {

        offScreenIndicator.OffIndicator();
    }
    public void UpdateSlider(int index, TimeSpan timeSpan)
    {
        // The expression reduces to TotalMilliseconds / 8000: 6000 ms gives 0.75 and 8000 ms fills
        // the image. Image clamps fillAmount to the range 0–1.
        ListProgressBooster[index].fillAmount = 1 - (1 - (float)timeSpan.TotalMilliseconds / (8000));
    }

}
