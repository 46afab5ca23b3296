/*
 * Drives the menus through World.Do taps, keys and holds. Results are checked in the shown text,
 * the game's log, the playerprefs.json file under World.DataPath and values read by reflection.
 * Saved and its helpers parse that file, whose ints, floats and strings sections hold the settings
 * and, as a JSON string, the profile. A purchase that was not first recorded through
 * Unibiller.RecordPurchase ends in the failure box. The last two tests place a LocalServer behind
 * the game's web base to answer its requests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The menus, options, languages, credits, console, log, kept state and server, through the Player's commands.</summary>
public class MenuTests {
    const string Iap = "com.example.subrunner.";
    /// <summary>
    /// Prefs with the int consolelog set to 1, which the console tests pass to World.Prefs.
    /// </summary>
    const string ConsoleLogOn = "{\"ints\":{\"consolelog\":1},\"floats\":{},\"strings\":{}}";

    /// <summary>
    /// The main menu starts with 4 locks, one for each submarine except the first.
    /// </summary>
    static int Locks(string shown) {
        return Regex.Matches(shown, "lockicon.png").Count;
    }

    /// <summary>The PlayerPrefs file as written.</summary>
    static JsonElement Saved(World world) {
        // The file is read again on each call, so a check sees what the game last wrote.
        return JsonDocument.Parse(File.ReadAllText(Path.Combine(world.DataPath, "playerprefs.json"))).RootElement;
    }

    static int SavedInt(World world, string key) {
        return Saved(world).GetProperty("ints").GetProperty(key).GetInt32();
    }

    static string SavedProfile(World world) {
        // The profile is JSON stored as a string, so tests search it as text.
        return Saved(world).GetProperty("strings").GetProperty("profile").GetString();
    }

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
        Assert.Equal(4, Locks(shown));
        Assert.Contains("label \"UNLOCK ALL\"", shown);
        Assert.Contains("label \"OPTIONS\"", shown);
        Assert.Contains("btnleaderboard.png", shown);
        Assert.Contains("[GameCenter] ShowLeaderboard leaderboard-distance", world.Do("tap 737 129"));
    }

    [Fact]
    public void LockedSubmarinesAndUnlockAllAreBought() {
        using World world = new World();
        world.Do("wait 1");
        // The tap at (512, 487) hits the locked Nautilus. With no recorded purchase the attempt
        // fails and the box offers a retry.
        string failed = world.Do("tap 512 487", "wait 0.5", "show");
        Assert.Contains("initiatePurchase " + Iap + "nautilus", failed);
        Assert.Contains("label \"Purchase Failed, Try again?\"", failed);
        // Ok at (387, 284) retries the same product, and Cancel at (662, 284) closes the box with
        // no further failure.
        Assert.Contains("initiatePurchase " + Iap + "nautilus", world.Do("tap 387 284", "wait 0.5"));
        Assert.DoesNotContain("Purchase Failed", world.Do("tap 662 284", "wait 0.5", "show"));
        failed = world.Do("tap 837 289", "wait 0.5", "show");
        Assert.Contains("initiatePurchase " + Iap + "unlockallsubs", failed);
        Assert.Contains("label \"Purchase Failed, Try again?\"", failed);
        Assert.Contains("initiatePurchase " + Iap + "unlockallsubs", world.Do("tap 387 284", "wait 0.5"));
        world.Do("tap 662 284", "wait 0.5");

        // Once the purchase is recorded, the same tap buys Nautilus: its lock goes, and the
        // profile marks it true and also sets noads.
        world.Call("Unibiller", "RecordPurchase", Iap + "nautilus");
        string shown = world.Do("tap 512 487", "wait 0.5", "show");
        Assert.DoesNotContain("lockicon.png at (612, 507)", shown);
        Assert.Contains("\"Nautilus\":true", SavedProfile(world));
        Assert.Contains("\"noads\":true", SavedProfile(world));

        world.Call("Unibiller", "RecordPurchase", Iap + "unlockallsubs");
        // The unlock-all purchase clears every remaining lock and marks Ultimate in the profile.
        Assert.Equal(0, Locks(world.Do("tap 837 289", "wait 0.5", "show")));
        Assert.Contains("\"Ultimate\":true", SavedProfile(world));
    }

    [Fact]
    public void OptionsWalkThroughItsButtons() {
        using World world = new World();
        // The tap at (897, 129) opens the options, with sound and notifications both checked.
        Assert.Equal(2, Regex.Matches(world.Do("wait 1", "tap 897 129", "wait 0.1", "show"), "sprite checkbox.png").Count);
        // These two taps uncheck both boxes, and the file already holds isMuted 1 and
        // notifications 0. Tapping them again restores both values.
        string shown = world.Do("tap 312 534", "tap 312 484", "show");
        Assert.DoesNotContain("sprite checkbox.png", shown);
        Assert.Equal(1, SavedInt(world, "FSoundManager_isMuted"));
        Assert.Equal(0, SavedInt(world, "notifications"));
        Assert.Equal(2, Regex.Matches(world.Do("tap 312 534", "tap 312 484", "show"), "sprite checkbox.png").Count);
        Assert.Equal(0, SavedInt(world, "FSoundManager_isMuted"));
        Assert.Equal(1, SavedInt(world, "notifications"));

        // The remaining option buttons are walked in order: more games, the no-ads purchase (which
        // fails because it is unrecorded), restore after Cancel, credits and the language list.
        // Two backs at (984, 728) then return to the main menu.
        Assert.Contains("[Chartboost] showMoreApps MoreGames", world.Do("tap 683 259"));
        shown = world.Do("tap 683 384", "wait 0.5", "show");
        Assert.Contains("initiatePurchase " + Iap + "noads", shown);
        Assert.Contains("label \"Purchase Failed, Try again?\"", shown);
        Assert.Contains("Transactions restored.", world.Do("tap 662 284", "tap 341 384", "wait 0.5"));
        Assert.Contains("label \"Credits\"", world.Do("tap 853 609", "wait 1", "show"));
        Assert.Contains("label \"FRANÇAIS\"", world.Do("tap 872 644", "wait 0.5", "tap 341 259", "wait 0.1", "show"));
        shown = world.Do("tap 984 728", "wait 0.1", "tap 984 728", "wait 0.1", "show");
        Assert.Contains("label \"SELECT YOUR SUBMARINE\"", shown);
        Assert.DoesNotContain("label \"Notifications\"", shown);
    }

    [Fact]
    public void ChoosingFrenchSwitchesTheMenu() {
        using World world = new World();
        string shown = world.Do("wait 1", "tap 897 129", "tap 341 259", "wait 0.1", "show");
        Assert.Contains("label \"ENGLISH\"", shown);
        Assert.Contains("label \"FRANÇAIS\"", shown);
        Assert.Contains("label \"Notifications\"", world.Do("tap 984 728", "wait 0.1", "show"));
        // The tap at (387, 512) picks French, and the main menu and the reopened options then read
        // in French.
        shown = world.Do("tap 341 259", "wait 0.1", "tap 387 512", "wait 0.1", "show");
        Assert.Contains("label \"CHOISISSEZ VOTRE SOUS-MARIN\"", shown);
        Assert.Contains("label \"VITESSE\"", shown);
        Assert.Contains("label \"Guidée\"", shown);
        Assert.Contains("label \"TOUT DÉBLOQUER\"", shown);
        Assert.Contains("label \"PLUS DE JEUX\"", world.Do("tap 897 129", "wait 0.1", "show"));
    }

    [Fact]
    public void CreditsShowLinksAttributionAndFooter() {
        using World world = new World();
        string shown = world.Do("wait 1", "tap 897 129", "tap 853 609", "wait 1", "show");
        Assert.Contains("label \"Credits\" at (512, 634)", shown);
        Assert.Contains("label \"\"Run Amok\" Kevin MacLeod (incompetech.com)\" at (162, 344)", shown);
        Assert.Contains("label \"©2014 Nimbus Studio + Telleza\"", shown);
        // The two buttons at y 484 each open a site through OpenURL, and (872, 644) closes the
        // credits.
        Assert.Contains("OpenURL http://www.nimbus-studio.example/", world.Do("tap 362 484"));
        Assert.Contains("OpenURL http://www.telleza.example/", world.Do("tap 662 484"));
        shown = world.Do("tap 872 644", "wait 1", "show");
        Assert.DoesNotContain("Credits\" at", shown);
        Assert.DoesNotContain("Telleza", shown);
    }

    [Fact]
    public void DebugConsoleTogglesAndRunsItsCommands() {
        using World world = new World(World.Prefs(ConsoleLogOn), development: true);
        // Q opens the debug console with its five numbered commands.
        string shown = world.Do("wait 1", "key Q", "show");
        foreach (string command in new[] { "1  Toggle Log", "2  Send Log", "3  Reload Parameters", "4  Unlock all", "5  Relock all" }) {
            Assert.Contains("label \"" + command + "\"", shown);
        }
        // Q, BackQuote and a 0.2 s drag from (10, 10) to (1014, 758) each toggle the console.
        Assert.DoesNotContain("Toggle Log", world.Do("key Q", "show"));
        Assert.Contains("Toggle Log", world.Do("key BackQuote", "show"));
        Assert.DoesNotContain("Toggle Log", world.Do("key BackQuote", "show"));
        Assert.Contains("Toggle Log", world.Do("hold 10 10 1014 758 0.2", "show"));
        // Alpha4 runs Unlock all: every lock goes and the console closes. After the drag reopens
        // the console, the tap at (100, 478) brings Nautilus's lock back.
        shown = world.Do("key Alpha4", "show");
        Assert.Equal(0, Locks(shown));
        Assert.DoesNotContain("Toggle Log", shown);
        Assert.Contains("lockicon.png at (612, 507)", world.Do("hold 10 10 1014 758 0.2", "tap 100 478", "show"));
        // Alpha1 opens the log overlay with its own SEND LOG button, and Alpha2 sends the log by
        // mail.
        Assert.Contains("label \"SEND LOG\"", world.Do("key Q", "key Alpha1", "show"));
        Assert.Contains("OpenURL mailto:", world.Do("key Q", "key Alpha2"));
        Assert.Contains("Reload Parameters", world.Do("key Q", "show"));
        Assert.Contains("GoToPage page=GamePage", world.Do("tap 100 598", "wait 0.5"));

        // Plus doubles the time scale up to 2, and minus halves it down to 0.1. Starting from 1,
        // plus gives 2 and then stays at 2. Minus gives 1, 0.5, 0.25 and 0.125, and since 0.0625
        // would fall under 0.1 the next two presses both give 0.1.
        string scales = world.Do("key KeypadPlus", "key KeypadPlus", "key KeypadMinus", "key KeypadMinus",
            "key KeypadMinus", "key KeypadMinus", "key KeypadMinus", "key KeypadMinus");
        Assert.Equal("2 2 1 0.5 0.25 0.125 0.1 0.1", string.Join(" ", Regex.Matches(scales, "Time Scale = (.+)").Select(m => m.Groups[1].Value)));

        using World bare = new World(development: true);
        // Without the console-log prefs, opening the log and relocking must still raise no
        // exception.
        Assert.DoesNotContain("Exception", bare.Do("wait 1", "key Q", "key Alpha1", "key Alpha5"));
    }

    [Fact]
    public void LogOverlayShowsTheLastLinesAndExceptions() {
        using World world = new World(World.Prefs(ConsoleLogOn), development: true);
        string shown = world.Do("wait 1", "key Q", "key Alpha1", "show");
        // The overlay's part of the shown text begins at its black background. It holds ten
        // centred lines at x 512, the top one being Console ON.
        string overlay = shown.Substring(shown.IndexOf("sprite bgblack.png at (-5, -5)"));
        Assert.Equal(10, Regex.Matches(overlay, "label .* at \\(512, ").Count);
        Assert.Contains("label \"Console ON\" at (512, 578)", overlay);
        Assert.DoesNotContain("SEND LOG", world.Do("tap 250 100", "show"));

        // Emptying Data.SubDatas makes picking Kiwitiki at (182, 487) throw inside
        // GamePage.set_CurrentSubmarine, and the overlay shows the exception and its stack line.
        world.Set("Data", "SubDatas", null);
        shown = world.Do("tap 182 487", "wait 0.5", "show");
        Assert.Contains("label \"NullReferenceException", shown);
        Assert.Contains("label \"   at GamePage.set_CurrentSubmarine", shown);
        // SEND LOG at (774, 100) mails a subject and a body that contains the exception, and then
        // closes the overlay.
        string sent = world.Do("tap 774 100", "show");
        Assert.Matches("OpenURL mailto:bugreports@example.com\\?subject=.*&body=.*NullReferenceException", sent);
        Assert.DoesNotContain("SEND LOG", sent);
    }

    [Fact]
    public void SettingsProfileAndUnlocksAreKeptAcrossStarts() {
        // The data path is kept so that the second World starts from the first World's saved
        // files.
        string path;
        using (World world = new World()) {
            path = world.DataPath;
            world.Do("wait 1");
            world.Call("Unibiller", "RecordPurchase", Iap + "nautilus");
            // These taps unlock Nautilus, uncheck both options and choose French. The bd value
            // below gives a known best of 1234.
            world.Do("tap 512 487", "wait 0.5", "tap 897 129", "tap 312 534", "tap 312 484", "tap 341 259", "wait 0.1", "tap 387 512", "wait 0.1");
            object main = world.Get("Main", "Instance");
            object profile = main.GetType().GetProperty("Profile").GetValue(main);
            ((Dictionary<string, object>)profile.GetType().GetProperty("Dictionary").GetValue(profile))["bd"] = 1234;
            // The pause comes after every change, so the state read by the next start includes all
            // of them.
            world.Do("pause");
        }
        using (World world = new World(path)) {
            // A real store keeps its purchases; the stand-in knows only what this test records.
            world.Call("Unibiller", "RecordPurchase", Iap + "nautilus");
            // The second start reads back the best, the French labels, 3 locks (Nautilus open),
            // noads and both options unchecked.
            string shown = world.Do("wait 1", "show");
            Assert.Contains("label \"1234m\"", shown);
            Assert.Contains("label \"CHOISISSEZ VOTRE SOUS-MARIN\"", shown);
            Assert.Equal(3, Locks(shown));
            Assert.Contains("\"noads\":true", SavedProfile(world));
            Assert.DoesNotContain("sprite checkbox.png", world.Do("tap 897 129", "wait 0.1", "show"));
        }
        // A profile that is not valid JSON makes the game log CreateDefaultProfile and start in
        // English.
        using (World world = new World(World.Prefs("{\"ints\":{},\"floats\":{},\"strings\":{\"profile\":\"{broken\"}}"))) {
            Assert.Contains("CreateDefaultProfile", world.All);
            Assert.Contains("label \"SELECT YOUR SUBMARINE\"", world.Do("wait 1", "show"));
        }
    }

    [Fact]
    public void PickingASubmarineLoadsTheRemoteSettings() {
        // Until ready is set, the server answers 404 to every path, so the start-up requests fail.
        bool ready = false;
        using LocalServer server = new LocalServer(path => !ready ? null
            : path.Contains("SETTINGS") ? "pace\t1.5\ncoins\t7\nads\tTRUE\nmusic\tFALSE\n"
            : path.Contains("SUBDATAS") ? "map\tSpeed\tReload\tLife\tSize\tTorpedos\tTorpedoSpeed\nKiwitiki\t300\t1\t9\t1\t0\t10\n" : null);
        using World world = new World(webBase: server.Base);
        world.Do("wait 1");
        // Setting ready after the menu is up means only the requests made when a submarine is
        // picked get data.
        ready = true;
        world.Do("tap 182 487", "wait 0.5");
        // The tab-separated settings are saved by kind: pace 1.5 as a float, coins 7 as an int,
        // and TRUE and FALSE as 1 and 0.
        Assert.Equal(1.5, Saved(world).GetProperty("floats").GetProperty("pace").GetDouble());
        Assert.Equal(7, SavedInt(world, "coins"));
        Assert.Equal(1, SavedInt(world, "ads"));
        Assert.Equal(0, SavedInt(world, "music"));
        // The submarine table replaces the data. Its header names the columns and each row is
        // keyed by its first cell, so only Kiwitiki remains, with Life 9.
        Dictionary<string, object> subs = (Dictionary<string, object>)world.Get("Data", "SubDatas");
        Assert.Equal(new[] { "Kiwitiki" }, subs.Keys);
        Assert.Equal(9, ((Dictionary<string, object>)subs["Kiwitiki"])["Life"]);
    }

    [Fact]
    public void ServerRequestsReachTheServerAndCallBack() {
        string asked = null;
        using LocalServer server = new LocalServer(path => { asked = WebUtility.UrlDecode(path); return "{\"ok\":1}"; });
        List<object> answer = new List<object>();
        Action<object, string, object> keep = (status, text, parsed) => answer.AddRange(new[] { status, text, parsed });
        using (World world = new World(webBase: server.Base)) {
            // The body travels as a json query parameter to /score. The callback receives the
            // status, the raw text and the parsed reply, whose ok value is 1.
            world.SendJsonRequest("score", "{\"bd\":12}", keep);
            world.Do("wait 0.1");
        }
        Assert.Equal("/score?json={\"bd\":12}", asked);
        Assert.Equal("RequestSucceeded", answer[0].ToString());
        Assert.Equal("{\"ok\":1}", answer[1]);
        Assert.Equal(1, ((Dictionary<string, object>)answer[2])["ok"]);

        using World offline = new World();
        answer.Clear();
        // With no server, a failed verify stays silent, while a failed score shows Could not
        // connect...
        offline.SendJsonRequest("verify", "{}", keep);
        Assert.DoesNotContain("Could not connect...", offline.Do("wait 0.1", "show"));
        Assert.Equal("RequestFailed", answer[0].ToString());
        offline.SendJsonRequest("score", "{}", keep);
        Assert.Contains("label \"Could not connect...\"", offline.Do("wait 0.1", "show"));
    }
}
