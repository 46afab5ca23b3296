// Stand-in for the Unity player: builds the scene Unity would load and runs frames from typed commands.
using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The scene: a Futile object, Main with its inspector fields, IAP, and MusicManager with an AudioSource.
/// </summary>
internal static class Scene {
    internal const string IapPrefix = "com.example.subrunner.";

    internal static void Boot() {
        Engine.Reset();
        new GameObject("Futile").AddComponent<Futile>();

        GameObject maingo = new GameObject("Main");
        Main main = maingo.AddComponent<Main>();
        main.FlurryAppIdIOS = "flurry-ios";
        main.FlurryAppIdAndroid = "flurry-android";
        main.ChartBoostAppIdIOS = "chartboost-ios";
        main.ChartBoostAppSignatureIOS = "chartboost-ios-signature";
        main.ChartBoostAppIdAndroid = "chartboost-android";
        main.ChartBoostAppSignatureAndroid = "chartboost-android-signature";
        main.VungleAppIdIOS = "vungle-ios";
        main.VungleAppIdAndroid = "vungle-android";
        main.Androidleaderboardid = "leaderboard-distance";
        main.iapprefix = IapPrefix;
        maingo.AddComponent<IAP>();

        GameObject music = new GameObject("MusicManager");
        music.AddComponent<AudioSource>();
        music.AddComponent<MusicManager>();

        Engine.Frame();
    }
}

/// <summary>
/// The Player's commands, one a line (see README).
/// </summary>
internal static class Commands {
    static float Number(string text) {
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The inverse of the mapping in Futile.Update: with displayScale 2, origin 0.5 and a
    /// 1024-pixel-wide screen, stage x 10 gives 532 pixels, which Update turns back into 10.
    /// </summary>
    static Vector2 ToScreen(float x, float y) {
        return new Vector2(x * Futile.displayScale + Futile.screen.originX * Screen.width,
            y * Futile.displayScale + Futile.screen.originY * Screen.height);
    }

    static void Feed(Vector2[] positions, TouchPhase phase) {
        Touch[] touches = new Touch[positions.Length];
        for (int i = 0; i < positions.Length; i++) {
            // Fingers are numbered by their order in the command, unlike a device, which assigns
            // its own ids.
            touches[i].fingerId = i;
            touches[i].position = positions[i];
            touches[i].phase = phase;
        }
        Input.SetTouches(touches);
        Engine.Frame();
    }

    internal static void Execute(string line) {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) {
            return;
        }
        switch (words[0]) {
            case "wait":
                Engine.Run(Number(words[1]));
                break;
            case "tap":
            case "hold":
                // hold takes one or more points (several fingers) and the seconds last.
                Vector2[] positions = new Vector2[(words.Length - 1) / 2];
                for (int i = 0; i < positions.Length; i++) {
                    positions[i] = ToScreen(Number(words[1 + 2 * i]), Number(words[2 + 2 * i]));
                }
                Feed(positions, TouchPhase.Began);
                if (words[0] == "hold") {
                    // Seconds become frames at 60 a second, so 0.5 gives 30 Stationary frames
                    // between the Began frame and the Ended frame.
                    int frames = (int)Math.Round(Number(words[words.Length - 1]) * 60);
                    for (int i = 0; i < frames; i++) {
                        Feed(positions, TouchPhase.Stationary);
                    }
                }
                Feed(positions, TouchPhase.Ended);
                Input.SetTouches();
                break;
            case "key":
                KeyCode key;
                if (!Enum.TryParse(words[1], true, out key)) {
                    System.Console.WriteLine("Unknown key: " + words[1]);
                    break;
                }
                Input.PressKey(key);
                Engine.Frame();
                break;
            case "show":
                foreach (string shown in FStage.Listing()) {
                    System.Console.WriteLine(shown);
                }
                break;
            case "pause":
            case "resume":
                Engine.SendToAll("OnApplicationPause", words[0] == "pause");
                Engine.Frame();
                break;
            default:
                System.Console.WriteLine("Unknown command: " + line);
                break;
        }
    }
}

internal static class Program {
    static void Main(string[] args) {
        if (Array.IndexOf(args, "--development") >= 0) {
            // A development build: the debug console is on.
            Data.distribution = false;
            Data.console = true;
        }
        Scene.Boot();
        string line;
        while ((line = System.Console.ReadLine()) != null) {
            System.Console.WriteLine("> " + line);
            Commands.Execute(line);
        }
    }
}
