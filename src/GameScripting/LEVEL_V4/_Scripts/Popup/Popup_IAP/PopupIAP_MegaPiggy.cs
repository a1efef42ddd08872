/*
 * Shows the mega piggy offer, whose coin payout grows with the stored piggy level. OnEnable
 * computes the payout into m_coinClaim and shows it on a 0–30 slider and two labels. Buy's success
 * callback later reads that same value, credits it, and resets the piggy level to zero. The
 * no-thanks button stays hidden and is revealed after a delay, as in the other offer popups.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;

public class PopupIAP_MegaPiggy : Popup
{
    [SerializeField] private UnityEngine.UI.Text txtPrice;
    [SerializeField] private TextMeshProUGUI txtAmountCoin;
    [SerializeField] private UnityEngine.UI.Text txtAmountCoinBonus;
    [SerializeField] private TextMeshProUGUI txtNoThanks;
    [SerializeField] private UnityEngine.UI.Slider sliderCoin;
    /// <summary>
    /// The payout is computed in OnEnable and reused by the purchase callback, so it reflects the
    /// piggy level at the moment the popup opened.
    /// </summary>
    int m_coinClaim;
    public override void OnEnable()
    {
        base.OnEnable();
        FirebaseManager.FireBaseLogEvent("IAP_MegaPiggy_Show");
        sliderCoin.maxValue = 30;
        sliderCoin.value = DataSaveManager.playerSaveData.m_levelPiggyPack;
        // The payout is 1000 coins per piggy level, with a cap: level 12 gives 12000 and a slider
        // at 12/30, while level 45 is clamped to 30000 and a full slider.
        m_coinClaim = 1000 * DataSaveManager.playerSaveData.m_levelPiggyPack;
        if (DataSaveManager.playerSaveData.m_levelPiggyPack >= 30)
        {
            m_coinClaim = 30000;
            sliderCoin.value = 30;
        }
        txtAmountCoinBonus.text = m_coinClaim.ToString();
        Singleton<GameData>.Instance.isShowIAP_MegaPiggy = true;
        txtAmountCoin.text = m_coinClaim.ToString();
        txtPrice.text = Purchaser.instance.GetPriceText(Purchaser.instance.mega_piggy_pack);
        txtNoThanks.gameObject.SetActive(false);
        txtNoThanks.GetComponent<UnityEngine.UI.Button>().interactable = false;
        // No-thanks appears after 2 s and becomes clickable only after its 1 s fade-in completes.
        DOVirtual.DelayedCall(2, () =>
        {
            txtNoThanks.gameObject.SetActive(true);
            txtNoThanks.DOFade(1, 1).From(0).OnComplete(() => { txtNoThanks.GetComponent<UnityEngine.UI.Button>().interactable = true; });
        });
    }
    public void Buy()
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();
        Singleton<FirebaseEventManager>.Instance.Firebase_LogShopIAP("IAP_MegaPiggy", "Click");
        Purchaser.instance.OnPurchaseProduct(Purchaser.instance.mega_piggy_pack, () =>
        {
            // Resetting the level to zero starts the piggy again from empty. The reset and the
            // coin credit share the single player save that follows.
            DataSaveManager.playerSaveData.m_levelPiggyPack = 0;
            DataSaveManager.playerSaveData.m_coin += m_coinClaim;
            DataSaveManager.SavePlayerData();
            Singleton<HomeManager>.Instance.homeContent.UpdateIAPPack();
            Singleton<CoinManager>.Instance.UpdateUICoin();
            Singleton<CoinManager>.Instance.SpawnCoin(15);
            Singleton<FirebaseEventManager>.Instance.Firebase_LogShopIAP("IAP_MegaPiggy", "Success");
            OnHide();
        }, () =>
        {
            Debug.Log("UnSuccessful");
        });
    }
    public void Close()
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();
        OnHide();
    }
}
