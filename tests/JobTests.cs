using Xunit;

/// <summary>One short test a job of the game (shared/jobs.md), through the Player's commands.</summary>
public class JobTests {
    [Fact]
    public void StartShowsTheMenuWithEverySubmarine() {
        using World world = new World();
        string shown = world.Do("wait 1", "show");
        Assert.Contains("label \"SELECT YOUR SUBMARINE\"", shown);
        foreach (string name in new[] { "Kiwitiki", "Nautilus", "Barracuda", "Kraken", "Ultimate" }) {
            Assert.Contains("label \"" + name + "\"", shown);
        }
        Assert.Contains("label \"1.75\"", shown);
        Assert.Contains("label \"Seeking\"", shown);
        Assert.Equal(4, System.Text.RegularExpressions.Regex.Matches(shown, "lockicon.png").Count);
        Assert.Contains("label \"UNLOCK ALL\"", shown);
        Assert.Contains("label \"OPTIONS\"", shown);
        Assert.Contains("btnleaderboard.png", shown);
    }
}
