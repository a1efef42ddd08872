using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void StartLoadsDataSavesTheFirstProfileAndOpensHome()
    {
        Run("wait 4");
        Assert.Contains("scenes: HomeOnline", Screen);
        Assert.Contains("txtLevel = Level 1", Screen);
        var player = ES3.Load<PlayerSaveData>("PlayerSaveData", null);
        Assert.Equal(1, player.m_sessionPlay);
        Assert.NotEmpty(player.idChosen_avatar);
        Assert.Equal(6, DataSaveManager.dailyRewardSaveData.ListToday_QuestTreasure.Count - 1);
    }
}
