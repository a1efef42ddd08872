// Stand-in for Firebase Analytics and the Adjust SDK: each event and ad revenue they are given is kept, in order,
// in FirebaseAnalytics.LoggedEvents and Adjust.TrackedAdRevenues, for tests.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Firebase.Analytics
{
    public class Parameter
    {
        public string Name { get; }
        public object Value { get; }
        public Parameter(string parameterName, string parameterValue) { Name = parameterName; Value = parameterValue; }
        public Parameter(string parameterName, long parameterValue) { Name = parameterName; Value = parameterValue; }
        public Parameter(string parameterName, double parameterValue) { Name = parameterName; Value = parameterValue; }
    }

    public class LoggedEvent
    {
        public string Name;
        public Dictionary<string, object> Parameters = new Dictionary<string, object>();
        public override string ToString() => Name + (Parameters.Count == 0 ? "" : " {" + string.Join(", ", Parameters.Select(p => $"{p.Key}={p.Value}")) + "}");
    }

    public static class FirebaseAnalytics
    {
        public const string EventAdImpression = "ad_impression";
        public const string ParameterAdPlatform = "ad_platform";
        public const string ParameterAdSource = "ad_source";
        public const string ParameterAdUnitName = "ad_unit_name";
        public const string ParameterAdFormat = "ad_format";
        public const string ParameterValue = "value";
        public const string ParameterCurrency = "currency";

        public static readonly List<LoggedEvent> LoggedEvents = new List<LoggedEvent>();

        static FirebaseAnalytics() { LibraryFrames.OnReset(() => { LoggedEvents.Clear(); }); }

        public static void LogEvent(string name) => LogEvent(name, new Parameter[0]);

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            if (string.IsNullOrEmpty(name)) { Debug.LogError("Analytics event name must not be empty."); return; }
            var e = new LoggedEvent { Name = name };
            foreach (var p in parameters ?? new Parameter[0]) if (p != null) e.Parameters[p.Name] = p.Value;
            LoggedEvents.Add(e);
        }
    }
}

namespace com.adjust.sdk
{
    public class AdjustConfig
    {
        public const string AdjustAdRevenueSourceAppLovinMAX = "applovin_max_sdk";
    }

    public class AdjustAdRevenue
    {
        public string Source { get; }
        public double? Revenue { get; private set; }
        public string Currency { get; private set; }
        public string AdRevenueNetwork { get; private set; }
        public string AdRevenueUnit { get; private set; }
        public string AdRevenuePlacement { get; private set; }
        public AdjustAdRevenue(string source) { Source = source; }
        public void setRevenue(double amount, string currency) { Revenue = amount; Currency = currency; }
        public void setAdRevenueNetwork(string adRevenueNetwork) => AdRevenueNetwork = adRevenueNetwork;
        public void setAdRevenueUnit(string adRevenueUnit) => AdRevenueUnit = adRevenueUnit;
        public void setAdRevenuePlacement(string adRevenuePlacement) => AdRevenuePlacement = adRevenuePlacement;
        public override string ToString() => $"{Source}: {Revenue} {Currency} ({AdRevenueNetwork}, {AdRevenueUnit}, {AdRevenuePlacement})";
    }

    public static class Adjust
    {
        public static readonly List<AdjustAdRevenue> TrackedAdRevenues = new List<AdjustAdRevenue>();

        static Adjust() { LibraryFrames.OnReset(TrackedAdRevenues.Clear); }

        /// <summary>
        /// Only adds the revenue to TrackedAdRevenues; the Adjust SDK sends it to Adjust's servers.
        /// </summary>
        public static void trackAdRevenue(AdjustAdRevenue adRevenue)
        {
            if (adRevenue == null) return;
            TrackedAdRevenues.Add(adRevenue);
        }
    }
}
