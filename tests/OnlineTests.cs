/*
 * Plays online matches against a second, scripted connection driven by peer commands. The tests
 * cover the lobby connection and room checks, a full two-player match, the score comparison behind
 * the result, the magnet booster and the retry handshake. Lobby opens the online lobby from home.
 * Match goes further: it creates Room1 and has the peer connect and join, so the match scene is
 * running. Scores are read back by parsing the rendered text, so the tests depend on the exact
 * label formats.
 */
using System.Linq;
using System.Text.RegularExpressions;
using FishNet;
using UnityEngine;
using Xunit;

public class OnlineTests : GameTest
{
    /// <summary>
    /// Reads the number after "Your score:" in the screen dump; if the label is missing the group
    /// is empty and int.Parse throws.
    /// </summary>
    static int YourScore => int.Parse(Regex.Match(Screen, @"txtYourScore = Your score: (\d+)").Groups[1].Value);
    static Room Room1 => RoomManager.Instance.GetRoomById("Room1");

    void Lobby()
    {
        StartAtHome();
        Run("click HomeOnMn.playBtn", "wait 1");
    }

    void Match()
    {
        Lobby();
        // The peer can join only after this side creates Room1, and the three-second wait lets the
        // match scene load before the test acts on it.
        Run("type HomeOnMn.roomInputField Room1", "click HomeOnMn.createRoomBtn", "peer connect", "peer join Room1", "wait 3");
    }

    [Fact]
    public void TwoPlayersInARoomPlayAMatchToItsResultAndLeave()
    {
        Lobby();
        Assert.Contains("Lobby/notify = Connected to Server!", Screen);
        Run("type HomeOnMn.roomInputField Room1", "click HomeOnMn.createRoomBtn");
        Assert.Contains("Lobby/notify = Room created successfully! Waiting for other players...", Screen);

        Run("peer connect", "peer join Room1", "wait 3");
        Assert.Contains("scenes: HomeOnline, GamePlay_Online", Screen);
        Assert.DoesNotContain("Canvas/HomeContent", Screen);
        Assert.Contains("ItemTarget (2)/txtAmount = x4", Screen);
        Assert.Matches("UIRender/txtTime = 00:2[5-9]", Screen);

        int before = YourScore;
        // Moving the hole right for half a second and then stopping should swallow something, so
        // the score must rise above the value read before.
        Run("move 1 0", "wait 0.5", "move 0 0", "wait 0.5");
        Assert.True(YourScore > before);

        // Thirty more seconds run the round clock, first shown between 00:25 and 00:29, down to
        // 00:00, when the result popup appears.
        Run("wait 30");
        Assert.Contains("UIRender/txtTime = 00:00", Screen);
        Assert.Contains("GO_ResultPopup/txtResult = You Win!", Screen);

        // The peer leaves before this side presses leave; afterwards only the HomeOnline scene
        // remains, and the room name field is listed as the input.
        Run("peer leave", "click UIRender.btnLeave", "wait 1");
        Assert.Contains("scenes: HomeOnline" + System.Environment.NewLine, Screen);
        Assert.Contains("input: Canvas/Lobby/roomPanel/roomInputField", Screen);
    }

    [Fact]
    public void TheLobbyConnectsToTheTypedAddressAndPort()
    {
        StartAtHome();
        Run("type HomeOnMn.ipAddressInputField localhost", "type HomeOnMn.portInputField 7778", "click HomeOnMn.playBtn", "wait 1");
        Assert.Contains("Lobby/notify = Disconnected from Server!", Screen);
        Run("type HomeOnMn.portInputField 7777", "click HomeOnMn.playBtn", "wait 1");
        Assert.Contains("Lobby/notify = Connected to Server!", Screen);
    }

    /// <summary>
    /// A 16-letter name breaks the 15-character limit, Taken is created by the peer first so
    /// creating it again fails, and Nowhere never exists; in every case the Taken room still holds
    /// only the peer.
    /// </summary>
    [Theory]
    [InlineData("", "createRoomBtn", "Room name cannot be empty!")]
    [InlineData("ABCDEFGHIJKLMNOP", "joinRoomBtn", "Room name must be 15 characters or fewer!")]
    [InlineData("Taken", "createRoomBtn", "Room already exists!")]
    [InlineData("Nowhere", "joinRoomBtn", "Room not exists!")]
    public void TheLobbyRefusesBadNamesTakenRoomsAndUnknownRooms(string name, string button, string message)
    {
        Lobby();
        Run("peer connect", "peer create Taken", "type HomeOnMn.roomInputField " + name, "click HomeOnMn." + button, "wait 0.5");
        Assert.Contains("Lobby/notify = " + message, Screen);
        Assert.Contains("input: Canvas/Lobby/roomPanel/roomInputField", Screen);
        Assert.Equal(new[] { GameHost.Peer }, RoomManager.Instance.GetRoomById("Taken").Players);
    }

    [Theory]
    [InlineData(-1, "You Win!")]
    [InlineData(0, "Draw")]
    [InlineData(1, "You Lose")]
    public void TheResultComparesBothPlayersScores(int peerAhead, string result)
    {
        Match();
        var mine = Room1.holeObjects[InstanceFinder.ClientManager.Connection];
        // Moving the first item half a unit above this side's hole scores for it; the peer's score
        // is then set to that score plus peerAhead, so -1 wins, 0 draws and 1 loses.
        GameHost.Active(typeof(ItemControllerOn)).First().transform.position = mine.transform.position + Vector3.up * 0.5f;
        Run("wait 0.5");
        int peerScore = YourScore + peerAhead;
        var peer = Room1.holeObjects[GameHost.Peer];
        GameControllerOn.Instance.UpdatePlayerScore(peer.Owner, peerScore);
        Run("wait 0.5");
        Assert.Contains($"txtEnemyScore = Enemy score: {peerScore}", Screen);

        Run("wait 30");
        Assert.Contains("txtResult = " + result, Screen);
    }

    [Fact]
    public void TheMagnetPullsOnlyTheItemsWithinItsRadius()
    {
        Match();
        // The magnet centre is this side's hole in Room1, and the shared helper checks the pull on
        // online items.
        MagnetPullsTheNearItemAndLeavesTheFarOne(Room1.holeObjects[InstanceFinder.ClientManager.Connection].transform.position, typeof(ItemControllerOn), "tap BoosterInGameCTL.Booster_Magnet");
    }

    [Fact]
    public void ARetryRestartsTheMatchOnlyOnceBothPlayersAsk()
    {
        Match();
        // Waiting 31 seconds ends the round; two retries from the peer alone must not restart it,
        // and the restart follows only this side's own click, with the clock back at 29 or 30
        // seconds.
        Run("wait 31", "peer retry", "peer retry", "wait 1");
        Assert.Contains("GO_ResultPopup/txtResult", Screen);
        Assert.Contains("UIRender/txtTime = 00:00", Screen);

        Run("click UIRender.btnRetry", "wait 0.5");
        Assert.Contains("txtNotification = Start!", Screen);
        Assert.DoesNotContain("txtResult", Screen);
        Assert.Matches("UIRender/txtTime = 00:(29|30)", Screen);
    }
}
