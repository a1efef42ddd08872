/*
 * Shows the remove-ads offer and handles its purchase through Purchaser. On success the remove-ads
 * flag is recorded in both shop and player save data, and five of each of the six boosters are
 * granted. The home screen's pack display is then refreshed before the popup hides. No coins are
 * granted, so no coin UI is updated.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;

public class PopupIAP_RemovePack : Popup
{
    [SerializeField] private UnityEngine.UI.Text txtPrice;
    [SerializeField] private TextMeshProUGUI txtNoThanks;
    public override void OnEnable()
    {
        base.OnEnable();
        FirebaseManager.FireBaseLogEvent("IAP_RemoveAds_Show");
        Singleton<GameData>.Instance.isShowIAP_RemoveAds = true;
        txtPrice.text = Purchaser.instance.GetPriceText(Purchaser.instance.remove_ads);
        txtNoThanks.gameObject.SetActive(false);
        txtNoThanks.GetComponent<UnityEngine.UI.Button>().interactable = false;
        // The no-thanks button stays hidden for 2 s, then fades in over 1 s, and only becomes
        // interactable once the fade finishes.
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
        Singleton<FirebaseEventManager>.Instance.Firebase_LogShopIAP("IAP_RemoveAds", "Click");
        Purchaser.instance.OnPurchaseProduct(Purchaser.instance.remove_ads, () =>
        {
            // The flag is written to shop data here and again to player data below, and each store
            // is saved by its own call.
            DataSaveManager.shopSaveData.isBuyRemoveAds = true;
            DataSaveManager.SaveShopData();
            DataSaveManager.playerSaveData.m_booster_Freeze += 5;
            DataSaveManager.playerSaveData.m_booster_Indicator += 5;
            DataSaveManager.playerSaveData.m_booster_Magnet += 5;
            DataSaveManager.playerSaveData.m_flash += 5;
            DataSaveManager.playerSaveData.m_addtime += 5;
            DataSaveManager.playerSaveData.m_booster_UpSize += 5;
            DataSaveManager.playerSaveData.isBuyRemoveAds = true;

            DataSaveManager.SavePlayerData();
            Singleton<HomeManager>.Instance.homeContent.UpdateIAPPack();
            Singleton<FirebaseEventManager>.Instance.Firebase_LogShopIAP("IAP_RemoveAds", "Success");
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
