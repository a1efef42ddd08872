/*
 * Sells five lives for coins or for a rewarded video. On enable the price is set, and the buy
 * button is covered by a disabled overlay when the saved balance is short. Both buy paths end in
 * AddLifes, which saves the new life count, refreshes the home life display when that scene is
 * loaded, and hides the popup.
 */
using PelreNo;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PopupRefillLive : Popup
{
    [SerializeField] private GameObject GO_Buy_Disable;
    [SerializeField] private TextMeshProUGUI txtPrice;
    [SerializeField] private int m_price;

    public override void OnEnable()
    {
        // Reset on every enable, so any value set in the Inspector is overwritten before UpdateUI
        // reads it.
        m_price = 1000;
        base.OnEnable();
        UpdateUI();
    }
    private void UpdateUI()
    {
        txtPrice.text = m_price.ToString();
        if (DataSaveManager.playerSaveData.m_coin >= m_price)
        {
            // The overlay shows only when coins are short; for example, with 950 coins and a price
            // of 1000 it appears.
            GO_Buy_Disable.SetActive(false);
        }
        else
        {
            GO_Buy_Disable.SetActive(true);
        }
    }
    public void Close()
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();
        OnHide();
    }
    public void BuyByCoin()
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();
        // Checked again at click time; with too few coins the click does nothing.
        if (DataSaveManager.playerSaveData.m_coin >= m_price)
        {
            FirebaseManager.FireBaseLogEvent("Buy_Coin_RefillLife");
            Singleton<FirebaseEventManager>.Instance.Firebase_LogSpend("Refill_Live");
            DataSaveManager.playerSaveData.m_coin -= m_price;
            DataSaveManager.SavePlayerData();
            Singleton<CoinManager>.Instance.UpdateUICoin();
            AddLifes();
        }
    }
    public void BuyByAds()
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();
        if (AdsManager.instance.IsRewardVideoCanShow(AdsNetwork.Applovin, AdditionAdsType.General))
        {
            AdsManager.instance.ShowAds(AdsNetwork.Applovin, AdsType.RewardVideo, AdditionAdsType.General, () =>
            {
                AddLifes();
                Singleton<FirebaseEventManager>.Instance.Firebase_LogAdsReward("RefillLife");
            }, null);
        }
        else
        {
            // The no-ads popup belongs to a different owner in each scene. If neither GamePlay nor
            // HomeOnline is loaded, nothing is shown.
            if (GameManager.Instance.IsSceneLoaded("GamePlay"))
            {
                Singleton<MainCanvas>.Instance.popupNoAdsAvailable.gameObject.SetActive(true);
            }
            else if (GameManager.Instance.IsSceneLoaded("HomeOnline"))
            {
                Singleton<HomeManager>.Instance.popupNoAdsAvailable.gameObject.SetActive(true);
            }
        }
    }
    public void AddLifes()
    {
        // Adds 5 lives, with no upper limit in this method.
        DataSaveManager.playerSaveData.m_life += 5;
        DataSaveManager.SavePlayerData();
        if (GameManager.Instance.IsSceneLoaded("HomeOnline"))
        {
            Singleton<HomeManager>.Instance.homeContent.UpdateUILife();
        }
        OnHide();
    }
}
