/*
 * Shows one row in the daily quest list. Init reads the quest's text and target count, checks the
 * local clock to see whether the row's noon or night window is open, and reads today's progress
 * counter for the quest type. It then shows exactly one of the Go, Claim or Completed buttons.
 * Claim pays the bonus stored for this quest slot, marks the slot claimed and saves both save
 * files; outside the window it shakes the unlock text instead. Play routes the Go button to the
 * lucky treasure popup or to starting a game.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class ItemQuestActive : MonoBehaviour
{
    [SerializeField] private Text txtTitle, txtAmountBonus;
    /// <summary>
    /// Count that today's progress must reach, read from the quest data.
    /// </summary>
    int amountToDoneQuest;
    /// <summary>
    /// m_id indexes the quest CSV data, and m_indexQuest indexes today's quest treasure list in the
    /// daily save.
    /// </summary>
    int m_id, m_indexQuest;
    [SerializeField] private GameObject GO_ButtonComplete, GO_ButtonClaim, GO_ButtonGo, GO_IconLock, GO_TextUnlock;
    [SerializeField] private Image imgItemBonus;
    /// <summary>
    /// Chooses the time window that gates this row: night is 19:00 to 21:59, otherwise noon is
    /// 11:00 to 14:59.
    /// </summary>
    public bool isNight;
    /// <summary>
    /// Set only in Init, so it reflects the clock at Init time, not the clock when Claim is
    /// pressed.
    /// </summary>
    bool isCanClaim;
    Tween tweenShake;
    public void Init(int id, int indexQuest, bool isN)
    {
        m_id = id;
        m_indexQuest = indexQuest;
        isNight = isN;
        txtTitle.text = GameData.Instance.cSVQuestDatas[m_id].TextQuest;
        amountToDoneQuest = GameData.Instance.cSVQuestDatas[m_id].Amount;

        // Inside the window, the lock icon and unlock text are hidden and claiming is allowed;
        // outside it, both are shown.
        if (isNight)
        {
            if (IsWithinTimeRangeNight())
            {
                GO_TextUnlock.SetActive(false);
                GO_IconLock.SetActive(false);
                isCanClaim = true;
            }
            else
            {
                GO_TextUnlock.SetActive(true);
                GO_IconLock.SetActive(true);
                isCanClaim = false;
            }
        }
        else
        {
            if (IsWithinTimeRangeNoon())
            {
                GO_TextUnlock.SetActive(false);
                GO_IconLock.SetActive(false);
                isCanClaim = true;
            }
            else
            {
                GO_TextUnlock.SetActive(true);
                GO_IconLock.SetActive(true);
                isCanClaim = false;
            }
        }

        // Stays 0 for an unknown quest type, so such a quest shows Go unless its target count is 0
        // or less.
        int todayData = 0;
        switch (GameData.Instance.cSVQuestDatas[m_id].NameTypeQuest)
        {
            case "Win":
                todayData = DataSaveManager.dailyRewardSaveData.Today_Win;
                break;
            case "AddTime":
                todayData = DataSaveManager.dailyRewardSaveData.Today_UseAddTime;
                break;
            case "Flash":
                todayData = DataSaveManager.dailyRewardSaveData.Today_UseFlash;
                break;
            case "UpSize":
                todayData = DataSaveManager.dailyRewardSaveData.Today_UseBooster_UpSize;
                break;
            case "Indicator":
                todayData = DataSaveManager.dailyRewardSaveData.Today_UseBooster_Indicator;
                break;
            case "Magnet":
                todayData = DataSaveManager.dailyRewardSaveData.Today_UseBooster_Magnet;
                break;
            case "Freeze":
                todayData = DataSaveManager.dailyRewardSaveData.Today_UseBooster_Freeze;
                break;
            case "Ads":
                todayData = DataSaveManager.dailyRewardSaveData.Today_WatchAds;
                break;
            // Login has no saved counter; it counts as 1 only while the row's time window is open.
            case "Login":
                if (isNight)
                {
                    if (IsWithinTimeRangeNight())
                    {
                        todayData = 1;
                    }
                }
                else
                {
                    if (IsWithinTimeRangeNoon())
                    {
                        todayData = 1;
                    }
                }
                break;
            case "Treasure":
                todayData = DataSaveManager.dailyRewardSaveData.Today_Claim_LuckyTreasure;
                break;
            default:
                break;
        }


        // For a target of 3 with 3 wins today, a slot already claimed shows Completed and an
        // unclaimed slot shows Claim. With 2 wins, the row shows Go.
        if (todayData >= amountToDoneQuest)
        {
            if (DataSaveManager.dailyRewardSaveData.ListToday_QuestTreasure[m_indexQuest].isClaim)
            {
                Completed();
            }
            else
            {
                CanClaim();
            }
        }
        else
        {
            NeedToGo();
        }

        // The bonus icon and amount come from today's saved quest slot, not from the quest CSV
        // row.
        QuestTreasure questTreasure = DataSaveManager.dailyRewardSaveData.ListToday_QuestTreasure[m_indexQuest];
        imgItemBonus.sprite = GameData.Instance.SO_ItemBonusData.itemBonusDatas[questTreasure.idItemBonus].spr;
        this.txtAmountBonus.text = "X" + DataSaveManager.dailyRewardSaveData.ListToday_QuestTreasure[m_indexQuest].amountItemBonus;



    }
    void Completed()
    {
        GO_ButtonClaim.SetActive(false);
        GO_ButtonComplete.SetActive(true);
        GO_ButtonGo.SetActive(false);
    }
    void CanClaim()
    {
        GO_ButtonClaim.SetActive(true);
        GO_ButtonComplete.SetActive(false);
        GO_ButtonGo.SetActive(false);
    }
    void NeedToGo()
    {
        GO_ButtonClaim.SetActive(false);
        GO_ButtonComplete.SetActive(false);
        GO_ButtonGo.SetActive(true);
    }
    public void Claim()
    {
        SoundManager.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        VibrationManager.Instance.LightVibration();
        QuestTreasure questTreasure = DataSaveManager.dailyRewardSaveData.ListToday_QuestTreasure[m_indexQuest];
        // Only the time window is checked here, because the Claim button is shown only by
        // CanClaim, once progress has reached the target.
        if (isCanClaim)
        {
            imgItemBonus.sprite = GameData.Instance.SO_ItemBonusData.itemBonusDatas[questTreasure.idItemBonus].spr;
            // Bonus ids 0 to 6 map to coins, flash, add time and the four boosters. Any other id
            // grants nothing but still marks the slot claimed.
            switch (questTreasure.idItemBonus)
            {
                case 0:
                    DataSaveManager.playerSaveData.m_coin += DataSaveManager.dailyRewardSaveData.ListToday_QuestTreasure[m_indexQuest].amountItemBonus;
                    break;
                case 1:
                    DataSaveManager.playerSaveData.m_flash += DataSaveManager.dailyRewardSaveData.ListToday_QuestTreasure[m_indexQuest].amountItemBonus;
                    break;
                case 2:
                    DataSaveManager.playerSaveData.m_addtime += DataSaveManager.dailyRewardSaveData.ListToday_QuestTreasure[m_indexQuest].amountItemBonus;
                    break;
                case 3:
                    DataSaveManager.playerSaveData.m_booster_UpSize += DataSaveManager.dailyRewardSaveData.ListToday_QuestTreasure[m_indexQuest].amountItemBonus;
                    break;
                case 4:
                    DataSaveManager.playerSaveData.m_booster_Indicator += DataSaveManager.dailyRewardSaveData.ListToday_QuestTreasure[m_indexQuest].amountItemBonus;
                    break;
                case 5:
                    DataSaveManager.playerSaveData.m_booster_Magnet += DataSaveManager.dailyRewardSaveData.ListToday_QuestTreasure[m_indexQuest].amountItemBonus;
                    break;
                case 6:
                    DataSaveManager.playerSaveData.m_booster_Freeze += DataSaveManager.dailyRewardSaveData.ListToday_QuestTreasure[m_indexQuest].amountItemBonus;
                    break;
                default:
                    break;
            }
            DataSaveManager.SavePlayerData();
            // Marking the slot claimed makes the next Init of this row show Completed instead of
            // Claim.
            DataSaveManager.dailyRewardSaveData.ListToday_QuestTreasure[m_indexQuest].isClaim = true;
            DataSaveManager.SaveDailyRewardData();
            Completed();
        }
        else
        {
            // The scale is reset and the previous punch killed first, so repeated taps do not
            // stack punches on an already enlarged scale.
            GO_TextUnlock.transform.localScale = Vector3.one;
            tweenShake.Kill();
            tweenShake = GO_TextUnlock.transform.DOPunchScale(GO_TextUnlock.transform.localScale, .2f, 1, .3f);
        }
            
        // Both coin displays refresh even when nothing was granted.
        HomeManager.Instance.popupTreasure.UpdateUICoin();
        CoinManager.Instance.UpdateUICoin();
    }
    public void Play()
    {
        SoundManager.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        VibrationManager.Instance.LightVibration();
        // Treasure quests advance by opening the lucky treasure, and every other quest type sends
        // the player into a game.
        if(GameData.Instance.cSVQuestDatas[m_id].NameTypeQuest == "Treasure")
        {
            HomeManager.Instance.popupTreasure.OpenLuckyTreasure();
        }
        else
            HomeManager.Instance.homeContent.Play();
    }

    /// <summary>
    /// Uses local time and is true for hours 11 to 14, that is, from 11:00 up to 14:59:59.
    /// </summary>
    public bool IsWithinTimeRangeNoon()
    {
        DateTime currentTime = DateTime.Now;
        int currentHour = currentTime.Hour;

        // Kiểm tra xem giờ hiện tại có trong khoảng từ 11 đến 14 không
        return currentHour >= 11 && currentHour < 15;
    }
    /// <summary>
    /// Uses local time and is true from 19:00 up to 21:59:59.
    /// </summary>
    public bool IsWithinTimeRangeNight()
    {
        DateTime currentTime = DateTime.Now;
        int currentHour = currentTime.Hour;

        // Kiểm tra xem giờ hiện tại có trong khoảng từ 19 đến 21 không
        return currentHour >= 19 && currentHour < 22;
    }

}
