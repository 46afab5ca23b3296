// Stand-in for the GameCenterManager sign-in and leaderboards plug-in (not its code): keeps submitted scores.
using System.Collections.Generic;
using UnityEngine;

/// <summary>The local player is "Player"; each leaderboard keeps the player's best score.</summary>
public class GameCenterManager {
    const string Alias = "Player";

    static GameCenterManager instance;
    readonly Dictionary<string, int> best = new Dictionary<string, int>();

    public static GameCenterManager Instance {
        get { return instance; }
    }

    public static void Create() {
        Debug.Log("[GameCenter] Create");
        instance = new GameCenterManager();
    }

    public void Authenticate(bool showUI) {
        Debug.Log("[GameCenter] Authenticate " + showUI);
    }

    public void SubmitScore(int score, string leaderboardId) {
        Debug.Log("[GameCenter] SubmitScore " + score + " " + leaderboardId);
        int kept;
        if (!best.TryGetValue(leaderboardId, out kept) || score > kept) best[leaderboardId] = score;
    }

    public void ShowLeaderboard(string leaderboardId) {
        int kept;
        Debug.Log("[GameCenter] ShowLeaderboard " + leaderboardId + ": "
            + (best.TryGetValue(leaderboardId, out kept) ? "1. " + Alias + " " + kept : "no scores"));
    }

    public string GetPlayerAlias(string playerId) {
        Debug.Log("[GameCenter] GetPlayerAlias " + playerId);
        return Alias;
    }
}
