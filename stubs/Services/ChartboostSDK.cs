// Stand-in for the Chartboost ads plug-in (not Chartboost's code): prints each call; an advert finishes at once.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChartboostSDK {
    public class CBLocation {
        readonly string name;

        CBLocation(string name) {
            this.name = name;
        }

        public static CBLocation locationFromName(string name) {
            return new CBLocation(name);
        }

        /// <summary>
        /// Each read makes a new instance, but the cache matches locations by name, so separate
        /// instances still match.
        /// </summary>
        public static CBLocation GameOver {
            get { return locationFromName("GameOver"); }
        }

        public override string ToString() {
            return name;
        }
    }

    /// <summary>Never raised here: no load fails.</summary>
    public enum CBImpressionError {
    }

    /// <summary>
    /// A location has an interstitial or more-apps page once it was cached; nothing caches a
    /// rewarded video. Show calls finish at once.
    /// </summary>
    public static class Chartboost {
        public static event Action<CBLocation, int> didCompleteRewardedVideo;
        public static event Action<CBLocation> didDisplayInterstitial;
#pragma warning disable CS0067 // never raised: no load fails here
        public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;
#pragma warning restore CS0067

        static readonly HashSet<string> cached = new HashSet<string>();

        static bool Call(string call, CBLocation location, string kind = null) {
            Debug.Log("[Chartboost] " + call + " " + location);
            // A cached location stays cached after it is shown.
            return kind != null && cached.Contains(kind + " " + location);
        }

        public static void cacheInterstitial(CBLocation location) {
            Call("cacheInterstitial", location);
            cached.Add("interstitial " + location);
        }

        public static void cacheMoreApps(CBLocation location) {
            Call("cacheMoreApps", location);
            cached.Add("moreapps " + location);
        }

        public static bool hasInterstitial(CBLocation location) {
            return Call("hasInterstitial", location, "interstitial");
        }

        public static bool hasMoreApps(CBLocation location) {
            return Call("hasMoreApps", location, "moreapps");
        }

        public static bool hasRewardedVideo(CBLocation location) {
            return Call("hasRewardedVideo", location, "rewardedvideo");
        }

        public static void showInterstitial(CBLocation location) {
            Call("showInterstitial", location);
            if (didDisplayInterstitial != null) didDisplayInterstitial(location);
        }

        public static void showMoreApps(CBLocation location) {
            Call("showMoreApps", location);
        }

        public static void showRewardedVideo(CBLocation location) {
            Call("showRewardedVideo", location);
            // The reward amount is always 1.
            if (didCompleteRewardedVideo != null) didCompleteRewardedVideo(location, 1);
        }
    }
}
