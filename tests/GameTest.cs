// The tests' common start: a fresh engine and save folder per test, the scenes built by the host's own builders,
// and the typed commands run as `dotnet run --project host` runs them, with the frame loop unpaced.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    protected readonly StringWriter Output = new StringWriter();
    /// <summary>
    /// Each test gets its own save folder, so saved data never carries into another test.
    /// </summary>
    protected readonly string DataDir = Path.Combine(Path.GetTempPath(), "holegame-tests", Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        GameHost.Setup(DataDir);
    }

    // Runs typed commands, one a line, and returns what they printed.
    protected string Run(params string[] lines)
    {
        // Output keeps everything printed so far, so only the text written after this offset is
        // returned.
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

    // Clears the items away but one just inside the magnet's radius and one far ahead on +z, uses the magnet, and
    // checks that it pulls the first and leaves the second where it lies.
    protected void MagnetPullsTheNearItemAndLeavesTheFarOne(Vector3 hole, Type itemType, string useMagnet)
    {
        var items = GameHost.Active(itemType).Select(i => i.transform).ToList();
        // Parking the items at z = -500 puts them far outside the magnet's reach. Only the two
        // placed below count, so the level needs at least two items of the type.
        foreach (var item in items) item.position = new Vector3(0, 0.5f, -500);
        items[0].position = hole + new Vector3(2.4f, 0.5f, 0);
        items[1].position = hole + new Vector3(0, 0.5f, 10);
        Run(useMagnet, "wait 0.5");
        // The item starts at 2.4 on x, so this holds only if the magnet moved it at least 0.1
        // toward the hole.
        Assert.True(items[0].position.x < hole.x + 2.3f);
        Assert.Equal((hole.x, hole.z + 10), (items[1].position.x, items[1].position.z));
    }

    public void Dispose()
    {
        // Only an IOException is swallowed. Any other failure to delete still fails the test.
        try { Directory.Delete(DataDir, true); } catch (IOException) { }
    }
}
