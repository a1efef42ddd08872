// The tests' common start: a fresh engine and save folder per test, the scenes built by the host's own builders,
// and the typed commands run as `dotnet run --project host` runs them, with the frame loop unpaced.
using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    protected readonly StringWriter Output = new StringWriter();
    protected readonly string DataDir = Path.Combine(Path.GetTempPath(), "holegame-tests", Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        GameHost.Setup(DataDir);
    }

    // Runs typed commands, one a line, and returns what they printed.
    protected string Run(params string[] lines)
    {
        var before = Output.ToString().Length;
        foreach (var line in lines) GameHost.Execute(line, Output, false);
        return Output.ToString().Substring(before);
    }

    protected static string Screen => GameHost.Show();

    // Boots past the loading screen to the home screen, as a returning player (a first run opens level 1 by itself).
    protected void StartAtHome()
    {
        DataSaveManager.playerSaveData.isDiffFirstSession = true;
        Run("wait 5");
    }

    public void Dispose()
    {
        try { Directory.Delete(DataDir, true); } catch (IOException) { }
    }
}
