/*
 * Checks the rules of runs, submarine locks and message boxes inside a booted game. Each test
 * builds a World, drives input through World.Do and reads back either the "show" text or private
 * fields. Set and Call reach private members by reflection. Run empties the chosen pattern bags
 * before it starts a run, and Sub and Thing supply the submarine component and the tagged objects
 * that its OnCollision receives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xunit;

/// <summary>The game's rules for runs, locks and message boxes, driven in a booted game (reflection steers its state).</summary>
public class GameRuleTests {
    const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    const string Iap = "com.example.subrunner.";

    static void Set(object o, string name, object value) {
        o.GetType().GetField(name, All).SetValue(o, value);
    }

    /// <summary>
    /// Picks the first non-generic method whose parameter types exactly equal the runtime types of
    /// args. A null argument therefore throws in GetType, and an argument of a derived type does
    /// not match. If no method matches, First throws.
    /// </summary>
    static object Call(object o, string name, params object[] args) {
        return o.GetType().GetMethods(All).First(m => m.Name == name && !m.IsGenericMethod
            && m.GetParameters().Select(p => p.ParameterType).SequenceEqual(args.Select(a => a.GetType()))).Invoke(o, args);
    }

    static object MainOf(World world) {
        return world.Get("Main", "Instance");
    }

    /// <summary>Starts a Kiwitiki run (3 hearts, 3 s reload) whose given pattern bags hold only a missing pattern.</summary>
    static object Run(World world, params string[] bags) {
        world.Do("wait 1");
        object gp = Call(World.Member(MainOf(world), "Gamepage"), "GetComponent", "GamePage");
        // With no names given, both bags are changed. Each items list is cleared and refilled in
        // place, so every draw the game makes yields the one name that has no pattern behind it.
        foreach (string bag in bags.Length > 0 ? bags : new[] { "patterns", "enemy_patterns" }) {
            List<string> items = (List<string>)World.Member(World.Member(gp, bag), "items");
            items.Clear();
            items.Add("Missing/Pattern");
        }
        // The bags change before the tap that picks the first submarine, so the run's first spawn
        // already draws from them.
        world.Do("tap 190 479", "wait 0.2");
        return gp;
    }

    static object Sub(object gp) {
        return Call(World.Member(gp, "submarine"), "GetComponent", "SubmarineComponent");
    }

    static object Thing(World world, string tag) {
        object go = Activator.CreateInstance(world.Type("GameObject"), tag);
        go.GetType().GetProperty("tag").SetValue(go, tag);
        return go;
    }

    [Fact]
    public void AMissingPatternIsLoggedAndTheRunGoesOn() {
        using World world = new World();
        Run(world, "patterns");
        string log = world.Do("wait 7", "show");
        // Two or more errors in seven seconds show that spawning is tried again after a failure.
        // The 2xx m label shows that the run kept moving.
        Assert.True(World.Count(world.All, "Error trying to spawn pattern: Missing/Pattern") >= 2, log);
        Assert.Contains("(Clone) bounds", log);
        Assert.Matches(@"label ""2\d\dm"" at \(984, 688\)", log);
    }

    [Fact]
    public void HundredCoinsBecomeOneHeartUpToTheMost() {
        using World world = new World();
        object gp = Run(world);
        object sub = Sub(gp), coin = Thing(world, "Coin");
        Set(sub, "health", 1);
        Set(gp, "coins", 98);
        Call(sub, "OnCollision", coin);
        Assert.Contains("label \"99\" at (944, 648)", world.Do("show"));
        // The 100th coin wraps the count from 99 to 0 and lifts health from 1 to 2, drawn as two
        // full hearts and one empty heart.
        Call(sub, "OnCollision", coin);
        string shown = world.Do("show");
        Assert.Contains("label \"0\" at (944, 648)", shown);
        Assert.Equal(2, World.Count(shown, "sprite hearth.png"));
        Assert.Equal(1, World.Count(shown, "sprite hearth-empty.png"));
        Set(sub, "health", 3);
        Set(gp, "coins", 99);
        // At full health the 100th coin is still spent: coins go from 99 to 0 while health stays
        // at 3.
        Call(sub, "OnCollision", coin);
        Assert.Equal(3, World.Member(sub, "health"));
        Assert.Equal(0, World.Member(gp, "coins"));
    }

    [Fact]
    public void ACoinHeartNeverCostsHearts() {
        using World world = new World();
        object gp = Run(world);
        object sub = Sub(gp);
        Set(sub, "health", 5);
        Set(gp, "coins", 99);
        Call(sub, "OnCollision", Thing(world, "Coin"));
        // Health 5 is above the 3 hearts of a fresh run, and the coin heart must not clamp it
        // down.
        Assert.Equal(5, World.Member(sub, "health"));
    }

    [Fact]
    public void AHitCostsAHeartThenThreeSafeSecondsAndNoHeartsIsDeath() {
        using World world = new World();
        object gp = Run(world);
        object sub = Sub(gp), block = Thing(world, "Block");
        Call(sub, "OnCollision", block);
        // The second hit falls inside the safe time, so only one heart is lost (3 to 2).
        Call(sub, "OnCollision", block);
        string shown = world.Do("wait 2.8", "show");
        Assert.Equal(2, World.Count(shown, "sprite hearth.png"));
        Call(sub, "OnCollision", block);
        Assert.Equal(2, World.Member(sub, "health"));
        world.Do("wait 0.3");
        // At 3.1 s a hit counts again, so the ignored hit at 2.8 s did not restart the safe time.
        Call(sub, "OnCollision", block);
        Assert.Equal(1, World.Member(sub, "health"));
        world.Do("wait 3.1");
        Call(sub, "OnCollision", block);
        // The first hit takes the last heart. The second falls inside the new safe time, and
        // health stays at 0.
        Call(sub, "OnCollision", block);
        Assert.Equal(0, World.Member(sub, "health"));
        Assert.True((bool)World.Member(gp, "dead"));
        shown = world.Do("wait 3.5", "show");
        Assert.Equal(3, World.Count(shown, "sprite hearth-empty.png"));
        Assert.Contains("label \"GET 1 FREE LIFE AND CONTINUE\"", shown);
    }

    [Fact]
    public void ATorpedoStartsTheReloadAndNothingFiresUntilItEnds() {
        using World world = new World();
        Run(world);
        string shown = world.Do("tap 800 300", "show");
        Assert.Equal(1, World.Count(shown, "CreateBomb Classic"));
        Assert.Contains("label \"3\" at (904, 80)", shown);
        // Taps at once and at 2.7 s fire nothing. At 3.0 s the countdown label is empty and the
        // next tap fires.
        Assert.DoesNotContain("CreateBomb", world.Do("tap 800 300", "wait 2.7", "tap 800 300"));
        Assert.Contains("label \"\" at (904, 80)", world.Do("wait 0.3", "show"));
        Assert.Equal(1, World.Count(world.Do("tap 800 300"), "CreateBomb Classic"));
    }

    [Fact]
    public void AHeldPressFiresOneTorpedo() {
        using World world = new World();
        Run(world);
        // A 4 s hold outlasts the 3 s reload yet fires only once, so firing goes by press, not by
        // how long the press is held.
        Assert.Equal(1, World.Count(world.Do("hold 800 300 4"), "CreateBomb"));
    }

    [Fact]
    public void ThePaceRisesWithDistanceUpToThreeTimes() {
        using World world = new World();
        object gp = Run(world);
        Assert.InRange((float)World.Member(gp, "MovingSpeedFactor"), 1f, 1.01f);
        Set(gp, "distance", 1000f);
        // The wait lets the game recompute the factor from the distance that was set.
        world.Do("wait 0.1");
        Assert.InRange((float)World.Member(gp, "MovingSpeedFactor"), 2f, 2.01f);
        // Current speed is 300 × factor: 1000 m gives factor 2 and a speed of 600.
        Assert.InRange((float)World.Member(gp, "CurrentSpeed"), 600f, 603f);
        Set(gp, "distance", 5000f);
        string shown = world.Do("wait 1", "show");
        // At 5000 m the factor is capped at 3, the close layer runs at 300 × 3 = 900, and one
        // second adds 30 m.
        Assert.Equal(3f, World.Member(gp, "MovingSpeedFactor"));
        Assert.Equal(900, World.Member(World.Member(gp, "closelayer"), "Speed"));
        Assert.Contains("label \"5030m\"", shown);
    }

    [Fact]
    public void OnlyABetterDistanceReplacesTheBest() {
        using World world = new World();
        object gp = Run(world);
        Set(gp, "distance", 500.5f);
        Call(gp, "GameOver");
        // A distance of 500.5 m is stored as the whole number 500 in the profile's best, bd.
        Assert.Equal(500, world.Profile["bd"]);
        world.Do("wait 0.6", "tap 662 204", "wait 0.2");
        Set(gp, "distance", 200f);
        Call(gp, "GameOver");
        string shown = world.Do("wait 0.6", "show");
        Assert.Contains("label \"200m\"", shown);
        Assert.Contains("label \"500m\" at (512, 484)", shown);
        // A worse 200 m run shows its own distance but leaves bd, the shown best and the logged
        // "bd":500 unchanged.
        Assert.Equal(500, world.Profile["bd"]);
        Assert.Equal(1, World.Count(world.All, "\"bd\":500"));
        // The tap at (362, 204) leads to the main menu, which shows the kept best at (997, 212).
        Assert.Contains("label \"500m\" at (997, 212)", world.Do("tap 362 204", "wait 0.2", "show"));
    }

    [Fact]
    public void PurchaseCountsDecideTheLocksWhenTheStoreIsReady() {
        using (World world = new World()) {
            world.Call("Unibiller", "RecordPurchase", Iap + "barracuda");
            world.Profile["Nautilus"] = true;
            world.Profile["Kiwitiki"] = false;
            string shown = world.Do("wait 1", "show");
            // Three locks remain because purchases decide. Nautilus stays locked despite its true
            // flag, Barracuda opens by purchase, and Kiwitiki at x 282 stays open despite its
            // false flag.
            Assert.Equal(3, World.Count(shown, "lockicon.png"));
            Assert.DoesNotContain("lockicon.png at (282, 507)", shown);
            Assert.Contains("lockicon.png at (612, 507)", shown);
            Assert.DoesNotContain("lockicon.png at (942, 507)", shown);
        }
        using (World world = new World()) {
            world.Call("Unibiller", "RecordPurchase", Iap + "unlockallsubs");
            Assert.DoesNotContain("lockicon.png", world.Do("wait 1", "show"));
        }
    }

    [Fact]
    public void TheSimpleBoxShowsOnlyOkAndTheStandardBoxOkAndCancel() {
        using World world = new World();
        world.Do("wait 1");
        object box = World.Member(MainOf(world), "MessageBox");
        // The standard box is shown again after the simple one, to check that the simple box left
        // nothing behind.
        foreach (string layout in new[] { "stdmessagebox", "simplemessage", "stdmessagebox" }) {
            Call(box, "Show", layout);
            string shown = world.Do("wait 0.6", "show");
            Call(box, "Close");
            bool simple = layout == "simplemessage";
            // The simple box centres its single green button at x 512. The standard box puts green
            // at 387 and orange at 662.
            Assert.Contains("sprite slicebtngreen.png at (" + (simple ? 512 : 387) + ", 284)", shown);
            Assert.Equal(!simple, shown.Contains("sprite slicebtnorange.png at (662, 284)"));
        }
    }
}
