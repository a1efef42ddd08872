/*
 * Checks the first launch, from the loading progress to the home scene and the first saved
 * profile, and that tapping a coroutine method through the harness starts it.
 */
using System;
using System.Linq;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void StartLoadsDataSavesTheFirstProfileAndOpensHome()
    {
        Run("wait 2.5");
        // At 2.5 seconds the progress shows a two-digit value from 10 to 99.
        Assert.Matches(@"sliderProgress = [1-9]\d/100", Screen);

        Run("wait 1.5");
        Assert.Contains("scenes: HomeOnline", Screen);
        Assert.Contains("txtLevel = Level 1", Screen);
        Assert.Equal("BGM_Home", GameHost.Find<SoundManager>(0).musicSource.clip.name);
        var player = ES3.Load<PlayerSaveData>("PlayerSaveData", null);
        Assert.Equal(1, player.m_sessionPlay);
        Assert.Equal(("Avatar_1", "Frame_1", "Skin_1"), (player.idChosen_avatar, player.idChosen_frame, player.idChosen_skinhole));
        Assert.Single(player.listIdThemeClaim);
        var daily = ES3.Load<DailyRewardSaveData>("DailyRewardSaveData", null);
        // The daily data is stamped with today's date as yyyy-MM-dd and holds seven treasure
        // quests.
        Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd"), daily.Today_DateClaim);
        Assert.Equal(7, daily.ListToday_QuestTreasure.Count);
    }

    [Fact]
    public void TappingACoroutineMethodStartsIt()
    {
        StartAtHome();
        Run("tap CanvasLoading.OpenLoadingHome");
        Assert.True(((UnityEngine.GameObject)Wire.Get(GameHost.Find<CanvasLoading>(), "GO_PopupLoadingHome")).activeSelf);
    }
}
