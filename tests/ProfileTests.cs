/*
 * Runs the example's profile screen with a players file and a login token. It checks the server's
 * record and picture, a rejected token, tab switching and reopening, renaming with its local and
 * server saves, and logout.
 */
using Xunit;
using static Example;

public class ProfileTests
{
    private const string Players = "data/players.json";

    [Fact]
    public void ProfileShowsTheServersRecordAndPicture()
    {
        Shows(Run("profile", Players, "alice-token"), "Username: \"Alice\"", "UserId: \"RC-1001\"", "LowerXP: \"100\"",
            "UpperXP: \"200\"", "XPBar: fill 0.5,", "Picture: picture 4x3");
    }

    [Fact]
    public void AWrongTokenGetsNoRecord()
    {
        string shown = Run("profile", Players, "nobody");
        // An unknown token is answered with 401, and the shown error carries the failed request's
        // status line.
        Shows(shown, "Error: Player data not loaded: HTTP/1.1 401 Unauthorized");
        Assert.DoesNotContain("PlayerProfile", shown);
    }

    [Fact]
    public void TabsSwitchAndTheProfileTabShowsWhenTheScreenReopens()
    {
        // steps[1] to steps[5] follow inbox, profile, inbox, exit and reopen; steps[3] is left
        // unchecked.
        var steps = Steps("profile", Players, "alice-token", "inbox", "profile", "inbox", "exit", "reopen");
        Shows(steps[1], "ProfileTab (hidden)", "InboxTab: ");
        Shows(steps[2], "  ProfileTab: ", "InboxTab (hidden)");
        Shows(steps[4], "PlayerProfile (hidden)");
        Shows(steps[5], "  ProfileTab: ", "InboxTab (hidden)");
    }

    [Fact]
    public void RenameSavesLocallyAndOnTheServer()
    {
        Shows(Steps("profile", Players, "bob-token", "rename:Robert")[1], "UsernameInput: input \"Bob\"", "Player data loaded: Robert",
            "Username: \"Robert\"", "SaveButton: enabled", "GearLoadingScreen (hidden)", "UserName=Robert");
    }

    [Fact]
    public void AnEmptyNameIsRefusedAndAFailedSaveFreesTheScreen()
    {
        var steps = Steps("profile", Players, "alice-token", "rename:", "offline", "rename:Al");
        Shows(steps[1], "Error: Username is empty!", "SaveButton: enabled");
        Shows(steps[3], "SaveButton: enabled", "GearLoadingScreen (hidden)");
        // Neither the empty name nor the rename while offline may reach the API call.
        Assert.DoesNotContain("API Called", steps[1] + steps[3]);
    }

    [Fact]
    public void LogoutClearsTheLoginKeysHidesTheProfileAndLoadsSceneZero()
    {
        var steps = Steps("profile", Players, "alice-token", "rename:Al", "logout");
        Shows(steps[1], "UserName=Al");
        // After logout the printed PlayerPrefs section is empty, and the scene is build index 0,
        // which the scene stub records as its number.
        Shows(steps[2], "PlayerProfile (hidden)", "PlayerPrefs: \n", "Profile: PlayerProfile(Clone)", "Scene: 0\n");
    }
}
