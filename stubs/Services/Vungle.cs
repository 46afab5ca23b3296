// Stand-in for the Vungle video-ads plug-in (not Vungle's code): after init an advert is always there and plays at once.
using System;
using UnityEngine;

public static class Vungle {
    public static event Action onAdStartedEvent;
    public static event Action onAdEndedEvent;

    static bool initialised;

    public static void init(string androidAppId, string iosAppId) {
        Debug.Log("[Vungle] init " + androidAppId + " " + iosAppId);
        initialised = true;
    }

    public static bool isAdvertAvailable() {
        Debug.Log("[Vungle] isAdvertAvailable " + initialised);
        return initialised;
    }

    /// <summary>The advert starts and ends within this call.</summary>
    public static void displayAdvert() {
        Debug.Log("[Vungle] displayAdvert");
        if (onAdStartedEvent != null) onAdStartedEvent();
        if (onAdEndedEvent != null) onAdEndedEvent();
    }
}
