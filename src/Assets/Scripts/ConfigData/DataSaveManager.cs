/*
 * Holds one shared copy each of the player, settings, shop and daily-reward save data, each stored
 * under a key from DataPlayerConstants. Each property loads its object from ES3 on first read,
 * falling back to a freshly built default, and caches it in a public static field. Later reads
 * return that same instance, so callers change its fields in place and then call the matching Save
 * method to write it back. Setting a backing field to null makes the next read load it again from
 * storage.
 */
using System.Collections.Generic;
using UnityEngine;

public static class DataSaveManager
{
    /// <summary>
    /// Backing caches for the properties below; null means not loaded yet.
    /// </summary>
    public static PlayerSaveData _playerSaveData;
    public static ConfigSetting _configSetting;
    public static ShopSaveData _shopSaveData;
    public static DailyRewardSaveData _dailyRewardSaveData;
    public static PlayerSaveData playerSaveData
    {
        get
        {
            // On first read the new object is the default ES3 returns when nothing is stored under
            // the key, so a fresh install starts from the field initializers of PlayerSaveData.
            if (_playerSaveData == null)
            {
                PlayerSaveData item = new PlayerSaveData();
                _playerSaveData = ES3.Load<PlayerSaveData>(DataPlayerConstants.PlayerSaveData, item);
                return _playerSaveData;
            }
            else
            {
                return _playerSaveData;
            }
        }
    }

    public static ConfigSetting configSetting
    {
        get
        {
            if (_configSetting == null)
            {
                ConfigSetting item = new ConfigSetting();
                _configSetting = ES3.Load<ConfigSetting>(DataPlayerConstants.ConfigSetting, item);
                return _configSetting;
            }
            else
            {
                return _configSetting;
            }
        }
    }

    public static ShopSaveData shopSaveData
    {
        get
        {
            if (_shopSaveData == null)
            {
                ShopSaveData item = new ShopSaveData();
                _shopSaveData = ES3.Load<ShopSaveData>(DataPlayerConstants.ShopSaveData, item);
                return _shopSaveData;
            }
            else
            {
                return _shopSaveData;
            }
        }
    }
    public static DailyRewardSaveData dailyRewardSaveData
    {
        get
        {
            if (_dailyRewardSaveData == null)
            {
                DailyRewardSaveData item = new DailyRewardSaveData();
                _dailyRewardSaveData = ES3.Load<DailyRewardSaveData>(DataPlayerConstants.DailyRewardSaveData, item);
                return _dailyRewardSaveData;
            }
            else
            {
                return _dailyRewardSaveData;
            }
        }
    }
    /// <summary>
    /// Each Save writes the cached field, not the property, so the matching property must have been
    /// read at least once before saving for there to be loaded data to write.
    /// </summary>
    public static void SavePlayerData()
    {
        ES3.Save(DataPlayerConstants.PlayerSaveData, _playerSaveData);
    }
    public static void SaveConfigSetting()
    {
        ES3.Save(DataPlayerConstants.ConfigSetting, _configSetting);
    }
    public static void SaveShopData()
    {
        ES3.Save(DataPlayerConstants.ShopSaveData, _shopSaveData);
    }
    public static void SaveDailyRewardData()
    {
        ES3.Save(DataPlayerConstants.DailyRewardSaveData, _dailyRewardSaveData);
    }
}
/// <summary>
/// Player progress and inventory; the initializers give a new player 100 coins, 5 each of lives,
/// flash and add-time, and 3 of each booster.
/// </summary>
public class PlayerSaveData
{
    public int m_sessionPlay; 
    public bool isDiffFirstSession;
    public bool isBuyRemoveAds;
    public string m_dateInifinityLife;
    /// <summary>
    /// GameData writes this with DateTime.Now.ToString(), and GameData.TimeUntilReset can read such
    /// strings back through DateTime.TryParse.
    /// </summary>
    public string m_dateTimebonusLife;
    public int m_coin = 100;
    public int m_life = 5; 
    public int m_flash = 5; 
    public int m_addtime = 5; 
    public bool isInfinityLife;
    public int m_stepTutorial = 0;
    public int m_level = 0;
    public int m_claimLevelChest;
    public int m_claimStarChest;
    public int m_starClaim;
    public string nameUser;
    public string idChosen_avatar;
    public string idChosen_frame;
    public string idChosen_skinhole;
    public bool isClickProfile;
    public bool isRate;
    public int m_claimProgressGift;
    public int m_levelPiggyPack;
    public int m_WatchAdsToPassLevel;
    public int m_timesLoseThisLevel;
    public bool isShowAdvertisingIOS;
    public List<string> listIdAvatar = new List<string>();
    public List<string> listIdFrame = new List<string>();
    public List<string> listIdSkinHole = new List<string>();
    public List<string> listIdThemeClaim = new List<string>();
    public List<ItemGardenData> listItemGardenData = new List<ItemGardenData>();
    public int m_booster_UpSize = 3; 
    public int m_booster_Indicator = 3; 
    public int m_booster_Magnet = 3; 
    public int m_booster_Freeze = 3; 
    /// <summary>
    /// GameData overwrites this with Application.version on the first session only.
    /// </summary>
    public string m_versionSave = "1.0.0";

}

/// <summary>
/// Per-day counters; GameData zeroes most of them and clears the quest list when Today_DateClaim is
/// not today's date.
/// </summary>
public class DailyRewardSaveData
{
    public string LastClaimDate;
    public bool isClaimToday;
    public int CurrentClaimed = 0;
    /// <summary>
    /// Kept in yyyy-MM-dd form so it can be compared as a plain string against today's date.
    /// </summary>
    public string Today_DateClaim; // day saved
    public int Today_Claim_TimeOnline;
    public int Today_Claim_LuckyTreasure;
    public int Today_Claim_TreasureQuest;
    public string Today_TimeOnline;
    public int m_claimCoinFreeToday;
    public int Today_Win = 0;
    public int Today_Claim_Win = 0;
    public int Today_ClaimLogin;
    public int Today_UseFlash = 0;
    public int Today_UseAddTime = 0;
    public int Today_UseBooster_UpSize = 0;
    public int Today_UseBooster_Indicator = 0;
    public int Today_UseBooster_Magnet = 0;
    public int Today_UseBooster_Freeze = 0;
    public int Today_WatchAds;

    public bool isClaimInfinityLive;
    public bool isShowDailyReward;

    /// <summary>
    /// Holds seven entries once GameData.CheckAndSetQuestActive fills it: six quests with a bonus
    /// and a last one without.
    /// </summary>
    public List<QuestTreasure> ListToday_QuestTreasure = new List<QuestTreasure>();
}
    public class ItemGardenData
    {
        public string id;
        public string dateTimeClaim;
    }
    public class QuestTreasure
    {
        public int idQuest;
        public bool isClaim;
        public int idItemBonus;
        public int amountItemBonus;
    }
public class ConfigSetting 
{
    public bool isVibrate = true;
    public bool isOnMusic = true;
    public bool isOnSound = true;
}
public class ShopSaveData
{
    public bool isBuyBeginnerPack;
    public bool isBuyRemoveAds;
    public bool isBuyHoleSkin;
}
