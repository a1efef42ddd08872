/*
 * Tests of the home screen: its tabs, profile, settings, level and star chests, progress gift,
 * daily reward, daily activity quests and the booster counters of a level. Each test sets save
 * fields directly through DataSaveManager, boots with StartAtHome or StartAtLevel, and drives the
 * game with typed commands through Run. It then checks the text dump from Screen, the in-memory
 * save objects, the copies ES3 wrote to disk, and what the stubs recorded (shown ads, played
 * clips, haptic presets). Private fields of components are read by name through Wire.Get.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HomeTests : GameTest
{
    /// <summary>
    /// These re-read DataSaveManager on every call, so after GameHost.Setup reboots they give the
    /// newly loaded save objects, not the old ones.
    /// </summary>
    static PlayerSaveData Player => DataSaveManager.playerSaveData;
    static DailyRewardSaveData Daily => DataSaveManager.dailyRewardSaveData;
    /// <summary>
    /// The field may hold a GameObject or a Component: as gives null for a component, and the cast
    /// then takes its gameObject; a field holding anything else throws InvalidCastException.
    /// activeInHierarchy counts an object under a hidden parent as not shown.
    /// </summary>
    static bool Shown(object c, string field) => (Wire.Get(c, field) as GameObject ?? ((Component)Wire.Get(c, field)).gameObject).activeInHierarchy;
    /// <summary>
    /// Coins and every consumable count are added together, so a payout of any item type shows as
    /// the same rise, whatever the treasure rolled.
    /// </summary>
    static int Goods() => Player.m_coin + Player.m_flash + Player.m_addtime + Player.m_booster_UpSize + Player.m_booster_Indicator + Player.m_booster_Magnet + Player.m_booster_Freeze;
    /// <summary>
    /// Each gift label is read without its first character and summed, so labels "x100" and "x2"
    /// give 102, matching the mixed total of Goods.
    /// </summary>
    static int GiftsOnScreen() => GameHost.Active(typeof(ItemGift)).Sum(g => int.Parse(((TextMeshProUGUI)Wire.Get(g, "txtAmount")).text.Substring(1)));
    /// <summary>
    /// Setting LastClaimDate to this makes the last daily claim look a day old, so the next one is
    /// due.
    /// </summary>
    static string Yesterday => DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd");

    /// <summary>
    /// m_level counts from zero (m_level 1 shows as Level 2 in LevelTests), and it is set before
    /// boot so the home screen is built with it.
    /// </summary>
    void StartAtLevel(int level)
    {
        Player.m_level = level;
        StartAtHome();
    }

    [Fact]
    public void EachTabSlidesItsContentInMarksItsButtonAndAsksForAnInterstitialExceptHome()
    {
        // The 31-second wait before each tap precedes every tab change, and each non-Home tab is
        // expected to add exactly one interstitial.
        StartAtHome();
        var hm = GameHost.Find<HomeManager>();
        var tabs = new[] { "Shop", "Skin", "Theme", "Achievement", "Home" };
        // Position of each tab's panel in listContent and itemSelectTabMenus, in tab order: Shop
        // 0, Skin 1, Theme 3, Achievement 4, Home 2.
        var index = new[] { 0, 1, 3, 4, 2 };
        for (int t = 0; t < tabs.Length; t++)
        {
            int ads = MaxSdkUnityEditor.ShownAds.Count(a => a.AdFormat == "INTER");
            Run("wait 31", "tap HomeManager.SelectTab_" + tabs[t], "wait 1");
            // Exactly one panel is active, and it is the chosen tab's; likewise only the chosen
            // tab's button is disabled.
            Assert.Equal(new[] { index[t] }, Enumerable.Range(0, 5).Where(i => hm.listContent[i].activeSelf));
            Assert.Equal(new[] { index[t] }, Enumerable.Range(0, 5).Where(i => !((Button)Wire.Get(hm.itemSelectTabMenus[i], "btnSelect")).interactable));
            Assert.Equal(ads + (tabs[t] == "Home" ? 0 : 1), MaxSdkUnityEditor.ShownAds.Count(a => a.AdFormat == "INTER"));
        }
        Assert.Contains("HomeContent/txtLevel = Level 1", Screen);
    }

    [Fact]
    public void ProfileSavesTheNameAvatarAndFrameAndShowsThemOnHome()
    {
        StartAtHome();
        // The second avatar and frame in their lists (index 1) carry the one-based sprite names
        // Avatar_2 and Frame_2.
        Run("tap HomeManager.OpenProfile", "wait 1", "type PopupProfile.tMP_InputField Alice", "tap ItemSelectAvatar[1].Click",
            "tap PopupProfile.ClickBtnFrame", "tap ItemSelectFrame[1].Click", "tap PopupProfile.Done", "wait 1");
        Assert.DoesNotContain("[PopupProfile]", Screen);
        // ES3.Load reads the file on disk, so this shows Done saved the choices, not only changed
        // them in memory.
        var saved = ES3.Load<PlayerSaveData>("PlayerSaveData", null);
        Assert.Equal(("Alice", "Avatar_2", "Frame_2"), (saved.nameUser, saved.idChosen_avatar, saved.idChosen_frame));
        var hm = GameHost.Find<HomeManager>();
        Assert.Equal(("Avatar_2", "Frame_2"), (hm.imgAvatar.sprite.name, hm.imgFrame.sprite.name));
        Run("tap HomeManager.OpenProfile", "wait 1");
        Assert.Contains("PopupProfile/tMP_InputField = Alice", Screen);
    }

    [Fact]
    public void SettingsStaySwitchedAfterARestart()
    {
        StartAtHome();
        // Each tap switches one setting off; Setup on the same DataDir then acts as a restart that
        // reloads them from disk.
        Run("tap HomeManager.OpenSetting", "wait 1", "tap PopupSetting.BtnClickMusic", "tap PopupSetting.BtnClickSound", "tap PopupSetting.BtnClickVibration");
        GameHost.Setup(DataDir);
        Run("wait 5", "tap HomeManager.OpenSetting", "wait 1");
        var config = DataSaveManager.configSetting;
        Assert.False(config.isOnMusic || config.isOnSound || config.isVibrate);
        var popup = GameHost.Find<PopupSetting>();
        Assert.True(popup.GO_IconOFF_Music.activeSelf && popup.GO_IconOFF_Sound.activeSelf && popup.GO_IconOFF_Vibration.activeSelf);
        var sound = GameHost.Find<SoundManager>();
        // Nothing may have been played since the restart: no music, no sound and no haptic preset.
        Assert.Empty(sound.musicSource.PlayedClips);
        Assert.Empty(sound.soundSource.PlayedClips);
        Assert.Empty(Lofelt.NiceVibrations.HapticPatterns.PlayedPresets);
    }

    [Fact]
    public void ChestsAndTheProgressGiftPayOutOnceReached()
    {
        // 15 stars and level 10 meet both chest thresholds exactly (10/10 and 15/15, see the
        // theory below).
        Player.m_starClaim = 15;
        StartAtLevel(10);
        Assert.Contains("txtProgress = Claim", Screen);
        int coins = Player.m_coin;
        Run("tap HomeContent.ClaimGiftProgress", "wait 1");
        // The progress gift pays 100 coins, and its label still reads Claim afterwards.
        Assert.Equal(coins + 100, Player.m_coin);
        Assert.Contains("txtProgress = Claim", Screen);

        Run("tap HomeManager.OpenLevelChest", "wait 1", "tap PopupLevelChest.Claim", "wait 1");
        Assert.Contains("[PopupClaimTreasure]", Screen);
        int goods = Goods(), gifts = GiftsOnScreen();
        Run("tap PopupClaimTreasure.Claim", "wait 1");
        // A plain claim pays exactly the amounts on the gift labels; the chest's claim count is
        // then saved as 1.
        Assert.Equal(goods + gifts, Goods());
        Assert.Equal(1, ES3.Load<PlayerSaveData>("PlayerSaveData", null).m_claimLevelChest);

        Run("tap PopupLevelChest.Close", "wait 1", "tap HomeManager.OpenStarChest", "wait 1", "tap PopupStarChest.Claim", "wait 1");
        goods = Goods(); gifts = GiftsOnScreen();
        Run("tap PopupClaimTreasure.ClaimX2", "wait 1");
        // ClaimX2 pays twice the labelled amounts and closes the treasure popup.
        Assert.Equal(goods + 2 * gifts, Goods());
        Assert.Equal(1, Player.m_claimStarChest);
        Assert.DoesNotContain("[PopupClaimTreasure]", Screen);
    }

    /// <summary>
    /// Rows one short of both thresholds (9/10 levels, 14/15 stars) against rows that meet both;
    /// every notice, the star chest button and each popup's claim follow reached.
    /// </summary>
    [Theory]
    [InlineData(9, 14, false)]
    [InlineData(10, 15, true)]
    public void ChestsOpenAtTheirLevelAndStarCounts(int level, int stars, bool reached)
    {
        Player.m_starClaim = stars;
        StartAtLevel(level);
        Assert.Contains($"txtStepLevelChest = {level}/10", Screen);
        Assert.Contains($"txtStepStarChest = {stars}/15", Screen);
        var home = GameHost.Find<HomeContent>();
        Assert.Equal(reached, Shown(home, "GO_NoticeLevelChest"));
        Assert.Equal(reached, Shown(home, "GO_NoticeStarChest"));
        Assert.Equal(reached, ((Button)Wire.Get(home, "btnStarChest")).interactable);
        Run("tap HomeManager.OpenLevelChest", "wait 1");
        Assert.Equal(reached, Shown(GameHost.Find<PopupLevelChest>(), "GO_Claim"));
        Run("tap PopupLevelChest.Close", "wait 1", "tap HomeManager.OpenStarChest", "wait 1");
        Assert.Equal(reached, Shown(GameHost.Find<PopupStarChest>(), "GO_Claim"));
    }

    /// <summary>
    /// m_level 1 shows the lock and "Unlock at Lv.3"; m_level 2 already offers the gift.
    /// </summary>
    [Theory]
    [InlineData(1, "Unlock at Lv.3")]
    [InlineData(2, "Claim")]
    public void TheProgressGiftUnlocksAtItsLevel(int level, string shown)
    {
        StartAtLevel(level);
        Assert.Contains("txtProgress = " + shown, Screen);
        Assert.Equal(level < 2, Shown(GameHost.Find<HomeContent>(), "imgLock"));
    }

    [Fact]
    public void DailyRewardIsClaimedOnceADayWrapsAfterSevenAndDoublesAfterAnAd()
    {
        StartAtLevel(2);
        // The daily popup is open at boot, so the first tap claims day one; the reopened popup's
        // claim and doubled claim on the same day must pay nothing more, leaving the count at 1
        // and the coins at 200.
        Run("tap PopupDailyReward.ClaimReward", "wait 1", "tap HomeManager.OpenDailyReward", "wait 1", "tap PopupDailyReward.ClaimReward", "tap PopupDailyReward.ClaimX2RewardWithAds", "wait 1");
        Assert.Equal((200, 1), (Player.m_coin, Daily.CurrentClaimed));

        Daily.LastClaimDate = Yesterday;
        // 5 is the flash count a fresh save starts with (the start-level booster test spends one
        // and leaves 4), so the two-flash rise is the doubled day-two reward.
        Run("tap PopupDailyReward.ClaimX2RewardWithAds", "wait 1");
        Assert.Equal((5 + 2, 2), (Player.m_flash, Daily.CurrentClaimed));

        Daily.LastClaimDate = Yesterday;
        // Count 6 is the seventh day; claiming it wraps the count to 0, it is saved that way, and
        // the treasure popup opens.
        Daily.CurrentClaimed = 6;
        Run("tap HomeManager.OpenDailyReward", "wait 1", "tap PopupDailyReward.ClaimReward", "wait 1");
        Assert.Equal(0, ES3.Load<DailyRewardSaveData>("DailyRewardSaveData", null).CurrentClaimed);
        Assert.Contains("[PopupClaimTreasure]", Screen);
    }

    [Fact]
    public void DailyActivityShowsQuestsFromTodaysCountsAndOpensTreasures()
    {
        StartAtLevel(15);
        // Quest slot 1 is set to quest id 2 with 3 wins today, and online time is backdated six
        // minutes for the treasure claim further down.
        Daily.ListToday_QuestTreasure[1].idQuest = 2;
        Daily.Today_Win = 3;
        Daily.Today_TimeOnline = DateTime.Now.AddMinutes(-6).ToString();
        Player.m_coin = 600;
        Run("tap HomeManager.OpenDailyActive", "wait 1", "tap PopupTreasure.OpenContentNoonActive");
        Assert.Contains("Win 3 levels", Screen);
        var quest = GameHost.Find<PopupTreasure>().itemQuestActives[1];
        Assert.True(Shown(quest, "GO_ButtonClaim"));
        var bonus = Daily.ListToday_QuestTreasure[1];
        int goods = Goods();
        // The Noon quest pays only from 11:00 until 15:00 local time, so the test expects a payout
        // and the Complete button only inside that window.
        bool noon = DateTime.Now.Hour >= 11 && DateTime.Now.Hour < 15;
        Run("tap PopupTreasure.itemQuestActives[1].Claim");
        Assert.Equal(noon ? goods + bonus.amountItemBonus : goods, Goods());
        Assert.Equal(noon, Shown(quest, "GO_ButtonComplete"));

        Run("tap PopupTreasure.OpenContentTreasure", "wait 1", "tap ContentTreasureHunt.ClaimOnlineQuest", "wait 1");
        Assert.Equal(1, Daily.Today_Claim_TimeOnline);
        Assert.Contains("[PopupClaimTreasure]", Screen);
        Run("tap PopupClaimTreasure.Claim", "wait 1", "tap ContentTreasureHunt.OpenLuckyTreasure", "tap ContentTreasureHunt.BuyInPopupBuyLuckyTreasure", "wait 1");
        Assert.Equal(1, Daily.Today_Claim_LuckyTreasure);
        Assert.Contains("[PopupClaimTreasure]", Screen);
        // After one purchase the lucky treasure's label reads a price of 700.
        Assert.Contains("txtPrice_LuckyTreasure = 700 to Open", Screen);
    }

    /// <summary>
    /// Each row pairs a row of cSVQuestDatas with the daily counter its quest type reads.
    /// </summary>
    [Theory]
    [InlineData(2, "Today_Win")]
    [InlineData(3, "Today_UseAddTime")]
    [InlineData(4, "Today_UseFlash")]
    [InlineData(5, "Today_UseBooster_UpSize")]
    [InlineData(6, "Today_UseBooster_Indicator")]
    [InlineData(7, "Today_UseBooster_Magnet")]
    [InlineData(8, "Today_UseBooster_Freeze")]
    [InlineData(9, "Today_WatchAds")]
    [InlineData(10, "Today_Claim_LuckyTreasure")]
    public void AQuestIsDoneWhenTodaysCountOfItsTypeReachesItsAmount(int row, string count)
    {
        StartAtLevel(15);
        // GetField finds the public field by name; a misspelled name gives null and the SetValue
        // calls would throw.
        var field = typeof(DailyRewardSaveData).GetField(count);
        int amount = GameData.Instance.cSVQuestDatas[row].Amount;
        Daily.ListToday_QuestTreasure[2].idQuest = row;
        // One short of the quest's amount shows Go, not Claim; setting the amount exactly and
        // re-running InitItemQuest switches it to Claim.
        field.SetValue(Daily, amount - 1);
        Run("tap HomeManager.OpenDailyActive", "wait 1", "tap PopupTreasure.OpenContentNoonActive");
        var quest = GameHost.Find<PopupTreasure>().itemQuestActives[2];
        Assert.True(Shown(quest, "GO_ButtonGo") && !Shown(quest, "GO_ButtonClaim"));
        field.SetValue(Daily, amount);
        Run("tap PopupTreasure.InitItemQuest");
        Assert.True(Shown(quest, "GO_ButtonClaim") && !Shown(quest, "GO_ButtonGo"));
    }

    [Fact]
    public void BoostersUsedInALevelCountTowardTodaysQuests()
    {
        StartAtHome();
        // Each of the four boosters is used once while playing, and the saved file must already
        // hold a count of 1 for each while the GamePlay scene is still loaded.
        Run("tap HomeContent.Play", "wait 4", "tap PopupGameplay.Booster_UpSize", "tap PopupGameplay.Booster_Indicator",
            "tap PopupGameplay.Booster_Magnet", "tap PopupGameplay.Booster_Freeze");
        Assert.Contains("scenes: GamePlay", Screen);
        var saved = ES3.Load<DailyRewardSaveData>("DailyRewardSaveData", null);
        Assert.Equal(new[] { 1, 1, 1, 1 }, new[] { saved.Today_UseBooster_UpSize, saved.Today_UseBooster_Indicator, saved.Today_UseBooster_Magnet, saved.Today_UseBooster_Freeze });
    }
}
