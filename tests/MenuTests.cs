/*
 * Runs the example with menu commands and checks its printed screens: the single canvas each shop
 * tab shows, the scene the multiplayer button loads, and the garage's stat bars and texts with and
 * without an owned car.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static Example;

public class MenuTests
{
    [Fact]
    public void EachShopTabShowsExactlyItsCanvas()
    {
        var steps = Steps("shop", "coin", "gem", "fuel");
        // Steps(...)[0] is the screen as it opened, so Skip(1) pairs each later step with the tab
        // just clicked. That step must name exactly one canvas, and it must be that tab's.
        foreach (var (step, tab) in steps.Skip(1).Zip(new[] { "coin", "gem", "fuel" }))
            Assert.Equal(new[] { tab }, Regex.Matches(step, @"(\w+)ShopCanvas: ").Select(m => m.Groups[1].Value));
    }

    [Fact]
    public void StartMPSceneLoadsMultiplayer()
    {
        Shows(Run("tomp"), "Scene: Multiplayer");
    }

    [Fact]
    public void GarageShowsTheFirstOwnedCarsStats()
    {
        Shows(Run("garage", "data/players.json", "alice-token").Split("Garage:")[1],
            "G_CarImage: fill 1, RGBA(1.000, 1.000, 1.000, 1.000), sprite Car2Icon", "G_topSpeed: fill 0.889", "G_acceleration: fill 0.8,",
            "G_handeling: fill 0.7,", "G_durability: fill 0.778", "t_Speed: \"180\"", "t_Acceleration: \"58\"", "t_Durability: \"70\"", "t_Handeling: \"35\"");
    }

    [Fact]
    public void GarageWithNoOwnedCarShowsDashesAndABlackIcon()
    {
        string shown = Run("garage", "data/players.json", "bob-token").Split("Garage:")[1];
        Shows(shown, "G_CarImage: fill 1, RGBA(0.000, 0.000, 0.000, 1.000)");
        Assert.Equal(4, Regex.Matches(shown, "\"--\"").Count);
        Assert.Equal(4, Regex.Matches(shown, "fill 0,").Count);
    }
}
