/*
 * Checks the game's lower layers, one fact per rule: sheet and CSV parsing, typed dictionary
 * reads, the shuffle bag, timed and key invokers, the console and its log, profile loading,
 * language fallback and web requests. Most tests boot a fresh World and drive it with Player
 * commands or reflection, then compare what it printed or stored. Tests that touch EventManager,
 * ShuffleBag or the dictionary helpers use the directly referenced types, and catch printed errors
 * with Printed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The rules under the game: data parsing, utilities, events, console, log, profile, web.</summary>
public class SystemRuleTests {
    /// <summary>
    /// Runs the action with Console.Out pointed at a fresh writer and returns what it printed; the
    /// finally restores the previous writer even when the action throws, so a failing assertion
    /// inside it cannot leave later output captured.
    /// </summary>
    static string Printed(Action a) {
        TextWriter previous = System.Console.Out;
        StringWriter output = new StringWriter();
        System.Console.SetOut(output);
        try {
            a();
        } finally {
            System.Console.SetOut(previous);
        }
        return output.ToString();
    }

    /// <summary>
    /// The server answers the settings and sub-data sheets and nothing else; "wait 0.1" gives the
    /// requests time to finish before the log is read.
    /// </summary>
    [Fact]
    public void RemoteSheetsStoreEachSettingKindAndReplaceSubDatas() {
        using LocalServer server = new LocalServer(p => p.Contains("SETTINGS") ? "speedup\t1,5\nlives\t7\nconsolelog\tTRUE\nmoregames\tno\n"
            : p.Contains("SUBDATAS") ? "map\tLife\tName\nKiwitiki\t3\tA\nKiwitiki\t4\tB\nNautilus\t5\n" : null);
        using World world = new World(webBase: server.Base);
        string log = world.Do("wait 0.1");
        // "1,5" is read as 1.5, so a comma counts as the decimal mark, and "no" becomes FALSE.
        Assert.Contains("speedup = 1.5\nlives = 7\nconsolelog = TRUE\nmoregames = FALSE\n", log);
        Assert.True((bool)world.Get("Data", "consolelog"));
        // A repeated map key is reported, and the later row (Life 4, Name B) replaces the earlier
        // one. The Nautilus row has fewer fields than the header, and it does not appear among the
        // keys.
        Assert.Contains("! Error Duplicate Kiwitiki", log);
        Dictionary<string, object> subs = (Dictionary<string, object>)world.Get("Data", "SubDatas");
        Assert.Equal(new[] { "Kiwitiki" }, subs.Keys);
        Assert.Equal(new Dictionary<string, object> { ["Life"] = 4, ["Name"] = "B" }, subs["Kiwitiki"]);

        // The header splits on ';' and the rows on ',' and tab; the one-field row "short" is
        // dropped, so two rows remain, and "5" becomes an int while "z" stays a string.
        List<object> list = (List<object>)world.Call("Data", "loadcsv", "name;n\nx,5\ny\tz\nshort\n", "t", false);
        Assert.Equal(2, list.Count);
        Assert.Equal(new Dictionary<string, object> { ["name"] = "x", ["n"] = 5 }, list[0]);
        Assert.Equal(new Dictionary<string, object> { ["name"] = "y", ["n"] = "z" }, list[1]);
    }

    [Fact]
    public void GetFieldValueCastsOrLogsAndDefaults() {
        // GetFieldValue returns the stored value only when it already has the asked type;
        // otherwise it prints the cast error and returns the given default, or the type's default
        // without one.
        Dictionary<string, object> d = new Dictionary<string, object> { ["s"] = "x", ["i"] = 5, ["f"] = 2.7 };
        Assert.Equal("x", d.GetFieldValue<string>("s"));
        Assert.True(d.GetFieldValue<bool>("missing", true));
        // The overload without a type argument gives 3 for 2.7, so it rounds rather than
        // truncates.
        Assert.Equal(3, d.GetFieldValue("f"));
        string log = Printed(() => {
            Assert.Null(d.GetFieldValue<string>("i"));
            Assert.Equal(9L, d.GetFieldValue<long>("i", 9L));
            Assert.Equal(7, d.GetFieldValue("s", 7));
        });
        Assert.Contains("Error trying to cast System.Int32 into type System.String", log);
        // Even int to long is refused, so no numeric widening is attempted.
        Assert.Contains("Error trying to cast System.Int32 into type System.Int64", log);
        Assert.Contains("Error trying to cast System.String into type System.Int32", log);
    }

    [Fact]
    public void ShuffleBagGivesEveryItemOncePerCycleByWeight() {
        ShuffleBag<string> bag = new ShuffleBag<string>();
        bag.Add("a");
        bag.Add("b", 3);
        for (int cycle = 0; cycle < 10; cycle++) {
            // "b" has weight 3, so each run of four draws holds one "a" and three "b"; sorting
            // makes the draw order irrelevant, and ten runs show the bag refills after every
            // cycle.
            Assert.Equal("abbb", string.Concat(Enumerable.Range(0, 4).Select(i => bag.Next()).OrderBy(s => s)));
        }
    }

    [Fact]
    public void InvokersRunOnceWhenDueAndCancelOrLogErrors() {
        EventManager events = EventManager.Instance;
        int next = 0, timed = 0, cancelled = 0, failed = 0, key = 0;
        // EventManager is a shared singleton, so counts are compared only after the DoUpdate calls
        // made here.
        events.InvokeNextFrame(() => next++);
        events.InvokeInTime(1f, () => timed++);
        events.InvokeInTime(0f, () => cancelled++).Cancel();
        events.InvokeNextFrame(() => { failed++; throw new Exception("boom"); });
        events.InvokeOnKeyPressed(() => key++);
        // After 0.5 s only the next-frame actions have run; the throwing one prints "Error
        // invoking action boom" and does not stop the others, the 1 s action is not due, the
        // cancelled one never runs despite its zero delay, and the key action waits for a key.
        string log = Printed(() => events.DoUpdate(0.5f));
        Assert.Contains("Error invoking action boom", log);
        Assert.Equal((1, 0, 0, 1, 0), (next, timed, cancelled, failed, key));
        UnityEngine.Input.PressKey(UnityEngine.KeyCode.Q);
        // With Q pressed and 1 s elapsed in total, the timed and key actions each run once.
        events.DoUpdate(0.5f);
        Assert.Equal((1, 1, 0, 1, 1), (next, timed, cancelled, failed, key));
        // A further second runs nothing, so every invoker fires once and is then gone.
        events.DoUpdate(1f);
        UnityEngine.Input.EndFrame();
        Assert.Equal((1, 1, 0, 1, 1), (next, timed, cancelled, failed, key));
    }

    [Fact]
    public void TimeTriggerFiresOnceAfterItsTimeAndStopCancels() {
        TimeTrigger trigger = new TimeTrigger();
        int fired = 0;
        trigger.OnEvent += b => fired++;
        trigger.Start(1f);
        // Starting twice still fires only once at 0.5 + 0.5 s, so a second Start does not add a
        // second pending event.
        trigger.Start(1f);
        EventManager.Instance.DoUpdate(0.5f);
        Assert.Equal(0, fired);
        EventManager.Instance.DoUpdate(0.5f);
        Assert.Equal(1, fired);
        EventManager.Instance.DoUpdate(1f);
        Assert.Equal(1, fired);
        trigger.Start(1f);
        // Stop cancels the pending start, so even 2 s later the count stays 1.
        trigger.Stop();
        EventManager.Instance.DoUpdate(2f);
        Assert.Equal(1, fired);
    }

    [Fact]
    public void ConsoleTogglesOnlyWhenBothOppositeCornersBecomeHeld() {
        using World world = new World(World.Prefs("{\"ints\":{\"consolelog\":1}}"), development: true);
        world.Do("wait 1");
        // One held corner, or two corners on the same side, does not toggle the console.
        Assert.DoesNotContain("Console", world.Do("hold 45 45 1", "hold 45 45 45 720 1"));
        // Holding points near opposite corners for 1 s turns it on.
        Assert.Equal("Console ON\n", world.Do("hold 45 45 980 720 1"));
        Assert.Contains("1  Toggle Log", world.Do("show"));
        // Holding the same two corners in the reverse order turns it off again.
        Assert.Equal("Console OFF\n", world.Do("wait 0.1", "hold 980 720 45 45 0.5"));
    }

    [Fact]
    public void ConsoleLogShowsTheLastTenLinesOldestFirst() {
        using World world = new World(World.Prefs("{\"ints\":{\"consolelog\":1}}"));
        // Twelve lines are logged while the log is not yet shown; only the last ten are kept.
        for (int i = 0; i < 12; i++) {
            world.Call("ConsoleLog", "Log", "line" + i);
        }
        object log = world.Get("ConsoleLog", "Instance");
        log.GetType().GetProperty("Active").SetValue(log, true);
        // Pulls the numbers out of each quoted "lineN" in the shown screen, in print order.
        Func<string> shown = () => string.Join(" ", Regex.Matches(world.Do("show"), "\"line(\\d+)\"").Select(m => m.Groups[1].Value));
        Assert.Equal("2 3 4 5 6 7 8 9 10 11", shown());
        world.Call("ConsoleLog", "Log", "line12");
        // One more line pushes out the oldest, so the window slides to 3..12.
        Assert.Equal("3 4 5 6 7 8 9 10 11 12", shown());
    }

    [Fact]
    public void ProfileLoadsFromPrefsOrFileAndABrokenOneGivesAFreshProfile() {
        string dir = Directory.CreateTempSubdirectory("subrunner").FullName;
        // A "profile" file in the data path supplies the profile when the prefs hold none.
        File.WriteAllText(Path.Combine(dir, "profile"), "{\"bd\":42}\n");
        using (World world = new World(dir)) {
            Assert.Equal(42, world.Profile["bd"]);
            world.Profile["kept"] = "yes";
            object profile = World.Member(world.Get("Main", "Instance"), "Profile");
            // Save is called through reflection so the next World over the same directory can read
            // "kept".
            profile.GetType().GetMethod("Save").Invoke(profile, null);
        }
        using (World world = new World(dir)) {
            Assert.Equal("yes", world.Profile["kept"]);
        }
        // With both prefs entries unreadable, a default profile is created: Friends exists, "bd"
        // is gone and the user is "localuser", so the broken entry is not patched from earlier
        // data.
        File.WriteAllText(Path.Combine(dir, "playerprefs.json"), "{\"strings\":{\"profile\":\"{broken\",\"friendcache\":\"{broken\"}}");
        using (World world = new World(dir)) {
            Assert.Contains("CreateDefaultProfile", world.All);
            Assert.NotNull(World.Member(World.Member(world.Get("Main", "Instance"), "Profile"), "Friends"));
            Assert.False(world.Profile.ContainsKey("bd"));
            Assert.Equal("localuser", world.Profile["user"]);
        }
    }

    [Fact]
    public void LanguageFallsBackToEnglishAndToTheKey() {
        using World world = new World(World.Prefs("{\"strings\":{\"language\":\"xx\"}}"));
        // The unknown code is reported in upper case, the language falls back to EN, and an
        // unknown key is returned as itself.
        Assert.Contains("There is no language: [XX]", world.All);
        Assert.Equal("EN", world.Call("Language", "CurrentLanguage").ToString());
        Assert.Equal("No such text", world.Call("Language", "Get", "No such text"));
        Assert.Contains("label \"SELECT YOUR SUBMARINE\"", world.Do("show"));
    }

    [Fact]
    public void WebrequestSucceedsOnlyWithAJsonObjectAnswer() {
        using LocalServer server = new LocalServer(p => p.StartsWith("/json?") ? "{\"a\":1}" : p.StartsWith("/text?") ? "hello" : null);
        using World world = new World(webBase: server.Base);
        List<string> got = new List<string>();
        // Each answer as "status|text|json".
        Action<object, string, object> answer = (status, text, json) => got.Add(string.Join("|", status, text, json));
        foreach (string action in new[] { "json", "text", "none", "down" }) {
            if (action == "down") {
                // Port 1 on the loopback address is used as an unreachable server for the last
                // request only.
                world.Set("Application", "wwwBase", "http://127.0.0.1:1");
            }
            world.SendJsonRequest(action, "{}", answer);
            world.Do("wait 0.1");
        }
        Assert.Equal(4, got.Count);
        Assert.Equal("RequestSucceeded|{\"a\":1}|System.Collections.Generic.Dictionary`2[System.String,System.Object]", got[0]);
        // A plain-text answer still fails, though its text is handed on with no JSON.
        Assert.Equal("RequestFailed|hello|", got[1]);
        Assert.Matches("^RequestFailed\\|.*404.*\\|$", got[2]);
        Assert.Matches("^RequestFailed\\|.+\\|$", got[3]);
    }
}
