/*
 * Plays whole runs through World.Do and checks the shown text, reaching the game page and
 * submarine by reflection and dynamic calls. Run starts a run and Calm clears its random spawns.
 * Spawn then places a named pattern on or ahead of the submarine so contacts happen when a test
 * wants them, and Die uses this to take the last heart. Distance reads the distance label so tests
 * can compare progress.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// A run, coins, hits and death, continue, game over and pause, through
/// the Player's commands. Contacts are made certain by placing the game's own patterns on the
/// submarine (EntityFactory.CreatePattern) after the random spawns are cancelled.
/// </summary>
public class RunTests {
    /// <summary>
    /// Tests append the y coordinate to this prefix: 144 at the bottom and 624 at the top.
    /// </summary>
    const string Sub = "sprite Sub01.png at (150, ";

    static object Page(World w) {
        return ((dynamic)World.Member(w.Get("Main", "Instance"), "Gamepage")).GetComponent("GamePage");
    }

    static object Submarine(World w) {
        return ((dynamic)World.Member(Page(w), "Submarine")).GetComponent("SubmarineComponent");
    }

    static int Distance(string shown) {
        // Reads the distance label at x 984. int.Parse throws when no such label is shown.
        return int.Parse(Regex.Match(shown, "label \"(\\d+)m\" at \\(984").Groups[1].Value);
    }

    /// <summary>Cancels the game's random spawns and clears what they placed: only the test's patterns meet the submarine.</summary>
    static void Calm(World w) {
        object page = Page(w), sub = World.Member(page, "Submarine");
        // Each invoker drives timed spawns, so cancelling them stops new random patterns.
        foreach (object i in (IEnumerable)World.Member(page, "invokers")) {
            i.GetType().GetMethod("Cancel").Invoke(i, null);
        }
        // The children are copied to a list first, so destroying them does not disturb the
        // enumeration. The submarine is kept.
        foreach (object t in ((IEnumerable)World.Member(World.Member(World.Member(page, "Objects"), "transform"), "children")).Cast<object>().ToList()) {
            if (World.Member(t, "gameObject") != sub) {
                w.Call("Object", "Destroy", World.Member(t, "gameObject"));
            }
        }
    }

    /// <summary>A calm run of the first submarine.</summary>
    static World Run() {
        World w = new World();
        w.Do("wait 1", "tap 190 479", "wait 0.1");
        Calm(w);
        return w;
    }

    /// <summary>Places one of the game's patterns (half its height given) dx ahead of the submarine, level with it.</summary>
    static void Spawn(World w, string pattern, float half, float dx = 0) {
        object page = Page(w);
        object pos = World.Member(World.Member(World.Member(page, "Submarine"), "transform"), "position");
        float x = (float)World.Member(pos, "x") + dx, y = (float)World.Member(pos, "y");
        // The last two arguments bound the pattern vertically at y ± half, for example 25 for a
        // fish or a coin line and 75 for concrete.
        w.Call("EntityFactory", "CreatePattern", World.Member(page, "Objects"), pattern, Activator.CreateInstance(w.Type("Vector2"), x, y), y - half, y + half);
    }

    /// <summary>The last heart goes on a real contact with a fish; the wreck falls and the continue screen opens.</summary>
    static string Die(World w) {
        ((dynamic)Submarine(w)).health = 1;
        // With one heart left the fish ends the run, as long as it lands outside a safe time.
        // Waiting 3.5 s covers the fall to the continue screen.
        Spawn(w, "Enemies/OneFish", 25);
        return w.Do("wait 3.5", "show");
    }

    [Fact]
    public void ARunStartsSinksRisesAndFiresOnePerReload() {
        using World world = new World();
        world.Do("wait 1", "tap 190 479");
        Assert.Contains("label \"Loading...\"", world.Do("show"));
        string start = world.Do("wait 0.5", "show");
        Assert.Contains("Current Submarine is Kiwitiki", start);
        Assert.DoesNotContain("Successfully downloaded", world.All);
        Assert.DoesNotContain("Loading...", start);
        Assert.Equal(3, World.Count(start, "sprite hearth.png"));
        Assert.Contains("btnpause.png", start);
        Assert.Contains("btntorpedo.png", start);
        Calm(world);
        // Left alone for 4 s, the submarine sinks to the bottom (y 144) and covers more than 100
        // m. Holding for 4 s raises it to y 624.
        string sunk = world.Do("wait 4", "show");
        Assert.Contains(Sub + "144)", sunk);
        Assert.True(Distance(sunk) > Distance(start) + 100);
        Assert.Contains(Sub + "624)", world.Do("hold 200 300 4", "show"));
        string fired = world.Do("tap 800 300", "show");
        Assert.Equal(1, World.Count(fired, "CreateBomb Classic"));
        Assert.Contains("sprite bomb.png", fired);
        // A dark overlay on the torpedo button and the countdown of 3 mark the reload, and a shot
        // 1 s later is refused.
        Assert.Contains("sprite sliceblackoverlay.png at (512, 100)", fired);
        Assert.Contains("label \"3\" at (904, 80)", fired);
        Assert.DoesNotContain("CreateBomb", world.Do("wait 1", "tap 800 300"));
    }

    [Fact]
    public void TouchingACoinRemovesItPlaysItsSoundAndCountsIt() {
        using World world = Run();
        Spawn(world, "Coins/CoinLine", 25);
        string shown = world.Do("wait 0.02", "show");
        // The line holds 8 coins. The counter shows 8 minus the coins still drawn, so 5 left gives
        // 3.
        int left = World.Count(shown, "sprite coin.png");
        Assert.InRange(left, 1, 7);
        Assert.Contains("label \"" + (8 - left) + "\" at (944, 648)", shown);
        Assert.Equal("pickup_flower", ((dynamic)world.Get("FSoundManager", "_soundSource")).clip.name);
    }

    [Fact]
    public void HitsCostAHeartThenFlashAndNoHeartsEndsInTheContinueScreen() {
        using World world = Run();
        // A fish 300 ahead is torpedoed before it arrives, so no heart is lost.
        Spawn(world, "Enemies/OneFish", 25, 300);
        string shot = world.Do("tap 800 300", "wait 0.5", "show");
        Assert.DoesNotContain("fish.png", shot);
        Assert.DoesNotContain("bomb.png", shot);
        Assert.Equal(3, World.Count(shot, "sprite hearth.png"));

        Spawn(world, "Enemies/OneFish", 25);
        // A fish on the submarine costs a heart and shakes the camera away from x 0.
        Assert.Equal(2, World.Count(world.Do("wait 0.1", "show"), "sprite hearth.png"));
        dynamic camera = World.Member(World.Member(world.Get("Futile", "instance"), "CameraHolder"), "transform");
        Assert.NotEqual(0f, (float)camera.position.x);
        float[] alphas = new float[4];
        // Sampled every 0.05 s, the sprite's alpha switches between 0.1 and 1 during the safe
        // time.
        for (int i = 0; i < alphas.Length; i++) {
            world.Do("wait 0.05");
            alphas[i] = ((dynamic)World.Member(Page(world), "submarinesprite")).alpha;
        }
        Assert.Contains(0.1f, alphas);
        Assert.Contains(1f, alphas);
        Spawn(world, "Concrete/ConcreteBlocksCenter", 75);
        // Concrete inside the safe time costs nothing. Over 3 s after the fish, the same concrete
        // costs a heart.
        Assert.Equal(2, World.Count(world.Do("wait 0.5", "show"), "sprite hearth.png"));
        world.Do("wait 2.6");
        Spawn(world, "Concrete/ConcreteBlocksCenter", 75);
        Assert.Equal(1, World.Count(world.Do("wait 0.1", "show"), "sprite hearth.png"));

        world.Do("wait 3");
        Spawn(world, "Enemies/OneFish", 25);
        world.Do("wait 0.1");
        // After another 3 s a fish takes the last heart and the wreck smokes.
        Assert.NotNull(World.Member(Submarine(world), "smoke"));
        string end = world.Do("wait 3.5", "show");
        int d = Distance(end);
        Assert.Equal(0, World.Count(end, "sprite hearth.png"));
        // The wreck lies at the bottom, and the distance shows twice at x 512 because this first
        // run is also the best.
        Assert.Contains(Sub + "144)", end);
        Assert.Contains("label \"BEST\"", end);
        Assert.Equal(2, World.Count(end, "label \"" + d + "m\" at (512, "));
        Assert.Contains("label \"GET 1 FREE LIFE AND CONTINUE\"", end);
    }

    [Fact]
    public void ContinueWithAPurchaseOrAnAdvertOrAbandon() {
        using World world = Run();
        Die(world);
        // The tap at (662, 384) buys lives. Because the purchase is unrecorded, it fails and
        // offers Ok and Cancel.
        string failed = world.Do("tap 662 384", "wait 0.5", "show");
        Assert.Contains("label \"Purchase Failed, Try again?\"", failed);
        Assert.Contains("label \"Ok\" at (387, 284)", failed);
        Assert.Contains("label \"Cancel\" at (662, 284)", failed);
        world.Call("Unibiller", "RecordPurchase", "com.example.subrunner.fivelives");
        // With the purchase now recorded, Ok retries, and the run goes on with 5 hearts and
        // interstitial ads turned off.
        string bought = world.Do("tap 387 284", "wait 1.5", "show");
        Assert.Contains("Purchase OK: com.example.subrunner.fivelives", bought);
        Assert.Equal(5, ((dynamic)Submarine(world)).health);
        Assert.False((bool)world.Get("Data", "interstitialads"));
        Assert.DoesNotContain("ABANDON", bought);
        Assert.DoesNotContain("Exception", world.All);

        world.Do("wait 3");
        Die(world);
        // The tap at (362, 384) shows an advert, after which the run goes on with one heart and
        // the distance grows again.
        string advert = world.Do("tap 362 384", "wait 1.5", "show");
        Assert.Contains("[Vungle] displayAdvert", advert);
        Assert.Equal(1, World.Count(advert, "sprite hearth.png"));
        Assert.True(Distance(world.Do("wait 0.5", "show")) > Distance(advert));

        world.Do("wait 2");
        Die(world);
        // The tap at (512, 214) abandons the run, which ends in GameOver.
        Assert.Contains("GameOver", world.Do("tap 512 214", "wait 0.5"));
    }

    [Fact]
    public void GameOverKeepsTheBestSubmitsItAndOffersRetryAndMainMenu() {
        using World world = Run();
        Spawn(world, "Coins/CoinLine", 25);
        world.Do("wait 2");
        int best = Distance(Die(world));
        string over = world.Do("tap 512 214", "wait 1", "show");
        // Abandoning submits the distance, shows it as both this run (y 574) and the best (y 484),
        // and keeps it as bd.
        Assert.Contains("[GameCenter] SubmitScore " + best + " leaderboard-distance", over);
        Assert.Contains("label \"" + best + "m\" at (512, 574)", over);
        Assert.Contains("label \"" + best + "m\" at (512, 484)", over);
        Assert.Equal(best, (int)((dynamic)World.Member(world.Get("Main", "Instance"), "Profile")).Dictionary["bd"]);
        Assert.Contains("ShowLeaderboard leaderboard-distance: 1. Player " + best, world.Do("tap 242 384"));

        // Retrying at (662, 204) starts fresh: 3 hearts, under 30 m and 0 coins.
        string retry = world.Do("tap 662 204", "wait 0.5", "show");
        Assert.Contains("Current Submarine is Kiwitiki", retry);
        Assert.Equal(3, World.Count(retry, "sprite hearth.png"));
        Assert.True(Distance(retry) < 30);
        Assert.Contains("label \"0\" at (944, 648)", retry);
        Die(world);
        // After the shorter retry, the menu at (362, 204) still shows the first best at (997,
        // 212).
        string menu = world.Do("tap 512 214", "wait 1", "tap 362 204", "wait 0.5", "show");
        Assert.Contains("label \"SELECT YOUR SUBMARINE\"", menu);
        Assert.Contains("label \"" + best + "m\" at (997, 212)", menu);
    }

    [Fact]
    public void PauseStopsTheRunUntilResumeAndItsMainMenuLeaves() {
        using World world = Run();
        string paused = world.Do("tap 60 708", "wait 0.5", "show");
        Assert.Contains("label \"Pause\"", paused);
        Assert.Contains("label \"Resume\" at (387, 284)", paused);
        Assert.Contains("label \"Main Menu\" at (662, 284)", paused);
        // The tap at (60, 708) pauses, and the distance does not change over 1 s.
        Assert.Equal(Distance(paused), Distance(world.Do("wait 1", "show")));
        string resumed = world.Do("tap 387 284", "wait 1", "show");
        Assert.DoesNotContain("label \"Pause\"", resumed);
        // Resume lets the distance grow again, by more than 20 m in one second.
        Assert.True(Distance(resumed) > Distance(paused) + 20);
        Assert.Contains("label \"SELECT YOUR SUBMARINE\"", world.Do("tap 60 708", "wait 0.5", "tap 662 284", "wait 0.5", "show"));
        // Leaving through Main Menu removes the page from the touch manager's multi-touch targets.
        Assert.DoesNotContain(Page(world), ((IEnumerable)World.Member(world.Get("Futile", "touchManager"), "_multiTargets")).Cast<object>());
    }
}
