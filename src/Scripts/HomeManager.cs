/*
 * Singleton controller for the home scene, reached by other scripts as HomeManager.Instance. It
 * holds the tab menu, the content panels and every home popup. Start loads the profile images and
 * shows the Home tab, then uses DOTween delayed calls: at 1.2 s it pays pending win coins and
 * announces a new theme, and at 2 s it may send a first-session player into gameplay or open the
 * daily reward. Tab switches slide the old and new panels sideways over 0.2 s; isAnimChanging
 * blocks further switches until the slide ends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;
using DG.Tweening;
using System.Linq;
using PelreNo;

public class HomeManager : Singleton<HomeManager>
{
    /// <summary>
    /// This list and listContent share indexes: 0 shop, 1 skin, 2 home, 3 theme, 4 achievement, as
    /// used by the SelectTab methods.
    /// </summary>
    public List<ItemSelectTabMenu> itemSelectTabMenus = new List<ItemSelectTabMenu>();

    public List<GameObject> listContent = new List<GameObject>();
    public Image imgFrame;
    public Image imgAvatar;
    public ShopContent shopContent;
    public HomeContent homeContent;
    public ThemeContent themeContent;
    public GardenContent gardenContent;
    public SkinHoleContent skinHoleContent;

    public PopupRefillLive popupRefillLive;
    public PopupTreasure popupTreasure;
    public PopupNotEnoughCoin popupNotEnoughCoin;
    public PopupNoAdsAvailable popupNoAdsAvailable;
    public PopupClaimTreasure popupClaimTreasure;
    public PopupDailyReward popupDailyReward;
    public PopupSetting popupSetting;
    public PopupProfile popupProfile;
    public PopupStarChest popupStarChest;
    public PopupLevelChest popupLevelChest;
    public PopupIAP_BeginnerPack popupIAP_BeginnerPack;
    public PopupIAP_RemovePack popupIAP_RemovePack;
    public PopupIAP_MegaPiggy popupIAP_MegaPiggy;
    public PopupUnlockNewTheme popupUnlockNewTheme;
    public PopupRate popupRate;
    /// <summary>
    /// Index of the shown panel; SelectContent reads it as the outgoing panel, so each tab method
    /// updates it only after that call.
    /// </summary>
    private int indexSelected;
    /// <summary>
    /// Set when a slide starts and cleared when the outgoing panel's tween completes.
    /// </summary>
    private bool isAnimChanging = false;

    [SerializeField] GameObject GO_NoticeShop;
    // Start is called before the first frame update
    void Start()
    {
        //Update Profile //
        UpdateProfile();

        //Default tab is Home//
        SelectTab_Home();

        // Also clears this session's game events and checks the internet popup once at scene
        // start.
        UpdateNoticeUI();
        FirebaseEventManager.Instance.ResetEventGame();

        CanvasLoading.Instance.CheckAndShowPopupNoInternet();

        // Opens the refill popup at start when no lives remain and infinite life is off.
        if (DataSaveManager.playerSaveData.m_life <= 0 && !DataSaveManager.playerSaveData.isInfinityLife )
        {
            popupRefillLive.gameObject.SetActive(true);
        }

        // The delay lets the home screen appear before coins fly and the theme popup opens.
        DOVirtual.DelayedCall(1.2f, () =>
        {
            CheckWinToClaimCoin();
            CheckUnlockNewTheme();
        });

        DOVirtual.DelayedCall(2, () =>
        {
            // The flag is saved before the scene load, so this automatic jump into gameplay
            // happens once per save.
            if (DataSaveManager.playerSaveData.m_sessionPlay == 1 && !DataSaveManager.playerSaveData.isDiffFirstSession)
            {
                DataSaveManager.playerSaveData.isDiffFirstSession = true;
                DataSaveManager.SavePlayerData();

                StartCoroutine(CanvasLoading.Instance.OpenLoadingGamePlay(() =>
                {
                    GameManager.Instance.LoadScene("GamePlay");
                }));
            }

            if (DataSaveManager.playerSaveData.m_level > 1 && !DataSaveManager.dailyRewardSaveData.isShowDailyReward)
            {
                popupDailyReward.gameObject.SetActive(true);
            }
        });
    }

    public void UpdateNoticeUI()
    {
        // Shows the shop notice while today's free coin claim count is 0.
        if (DataSaveManager.dailyRewardSaveData.m_claimCoinFreeToday == 0)
        {
            GO_NoticeShop.SetActive(true);
        }
        else
        {
            GO_NoticeShop.SetActive(false);
        }
    }

    //Claim coin when complete level //
    void CheckWinToClaimCoin()
    {
        // isWin is cleared before coins are added, so one win pays m_coinBonusLevel only once.
        if (Singleton<GameData>.Instance.isWin)
        {
            Singleton<GameData>.Instance.isWin = false;

            DataSaveManager.playerSaveData.m_coin += Singleton<GameData>.Instance.m_coinBonusLevel;
            DataSaveManager.SavePlayerData();

            Singleton<CoinManager>.Instance.SpawnCoin(15);
        }
    }

    void CheckUnlockNewTheme()
    {
        // When the current level's theme is not yet in listIdThemeClaim, it shows that theme's
        // preview and name, then records and saves the ID so the popup does not repeat. The theme
        // ID must exist in cSVThemeDatas, because the FindIndex result is used directly as an
        // index.
        if (!DataSaveManager.playerSaveData.listIdThemeClaim.Contains(Singleton<GameData>.Instance.cSVLevelData[Singleton<GameData>.Instance.m_currentLevel].Theme))
        {
            popupUnlockNewTheme.gameObject.SetActive(true);

            int index = System.Array.FindIndex(Singleton<GameData>.Instance.cSVThemeDatas, x => x.ID == Singleton<GameData>.Instance.cSVLevelData[Singleton<GameData>.Instance.m_currentLevel].Theme);

            popupUnlockNewTheme.Init(Singleton<GameData>.Instance.cSVThemeDatas[index].URLPreview, Singleton<GameData>.Instance.cSVThemeDatas[index].Name);

            DataSaveManager.playerSaveData.listIdThemeClaim.Add(Singleton<GameData>.Instance.cSVLevelData[Singleton<GameData>.Instance.m_currentLevel].Theme);
            DataSaveManager.SavePlayerData();

        }
    }

    void UnSelectTabMenu()
    {
        for (int i = 0; i < itemSelectTabMenus.Count; i++)
        {
            itemSelectTabMenus[i].UnSelect();
        }
    }

    void SelectContent(int index)
    {
        // Reselecting the shown tab returns without starting a slide, and isAnimChanging stays
        // false.
        if (index == indexSelected) return;

        isAnimChanging = true;

        int direction = 1;

        GameObject GO_Selected = listContent[indexSelected];
        GameObject GO_Next = listContent[index];
        RectTransform rectSelected = GO_Selected.GetComponent<RectTransform>();
        RectTransform rectNext = GO_Next.GetComponent<RectTransform>();

        float width_Selected = rectSelected.rect.width;

        // Moving to a higher index slides the old panel left and brings the new one in from the
        // right; a lower index does the reverse. For example, with width 1080 going from 0 to 2,
        // the old panel tweens to x-1080 and the new one starts at x=1080.
        if (indexSelected < index)
        {
            direction = -1;
        }
        else
        {
            direction = 1;
        }

        // The outgoing panel is deactivated only after its tween ends, so both panels stay visible
        // during the slide.
        rectSelected.DOAnchorPosX(rectSelected.anchoredPosition.x + width_Selected * direction, 0.2f).SetEase(Ease.OutCubic).OnComplete(()=> {
            isAnimChanging = false;
            GO_Selected.SetActive(false);
        });

        // Uses the outgoing panel's width for the start offset and resets y to 0 before
        // activating.
        rectNext.anchoredPosition = new Vector2(width_Selected * direction * -1, 0);
        GO_Next.SetActive(true);
        rectNext.DOAnchorPosX(0, 0.2f).SetEase(Ease.OutCubic);
    }

    /// <summary>
    /// The interstitial request comes before the isAnimChanging check, so a tap that is ignored
    /// still requests an ad.
    /// </summary>
    public void SelectTab_Shop()
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();
        AdsManager.instance.ShowAds(AdsNetwork.Applovin, AdsType.Interstitial, AdditionAdsType.General);

        if (isAnimChanging) return;

        SelectContent(0);

        //set button //
        UnSelectTabMenu();
        itemSelectTabMenus[0].Select();

        indexSelected = 0;
    }

    public void SelectTab_Skin()
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();
        AdsManager.instance.ShowAds(AdsNetwork.Applovin, AdsType.Interstitial, AdditionAdsType.General);

        if (isAnimChanging) return;

        SelectContent(1);

        //set button //
        UnSelectTabMenu();
        itemSelectTabMenus[1].Select();

        indexSelected = 1;
    }

    /// <summary>
    /// Makes no ad request, unlike the other tabs; Start also uses this method to show the default
    /// panel.
    /// </summary>
    public void SelectTab_Home()
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();

        if (isAnimChanging) return;

        SelectContent(2);

        //set button //
        UnSelectTabMenu();
        itemSelectTabMenus[2].Select();

        indexSelected = 2;
    }

    public void SelectTab_Theme()
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();
        AdsManager.instance.ShowAds(AdsNetwork.Applovin, AdsType.Interstitial, AdditionAdsType.General);


        if (isAnimChanging) return;

        SelectContent(3);

        //set button //
        UnSelectTabMenu();
        itemSelectTabMenus[3].Select();

        indexSelected = 3;
    }

    public void SelectTab_Achievement()
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();
        AdsManager.instance.ShowAds(AdsNetwork.Applovin,AdsType.Interstitial, AdditionAdsType.General);


        if (isAnimChanging) return;

        SelectContent(4);

        //set button //
        UnSelectTabMenu();
        itemSelectTabMenus[4].Select();

        indexSelected = 4;
    }

    /// <summary>
    /// Returns the time left until the next local midnight; for example, 22:30 gives 1 h 30 min.
    /// </summary>
    private TimeSpan TimeUntilReset()
    {
        DateTime now = DateTime.Now;
        DateTime nextMidnight = now.Date.AddDays(1);
        return nextMidnight - now;
    }

    /// <summary>
    /// Looks up the avatar and frame rows by the saved chosen IDs and loads each sprite from
    /// Resources by IMG_URL. Both IDs must exist in their tables.
    /// </summary>
    public void UpdateProfile()
    {
        imgAvatar.sprite = Resources.Load<Sprite>(Singleton<GameData>.Instance.cSVAvatarDatas[Array.FindIndex(Singleton<GameData>.Instance.cSVAvatarDatas, x => x.ID == DataSaveManager.playerSaveData.idChosen_avatar)].IMG_URL);
        imgFrame.sprite = Resources.Load<Sprite>(Singleton<GameData>.Instance.csvFrameData[Array.FindIndex(Singleton<GameData>.Instance.csvFrameData, x => x.ID == DataSaveManager.playerSaveData.idChosen_frame)].IMG_URL);
    }

    public void OpenSetting()
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();

        popupSetting.gameObject.SetActive(true);
    }

    public void OpenProfile()
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();
        popupProfile.gameObject.SetActive(true);

        // The profile click is persisted in save data, so its notice stays hidden across sessions.
        DataSaveManager.playerSaveData.isClickProfile = true;
        DataSaveManager.SavePlayerData();
        homeContent.CheckNotice();
        AdsManager.instance.ShowAds(AdsNetwork.Applovin, AdsType.Interstitial, AdditionAdsType.General);
    }

    public void OpenDailyReward()
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();

        popupDailyReward.gameObject.SetActive(true);
        // This flag is set on the GameData instance, not in save data, and then the notices are
        // refreshed.
        Singleton<GameData>.Instance.isClickDailyReward = true;
        homeContent.CheckNotice();
    }

    public void OpenDailyActive()
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();

        popupTreasure.gameObject.SetActive(true);
        Singleton<GameData>.Instance.isClickDailyActive = true;
        homeContent.CheckNotice();
    }

    public void OpenStarChest()
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();

        popupStarChest.gameObject.SetActive(true);
        Singleton<GameData>.Instance.isClickStarChest = true;
        homeContent.CheckNotice();
    }

    public void OpenLevelChest()
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();

        popupLevelChest.gameObject.SetActive(true);
        Singleton<GameData>.Instance.isClickLevelChest = true;
        homeContent.CheckNotice();
    }


    /// <summary>
    /// The purchase pack openers play no sound or vibration, unlike the other open methods.
    /// </summary>
    public void OpenIAPRemoveAds()
    {
        popupIAP_RemovePack.gameObject.SetActive(true);
    }

    public void OpenIAPBeginnerPack()
    {
        popupIAP_BeginnerPack.gameObject.SetActive(true);
    }

    public void OpenIAPMegaPiggy()
    {
        popupIAP_MegaPiggy.gameObject.SetActive(true);
    }

}
