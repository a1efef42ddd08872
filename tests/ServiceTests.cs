/*
 * Checks the game's use of ads, analytics, attribution, sound and haptics through the recorded
 * lists: shown ads, logged Firebase events, tracked Adjust revenue, played clips and haptic
 * presets. Each test taps through menus and then counts or inspects those lists. AppStore.TestPays
 * switches purchases to paying where a grant is expected.
 */
using System.Linq;
using com.adjust.sdk;
using Firebase.Analytics;
using Lofelt.NiceVibrations;
using Xunit;

public class ServiceTests : GameTest
{
    /// <summary>
    /// Counts the shown ads of one format, such as REWARDED, INTER or APPOPEN.
    /// </summary>
    static int ShownAds(string format) => MaxSdkUnityEditor.ShownAds.Count(a => a.AdFormat == format);

    [Fact]
    public void RewardedAdRewardsOnlyOnceItPaysOut()
    {
        Run("wait 8", "tap MainCanvas.OpenWatchAdsToPassLevel", "tap PopupWatchAdsToPassLevel.WatchAds");
        Assert.Equal(1, ShownAds("REWARDED"));
        // Right after the rewarded ad shows, nothing has been granted yet; the counter reads 1/3
        // and the daily save records one watch only after half a second.
        Assert.Equal(0, DataSaveManager.playerSaveData.m_WatchAdsToPassLevel);

        Run("wait 0.5");
        Assert.Contains("PopupWatchAdsToPassLevel/txtWatchAds = 1/3", Screen);
        Assert.Equal(1, ES3.Load<DailyRewardSaveData>("DailyRewardSaveData", null).Today_WatchAds);

        Run("tap PopupWatchAdsToPassLevel.WatchAds", "wait 0.5");
        Assert.Contains("txtWatchAds = 2/3", Screen);
    }

    [Fact]
    public void InterstitialsOnTabChangesKeepTheirDelayAndStopOnceRemoveAdsIsBought()
    {
        StartAtHome();
        Run("tap HomeManager.SelectTab_Shop", "wait 1");
        Assert.Equal(0, ShownAds("INTER"));

        // The rewarded ad claimed at 30 seconds holds off the app-open ad on the next resume; one
        // shows only on a resume 31 seconds later, and its impression is logged with format
        // APPOPEN.
        Run("wait 30", "tap ShopContent.ClaimCoinByAds", "wait 1", "pause", "resume", "wait 1");
        Assert.Equal(0, ShownAds("APPOPEN"));
        Run("wait 31", "pause", "resume", "wait 1");
        Assert.Equal(1, ShownAds("APPOPEN"));
        Assert.Contains(FirebaseAnalytics.LoggedEvents, e => e.Name == "ad_impression" && e.Parameters["ad_format"].Equals("APPOPEN"));

        // After another 31 seconds, two tab changes show exactly one interstitial.
        Run("wait 31", "tap HomeManager.SelectTab_Skin", "wait 1", "tap HomeManager.SelectTab_Theme", "wait 1");
        Assert.Equal(1, ShownAds("INTER"));

        AppStore.TestPays = true;
        // Remove Ads is paid for here, so a tab change after a further 31 seconds must leave the
        // interstitial count at 1.
        Run("tap HomeManager.SelectTab_Shop", "wait 1", "tap ShopContent.BuyRemoveAds", "wait 31", "tap HomeManager.SelectTab_Skin", "wait 1");
        Assert.True(ES3.Load<ShopSaveData>("ShopSaveData", null).isBuyRemoveAds);
        Assert.Equal(1, ShownAds("INTER"));
    }

    [Fact]
    public void MenuTapsAndAdRevenueReachAnalytics()
    {
        StartAtHome();
        // The coin pack is not paid, so no Success status is logged; the one interstitial shown
        // along the way must carry the same value and unit name as the single revenue sent to
        // Adjust with the AppLovin MAX source.
        Run("wait 30", "tap HomeManager.SelectTab_Shop", "tap ShopContent.BuyCoinPack_1", "wait 1");

        var events = FirebaseAnalytics.LoggedEvents.Select(e => e.ToString()).ToList();
        Assert.Contains("menu_click {menu=Menu_Shop, level=1}", events);
        Assert.Contains("shop_iap {pack=IAP_CoinPack1, status=Click, level=1}", events);
        Assert.DoesNotContain(events, e => e.Contains("status=Success"));
        var impression = Assert.Single(FirebaseAnalytics.LoggedEvents, e => e.Name == "ad_impression");
        Assert.Equal("INTER", impression.Parameters["ad_format"]);
        var revenue = Assert.Single(Adjust.TrackedAdRevenues);
        Assert.Equal(AdjustConfig.AdjustAdRevenueSourceAppLovinMAX, revenue.Source);
        Assert.Equal(impression.Parameters["value"], revenue.Revenue);
        Assert.Equal(impression.Parameters["ad_unit_name"], revenue.AdRevenueUnit);
    }

    [Fact]
    public void TapsPlaySoundsAndVibrateUntilSwitchedOffInSettings()
    {
        StartAtHome();
        var sound = SoundManager.Instance;
        Assert.Equal("BGM_Home", sound.musicSource.PlayedClips.Last().name);

        Run("tap HomeManager.SelectTab_Skin");
        Assert.Equal("UI_Tap", sound.soundSource.PlayedClips.Last().name);
        Assert.Equal(HapticPatterns.PresetType.LightImpact, HapticPatterns.PlayedPresets.Last());

        // Sound and vibration are switched off, and the counts are taken after those toggle taps,
        // so the later taps must add neither clips nor haptic presets.
        Run("tap HomeManager.OpenSetting", "tap PopupSetting.BtnClickSound", "tap PopupSetting.BtnClickVibration");
        int clips = sound.soundSource.PlayedClips.Count, presets = HapticPatterns.PlayedPresets.Count;
        Run("tap PopupSetting.Close", "tap HomeManager.SelectTab_Home", "wait 1");
        Assert.Equal(clips, sound.soundSource.PlayedClips.Count);
        Assert.Equal(presets, HapticPatterns.PlayedPresets.Count);
    }

    [Fact]
    public void BoughtCoinsShowInTheCoinBarAndFlyToIt()
    {
        StartAtHome();
        AppStore.TestPays = true;
        Run("tap HomeManager.SelectTab_Shop", "wait 1", "tap ShopContent.BuyCoinPack_1");
        // A paid pack updates the coin bar and the saved coins at once; the flying coins are out
        // by 0.3 seconds and all gone 2 seconds later.
        Assert.Contains("CoinBar/txtCoin = 1100", Screen);
        Assert.Equal(1100, ES3.Load<PlayerSaveData>("PlayerSaveData", null).m_coin);

        Run("wait 0.3");
        Assert.NotEmpty(GameHost.Active(typeof(CoinFly)));
        Run("wait 2");
        Assert.Empty(GameHost.Active(typeof(CoinFly)));
    }
}
