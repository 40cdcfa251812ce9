// Stand-in for the Chartboost ads plug-in (ChartboostSDK): the ad service is offline, so no interstitial is ever
// cached and a rewarded video always fails to load. The callbacks are public static delegates a test may raise.
using System;
using UnityEngine;

namespace ChartboostSDK
{
    public class CBLocation
    {
        public static readonly CBLocation LevelComplete = new CBLocation("Level Complete");

        private readonly string _name;

        private CBLocation(string name) => _name = name;

        public override string ToString() => _name;
    }

    public enum CBImpressionError
    {
        InternetUnavailable
    }

    public static class Chartboost
    {
        public static Action<CBLocation, int> didCompleteRewardedVideo;
        public static Action<CBLocation, CBImpressionError> didFailToLoadRewardedVideo;

        public static bool hasInterstitial(CBLocation location) => false;

        public static void cacheInterstitial(CBLocation location) =>
            Debug.Log("[Chartboost] cache interstitial " + location + ": offline, nothing fetched");

        public static void showInterstitial(CBLocation location) =>
            Debug.Log("[Chartboost] show interstitial " + location + ": none cached");

        public static void showRewardedVideo(CBLocation location)
        {
            Debug.Log("[Chartboost] show rewarded video " + location + ": offline, failed to load");
            didFailToLoadRewardedVideo?.Invoke(location, CBImpressionError.InternetUnavailable);
        }
    }
}
