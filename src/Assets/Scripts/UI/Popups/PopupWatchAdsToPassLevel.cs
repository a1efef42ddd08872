/*
 * Lets the player pass a level by watching three rewarded videos, with the saved count shown as
 * "n/3". When no video is ready, the no-ads popup opens instead.
 */
using UnityEngine;
using DG.Tweening;
using PelreNo;

public class PopupWatchAdsToPassLevel : Popup
{
    public TMPro.TextMeshProUGUI txtWatchAds;

    public void UpdateUI() 
    {
        this.txtWatchAds.text = DataSaveManager.playerSaveData.m_WatchAdsToPassLevel.ToString() + "/3";
    }

    public void WatchAds() 
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();
        if (PelreNo.AdsManager.instance.IsRewardVideoCanShow(AdsNetwork.Applovin, AdditionAdsType.General))
        {
            // This callback runs only after a rewarded video, and the count is saved after every
            // video.
            PelreNo.AdsManager.instance.ShowAds(AdsNetwork.Applovin, AdsType.RewardVideo, AdditionAdsType.General, () =>
            {
                DataSaveManager.playerSaveData.m_WatchAdsToPassLevel += 1;
                DataSaveManager.SavePlayerData();
                // At count 2, one more video makes it 3, so the event is logged as
                // "ToPassLevel_3", the count resets to 0 and is saved, the popup hides and the
                // level is won. UpdateUI then shows "0/3".
                if (DataSaveManager.playerSaveData.m_WatchAdsToPassLevel >= 3) 
                {
                    Singleton<FirebaseEventManager>.Instance.Firebase_LogAdsReward("ToPassLevel_" + DataSaveManager.playerSaveData.m_WatchAdsToPassLevel.ToString());
                    DataSaveManager.playerSaveData.m_WatchAdsToPassLevel = 0;
                    DataSaveManager.SavePlayerData();
                    OnHide();
                    Singleton<GameController>.Instance.WinGame();
                }
                UpdateUI();
            });
        }
        else
        {
            Singleton<MainCanvas>.Instance.popupNoAdsAvailable.gameObject.SetActive(true);
        }
    }

    public void Close() 
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();
        OnHide();
    }
}
