/*
 * Runs the example's multiplayer commands in their own process and checks the printed log. It
 * covers hosting and spawning the level, a second start while a session runs, the camera chosen by
 * map name, and lobbies where the player count decides whether the countdown and race scene come.
 */
using System.Text.RegularExpressions;
using Xunit;
using static Example;

public class MultiplayerTests
{
    private const string CameraAtPlayer = "Camera(Clone): at (0.00, 5.00, -10.00), Camera on, AudioListener on";

    [Fact]
    public void StartMultiplayerHostsAndSpawnsTheLevel()
    {
        Shows(Run("startmp", "level"), "[Netcode] Host started.", "[Netcode] Spawned MultiplayerLevel(Clone)", "Multiplayer Level Loaded Successfully.");
    }

    [Fact]
    public void StartMultiplayerKeepsARunningSessionAndReportsAMissingLevel()
    {
        string running = Run("startmp", "level", "running");
        Shows(running, "Multiplayer session already running.");
        // Exactly one host start may appear, so the second start found the session running and did
        // not host again.
        Assert.Single(Regex.Matches(running, "Host started"));
        Shows(Run("startmp", "none"), "Error: Failed to Load Multiplayer Level.");
    }

    [Fact]
    public void ThePlayerGetsTheCameraOfTheStoredMap()
    {
        Shows(Run("camera", "Desert"), "  Desert" + CameraAtPlayer);
    }

    [Fact]
    public void AnUnknownMapFallsBackToTheCityCamera()
    {
        Shows(Run("camera", "Moon"), "Error: Invalid map name! Loading default City Camera.", "  City" + CameraAtPlayer);
    }

    [Fact]
    public void AFullLobbyCountsDownAndTakesEveryPlayerToTheRace()
    {
        Shows(Run("lobby", "2", "1"), "\"Players Ready 1/2\"", "\"Game starting in 3s\"",
            "HostNetworkManager scene: MultiplayerRaceScene", "Player2NetworkManager scene: MultiplayerRaceScene");
    }

    [Fact]
    public void MatchmakingJoinsTheHostedGameThroughItsJoinCode()
    {
        string shown = Run("lobby", "3", "1");
        // The join code is read from the log, because the relay stub draws it at random each run.
        string joinCode = Regex.Match(shown, @"\[Relay\] Join code: (\w+)").Groups[1].Value;
        Shows(shown, "Match Found! MatchID: " + joinCode, "Player2NetworkManager: client True, id 1", "\"Players Ready 2/3\"");
        // With 2 of 3 players ready the lobby is not full, so no countdown may be shown.
        Assert.DoesNotContain("Game starting", shown);
    }

    [Fact]
    public void MatchmakingWithNoHostedGameFails()
    {
        Shows(Run("join"), "Signed in anonymously.", "Error: ❌ Matchmaker ticket failed.", "PlayerNetworkManager: client False");
    }
}
