// Stand-in for the Flurry analytics plug-in (not Flurry's code): prints each call.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FlurryAgent {
    static readonly FlurryAgent instance = new FlurryAgent();

    public static FlurryAgent Instance {
        get { return instance; }
    }

    public void onStartSession(string apiKey) {
        Debug.Log("[Flurry] onStartSession " + apiKey);
    }

    public void logEvent(string eventName) {
        Debug.Log("[Flurry] logEvent " + eventName);
    }

    /// <summary>
    /// Parameters print as key=value pairs separated by spaces; nothing is sent.
    /// </summary>
    public void logEvent(string eventName, Dictionary<string, string> parameters) {
        Debug.Log("[Flurry] logEvent " + eventName + " " + string.Join(" ", parameters.Select(p => p.Key + "=" + p.Value)));
    }
}
