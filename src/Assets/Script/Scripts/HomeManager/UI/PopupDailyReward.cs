/*
 * Seven-day daily reward calendar. Progress is the saved CurrentClaimed index plus LastClaimDate
 * stored as yyyy-MM-dd, and a reward counts as claimed today when that string equals today's local
 * date. Opening marks the popup as shown and redraws the entries and the claim button.
 * ClaimReward, or ClaimX2RewardWithAds after an ad, pays the entry at CurrentClaimed, stamps
 * today's date, advances the index, wraps it to 0 after 7 and closes.
 */
using System.Collections.Generic;
using UnityEngine;
using PelreNo;

public class PopupDailyReward : Popup
{
    public List<ItemDailyReward> dailyRewards = new List<ItemDailyReward>();

    [SerializeField] private GameObject GO_Claim;
    [SerializeField] private ParticleSystem vfxClaim;
    public override void OnEnable()
    {
        base.OnEnable();
        DataSaveManager.dailyRewardSaveData.isShowDailyReward = true;
        DataSaveManager.SaveDailyRewardData();
        UpdateUI();
    }
    void UpdateUI()
    {
        // Entries before CurrentClaimed get Init(true, true); the entry at CurrentClaimed gets
        // Init(false, true) only while today is unclaimed, else Init(false, false); later entries
        // get Init(false, false).
        for (int i = 0; i < dailyRewards.Count; i++)
        {
            if(i < DataSaveManager.dailyRewardSaveData.CurrentClaimed)
            {
                dailyRewards[i].Init(true, true);
            }
            else if(i == DataSaveManager.dailyRewardSaveData.CurrentClaimed)
            {
                if (!IsRewardClaimedToday())
                {
                    dailyRewards[i].Init(false, true);
                }
                else
                {
                    dailyRewards[i].Init(false, false);
                }
            }
            else
            {
                dailyRewards[i].Init(false, false);
            }
        }
        if(!IsRewardClaimedToday())
        {
            // The claim button shows only when today is unclaimed and the index still points
            // inside the list.
            if (DataSaveManager.dailyRewardSaveData.CurrentClaimed < dailyRewards.Count)
                GO_Claim.SetActive(true);
            else
                GO_Claim.SetActive(false);
        }
        else
        {
            GO_Claim.SetActive(false);
        }

    }

    public void ClaimReward()
    {
        SoundManager.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        VibrationManager.Instance.LightVibration();
        if (!IsRewardClaimedToday())
        {
            // The date is stamped first, so IsRewardClaimedToday turns true and a second tap on
            // the same day is refused.
            DataSaveManager.dailyRewardSaveData.LastClaimDate = System.DateTime.Now.ToString("yyyy-MM-dd");
            dailyRewards[DataSaveManager.dailyRewardSaveData.CurrentClaimed].Claim();
            vfxClaim.transform.position = dailyRewards[DataSaveManager.dailyRewardSaveData.CurrentClaimed].transform.position;
            vfxClaim.Clear();
            vfxClaim.Play();
            DataSaveManager.dailyRewardSaveData.CurrentClaimed++;
            DataSaveManager.SaveDailyRewardData();
            // Wraps the cycle: with CurrentClaimed at 6 the seventh entry is paid, the index
            // reaches 7 and is reset to 0, and UpdateUI then gives every entry Init(false, false)
            // because today is already claimed.
            if(DataSaveManager.dailyRewardSaveData.CurrentClaimed >= 7)
            {
                DataSaveManager.dailyRewardSaveData.CurrentClaimed = 0;
                DataSaveManager.SaveDailyRewardData();
            }
            UpdateUI();
            CoinManager.Instance.UpdateUICoin();
            OnHide();

        }
        else
        {
            Debug.Log("Reward already claimed for today.");
        }
    }

    public void ClaimX2RewardWithAds()
    {
        SoundManager.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        VibrationManager.Instance.LightVibration();
        if (!IsRewardClaimedToday())
        {
            // Today's claim is checked before the ad; the doubled grant, with the same date stamp,
            // advance and wrap as ClaimReward, runs only in the reward callback.
            if (PelreNo.AdsManager.instance.IsRewardVideoCanShow(PelreNo.AdsNetwork.Applovin, PelreNo.AdditionAdsType.General))
            {
                PelreNo.AdsManager.instance.ShowAds(PelreNo.AdsNetwork.Applovin, PelreNo.AdsType.RewardVideo, PelreNo.AdditionAdsType.General, () =>
                {
                    DataSaveManager.dailyRewardSaveData.LastClaimDate = System.DateTime.Now.ToString("yyyy-MM-dd");
                    dailyRewards[DataSaveManager.dailyRewardSaveData.CurrentClaimed].ClaimX2Reward();
                    vfxClaim.transform.position = dailyRewards[DataSaveManager.dailyRewardSaveData.CurrentClaimed].transform.position;
                    vfxClaim.Clear();
                    vfxClaim.Play();
                    DataSaveManager.dailyRewardSaveData.CurrentClaimed++;
                    DataSaveManager.SaveDailyRewardData();
                    if (DataSaveManager.dailyRewardSaveData.CurrentClaimed >= 7)
                    {
                        DataSaveManager.dailyRewardSaveData.CurrentClaimed = 0;
                        DataSaveManager.SaveDailyRewardData();
                    }
                    UpdateUI();
                    CoinManager.Instance.UpdateUICoin();
                    FirebaseEventManager.Instance.Firebase_LogAdsReward("ClaimX2Daily");
                    OnHide();
                });
            }
            else
            {
                // This popup uses HomeManager's no-ads popup, not the one on MainCanvas.
                HomeManager.Instance.popupNoAdsAvailable.gameObject.SetActive(true);
            }
        }
        else
        {
            Debug.Log("Reward already claimed for today.");
        }
    }

    private bool IsRewardClaimedToday()
    {
        // Compares strings, so the stored date must be in the same yyyy-MM-dd form; any other
        // stored text counts as not claimed today.
        return DataSaveManager.dailyRewardSaveData.LastClaimDate == System.DateTime.Now.ToString("yyyy-MM-dd");
    }
    /// <summary>
    /// Unlike IsRewardClaimedToday, this parses the stored text and compares calendar dates, so a
    /// stored date later than today returns false.
    /// </summary>
    private bool IsNewDay()
    {
        string lastClaimDateString = DataSaveManager.dailyRewardSaveData.LastClaimDate;

        // Nếu lastClaimDateString rỗng, trả về true (có thể đăng nhập lần đầu)
        if (string.IsNullOrEmpty(lastClaimDateString))
        {
            return true;
        }

        // Parse và so sánh ngày
        if (System.DateTime.TryParse(lastClaimDateString, out System.DateTime lastClaimDate))
        {
            return System.DateTime.Now.Date > lastClaimDate.Date;
        }

        // Nếu không parse được ngày, trả về true
        return true;
    }
    public void Close()
    {
        SoundManager.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        VibrationManager.Instance.LightVibration();
        CoinManager.Instance.UpdateUICoin();
        OnHide();
    }
}
