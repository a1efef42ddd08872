/*
 * Shows the beginner pack offer. On enable it marks the offer as shown in GameData, logs the view,
 * fills the price text from Purchaser, and reveals the no-thanks button only after a delay. Buy
 * hands the product to Purchaser with a success callback and a failure callback. On success the
 * pack rewards are written to save data and the home screen is refreshed before the popup hides.
 * Close just hides the popup with tap feedback.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;

public class PopupIAP_BeginnerPack : Popup
{
    [SerializeField] private UnityEngine.UI.Text txtPrice;
    [SerializeField] private TextMeshProUGUI txtNoThanks;
    private Tween tweenNoThanks;
    public override void OnEnable()
    {
        base.OnEnable();
        Singleton<GameData>.Instance.isShowIAP_BeginnerPack = true;
        FirebaseManager.FireBaseLogEvent("IAP_BeginnerPack_Show");
        txtPrice.text = Purchaser.instance.GetPriceText(Purchaser.instance.beginner_pack);
        txtNoThanks.gameObject.SetActive(false);
        txtNoThanks.GetComponent<UnityEngine.UI.Button>().interactable = false;
        // Killing the previous delayed call first stops a re-enable inside the two-second window
        // from queuing a second reveal.
        tweenNoThanks?.Kill();
        // After 2 s the no-thanks text appears and fades from alpha 0 to 1 over 1 s. Only when the
        // fade completes does its button become clickable, so it cannot be pressed during the
        // first 3 s.
        tweenNoThanks = DOVirtual.DelayedCall(2, () =>
        {
            txtNoThanks.gameObject.SetActive(true);
            txtNoThanks.DOFade(1, 1).From(0).OnComplete(() => { txtNoThanks.GetComponent<UnityEngine.UI.Button>().interactable = true; });
        });
    }
    public void Buy()
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();
        Singleton<FirebaseEventManager>.Instance.Firebase_LogShopIAP("IAP_BeginnerPack", "Click");
        Purchaser.instance.OnPurchaseProduct(Purchaser.instance.beginner_pack, () =>
        {
            // This runs only on purchase success. The shop flag is saved first, then ten of each
            // of the six boosters and 5000 coins are added to player data and saved in one call.
            DataSaveManager.shopSaveData.isBuyBeginnerPack = true;
            DataSaveManager.SaveShopData();
            DataSaveManager.playerSaveData.m_booster_Freeze += 10;
            DataSaveManager.playerSaveData.m_booster_Indicator += 10;
            DataSaveManager.playerSaveData.m_booster_Magnet += 10;
            DataSaveManager.playerSaveData.m_flash += 10;
            DataSaveManager.playerSaveData.m_addtime += 10;
            DataSaveManager.playerSaveData.m_booster_UpSize += 10;
            DataSaveManager.playerSaveData.m_coin += 5000;
            DataSaveManager.SavePlayerData();
            Singleton<CoinManager>.Instance.UpdateUICoin();
            Singleton<CoinManager>.Instance.SpawnCoin(15);
            Singleton<HomeManager>.Instance.homeContent.UpdateIAPPack();
            Singleton<FirebaseEventManager>.Instance.Firebase_LogShopIAP("IAP_BeginnerPack", "Success");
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
