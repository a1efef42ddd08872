/*
 * Claiming starts infinite lives. It stores the current local time in the default DateTime string
 * format as the start time, sets the player and daily-reward flags, saves both records, refreshes
 * the home screen's life display and closes.
 */
using UnityEngine;

public class PopupClaimInfinityLife : Popup
{
    public void OnClaim()
    {
        DataSaveManager.playerSaveData.m_dateInifinityLife = System.DateTime.Now.ToString();
        DataSaveManager.playerSaveData.isInfinityLife = true;
        DataSaveManager.dailyRewardSaveData.isClaimInfinityLive = true;
        DataSaveManager.SaveDailyRewardData();
        DataSaveManager.SavePlayerData();
        HomeManager.Instance.homeContent.CheckInifinityLife();

        SoundManager.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        VibrationManager.Instance.LightVibration();
        CoinManager.Instance.UpdateUICoin();

        base.OnHide();
    }
}
