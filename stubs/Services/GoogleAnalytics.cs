// Stand-in for the Google Analytics plug-in (not Google's code): prints each call.
using UnityEngine;

public static class GoogleAnalytics {
    public static void LogEvent(string category, string action, string label) {
        Debug.Log("[GoogleAnalytics] LogEvent " + category + " " + action + " " + label);
    }

    public static void LogScreen(string screen) {
        Debug.Log("[GoogleAnalytics] LogScreen " + screen);
    }
}
