/*
 * Exercises shared game parts through the test harness: scene loading, off-screen indicators,
 * pooled and auto-stopping effects, saved data, canvas scaling, a countdown timer, object pooling
 * and the event buses. Each test drives the game with Run commands and then checks the text dump
 * in Screen, component state or the saved data. The assertions therefore depend on the order of
 * commands and waits within a test. Some tests set static state directly before starting, and that
 * state matters only because the game reads it afterwards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LibraryTests : GameTest
{
    [Fact]
    public void AsyncLoaderShowsItsProgressThenOpensTheLevelWithItsFpsCounter()
    {
        StartAtHome();
        Run("tap ASyncLoader.LoadGamePlay");
        // The slider reads 0/1 right after the tap and 1/1 after a 0.05 second wait, so loading
        // finishes within that wait; the scene switch shows only after the further second.
        Assert.Contains("ASyncLoader/LoadingScreen/loadingSlider = 0/1", Screen);
        Run("wait 0.05");
        Assert.Contains("ASyncLoader/LoadingScreen/loadingSlider = 1/1", Screen);
        Run("wait 1");
        Assert.Contains("scenes: GamePlay", Screen);
        // The pattern accepts either FPS: 60 or FPS: 61, and the word boundary stops a longer
        // number such as 600 from matching.
        Assert.Matches(@"TestingFPS/txtFrameRate = FPS: 6[01]\b", Screen);
    }

    [Fact]
    public void IndicatorsShowOnlyForTargetsOutOfViewAndPointAtThem()
    {
        // No indicator may be active while every target is in view.
        Run("wait 8", "tap PopupGameplay.Booster_Indicator", "wait 0.5");
        Assert.Empty(GameHost.Active(typeof(Indicator)));

        // Inactive indicators are included so that a hidden one and its target can be fetched;
        // moving that first target out to x = 60 should make exactly that one show.
        var indicators = GameHost.Find<OffScreenIndicator>().GetComponentsInChildren<Indicator>(true);
        Assert.NotEmpty(indicators);
        var far = indicators[0].target;
        far.position = new Vector3(60, 0.5f, 0);
        Run("wait 0.1");
        var shown = (Indicator)Assert.Single(GameHost.Active(typeof(Indicator)));
        Assert.Same(far, shown.target);
        // A target far to the right pins the indicator to the right edge minus a 50 margin, and y
        // only has to stay inside the same margin; an up vector rotated to x above 0.9 means the
        // arrow faces right, toward the target.
        Assert.Equal(UnityEngine.Screen.width - 50, shown.rectIndicator.position.x, 0.01);
        Assert.InRange(shown.rectIndicator.position.y, 50, UnityEngine.Screen.height - 50);
        Assert.True((shown.arrowUI.rotation * Vector3.up).x > 0.9f);
    }

    [Fact]
    public void EffectsStopAfterTheirDurationAndTheBombEffectGoesBackToThePool()
    {
        StartAtHome();
        // The pooled bomb effect must be playing at once and inactive after 1.2 seconds, the same
        // state DespawnPool leaves an object in further down.
        var bomb = ObjectPoolingManager.Instance.SpawnPooling("VFX_Bomb", Vector3.zero);
        Assert.True(bomb.GetComponent<ParticleSystem>().isPlaying);
        Run("wait 1.2");
        Assert.False(bomb.activeSelf);

        // A looping system with the auto-stop component must still play at 2 seconds and be
        // stopped by 3, and stopping also disables the translate component on the same object.
        var looped = new GameObject("Looped", typeof(ParticleSystem), typeof(CFX_Demo_Translate), typeof(CFX_AutoStopLoopedEffect));
        var particles = looped.GetComponent<ParticleSystem>();
        var main = particles.main;
        main.loop = true;
        particles.Play();
        Run("wait 2");
        Assert.True(particles.isPlaying);
        Run("wait 1");
        Assert.False(particles.isPlaying);
        Assert.False(looped.GetComponent<CFX_Demo_Translate>().enabled);
    }

    [Fact]
    public void SavedDataComesBackAfterARestart()
    {
        // Each data block is saved through its own Save call; the life change below is never
        // saved, so after GameHost.Setup reloads from DataDir it comes back as 5 rather than 1.
        DataSaveManager.playerSaveData.m_coin = 345;
        DataSaveManager.playerSaveData.listIdSkinHole.Add("Skin_3");
        DataSaveManager.SavePlayerData();
        DataSaveManager.configSetting.isOnMusic = false;
        DataSaveManager.SaveConfigSetting();
        DataSaveManager.shopSaveData.isBuyBeginnerPack = true;
        DataSaveManager.SaveShopData();
        DataSaveManager.dailyRewardSaveData.Today_Win = 2;
        DataSaveManager.SaveDailyRewardData();
        DataSaveManager.playerSaveData.m_life = 1;

        GameHost.Setup(DataDir);
        Assert.Equal(5, DataSaveManager.playerSaveData.m_life);
        Assert.Contains("Skin_3", DataSaveManager.playerSaveData.listIdSkinHole);
        Assert.False(DataSaveManager.configSetting.isOnMusic);
        Assert.True(DataSaveManager.shopSaveData.isBuyBeginnerPack);
        Assert.Equal(2, DataSaveManager.dailyRewardSaveData.Today_Win);
        StartAtHome();
        Assert.Contains("CoinBar/txtCoin = 345", Screen);
    }

    /// <summary>
    /// Against the 1920x1080 reference, a portrait 1080x1920 screen expects match 0, a wider
    /// 2400x1080 one expects 1, and a screen equal to the reference keeps the 0.3 set below.
    /// </summary>
    [Theory]
    [InlineData(1080, 1920, 0f)]
    [InlineData(2400, 1080, 1f)]
    [InlineData(1920, 1080, 0.3f)]
    public void CanvasScalerMatchesTheScreenSideThatDiffersFromItsLayout(int width, int height, float match)
    {
        // Screen size is static, so the old values are kept here and restored in finally even when
        // an assertion fails, leaving later tests unaffected.
        var (w, h) = (UnityEngine.Screen.width, UnityEngine.Screen.height);
        UnityEngine.Screen.width = width; UnityEngine.Screen.height = height;
        try
        {
            var canvas = new GameObject("Canvas", typeof(CanvasScaler));
            canvas.AddComponent<ResponsiveCanvasScaler>().matchWidthOrHeight = 0.3f;
            Run("wait 0.05");
            var scaler = canvas.GetComponent<CanvasScaler>();
            Assert.Equal(CanvasScaler.ScaleMode.ScaleWithScreenSize, scaler.uiScaleMode);
            Assert.Equal(new Vector2(1920, 1080), scaler.referenceResolution);
            Assert.Equal(match, scaler.matchWidthOrHeight);
        }
        finally { UnityEngine.Screen.width = w; UnityEngine.Screen.height = h; }
    }

    [Fact]
    public void CountdownTimerPausesResumesTakesAddedTimeAndReloads()
    {
        // Start(1) yields 60 seconds here: 60 - 10 = 50 after the first wait; the 20 paused
        // seconds don't count, so it is still 50; adding 15 gives 65, five more seconds give 60,
        // and a further 60 seconds end it.
        var timer = new CountdownTimer();
        timer.Start(1);
        Run("wait 10");
        Assert.Equal(50, timer.GetTimeLeft().TotalSeconds, 0.1);
        timer.Pause();
        Run("wait 20");
        Assert.True(timer.IsPaused());
        Assert.Equal(50, timer.GetTimeLeft().TotalSeconds, 0.1);
        timer.Resume();
        timer.AddTime(15);
        Run("wait 5");
        Assert.Equal(60, timer.GetTimeLeft().TotalSeconds, 0.1);
        Run("wait 60");
        Assert.True(timer.IsTimeUp());

        // Restart and add 15 for 75 seconds, save, then rewrite the saved start time to 30 seconds
        // ago as a DateTime binary string; loading must report 75 - 30 = 45 left and not paused.
        timer.Start(1);
        timer.AddTime(15);
        timer.Save("LevelTimer");
        PlayerPrefs.SetString("LevelTimer_start", DateTime.Now.AddSeconds(-30).ToBinary().ToString());
        var loaded = new CountdownTimer();
        loaded.Load("LevelTimer");
        Assert.False(loaded.IsPaused());
        Assert.Equal(45, loaded.GetTimeLeft().TotalSeconds, 0.5);
    }

    [Fact]
    public void DespawnedPoolObjectComesBackOnTheNextSpawn()
    {
        StartAtHome();
        var pool = ObjectPoolingManager.Instance;
        var first = pool.SpawnPooling("CoinFly", Vector3.zero);
        var second = pool.SpawnPooling("CoinFly", Vector3.zero);
        Assert.NotSame(first, second);

        // After despawning, the next spawn reuses that same object, reactivated and moved to the
        // new position; with it taken, another spawn must give a different object.
        pool.DespawnPool(first);
        Assert.False(first.activeSelf);
        var again = pool.SpawnPooling("CoinFly", new Vector3(2, 0, 0));
        Assert.Same(first, again);
        Assert.True(again.activeSelf);
        Assert.Equal(new Vector3(2, 0, 0), again.transform.position);
        Assert.NotSame(again, pool.SpawnPooling("CoinFly", Vector3.zero));
    }

    [Fact]
    public void EventListenersHearTheirEventUntilRemoved()
    {
        int heard = 0;
        Action count = () => heard++;
        // Only HIDE_ITEM reaches the counter: COMPLETE_PHASE is another event and the last call
        // comes after removal, so heard ends at 1.
        EventManager.AddListener(GameEvent.HIDE_ITEM, count);
        EventManager.CallEvent(GameEvent.HIDE_ITEM);
        EventManager.CallEvent(GameEvent.COMPLETE_PHASE);
        EventManager.RemoveListener(GameEvent.HIDE_ITEM, count);
        EventManager.CallEvent(GameEvent.HIDE_ITEM);
        Assert.Equal(1, heard);

        var got = new List<string>();
        Action<int> one = n => got.Add("n" + n);
        Action<string, int> two = (s, n) => got.Add(s + n);
        // The int listener is added twice yet n7 is recorded once, and one removal leaves n8
        // unheard, so a duplicate add registers once; the one- and two-argument buses share the
        // event id without hearing each other's calls.
        EventManager1<int>.AddListener(GameEvent.RESET_DISEASE, one);
        EventManager1<int>.AddListener(GameEvent.RESET_DISEASE, one);
        EventManager2<string, int>.AddListener(GameEvent.RESET_DISEASE, two);
        EventManager1<int>.CallEvent(GameEvent.RESET_DISEASE, 7);
        EventManager2<string, int>.CallEvent(GameEvent.RESET_DISEASE, "x", 3);
        EventManager1<int>.RemoveListener(GameEvent.RESET_DISEASE, one);
        EventManager2<string, int>.RemoveListener(GameEvent.RESET_DISEASE, two);
        EventManager1<int>.CallEvent(GameEvent.RESET_DISEASE, 8);
        EventManager2<string, int>.CallEvent(GameEvent.RESET_DISEASE, "y", 4);
        Assert.Equal(new[] { "n7", "x3" }, got);
    }
}
