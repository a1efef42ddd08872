/*
 * Sells one booster type for coins or for a rewarded ad, each granting 3. Open pauses the game,
 * shows a medium-rectangle ad and fills in price and icon. Buy and WatchAds call Claim to add the
 * boosters and save, then close through OnHide and refresh the gameplay booster counts. OnHide
 * hides the ad and resumes the game, so each of the three exits unpauses.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PopupBuyBooster : Popup
{
    /// <summary>
    /// Price captured by Open and charged by Buy; it stays set after closing.
    /// </summary>
    private int m_Price;

    [SerializeField] private TextMeshProUGUI txtPrice;
    [SerializeField] private Image imgIconBooster;

    TypeItem typeItem;

    public void Open(TypeItem type, int price)
    {
        PelreNo.AdsManager.instance.ShowAds(PelreNo.AdsNetwork.Applovin, PelreNo.AdsType.Mrec, PelreNo.AdditionAdsType.General);
        GameController.Instance.OnPauseGame();
        FirebaseManager.FireBaseLogEvent("Show_BuyBooster");
        gameObject.SetActive(true);
        this.m_Price = price;
        txtPrice.text = m_Price.ToString();

        typeItem = type;

        // Icons come from the item bonus table at indices 3 to 6 for the four booster types; any
        // other type leaves the previous icon in place.
        switch (type)
        {
            case TypeItem.BOOSTER_UPSIZE:
                imgIconBooster.sprite = GameData.Instance.SO_ItemBonusData.itemBonusDatas[3].spr;
                break;
            case TypeItem.BOOSTER_INDICATOR:
                imgIconBooster.sprite = GameData.Instance.SO_ItemBonusData.itemBonusDatas[4].spr;
                break;
            case TypeItem.BOOSTER_MAGNET:
                imgIconBooster.sprite = GameData.Instance.SO_ItemBonusData.itemBonusDatas[5].spr;
                break;
            case TypeItem.BOOSTER_FREEZE:
                imgIconBooster.sprite = GameData.Instance.SO_ItemBonusData.itemBonusDatas[6].spr;
                break;
        }
    }

    public void Buy()
    {
        SoundManager.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        VibrationManager.Instance.LightVibration();
        // An exact balance is enough: with 200 coins and a price of 200 the purchase goes through
        // and leaves 0.
        if (DataSaveManager.playerSaveData.m_coin >= this.m_Price)
        {
            FirebaseEventManager.Instance.Firebase_LogSpend("Booster_" + typeItem.ToString());
            FirebaseEventManager.Instance.Firebase_LogBuyBooster(typeItem.ToString(), "Coin");
            // Coins are deducted before Claim, whose SavePlayerData call then stores the lower
            // balance together with the added boosters.
            DataSaveManager.playerSaveData.m_coin -= this.m_Price;
            Claim();
            CoinManager.Instance.UpdateUICoin();
            GameController.Instance.OnResume();
            OnHide();
            MainCanvas.Instance.popupGameplay.UpdateAmountBooster();
        }
        else
        {
            // With too few coins nothing is charged and this popup stays open, still paused,
            // behind the not-enough-coin popup.
            MainCanvas.Instance.popupNotEnoughCoin.gameObject.SetActive(true);
        }
        
    }

    public void WatchAds()
    {
        SoundManager.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        VibrationManager.Instance.LightVibration();

        if (PelreNo.AdsManager.instance.IsRewardVideoCanShow(PelreNo.AdsNetwork.Applovin, PelreNo.AdditionAdsType.General))
        {
            // Boosters are granted only inside the reward callback, with no coin charge; the game
            // resumes through OnHide.
            PelreNo.AdsManager.instance.ShowAds(PelreNo.AdsNetwork.Applovin, PelreNo.AdsType.RewardVideo, PelreNo.AdditionAdsType.General, () =>
            {
                FirebaseEventManager.Instance.Firebase_LogAdsReward("Booster_" + typeItem.ToString());
                FirebaseEventManager.Instance.Firebase_LogBuyBooster(typeItem.ToString(), "Ads");
                Claim();
                OnHide();
                MainCanvas.Instance.popupGameplay.UpdateAmountBooster();
            });
        }
        else
        {
            MainCanvas.Instance.popupNoAdsAvailable.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Adds 3 to the counter matching typeItem and saves; any other type adds nothing but still
    /// saves.
    /// </summary>
    void Claim()
    {
        switch (typeItem)
        {
            case TypeItem.BOOSTER_UPSIZE:
                DataSaveManager.playerSaveData.m_booster_UpSize += 3;
                break;
            case TypeItem.BOOSTER_INDICATOR:
                DataSaveManager.playerSaveData.m_booster_Indicator += 3;
                break;
            case TypeItem.BOOSTER_MAGNET:
                DataSaveManager.playerSaveData.m_booster_Magnet += 3;
                break;
            case TypeItem.BOOSTER_FREEZE:
                DataSaveManager.playerSaveData.m_booster_Freeze += 3;
                break;
        }
        DataSaveManager.SavePlayerData();
    }

    public void Close()
    {
        SoundManager.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        VibrationManager.Instance.LightVibration();
        GameController.Instance.OnResume();
        OnHide();
    }

    public override void OnHide()
    {
        // Hides the ad that Open showed; purchase, ad reward and Close all reach this.
        PelreNo.AdsManager.instance.HideMrec(PelreNo.AdsNetwork.Applovin, PelreNo.AdditionAdsType.General);
        GameController.Instance.OnResume();
        base.OnHide();
    }
}
