/*
 * Runs a panel of three daily treasures: an online treasure that unlocks after a countdown, a
 * quest treasure tied to one rolled quest, and a lucky treasure bought with coins. OnEnable draws
 * the online and lucky parts at once and sets up the quest part 0.1 s later through a DOTween
 * delayed call. FixedUpdate then refreshes the online countdown while isUpdateTextTimeOnline is
 * set. All progress lives in DataSaveManager's daily and player save data, so each button handler
 * changes a counter, saves it and redraws the parts it affects.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;

public class ContentTreasureHunt : MonoBehaviour
{
    //Time Treasure
    [Header("Online treasure")]
    [SerializeField] private Text txtCountdownTreasure_Online;
    [SerializeField] private Text txtLimitTreasure_Online;
    [SerializeField] private GameObject GO_ButtonOpen_Online;
    [SerializeField] private GameObject GO_LockOpen_Online;
    [SerializeField] private GameObject GO_ButtonComplete_Online;

    /// <summary>
    /// Last remaining time computed by UpdateTreasureOnlineTime; it is shown as mm:ss and decides
    /// whether the online treasure can be claimed.
    /// </summary>
    TimeSpan timeLeft;
    /// <summary>
    /// Gates the countdown refresh in FixedUpdate; it is cleared when the timer reaches zero or all
    /// three daily claims are used, and set again after a claim.
    /// </summary>
    bool isUpdateTextTimeOnline;
    /// <summary>
    /// Set only by UpdateTreasureOnlineTime once the countdown has run out; ClaimOnlineQuest reads
    /// it to choose between claiming and shaking the text.
    /// </summary>
    bool isCanClaim_Online;
    /// <summary>
    /// Kept so a new punch can kill the one still running.
    /// </summary>
    Tween tweenShake_Online;
    //Quset Treasure
    [Header("Quest treasure")]
    [SerializeField] private Text txtLimitTreasure_Quest;
    [SerializeField] private Text txtNameTreasure_Quest;
    [SerializeField] private GameObject GO_ButtonClaim_Quest;
    [SerializeField] private GameObject GO_ButtonPlay_Quest;
    [SerializeField] private GameObject GO_ButtonComplete_Quest;
    /// <summary>
    /// Target count of the current quest, read from the quest table in UpdateUIQuestTreasure.
    /// </summary>
    int amountToDoneQuest;
    
    //Lucky Treasure
    [Header("Lucky treasure")]
    [SerializeField] private Text txtLimitTreasure_LuckyTreasure;

    [SerializeField] private GameObject GO_ButtonOpen_Lucky;
    [SerializeField] private GameObject GO_ButtonCompleted_Lucky;
    /// <summary>
    /// Serialized, but UpdateUILuckyTreasure overwrites it on every redraw, so the Inspector value
    /// is replaced as soon as OnEnable runs; BuyInPopupBuyLuckyTreasure charges this amount.
    /// </summary>
    [SerializeField] private int m_priceToOpenLuckyTreasure;
    [SerializeField] private Text txtPrice_LuckyTreasure;
    [Header("Popup Confirm Buy")]
    [SerializeField] private GameObject GO_PopupConfirm;
    [SerializeField] private Text txtPrice;
    void OnEnable()
    {
        // More than two online claims today means all three are used, so the countdown stays
        // frozen on the message.
        if (DataSaveManager.dailyRewardSaveData.Today_Claim_TimeOnline > 2)
        {
            isUpdateTextTimeOnline = false;
            txtCountdownTreasure_Online.text = "Come back tomorrow";
        }
        else
        {
            isUpdateTextTimeOnline = true;
        }

        UpdateUITreasureOnline();
        UpdateUILuckyTreasure();

        // Quest setup waits 0.1 s instead of running in this frame.
        DOVirtual.DelayedCall(0.1f, () =>
        {
            InitQuestTreasure();
        });
    }
    /// <summary>
    /// Each wait is measured from the saved time of the last online claim: 5, 10 and 15 minutes
    /// before the first, second and third treasure of the day. Example: one claim made at 10:00,
    /// now 10:07, gives 10:10 − 10:07 = 3 minutes, shown as "03:00".
    /// </summary>
    void UpdateTreasureOnlineTime()
    {

        if (DataSaveManager.dailyRewardSaveData.Today_Claim_TimeOnline == 0)
        {
            timeLeft = TimeUntilReset(5f);
        }
        else if (DataSaveManager.dailyRewardSaveData.Today_Claim_TimeOnline == 1)
        {
            timeLeft = TimeUntilReset(10f);
        }
        else if (DataSaveManager.dailyRewardSaveData.Today_Claim_TimeOnline == 2)
        {
            timeLeft = TimeUntilReset(15f);
        }
        else
        {
            txtCountdownTreasure_Online.text = "Come back tomorrow";
            GO_ButtonComplete_Online.SetActive(true);
            GO_ButtonOpen_Online.SetActive(false);
            isUpdateTextTimeOnline = false;
        }

        // Kiểm tra nếu thời gian còn lại <= 0
        if (timeLeft <= TimeSpan.Zero)
        {
            isCanClaim_Online = true;
            isUpdateTextTimeOnline = false;
            txtCountdownTreasure_Online.text = "00:00";
            GO_LockOpen_Online.SetActive(false);
            GO_ButtonComplete_Online.SetActive(false);
            GO_ButtonOpen_Online.SetActive(true);
        }
        else
        {
            GO_LockOpen_Online.SetActive(true);
            isCanClaim_Online = false;
            // Only the Minutes and Seconds parts are written, each padded to two digits.
            txtCountdownTreasure_Online.text = string.Format("{0:D2}:{1:D2}", timeLeft.Minutes, timeLeft.Seconds);
        }

    }
    /// <summary>
    /// Chooses the online button from the claim count alone and writes both day-limit labels; the
    /// countdown text is left to UpdateTreasureOnlineTime.
    /// </summary>
    void UpdateUITreasureOnline()
    {
        if (DataSaveManager.dailyRewardSaveData.Today_Claim_TimeOnline > 2)
        {
            isUpdateTextTimeOnline = false;
            txtCountdownTreasure_Online.text = "Come back tomorrow";
            GO_ButtonComplete_Online.SetActive(true);
            GO_ButtonOpen_Online.SetActive(false);
        }
        else
        {
            isUpdateTextTimeOnline = true;
            GO_ButtonComplete_Online.SetActive(false);
            GO_ButtonOpen_Online.SetActive(true);
        }
        txtLimitTreasure_Online.text = "Day Limit " + DataSaveManager.dailyRewardSaveData.Today_Claim_TimeOnline.ToString() + "/3";
        txtLimitTreasure_Quest.text = "Day Limit " + DataSaveManager.dailyRewardSaveData.Today_Claim_TreasureQuest.ToString() + "/3";
    }

    /// <summary>
    /// Runs at the physics step rate, so the countdown text is recomputed many times per second
    /// while the flag is set.
    /// </summary>
    void FixedUpdate()
    {
        if (isUpdateTextTimeOnline)
            UpdateTreasureOnlineTime();
    }
    /// <summary>
    /// Returns the saved Today_TimeOnline plus the given minutes minus the local clock, which turns
    /// negative once that moment has passed. An empty or unparsable saved string returns
    /// TimeSpan.Zero, which UpdateTreasureOnlineTime treats as ready to claim.
    /// </summary>
    TimeSpan TimeUntilReset(float time)
    {
        DateTime currentTime = System.DateTime.Now;

        // Ensure Today_TimeOnline is valid and not null
        if (string.IsNullOrEmpty(DataSaveManager.dailyRewardSaveData.Today_TimeOnline))
        {
            Debug.LogError("Today_TimeOnline is null or empty.");
            return TimeSpan.Zero;
        }

        DateTime todayTimeOnline;
        // Parsed with the current culture, the same culture DateTime.Now.ToString() uses when
        // ClaimOnlineQuest stores the value.
        if (!DateTime.TryParse(DataSaveManager.dailyRewardSaveData.Today_TimeOnline, out todayTimeOnline))
        {
            Debug.LogError("Today_TimeOnline is not a valid DateTime string.");
            return TimeSpan.Zero;
        }

        // Calculate the total time duration for today
        TimeSpan time_today = todayTimeOnline.AddMinutes(time) - currentTime;

        return time_today;
    }
    public void ClaimOnlineQuest()
    {
        if (isCanClaim_Online)
        {
            // Restamping the claim time makes the next wait count from this claim.
            DataSaveManager.dailyRewardSaveData.Today_TimeOnline = System.DateTime.Now.ToString();
            DataSaveManager.dailyRewardSaveData.Today_Claim_TimeOnline++;
            DataSaveManager.SaveDailyRewardData();
            Singleton<HomeManager>.Instance.popupClaimTreasure.gameObject.SetActive(true);
            Singleton<HomeManager>.Instance.popupClaimTreasure.Init(1, 1);
            // Restarts the countdown for the next treasure of the day.
            isUpdateTextTimeOnline = true;
            UpdateUITreasureOnline();
        }
        else
        {
            // Scale is reset and the previous punch killed, so rapid taps each start from scale
            // one instead of stacking.
            txtCountdownTreasure_Online.transform.localScale = Vector3.one;
            tweenShake_Online.Kill();
            tweenShake_Online = txtCountdownTreasure_Online.transform.DOPunchScale(txtCountdownTreasure_Online.transform.localScale, .2f, 1, 0.3f);
        }
    }
    /// <summary>
    /// Index 6 of ListToday_QuestTreasure holds the treasure quest, and entries 0–5 are not touched
    /// here. A claimed slot 6 is removed, and a list left with six entries gets a new unclaimed
    /// quest appended, so a list of six or seven entries ends with a slot 6 that is still open.
    /// </summary>
    void InitQuestTreasure()
    {
        if (DataSaveManager.dailyRewardSaveData.ListToday_QuestTreasure.Count == 7)
        {
            if (DataSaveManager.dailyRewardSaveData.ListToday_QuestTreasure[6].isClaim)
            {
                DataSaveManager.dailyRewardSaveData.ListToday_QuestTreasure.RemoveAt(6);
                DataSaveManager.SaveDailyRewardData();
            }
        }
        if (DataSaveManager.dailyRewardSaveData.ListToday_QuestTreasure.Count == 6)
        {

            // The integer Random.Range excludes its upper bound, so the id runs from 2 to
            // cSVQuestDatas.Length − 1, and ids 0 and 1 are never rolled.
            int rndTreasureQuest = UnityEngine.Random.Range(2, Singleton<GameData>.Instance.cSVQuestDatas.Length);
            QuestTreasure questTreasure = new QuestTreasure();
            questTreasure.idQuest = rndTreasureQuest;
            questTreasure.isClaim = false;
            questTreasure.idItemBonus = 0;
            questTreasure.amountItemBonus = 0;
            DataSaveManager.dailyRewardSaveData.ListToday_QuestTreasure.Add(questTreasure);
            DataSaveManager.SaveDailyRewardData();
        }
        UpdateUIQuestTreasure();
    }

    //Quest
    void UpdateUIQuestTreasure()
    {
        // Reads slot 6 of ListToday_QuestTreasure, so the list must already hold at least seven
        // entries when this runs.
        txtLimitTreasure_Quest.text = "Day Limit " + DataSaveManager.dailyRewardSaveData.Today_Claim_TreasureQuest.ToString() + "/3";
        txtNameTreasure_Quest.text = Singleton<GameData>.Instance.cSVQuestDatas[DataSaveManager.dailyRewardSaveData.ListToday_QuestTreasure[6].idQuest].TextQuest;
        amountToDoneQuest = Singleton<GameData>.Instance.cSVQuestDatas[DataSaveManager.dailyRewardSaveData.ListToday_QuestTreasure[6].idQuest].Amount;
        int amountDone = 0;
        // Maps the quest type to today's matching counter; a type not listed here leaves
        // amountDone at 0.
        switch (Singleton<GameData>.Instance.cSVQuestDatas[DataSaveManager.dailyRewardSaveData.ListToday_QuestTreasure[6].idQuest].NameTypeQuest)
        {
            case "Win":
                amountDone = DataSaveManager.dailyRewardSaveData.Today_Win;
                break;
            case "AddTime":
                amountDone = DataSaveManager.dailyRewardSaveData.Today_UseAddTime;
                break;
            case "Flash":
                amountDone = DataSaveManager.dailyRewardSaveData.Today_UseFlash;
                break;
            case "UpSize":
                amountDone = DataSaveManager.dailyRewardSaveData.Today_UseBooster_UpSize;
                break;
            case "Indicator":
                amountDone = DataSaveManager.dailyRewardSaveData.Today_UseBooster_Indicator;
                break;
            case "Magnet":
                amountDone = DataSaveManager.dailyRewardSaveData.Today_UseBooster_Magnet;
                break;
            case "Freeze":
                amountDone = DataSaveManager.dailyRewardSaveData.Today_UseBooster_Freeze;
                break;
            case "Ads":
                amountDone = DataSaveManager.dailyRewardSaveData.Today_WatchAds;
                break;
            case "Treasure":
                amountDone = DataSaveManager.dailyRewardSaveData.Today_Claim_LuckyTreasure;
                break;
        }
        // Three quest treasures a day; after that only the completed button shows.
        if (DataSaveManager.dailyRewardSaveData.Today_Claim_TreasureQuest >= 3)
        {
            GO_ButtonPlay_Quest.SetActive(false);
            GO_ButtonClaim_Quest.SetActive(false);
            GO_ButtonComplete_Quest.SetActive(true);
        }
        else
        {
            if (amountDone >= amountToDoneQuest)
            {
                // A finished quest whose slot is already claimed is replaced through
                // InitQuestTreasure, which also redraws this UI.
                if (DataSaveManager.dailyRewardSaveData.ListToday_QuestTreasure[6].isClaim)
                {
                    if (DataSaveManager.dailyRewardSaveData.Today_Claim_TreasureQuest < 3)
                    {
                        InitQuestTreasure();
                        UpdateUIQuestTreasure();
                    }
                }
                else
                {
                    // Target reached but not yet claimed, so the claim button is offered.
                    GO_ButtonPlay_Quest.SetActive(false);
                    GO_ButtonClaim_Quest.SetActive(true);
                    GO_ButtonComplete_Quest.SetActive(false);
                }

            }
            else
            {
                // Target not reached, so the play button leads to the quest's activity.
                GO_ButtonPlay_Quest.SetActive(true);
                GO_ButtonClaim_Quest.SetActive(false);
                GO_ButtonComplete_Quest.SetActive(false);
            }
        }

    }
    /// <summary>
    /// Price rises with today's lucky purchases: 500, 700, 1000, 1500 and 2500 coins for counts 0
    /// to 4. A count of 5 or more leaves the price at 0 and shows the completed state.
    /// </summary>
    void UpdateUILuckyTreasure()
    {
        // Reset first, so a count outside the switch cases keeps a price of 0.
        m_priceToOpenLuckyTreasure = 0;
        txtLimitTreasure_LuckyTreasure.text = DataSaveManager.dailyRewardSaveData.Today_Claim_LuckyTreasure.ToString() + "/5";
        switch (DataSaveManager.dailyRewardSaveData.Today_Claim_LuckyTreasure)
        {
            case 0:
                m_priceToOpenLuckyTreasure = 500;
                break;
            case 1:
                m_priceToOpenLuckyTreasure = 700;
                break;
            case 2:
                m_priceToOpenLuckyTreasure = 1000;
                break;
            case 3:
                m_priceToOpenLuckyTreasure = 1500;
                break;
            case 4:
                m_priceToOpenLuckyTreasure = 2500;
                break;
                case 5:
                m_priceToOpenLuckyTreasure = 0;
                break;
        }

        if (DataSaveManager.dailyRewardSaveData.Today_Claim_LuckyTreasure < 5)
        {
            txtPrice_LuckyTreasure.text = m_priceToOpenLuckyTreasure.ToString() + " to Open";
            GO_ButtonOpen_Lucky.SetActive(true);
            GO_ButtonCompleted_Lucky.SetActive(false);

        }
        else
        {
            txtPrice_LuckyTreasure.text ="Reset at 00:00";
            GO_ButtonOpen_Lucky.SetActive(false);
            GO_ButtonCompleted_Lucky.SetActive(true);
        }

    }





    //Button
    public void OpenTreasureQuest()
    {
        // Marks slot 6 claimed before InitQuestTreasure runs, so that call removes it and rolls
        // the next quest.
        DataSaveManager.dailyRewardSaveData.ListToday_QuestTreasure[6].isClaim = true;
        DataSaveManager.dailyRewardSaveData.Today_Claim_TreasureQuest++;
        DataSaveManager.SaveDailyRewardData();
        Singleton<HomeManager>.Instance.popupClaimTreasure.gameObject.SetActive(true);
        Singleton<HomeManager>.Instance.popupClaimTreasure.Init(1, 1);
        InitQuestTreasure();
    }



    public void OpenLuckyTreasure()
    {
        // Copies the shown price label, for example "500 to Open", into the confirm popup.
        txtPrice.text = txtPrice_LuckyTreasure.text;
        GO_PopupConfirm.SetActive(true);
    }
    public void ClosePopupBuyLuckyTreasure()
    {
        GO_PopupConfirm.SetActive(false);
    }
    public void BuyInPopupBuyLuckyTreasure()
    {

        // Compares against the price set by the last UpdateUILuckyTreasure.
        if (DataSaveManager.playerSaveData.m_coin >= m_priceToOpenLuckyTreasure)
        {
            DataSaveManager.dailyRewardSaveData.Today_Claim_LuckyTreasure++;
            DataSaveManager.SaveDailyRewardData();
            // The counter is raised before logging, so the first purchase of the day logs
            // "Lucky_Treasure_1".
            Singleton<FirebaseEventManager>.Instance.Firebase_LogSpend("Lucky_Treasure_" + DataSaveManager.dailyRewardSaveData.Today_Claim_LuckyTreasure.ToString());
            DataSaveManager.playerSaveData.m_coin -= m_priceToOpenLuckyTreasure;
            DataSaveManager.SavePlayerData();
            Singleton<CoinManager>.Instance.UpdateUICoin();
            Singleton<HomeManager>.Instance.popupClaimTreasure.gameObject.SetActive(true);
            // Random.Range(0, 2) returns 0 or 1, so each reward setup is equally likely.
            if (UnityEngine.Random.Range(0, 2) == 0)
            {
                Singleton<HomeManager>.Instance.popupClaimTreasure.Init(1, 1);
            }
            else
            {
                Singleton<HomeManager>.Instance.popupClaimTreasure.Init(1, 3);
            }
            GO_PopupConfirm.SetActive(false);
        }
        else
        {
            // The confirm popup stays open here, and nothing is charged.
            Singleton<HomeManager>.Instance.popupNotEnoughCoin.gameObject.SetActive(true);
        }
        UpdateUILuckyTreasure();//Update giá
        // The quest UI is redrawn too, because a "Treasure" quest counts
        // Today_Claim_LuckyTreasure.
        UpdateUIQuestTreasure();
    }
    public void Play()
    {
        // A "Treasure" quest is played by opening the lucky treasure; every other type starts a
        // game.
        if (Singleton<GameData>.Instance.cSVQuestDatas[DataSaveManager.dailyRewardSaveData.ListToday_QuestTreasure[6].idQuest].NameTypeQuest == "Treasure")
        {
            Singleton<HomeManager>.Instance.popupTreasure.OpenLuckyTreasure();

        }
        else
        Singleton<HomeManager>.Instance.homeContent.Play();

    }
}
