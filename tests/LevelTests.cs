/*
 * Tests of play itself: lives and their refill timer, winning and losing, rewarded and
 * interstitial ads, bot matches, start-level boosters, hole growth, the magnet, the clock and
 * bombs. PlayLevel and PlayBot boot to the home screen and enter a level or a bot match, and Feed
 * then drops chosen items onto a hole so that eating needs no steering. Checks read the Screen
 * dump (as "Hole/sliderLevel = 2/5"), the live PlayerSaveData, the saved copy on disk and the
 * components found through GameHost.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelTests : GameTest
{
    static PlayerSaveData Player => DataSaveManager.playerSaveData;
    static GameController Game => GameHost.Find<GameController>();

    // Moves the named items of the level onto the hole, as if it had rolled over them.
    static void Feed(HoleController hole, params string[] ids)
    {
        // The active items are listed once, and each picked item is removed from that list, so a
        // repeated id such as "Banana" takes a different item each time; First throws when no item
        // with that id is left.
        var items = GameHost.Active(typeof(ItemController)).Cast<ItemController>().ToList();
        foreach (var id in ids)
        {
            var item = items.First(i => i.m_id == id);
            items.Remove(item);
            // Half a unit above the hole's centre; the same helper also feeds the bot, whose
            // controller is passed as a HoleController.
            item.transform.position = hole.transform.position + Vector3.up * 0.5f;
        }
    }

    void PlayLevel() { StartAtHome(); Run("tap HomeContent.Play", "wait 6"); }

    void PlayBot(BotDifficulty mode, int wait)
    {
        StartAtHome();
        // The mode's enum value indexes buttonModes, so the buttons must follow the order of
        // BotDifficulty.
        Run("click HomeOnMn.playBotBtn", $"click HomeOnMn.buttonModes[{(int)mode}].btn", "click HomeOnMn.botModePlayBtn", $"wait {wait}");
    }

    [Fact]
    public void LosingALevelSpendsALifeThatComesBackWithTime()
    {
        PlayLevel();
        // With no items eaten, the thirty-second clock runs out and the level is lost, taking the
        // life count from 5 to 4.
        Run("wait 31");
        Assert.Contains("[PopupLose]", Screen);
        Assert.Equal(4, Player.m_life);

        Run("tap PopupLose.Close", "wait 3");
        Assert.Contains("txtAmountLife = 4", Screen);
        Assert.Matches("txtTimeLife = 29:[0-5][0-9]", Screen);

        // Backdating by 31 minutes passes one half-hour refill interval, so one life returns and
        // the timer shows Full.
        Player.m_dateTimebonusLife = DateTime.Now.AddMinutes(-31).ToString();
        Run("wait 0.1");
        Assert.Contains("txtAmountLife = 5", Screen);
        Assert.Contains("txtTimeLife = Full", Screen);
    }

    // From the win popup of level 1: home shows level 2, its 20 coins paid, and the save holds the level.
    void ContinueHomeAtLevelTwoWithItsCoinsPaid()
    {
        Run("tap PopupWin.Continue", "wait 3");
        Assert.Contains("txtLevel = Level 2", Screen);
        // 120 is the fresh save's 100 coins plus the level's 20; the saved m_level of 1 is
        // zero-based for Level 2.
        Assert.Contains("CoinBar/txtCoin = 120", Screen);
        Assert.Equal(1, ES3.Load<PlayerSaveData>("PlayerSaveData", null).m_level);
    }

    [Fact]
    public void AWonLevelShowsStarsPaysItsCoinsAtHomeAndAdvances()
    {
        PlayLevel();
        // Moving toward -z for 1.5 s sweeps the hole over nearby items: the growth slider reads
        // 2/5 and the two targets drop to x8 and x4.
        Run("move 0 -1", "wait 1.5", "move 0 0", "wait 0.5");
        Assert.Contains("Hole/sliderLevel = 2/5", Screen);
        Assert.Contains("ItemTarget (1)/txtAmount = x8", Screen);
        Assert.Contains("ItemTarget (2)/txtAmount = x4", Screen);

        // The clock then runs out with the targets unfinished, and the level still counts as won
        // with one star.
        Run("wait 34");
        Assert.Contains("[PopupWin]", Screen);
        Assert.Contains("PopupWin/txtCoin = 20", Screen);
        Assert.Equal(1, Player.m_starClaim);
        Assert.Contains(GameHost.Active(typeof(Animator)), a => ((Animator)a).CurrentState == "AnimPurrfect");

        ContinueHomeAtLevelTwoWithItsCoinsPaid();
        Run("tap HomeContent.Play", "wait 6");
        Assert.Contains(GameHost.Active(typeof(ItemController)), i => ((ItemController)i).m_id == "Chair");
    }

    [Fact]
    public void ThreeRewardedAdsPassTheLevel()
    {
        PlayLevel();
        Run("tap MainCanvas.OpenWatchAdsToPassLevel");
        // Three rewarded ads, each followed by half a second, end the level as won.
        for (int i = 0; i < 3; i++) Run("tap PopupWatchAdsToPassLevel.WatchAds", "wait 0.5");
        Run("wait 2");
        Assert.Contains("[PopupWin]", Screen);
        Assert.False(Game.isPlaying);

        ContinueHomeAtLevelTwoWithItsCoinsPaid();
    }

    [Fact]
    public void TheBotHuntsItemsAtTheChosenDifficulty()
    {
        PlayBot(BotDifficulty.Medium, 8);
        Assert.Equal(BotDifficulty.Medium, Game.botController.botDifficulty);
        Assert.Matches("txtBotScore = Bot score: [1-9]", Screen);
    }

    [Fact]
    public void StartLevelBoostersChosenFromLevelFiveAreSpentAtTheStart()
    {
        StartAtHome();
        // m_level 4 shows as Level 5, the level from which the start popup offers boosters.
        Player.m_level = 4;
        Run("tap HomeContent.Play");
        Assert.Contains("PopupStartLevel/txtLevel = Level 5", Screen);

        Run("tap PopupStartLevel.ChooseBooster_1", "tap PopupStartLevel.ChooseBooster_2", "tap PopupStartLevel.Play", "wait 6");
        // Choosing boosters 1 and 2 spends one flash and one add-time from the starting five,
        // turns the flash on and puts an AddTime item on the ground within 1.5 units of the hole.
        Assert.Equal((4, 4), (Player.m_flash, Player.m_addtime));
        Assert.True(Game.holeController.isFlash);
        Assert.Contains(GameHost.Active(typeof(ItemController)), i => ((ItemController)i).type == "AddTime" && i.transform.position.y == 0
            && Vector3.Distance(i.transform.position, Game.holeController.transform.position) < 1.5f);
    }

    [Fact]
    public void TheHoleSizesUpWhenItsExpReachesExpToUpSize()
    {
        PlayLevel();
        // A Burger takes the hole to Size 1 at 3/5; a Donut then reaches the next size, whose
        // slider starts again at 0/8.
        Feed(Game.holeController, "Burger");
        Run("wait 0.5");
        Assert.Contains("Hole/txtSize = Size 1", Screen);
        Assert.Contains("Hole/sliderLevel = 3/5", Screen);

        Feed(Game.holeController, "Donut");
        Run("wait 0.1");
        Assert.Contains("Hole/txtSize = Size 2", Screen);
        Assert.Contains("Hole/sliderLevel = 0/8", Screen);
    }

    [Fact]
    public void TheMagnetPullsOnlyTheItemsWithinItsRadius()
    {
        PlayLevel();
        MagnetPullsTheNearItemAndLeavesTheFarOne(Game.holeController.transform.position, typeof(ItemController), "tap PopupGameplay.Booster_Magnet");
    }

    [Fact]
    public void EatingEveryItemEndsTheLevelBeforeTheClock()
    {
        PlayBot(BotDifficulty.Easy, 6);
        // The player eats three bananas before every remaining item goes to the bot, so the bot's
        // score is higher.
        Feed(Game.holeController, "Banana", "Banana", "Banana");
        // away from what it already touches (eaten only on entering it) and out of the player's magnet
        Game.botController.transform.position = Game.holeController.transform.position + Vector3.right * 6;
        Run("wait 0.1");
        Feed(Game.botController, GameHost.Active(typeof(ItemController)).Select(i => ((ItemController)i).m_id).ToArray());
        Run("wait 0.5");
        Assert.Contains("PopupLose/txtTitle = Defeated", Screen);
        // With every item eaten the match ends as Defeated before the clock reaches 00:00.
        Assert.DoesNotContain("txtTimeCount = 00:00", Screen);
    }

    [Fact]
    public void TheLevelEndsWhenItsThirtySecondClockRunsOut()
    {
        PlayLevel();
        Run("wait 27");
        // After 27 s the clock shows between one and four seconds left, which leaves slack for
        // when it started.
        Assert.Matches("txtTimeCount = 00:0[1-4]", Screen);
        Assert.DoesNotContain("[PopupLose]", Screen);

        Run("wait 5");
        Assert.Contains("txtTimeCount = 00:00", Screen);
        Assert.Contains("[PopupLose]", Screen);
    }

    [Theory]
    [InlineData(2, 1, "[PopupWin]")]
    [InlineData(1, 9, "txtTitle = Defeated")]
    [InlineData(1, 1, "txtTitle = Draw")]
    public void ABotLevelIsWonLostOrDrawnByTheScores(int mine, int bots, string shown)
    {
        PlayBot(BotDifficulty.Easy, 2);
        // Every item is moved 500 units away so neither hole eats any on its own, and only the fed
        // items score.
        foreach (var item in GameHost.Active(typeof(ItemController))) item.transform.position = new Vector3(0, 0.5f, 500);
        Run("wait 4");
        Feed(Game.holeController, Enumerable.Repeat("Banana", mine).ToArray());
        Run("wait 0.1");
        // The bot gets the first bots items of eight Apples then five Donuts; each item scores 10
        // points.
        Feed(Game.botController, Enumerable.Repeat("Apple", 8).Concat(Enumerable.Repeat("Donut", 5)).Take(bots).ToArray());
        Run("wait 33");
        Assert.Contains($"txtScore = Your score: {mine * 10}", Screen);
        Assert.Contains($"txtBotScore = Bot score: {bots * 10}", Screen);
        Assert.Contains(shown, Screen);
        // A win ends here; a loss or draw shows PopupLose, whose Replay reloads the bot scene.
        if (mine > bots) return;

        Run("tap PopupLose.Replay", "wait 1");
        Assert.Contains("scenes: GamePlay_Bot", Screen);
        Assert.DoesNotContain("[PopupLose]", Screen);
    }

    [Fact]
    public void ABombStunsTheHoleForFiveSeconds()
    {
        PlayLevel();
        var hole = Game.holeController.transform;
        Feed(Game.holeController, "Bomb");
        Run("wait 0.1");
        Assert.Contains("Hole/sliderStun/txttimeStun = 5", Screen);

        var at = hole.position;
        // A bomb stuns for five seconds: input is ignored for the first 2 s, and after 6.5 s in
        // all the stun label is gone and the hole has moved toward +x.
        Run("move 1 0", "wait 2");
        Assert.Equal(at, hole.position);
        Run("wait 4.5");
        Assert.DoesNotContain("txttimeStun", Screen);
        Assert.True(hole.position.x > at.x);
    }

    /// <summary>
    /// Lives return one per 30 minutes up to five: 10 minutes ago leaves 2 lives with 19:5x to go;
    /// 70 minutes ago gives 4 with 10 minutes into the next interval; 200 minutes ago caps at 5 and
    /// shows Full; an empty date starts a fresh 30 minutes.
    /// </summary>
    [Theory]
    [InlineData(2, -10, 2, "19:5")]
    [InlineData(2, -70, 4, "19:5")]
    [InlineData(3, -200, 5, "Full")]
    [InlineData(2, null, 2, "29:5")]
    public void LivesComeBackOneEveryHalfHourUpToFive(int lives, int? minutesAgo, int after, string shown)
    {
        StartAtHome();
        Player.m_life = lives;
        Player.m_dateTimebonusLife = minutesAgo == null ? "" : DateTime.Now.AddMinutes(minutesAgo.Value).ToString();
        Run("wait 0.1");
        Assert.Contains("txtTimeLife = " + shown, Screen);
        Assert.Equal(after, Player.m_life);
        // The count label is checked only when lives were actually added.
        if (after > lives) Assert.Contains($"txtAmountLife = {after}", Screen);
    }

    [Theory]
    [InlineData("BuyByCoin", 1000, 0)]
    [InlineData("BuyByAds", 100, 100)]
    public void WithoutLivesPlayAsksForARefillByCoinsOrARewardedAd(string buy, int coins, int coinsAfter)
    {
        Player.m_life = 0;
        Player.m_coin = coins;
        StartAtHome();
        Assert.Contains("txtAmountLife = 0", Screen);
        // With no lives, the boot shows the refill popup, which is closed first; Play then opens
        // it again and stays in HomeOnline.
        Run("tap PopupRefillLive.Close", "wait 0.5", "tap HomeContent.Play", "wait 1");
        Assert.Contains("[PopupRefillLive]", Screen);
        Assert.Contains("scenes: HomeOnline", Screen);

        Run("tap PopupRefillLive." + buy, "wait 1");
        Assert.Equal(5, Player.m_life);
        // A coin refill of 1000 coins leaves 0; an ad refill keeps the 100 coins and records
        // exactly one rewarded ad.
        Assert.Equal(coinsAfter, Player.m_coin);
        Assert.Contains("txtAmountLife = 5", Screen);
        Assert.DoesNotContain("[PopupRefillLive]", Screen);
        Assert.Equal(buy == "BuyByAds" ? 1 : 0, MaxSdkUnityEditor.ShownAds.Count(a => a.AdFormat == "REWARDED"));
    }

    [Fact]
    public void InfinityLifeIsOfferedWithoutLivesAndRunsOutAfterFifteenMinutes()
    {
        Player.m_life = 0;
        Player.m_dateTimebonusLife = DateTime.Now.ToString();
        StartAtHome();
        // Claiming infinity life saves the flag and starts a fifteen-minute timer.
        Run("tap PopupClaimInfinityLife.OnClaim", "wait 0.1");
        Assert.True(ES3.Load<PlayerSaveData>("PlayerSaveData", null).isInfinityLife);
        Assert.Matches("txtTimeLife = 14:5[0-9]", Screen);

        // Backdating the start by 15 minutes ends the infinity life, and the count returns to the
        // 0 lives that were left.
        Player.m_dateInifinityLife = DateTime.Now.AddMinutes(-15).ToString();
        Run("wait 0.1");
        Assert.False(Player.isInfinityLife);
        Assert.Contains("txtAmountLife = 0", Screen);
    }
}
