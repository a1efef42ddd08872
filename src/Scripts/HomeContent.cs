/*
 * Drives the home screen panel: lives and their timer, the level-progress gift bar, the level and
 * star chest bars, feature locks and purchase offers, all read from DataSaveManager save data and
 * the GameData singleton. OnEnable redraws every section each time the panel is shown and may open
 * the infinite-life claim, purchase pack or rating popups. FixedUpdate calls CheckInifinityLife on
 * every physics step, which either counts down a timed infinite-life window or refills normal
 * lives in 30-minute steps up to 5, saving player data when either changes. ClaimGiftProgress
 * advances the gift index, pays coins and redraws the bar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using PelreNo;

public class HomeContent : MonoBehaviour
{
    [SerializeField] TextMeshProUGUI txtAmountLife;
    [SerializeField] TextMeshProUGUI txtTimeLife;
    [SerializeField] GameObject GO_InfinitiLife;
    /// <summary>
    /// Latest countdown computed by CheckInifinityLife, used only to format the timer text.
    /// </summary>
    TimeSpan timeLeft;
    [SerializeField] Slider sliderProgress;
    [SerializeField] TextMeshProUGUI txtProgress;
    [SerializeField] Image imgGiftProgress;
    [SerializeField] Image imgLock;
    [SerializeField] TextMeshProUGUI txtLevel;

    [SerializeField] GameObject GO_NoticeDailyActive;
    [SerializeField] GameObject GO_NoticeStarChest;
    [SerializeField] GameObject GO_NoticeLevelChest;
    [SerializeField] GameObject GO_NoticeProfile;

    // UI - BLOCK CHEST //
    [SerializeField] TextMeshProUGUI txtStepStarChest;
    [SerializeField] TextMeshProUGUI txtStepLevelChest;

    [SerializeField] Slider sliderStarChest;
    [SerializeField] Slider sliderLevelChest;
    [SerializeField] GameObject GO_DailyActiveLock;
    [SerializeField] GameObject GO_DailyRewardLock;
    [SerializeField] GameObject GO_LevelChestLock;
    [SerializeField] GameObject GO_StarChestLock;
    [SerializeField] GameObject GO_DailyActiveContent;
    [SerializeField] GameObject GO_DailyRewardContent;
    [SerializeField] GameObject GO_LevelChestContent;
    [SerializeField] GameObject GO_StarChestContent;

    [SerializeField] Button btnDailyReward;
    [SerializeField] Button btnDailyActive;
    [SerializeField] Button btnLevelChest;
    [SerializeField] Button btnStarChest;

    [SerializeField] PopupStartLevel popupStartLevel;
    [SerializeField] PopupClaimInfinityLife popupClaimInfinityLife;

    /***IAP PACK****/
    [SerializeField] GameObject GO_IAPRemoveAds;
    [SerializeField] GameObject GO_IAPBeginner;

    [SerializeField] Image imgButtonPlay;
    /// <summary>
    /// Indexed by the current level's Difficulty value, so it needs an entry for every Difficulty
    /// used in the level data.
    /// </summary>
    [SerializeField] List<Sprite> sprsButtonPlay;

    // Start is called before the first frame update
    void Start()
    {
        //Load level //
        txtLevel.text = "Level " + (DataSaveManager.playerSaveData.m_level + 1);
        // The label adds 1 to the saved level, so saved level 0 reads "Level 1"; the play button
        // sprite follows the current level's Difficulty.
        imgButtonPlay.sprite = sprsButtonPlay[Singleton<GameData>.Instance.cSVLevelData[Singleton<GameData>.Instance.m_currentLevel].Difficulty];
    }

    void OnEnable()
    {
        // Set on every enable, so each return to this panel turns the open-ads flag back on.
        AdsManager.instance.issCanShowOpenAds = true;
        // Update life //
        UpdateUILife();

        // Update progress //
        UpdateUIProgress();

        // Unlock and lock Infinity life icon //
        if (DataSaveManager.playerSaveData.isInfinityLife)
        {
            // The infinite-life icon replaces the life count; CheckInifinityLife reverses this
            // when the window expires.
            GO_InfinitiLife.SetActive(true);
            txtAmountLife.gameObject.SetActive(false);
        }
        else
        {
            GO_InfinitiLife.SetActive(false);
            txtAmountLife.gameObject.SetActive(true);
        }

        //Check notice// 
        CheckNotice();

        //Check Block Chest//
        UpdateUIChest();

        //Check Claim ifinity life//
        if (DataSaveManager.playerSaveData.m_life <= 0 && !DataSaveManager.dailyRewardSaveData.isClaimInfinityLive)
        {
            // Offered only when the player has no lives and the daily flag isClaimInfinityLive is
            // still false.
            popupClaimInfinityLife.gameObject.SetActive(true);
        }

        //Check Show IAP Pack//
        CheckShowIAPPack();

        //Update UI iap pack//
        UpdateIAPPack();

        //Check Show Rate Popup//
        if (DataSaveManager.playerSaveData.m_level >= 8 && !DataSaveManager.playerSaveData.isRate && Singleton<GameData>.Instance.m_levelPass > 2)
        {
            // The rate prompt needs saved level 8 or more, no earlier rating and more than 2
            // passed levels.
            HomeManager.Instance.popupRate.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Does nothing until Purchaser reports it is initialized. The beginner pack opens on the first
    /// session only at exactly 3 passed levels, and on later sessions only at exactly 7. The
    /// remove-ads pack opens on the first session only at 10 passed levels, and on later sessions
    /// on every call while it is unbought and isShowIAP_RemoveAds is false. The mega piggy pack
    /// needs m_levelPiggyPack of at least 30.
    /// </summary>
    void CheckShowIAPPack()
    {
        if (Purchaser.instance.IsInitialized())
        {
            // Show IAP BEGINNER PACK //
            if (!Singleton<GameData>.Instance.isShowIAP_BeginnerPack && !DataSaveManager.shopSaveData.isBuyBeginnerPack)
            {
                //trial user//
                if (DataSaveManager.playerSaveData.m_sessionPlay == 1 && Singleton<GameData>.Instance.m_levelPass == 3)
                {
                    HomeManager.Instance.popupIAP_BeginnerPack.gameObject.SetActive(true);
                }
                else if (DataSaveManager.playerSaveData.m_sessionPlay > 1 && Singleton<GameData>.Instance.m_levelPass == 7) //non-trail user//
                {
                    HomeManager.Instance.popupIAP_BeginnerPack.gameObject.SetActive(true);
                }
            }

            // Show IAP REMOVE ADS PACK //
            if (!Singleton<GameData>.Instance.isShowIAP_RemoveAds && !DataSaveManager.shopSaveData.isBuyRemoveAds)
            {
                //trial user//
                if (DataSaveManager.playerSaveData.m_sessionPlay == 1)
                {
                    if (Singleton<GameData>.Instance.m_levelPass == 10)
                    {
                        HomeManager.Instance.popupIAP_RemovePack.gameObject.SetActive(true);
                    }
                    //non-trail user//
                }
                else
                {
                    // This method does not set isShowIAP_RemoveAds itself, so nothing here stops
                    // it opening again on the next enable.
                    HomeManager.Instance.popupIAP_RemovePack.gameObject.SetActive(true);
                }
            }

            // Show IAP MEGA PIGGY PACK //
            if (DataSaveManager.playerSaveData.m_levelPiggyPack >= 30 && !Singleton<GameData>.Instance.isShowIAP_MegaPiggy)
            {
                // The flag is set before the popup opens, so this offer appears at most once while
                // the flag stays set.
                Singleton<GameData>.Instance.isShowIAP_MegaPiggy = true;
                HomeManager.Instance.popupIAP_MegaPiggy.gameObject.SetActive(true);
            }
        }
    }
    /// <summary>
    /// Only hides bought packs and never re-shows them; an unbought pack keeps whatever active
    /// state it already had.
    /// </summary>
    public void UpdateIAPPack()
    {
        if (DataSaveManager.shopSaveData.isBuyBeginnerPack)
        {
            GO_IAPBeginner.SetActive(false);
        }
        if (DataSaveManager.shopSaveData.isBuyRemoveAds)
        {
            GO_IAPRemoveAds.SetActive(false);
        }
    }

    /// <summary>
    /// Also called by HomeManager right after the profile or a feature popup is opened, so the
    /// notice dots clear at once.
    /// </summary>
    public void CheckNotice()
    {
        //Check notice// 
        GO_NoticeDailyActive.SetActive(!Singleton<GameData>.Instance.isClickDailyActive);
        GO_NoticeProfile.SetActive(!DataSaveManager.playerSaveData.isClickProfile);
    }

    /// <summary>
    /// Sets "Full" at 5 or more lives but leaves the timer text alone below that;
    /// CheckInifinityLife fills in the countdown.
    /// </summary>
    public void UpdateUILife()
    {
        txtAmountLife.text = DataSaveManager.playerSaveData.m_life.ToString();

        if (DataSaveManager.playerSaveData.m_life >= 5)
        {
            txtTimeLife.text = "Full";
        }
    }

    /// <summary>
    /// Runs at the physics rate, so the countdown and refill are re-evaluated many times per second
    /// while the panel is enabled.
    /// </summary>
    void FixedUpdate()
    {
        //update infinity life //
        CheckInifinityLife();
    }

    /// <summary>
    /// Adds time minutes to the stored date and subtracts now. For example, a stored 10:00 with 15
    /// at 10:05 gives 10 minutes, and after 10:15 the result is negative. Empty or unparsable text
    /// returns zero, which callers treat as already expired.
    /// </summary>
    private TimeSpan TimeUntilReset(string date, float time)
    {
        DateTime now = DateTime.Now;

        if (string.IsNullOrEmpty(date))
        {
            return TimeSpan.Zero;
        }
        DateTime storedTime;
        if (!DateTime.TryParse(date, out storedTime))
        {
            return TimeSpan.Zero;
        }

        return storedTime.AddMinutes(time) - now;
    }

    //Progress bar //
    public void UpdateUIProgress()
    {
        // The gift span is the gap between the current and next threshold rows. With Level 5 at
        // index k and 10 at k+1, the span is 5, and saved level 7 gives 7+1-5 = 3, so the bar
        // reads 3 of 5. Row m_claimProgressGift+1 must exist in cSVProgress.
        int valueCanClaim = Singleton<GameData>.Instance.cSVProgress[DataSaveManager.playerSaveData.m_claimProgressGift + 1].Level - Singleton<GameData>.Instance.cSVProgress[DataSaveManager.playerSaveData.m_claimProgressGift].Level;
        int valueCurrent = DataSaveManager.playerSaveData.m_level + 1 - Singleton<GameData>.Instance.cSVProgress[DataSaveManager.playerSaveData.m_claimProgressGift].Level;

        if (valueCurrent >= valueCanClaim)
        {
            imgLock.gameObject.SetActive(false);
            imgGiftProgress.gameObject.SetActive(true);
            // The bar is full, so the gift icon and the Claim text replace the lock.
            txtProgress.text = "Claim";
        }
        else
        {
            imgLock.gameObject.SetActive(true);
            imgGiftProgress.gameObject.SetActive(false);

            txtProgress.text = "Unlock at Lv." + Singleton<GameData>.Instance.cSVProgress[DataSaveManager.playerSaveData.m_claimProgressGift + 1].Level;
        }

        // The maximum is set before the value so the slider clamps against the new range, not the
        // old one.
        sliderProgress.maxValue = valueCanClaim;
        sliderProgress.value = valueCurrent;

    }

    //Progess Block CHEST
    public void UpdateUIChest()
    {
        // Both chest bars read the same cSVGifts table, each through its own claimed index. A bar
        // spans the gap from that row's threshold to the next row's. With no next row, it shows a
        // full bar with "MAX".
        var giftData = Singleton<GameData>.Instance.cSVGifts;
        int amt = giftData.Length;
        int levelChest = DataSaveManager.playerSaveData.m_claimLevelChest;
        int starChest = DataSaveManager.playerSaveData.m_claimStarChest;

        int level = DataSaveManager.playerSaveData.m_level;
        int star = DataSaveManager.playerSaveData.m_starClaim;

        //Block Level Chest And start//
        if (levelChest >= 0 && levelChest + 1 < amt)
        {
            // Example: LevelChest 10 at the claimed row and 20 at the next, with saved level 15,
            // gives a bar of 5 of 10 and the text "15/20". This uses the raw saved level without
            // the +1 shown on the level label.
            int currentLevel = giftData[levelChest].LevelChest;
            int reachingLevel = giftData[levelChest + 1].LevelChest;

            sliderLevelChest.maxValue = reachingLevel - currentLevel;
            sliderLevelChest.value = level - currentLevel;

            //set notice//
            if (sliderLevelChest.value >= sliderLevelChest.maxValue)
            {
                // The notice shows once the bar is full, meaning the next chest can be claimed.
                GO_NoticeLevelChest.SetActive(true);
            }
            else
            {
                GO_NoticeLevelChest.SetActive(false);
            }

            txtStepLevelChest.text = string.Format("{0}/{1}", level, reachingLevel);
        }
        else
        {
            // Full bar, no notice and "MAX" once the claimed index has no following row, or if the
            // index is negative.
            sliderLevelChest.maxValue = 1;
            sliderLevelChest.value = 1;
            GO_NoticeLevelChest.SetActive(false);
            txtStepLevelChest.text = "MAX";
        }

        if (starChest >= 0 && starChest + 1 < amt)
        {
            int currentStar = giftData[starChest].StarChest;
            int reachingStar = giftData[starChest + 1].StarChest;

            sliderStarChest.maxValue = reachingStar - currentStar;
            sliderStarChest.value = star - currentStar;

            //set notice//
            if (sliderStarChest.value >= sliderStarChest.maxValue)
            {
                GO_NoticeStarChest.SetActive(true);
            }
            else
            {
                GO_NoticeStarChest.SetActive(false);
            }

            txtStepStarChest.text = string.Format("{0}/{1}", star, reachingStar);
        }
        else
        {
            sliderStarChest.maxValue = 1;
            sliderStarChest.value = 1;
            GO_NoticeStarChest.SetActive(false);
            txtStepStarChest.text = "MAX";
        }

        //Unlock/lock chest  //
        bool isLockDailyReward = level < 2;
        bool isLockChestLevel = level < 7;
        bool isLockStarChest = level < 10;
        bool isLockDailyActive = level < 15;

        GO_DailyRewardLock.SetActive(isLockDailyReward);
        GO_DailyRewardContent.SetActive(!isLockDailyReward);

        GO_LevelChestLock.SetActive(isLockChestLevel);
        GO_LevelChestContent.SetActive(!isLockChestLevel);

        GO_StarChestLock.SetActive(isLockStarChest);
        GO_StarChestContent.SetActive(!isLockStarChest);

        GO_DailyActiveLock.SetActive(isLockDailyActive);
        GO_DailyActiveContent.SetActive(!isLockDailyActive);

        btnDailyReward.interactable = !isLockDailyReward;
        btnLevelChest.interactable =!isLockChestLevel;
        btnStarChest.interactable =! isLockStarChest;
        btnDailyActive.interactable = !isLockDailyActive;
    }

    /// <summary>
    /// The index is incremented before the coin lookup, so the coins come from the row whose Level
    /// was the target just reached. SavePlayerData then writes both the new index and the new coin
    /// total.
    /// </summary>
    public void ClaimGiftProgress()
    {
        DataSaveManager.playerSaveData.m_claimProgressGift++;
        DataSaveManager.SaveDailyRewardData();

        //claim coin //
        DataSaveManager.playerSaveData.m_coin += Singleton<GameData>.Instance.cSVProgress[DataSaveManager.playerSaveData.m_claimProgressGift].Amount;
        DataSaveManager.SavePlayerData();

        Singleton<CoinManager>.Instance.SpawnCoin(15);

        //update UI //
        UpdateUIProgress();
    }

    /// <summary>
    /// Has two modes. With infinite life, it runs a 15-minute window from m_dateInifinityLife; on
    /// expiry it clears the flag, saves and shows the life count again. Otherwise, below 5 lives,
    /// it runs a 30-minute refill window from m_dateTimebonusLife. At 5 or more lives with no
    /// infinite life, it does nothing.
    /// </summary>
    public void CheckInifinityLife()
    {
        if (DataSaveManager.playerSaveData.isInfinityLife)
        {
            timeLeft = TimeUntilReset(DataSaveManager.playerSaveData.m_dateInifinityLife, 15f);

            if (timeLeft <= TimeSpan.Zero)
            {
                DataSaveManager.playerSaveData.isInfinityLife = false;
                DataSaveManager.SavePlayerData();


                UpdateUILife();

                GO_InfinitiLife.SetActive(false);
                txtAmountLife.gameObject.SetActive(true);

            }
            else
            {
                // Only the Minutes and Seconds parts are shown; hours are dropped.
                txtTimeLife.text = string.Format("{0:D2}:{1:D2}", timeLeft.Minutes, timeLeft.Seconds);
            }
        }
        else
        {
            if (DataSaveManager.playerSaveData.m_life < 5)
            {
                timeLeft = TimeUntilReset(DataSaveManager.playerSaveData.m_dateTimebonusLife, 30f);

                //tinh life bonus//
                if (timeLeft <= TimeSpan.Zero)
                {
                    // An unparsable stored date also arrives here, because TimeUntilReset returns
                    // zero for it. Now becomes the start time, so elapsed is 0 and no life is
                    // added; the new string stays in memory until the next save.
                    if (!DateTime.TryParse(DataSaveManager.playerSaveData.m_dateTimebonusLife, out DateTime storedTime))
                    {
                        storedTime = DateTime.Now;
                        DataSaveManager.playerSaveData.m_dateTimebonusLife = storedTime.ToString();
                    }
                    TimeSpan elapsedTime = DateTime.Now - storedTime;

                    float timeRefillLife = 30 * 60;

                    // Whole 30-minute periods since the stored time. For example, 10:00 stored and
                    // 11:10 now gives 4200 s / 1800 = 2.33, so 2 lives.
                    int life = Mathf.FloorToInt((float)(elapsedTime.TotalSeconds / timeRefillLife));

                    if (life > 0)
                    {
                        // Capped at 5, so 4 lives plus 2 earned gives 5.
                        int index = Mathf.Min(DataSaveManager.playerSaveData.m_life + life, 5);

                        //save time//
                        DataSaveManager.playerSaveData.m_life = index;
                        // The start time moves forward by whole periods only (10:00 to 11:00 in
                        // the example), so the remaining 10 minutes count toward the next life.
                        DataSaveManager.playerSaveData.m_dateTimebonusLife = storedTime.AddSeconds(life * timeRefillLife).ToString();
                        DataSaveManager.SavePlayerData();


                        //update UI life //
                        txtAmountLife.text = index.ToString();
                        if (DataSaveManager.playerSaveData.m_life >= 5)
                        {
                            txtTimeLife.text = "Full";
                        }
                    }
                }
                else
                {
                    txtTimeLife.text = string.Format("{0:D2}:{1:D2}", timeLeft.Minutes, timeLeft.Seconds);
                }

            }
        }
    }

    /// <summary>
    /// Lives are not spent here. From saved level 4 up, the start-level popup opens; below that,
    /// the GamePlay scene loads behind the loading canvas. With no lives and no infinite life, the
    /// refill popup opens instead.
    /// </summary>
    public void Play()
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        if (DataSaveManager.playerSaveData.isInfinityLife || DataSaveManager.playerSaveData.m_life > 0)
        {
            if(DataSaveManager.playerSaveData.m_level >= 4)
            {
                popupStartLevel.gameObject.SetActive(true);
            }
            else
            {
                StartCoroutine(CanvasLoading.Instance.OpenLoadingGamePlay(() =>
                {
                    GameManager.Instance.LoadScene("GamePlay");
                }));
            }    
        }
        else
        {
            HomeManager.Instance.popupRefillLive.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Opens the refill popup whatever the current life count.
    /// </summary>
    public void ClickPlusLife()
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();
        HomeManager.Instance.popupRefillLive.gameObject.SetActive(true);
    }

    /// <summary>
    /// Routes through HomeManager's shop tab, which also requests an interstitial ad.
    /// </summary>
    public void ClickPlusCoin()
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();
        HomeManager.Instance.SelectTab_Shop();
    }
}
