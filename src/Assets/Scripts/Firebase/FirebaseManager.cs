/*
 * Static helpers that forward a plain named event to Firebase and report AppLovin MAX ad revenue.
 * FirebaseTrackRevenue logs Firebase's ad_impression event with source, unit, format, placement
 * and revenue in USD; AdjustTrackRevenue reports the same impression to Adjust as AppLovin MAX
 * revenue, and neither calls the other.
 */
using com.adjust.sdk;
using Firebase.Analytics;
using UnityEngine;

public static class FirebaseManager
{
    public static void FireBaseLogEvent(string nameEvent)
    {
        FirebaseAnalytics.LogEvent(nameEvent);
    }

    public static void FirebaseTrackRevenue(MaxSdkBase.AdInfo adInfo)
    {
        // The placement is the only value given a fallback: null becomes an empty string here,
        // while the Adjust path passes Placement as it is.
        Parameter[] parameters =
        {
            new Parameter(FirebaseAnalytics.ParameterAdPlatform, "AppLovin"),
            new Parameter(FirebaseAnalytics.ParameterAdSource, adInfo.NetworkName),
            new Parameter(FirebaseAnalytics.ParameterAdUnitName, adInfo.AdUnitIdentifier),
            new Parameter(FirebaseAnalytics.ParameterAdFormat, adInfo.AdFormat),
            new Parameter("ad_placement", adInfo.Placement ?? ""),
            new Parameter(FirebaseAnalytics.ParameterValue, adInfo.Revenue),
            new Parameter(FirebaseAnalytics.ParameterCurrency, "USD"),
        };
        FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventAdImpression, parameters);
    }

    public static void AdjustTrackRevenue(MaxSdkBase.AdInfo adInfo)
    {
        AdjustAdRevenue adRevenue = new AdjustAdRevenue(AdjustConfig.AdjustAdRevenueSourceAppLovinMAX);
        adRevenue.setRevenue(adInfo.Revenue, "USD");
        adRevenue.setAdRevenueNetwork(adInfo.NetworkName);
        adRevenue.setAdRevenueUnit(adInfo.AdUnitIdentifier);
        adRevenue.setAdRevenuePlacement(adInfo.Placement);
        Adjust.trackAdRevenue(adRevenue);
    }
}
