/*
 * Loads the static game tables from CSV text assets at startup and reconciles the saved player
 * profile with them, then runs the daily reset and quest generation before moving on to the home
 * scene. Awake must run first because the profile checks read element 0 of the avatar, frame,
 * theme and skin tables. Start counts the session, resets daily counters when the stored date is
 * not today, builds today's quests if none exist, and half a second later starts home music and
 * loads the HomeOnline scene. The class also picks the level to play and computes countdowns from
 * saved date strings.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using FishNet.Managing;
using FishNet.Transporting;
using UnityEngine;

public class GameData : Singleton<GameData>
{
    public int m_currentLevel;
    public bool isSelectBooster_1;
    public bool isSelectBooster_2;
    public bool isWin;

    public CSVHoleData[] cSVHoleDatas;
    public CSVLevelData[] cSVLevelData;
    public CSVThemeData[] cSVThemeDatas;
    public CSVBoosterData[] cSVBoosterDatas;
    public CSVQuestData[] cSVQuestDatas;
    public SO_ItemBonusData SO_ItemBonusData;
    public SO_Tutorial SO_Tutorial;
    public CSVAvatarData[] cSVAvatarDatas;
    public CSVAvatarData[] csvFrameData;
    public CSVSkinHole[] cSVSkinHoles;
    public CSVItemGarden[] cSVItemGardens;
    public CSVGift[] cSVGifts;
    public CSVProgress[] cSVProgress;

    public bool isClickDailyActive;
    public bool isClickDailyReward;
    public bool isClickLevelChest;
    public bool isClickStarChest;
    public string typePlay;

    public int m_levelPass;
    public bool isShowIAP_MegaPiggy;
    public bool isShowIAP_RemoveAds;
    public bool isShowIAP_BeginnerPack;

    public int m_coinBonusLevel;
    public bool isCheckedVersion;
    public NetworkManager nw;

    /// <summary>
    /// Each table is read from a TextAsset under Resources/DataCSV; the frame table reuses the
    /// avatar row type.
    /// </summary>
    public override void Awake()
    {
        cSVHoleDatas = CSVSerializer.Deserialize<CSVHoleData>(Resources.Load<TextAsset>("DataCSV/CSVHoleData").text);
        cSVSkinHoles = CSVSerializer.Deserialize<CSVSkinHole>(Resources.Load<TextAsset>("DataCSV/CSVSkinData").text);
        cSVLevelData = CSVSerializer.Deserialize<CSVLevelData>(Resources.Load<TextAsset>("DataCSV/CSVLevelData").text);
        cSVThemeDatas = CSVSerializer.Deserialize<CSVThemeData>(Resources.Load<TextAsset>("DataCSV/CSVThemeData").text);
        cSVBoosterDatas = CSVSerializer.Deserialize<CSVBoosterData>(Resources.Load<TextAsset>("DataCSV/CSVBoosterData").text);
        cSVQuestDatas = CSVSerializer.Deserialize<CSVQuestData>(Resources.Load<TextAsset>("DataCSV/CSVQuestData").text);
        cSVAvatarDatas = CSVSerializer.Deserialize<CSVAvatarData>(Resources.Load<TextAsset>("DataCSV/CSVAvatarData").text);
        csvFrameData = CSVSerializer.Deserialize<CSVAvatarData>(Resources.Load<TextAsset>("DataCSV/CSVFrameData").text);
        cSVGifts = CSVSerializer.Deserialize<CSVGift>(Resources.Load<TextAsset>("DataCSV/CSVGift").text);
        cSVProgress = CSVSerializer.Deserialize<CSVProgress>(Resources.Load<TextAsset>("DataCSV/CSVProgress").text);
        cSVItemGardens = CSVSerializer.Deserialize<CSVItemGarden>(Resources.Load<TextAsset>("DataCSV/CSVGardenData").text);
        // Order matters: these checks read row 0 of tables deserialized just above.
        CheckAndSetDataProfile();
        CheckAndSetThemeClaim();
        CheckAndSetSkinHole();

    }

    void Start()
    {
        CheckAndSetRewardNewDay();
        CheckAndSetQuestActive();
        // Saved at once so the count is kept even if startup stops later; on the first session the
        // app version is also recorded.
        DataSaveManager.playerSaveData.m_sessionPlay += 1;
        DataSaveManager.SavePlayerData();
        if (DataSaveManager.playerSaveData.m_sessionPlay == 1)
        {
            DataSaveManager.playerSaveData.m_versionSave = Application.version;
            DataSaveManager.SavePlayerData();
        }

        isClickDailyActive = false;
        GetLevel();
        // The CanvasLoading enumerator runs as a coroutine on this object; HomeOnline loads half a
        // second later through a DOTween delayed call and replaces the current scene.
        StartCoroutine(CanvasLoading.Instance.LoadingStartGame());
        DOVirtual.DelayedCall(0.5f, () =>
        {
            SoundManager.Instance.PlayBackgroundMusic(SoundType.BGM_Home);
            GameManager.Instance.LoadScene("HomeOnline");
        });
        
    }
    
    /// <summary>
    /// Returns the saved level index or, once the player is past the last table row, a random
    /// replay level: with 100 rows and a saved level of 120 it picks from 15 to 99, since Unity's
    /// integer Random.Range excludes the upper bound. The result is cached in m_currentLevel but
    /// not saved, so each call may draw a different level.
    /// </summary>
    public int GetLevel()
    {
        m_currentLevel = DataSaveManager.playerSaveData.m_level;
        // Limit
        if (m_currentLevel >= cSVLevelData.Length)
        {
            m_currentLevel = Random.Range(15, cSVLevelData.Length);
        }
        return m_currentLevel;
    }
    
    /// <summary>
    /// A profile with no avatars counts as new: it gets the first avatar and frame, selects them,
    /// and stamps the bonus-life time with the current local time string. Every run then grants any
    /// avatar or frame the player lacks whose PRICE is zero or less, so free rows reach existing
    /// saves too.
    /// </summary>
    private void CheckAndSetDataProfile()
    {
        if(DataSaveManager.playerSaveData.listIdAvatar.Count < 1)
        {
            DataSaveManager.playerSaveData.listIdAvatar.Add(cSVAvatarDatas[0].ID);
            DataSaveManager.playerSaveData.idChosen_avatar = cSVAvatarDatas[0].ID;
            DataSaveManager.playerSaveData.listIdFrame.Add(csvFrameData[0].ID);
            DataSaveManager.playerSaveData.idChosen_frame = csvFrameData[0].ID;
            DataSaveManager.playerSaveData.m_dateTimebonusLife = System.DateTime.Now.ToString();
            DataSaveManager.SavePlayerData();
        }
        foreach (var item in cSVAvatarDatas)
        {
            if(!DataSaveManager.playerSaveData.listIdAvatar.Contains(item.ID) && item.PRICE <= 0)
            {
                DataSaveManager.playerSaveData.listIdAvatar.Add(item.ID);
            }
        }
        foreach (var item in csvFrameData)
        {
            if(!DataSaveManager.playerSaveData.listIdFrame.Contains(item.ID)  && item.PRICE <= 0)
            {
                DataSaveManager.playerSaveData.listIdFrame.Add(item.ID);
            }
        }
        DataSaveManager.SavePlayerData();
    }

    /// <summary>
    /// Grants the first theme row only when the player owns no theme.
    /// </summary>
    private void CheckAndSetThemeClaim()
    {
        if(DataSaveManager.playerSaveData.listIdThemeClaim.Count < 1)
        {
            DataSaveManager.playerSaveData.listIdThemeClaim.Add(cSVThemeDatas[0].ID);
            DataSaveManager.SavePlayerData();
        }
    }

    /// <summary>
    /// The same first-run grant for skins, which also selects the granted skin.
    /// </summary>
    private void CheckAndSetSkinHole()
    {
        if (DataSaveManager.playerSaveData.listIdSkinHole.Count < 1)
        {
            DataSaveManager.playerSaveData.listIdSkinHole.Add(cSVSkinHoles[0].ID);
            DataSaveManager.playerSaveData.idChosen_skinhole = cSVSkinHoles[0].ID;
            DataSaveManager.SavePlayerData();
        }
        DataSaveManager.SavePlayerData();
    }

    /// <summary>
    /// The reset runs only when IsDifferentNewDay returns false, which happens when the stored date
    /// is not today's. The date is then set to today, so later starts on the same day skip it.
    /// Clearing the quest list here is what lets CheckAndSetQuestActive build a new set right
    /// after.
    /// </summary>
    private void CheckAndSetRewardNewDay()
    {
        if(!IsDifferentNewDay())
        {
            DataSaveManager.dailyRewardSaveData.Today_DateClaim =  System.DateTime.Now.ToString("yyyy-MM-dd");
            DataSaveManager.dailyRewardSaveData.Today_ClaimLogin = 0;
            DataSaveManager.dailyRewardSaveData.Today_Win = 0;
            DataSaveManager.dailyRewardSaveData.Today_Claim_Win = 0;
            DataSaveManager.dailyRewardSaveData.Today_TimeOnline = System.DateTime.Now.ToString();
            DataSaveManager.dailyRewardSaveData.Today_Claim_TimeOnline = 0;
            DataSaveManager.dailyRewardSaveData.Today_UseAddTime = 0;
            DataSaveManager.dailyRewardSaveData.Today_UseBooster_Indicator = 0;
            DataSaveManager.dailyRewardSaveData.Today_UseFlash = 0;
            DataSaveManager.dailyRewardSaveData.Today_UseBooster_Magnet = 0;
            DataSaveManager.dailyRewardSaveData.Today_UseBooster_UpSize = 0;
            DataSaveManager.dailyRewardSaveData.Today_UseBooster_Freeze = 0;
            DataSaveManager.dailyRewardSaveData.Today_Claim_LuckyTreasure = 0;
            DataSaveManager.dailyRewardSaveData.Today_WatchAds = 0;
            DataSaveManager.dailyRewardSaveData.Today_Claim_LuckyTreasure = 0;
            DataSaveManager.dailyRewardSaveData.Today_Claim_TreasureQuest = 0;
            DataSaveManager.dailyRewardSaveData.m_claimCoinFreeToday = 0;

            DataSaveManager.dailyRewardSaveData.ListToday_QuestTreasure.Clear();
            DataSaveManager.dailyRewardSaveData.isClaimInfinityLive = false;
            DataSaveManager.dailyRewardSaveData.isShowDailyReward = false;
            DataSaveManager.SaveDailyRewardData();
        }
    }

    /// <summary>
    /// Builds today's quests only when the list is empty. Slot 0 always uses quest row 0 and slot 3
    /// row 1; the other four draw rows from index 2 up, redrawing until the row's NameTypeQuest is
    /// not yet used in this set. The table past row 1 therefore needs at least four types that
    /// differ from each other and from rows 0 and 1.
    /// </summary>
    public void CheckAndSetQuestActive()
    {
        if(DataSaveManager.dailyRewardSaveData.ListToday_QuestTreasure.Count == 0)
        {
            List<string> usedQuestTypes = new List<string>();
            for (int i = 0; i < 6; i++)
            {
                int randomIndex = Random.Range(2, cSVQuestDatas.Length);
                if(i == 0)
                {
                    randomIndex = 0;
                }
                else if(i == 3)
                {
                    randomIndex = 1;
                }
                else
                {
                    if (DataSaveManager.dailyRewardSaveData.ListToday_QuestTreasure.Count > 0)
                    {
                        while(usedQuestTypes.Contains(cSVQuestDatas[randomIndex].NameTypeQuest))
                        {
                            randomIndex = Random.Range(2, cSVQuestDatas.Length);
                        }
                    }
                }
                // The bonus item id is 0 to 6; id 0 pays 50 to 299 and any other id pays 1 or 2,
                // because both upper bounds are exclusive.
                int idItemBonus = Random.Range(0, 7);
                int amountItemBonus = 0;
                if(idItemBonus == 0)
                {
                    amountItemBonus = Random.Range(50, 300);
                }
                else
                {
                    amountItemBonus = Random.Range(1, 3);
                }
                QuestTreasure questTreasure = new QuestTreasure();
                questTreasure.idItemBonus = idItemBonus;
                questTreasure.amountItemBonus = amountItemBonus;
                questTreasure.idQuest = randomIndex;
                questTreasure.isClaim = false;
                DataSaveManager.dailyRewardSaveData.ListToday_QuestTreasure.Add(questTreasure);
                usedQuestTypes.Add(cSVQuestDatas[randomIndex].NameTypeQuest);
                DataSaveManager.SaveDailyRewardData();
            }

            // The seventh entry carries no bonus and skips the type check, so its type may repeat
            // an earlier one.
            int lastIndex = Random.Range(2, Singleton<GameData>.Instance.cSVQuestDatas.Length);
            QuestTreasure lastQuestTreasure = new QuestTreasure();
            lastQuestTreasure.idQuest = lastIndex;
            lastQuestTreasure.isClaim = false;
            lastQuestTreasure.idItemBonus = 0;
            lastQuestTreasure.amountItemBonus = 0;
            DataSaveManager.dailyRewardSaveData.ListToday_QuestTreasure.Add(lastQuestTreasure);

            DataSaveManager.SaveDailyRewardData();
        }
    }

    /// <summary>
    /// True when the stored date equals today's date in yyyy-MM-dd form, so a null or older date
    /// gives false.
    /// </summary>
    private bool IsDifferentNewDay()
    {
        return DataSaveManager.dailyRewardSaveData.Today_DateClaim ==  System.DateTime.Now.ToString("yyyy-MM-dd");
    }

    /// <summary>
    /// Returns how long remains until `time` minutes after the moment parsed from `date`: a stored
    /// time of 10:00 with time 30, checked at 10:10, gives 20 minutes. Once that point has passed
    /// the result is negative; an empty or unparsable date gives zero.
    /// </summary>
    public System.TimeSpan TimeUntilReset(string date, float time)
    {
        System.DateTime now = System.DateTime.Now;
        if (string.IsNullOrEmpty(date)) return System.TimeSpan.Zero;

        if (!System.DateTime.TryParse(date, out System.DateTime lastTime))
        {
            return System.TimeSpan.Zero; // parse fail thì coi như 0
        }
        var dr = (lastTime.AddMinutes(time) - now);
        return dr;
    }
    
}

/// <summary>
/// A list of bonus items, each with an id, sprite and type, set up in the editor; GameData holds a
/// reference to one.
/// </summary>
[CreateAssetMenu(menuName ="ConfigData/SO_ItemBonusData", fileName ="SO_ItemBonusData")]
public class SO_ItemBonusData : ScriptableObject
{
    public List<ItemBonusData> itemBonusDatas = new List<ItemBonusData>();
}
[System.Serializable]
public class ItemBonusData
{
    public int id;
    public Sprite spr;
    public TypeItem typeItem;
}

/// <summary>
/// Tutorial entries, each with the level it is shown at; the list field keeps the name
/// itemBonusDatas.
/// </summary>
[CreateAssetMenu(menuName ="ConfigData/SO_Tutorial", fileName ="SO_Tutorial")]
public class SO_Tutorial : ScriptableObject
{
    public List<ItemTutorial> itemBonusDatas = new List<ItemTutorial>();
}
[System.Serializable]
public class ItemTutorial
{
    public string m_Name;
    public int m_levelShow;
    public Sprite sprItem;
}
