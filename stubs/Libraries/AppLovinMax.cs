// Stand-in for the AppLovin MAX Unity SDK (MaxSdk, here always its editor form MaxSdkUnityEditor): initializing fires
// the initialized event; loading an ad unit makes it ready and fires its loaded event on the next frame;
// showing a ready ad fires displayed, revenue paid, reward (rewarded ads) and hidden on the next frame, after
// which the ad unit must be loaded again. Shown ads are kept in MaxSdkUnityEditor.ShownAds.
using System;
using System.Collections.Generic;
using UnityEngine;

public class MaxSdkBase
{
    public enum BannerPosition { BottomCenter }
    public enum AdViewPosition { BottomCenter }
    public enum ErrorCode { Unspecified = -1, FullscreenAdAlreadyShowing = -23, FullscreenAdNotReady = -24 }

    public class SdkConfiguration
    {
        public string CountryCode;
    }

    public class AdInfo
    {
        public string AdUnitIdentifier { get; internal set; }
        public string AdFormat { get; internal set; }
        public string NetworkName { get; internal set; }
        public string Placement { get; internal set; }
        public double Revenue { get; internal set; }
    }

    public class ErrorInfo
    {
        public ErrorCode Code { get; internal set; }
    }

    public struct Reward { }
}

public class MaxSdkUnityEditor : MaxSdkBase
{
    // Revenue that each impression pays in the editor (USD).
    public static double ImpressionRevenue = 0.001;
    public static readonly List<AdInfo> ShownAds = new List<AdInfo>();
    public static bool IsInitialized { get; private set; }
    static readonly HashSet<string> ready = new HashSet<string>(), showingViews = new HashSet<string>();
    static readonly Dictionary<string, string> viewFormats = new Dictionary<string, string>();
    static bool fullscreenShowing;

    static MaxSdkUnityEditor()
    {
        LibraryFrames.OnReset(() =>
        {
            ShownAds.Clear(); ready.Clear(); showingViews.Clear(); viewFormats.Clear();
            IsInitialized = false; fullscreenShowing = false;
        });
    }

    /// <summary>
    /// The key is ignored, so initializing succeeds with any key or none; the MAX SDK initializes
    /// with the key it is given.
    /// </summary>
    public static void SetSdkKey(string sdkKey) { }

    public static void InitializeSdk()
    {
        LibraryFrames.Call(1, () =>
        {
            IsInitialized = true;
            MaxSdkCallbacks.OnSdkInitializedEvent?.Invoke(GetSdkConfiguration());
        });
    }

    /// <summary>
    /// Always reports "US", where the MAX SDK reports the country it resolved for the device.
    /// </summary>
    public static SdkConfiguration GetSdkConfiguration() => new SdkConfiguration { CountryCode = "US" };

    /// <summary>
    /// Every AdInfo names the AppLovin network and pays ImpressionRevenue, where the MAX SDK
    /// reports the network that served the ad and that impression's own revenue.
    /// </summary>
    static AdInfo Info(string id, string format) => new AdInfo
    {
        AdUnitIdentifier = id, AdFormat = format, NetworkName = "AppLovin", Placement = "", Revenue = ImpressionRevenue
    };

    static void Load(string id, string format, MaxSdkCallbacks.FullscreenEvents events)
    {
        LibraryFrames.Call(1, () =>
        {
            if (!IsInitialized)
            {
                events.OnAdLoadFailedEvent?.Invoke(id, new ErrorInfo { Code = ErrorCode.Unspecified });
                return;
            }
            ready.Add(format + id);
            events.OnAdLoadedEvent?.Invoke(id, Info(id, format));
        });
    }

    static void Show(string id, string format, MaxSdkCallbacks.FullscreenEvents events, bool rewards)
    {
        var info = Info(id, format);
        if (fullscreenShowing || !ready.Remove(format + id))
        {
            var code = fullscreenShowing ? ErrorCode.FullscreenAdAlreadyShowing : ErrorCode.FullscreenAdNotReady;
            LibraryFrames.Call(1, () => events.OnAdDisplayFailedEvent?.Invoke(id, new ErrorInfo { Code = code }, info));
            return;
        }
        fullscreenShowing = true;
        ShownAds.Add(info);
        LibraryFrames.Call(1, () =>
        {
            events.OnAdDisplayedEvent?.Invoke(id, info);
            events.OnAdRevenuePaidEvent?.Invoke(id, info);
            if (rewards) events.OnAdReceivedRewardEvent?.Invoke(id, new Reward(), info);
            fullscreenShowing = false;
            events.OnAdHiddenEvent?.Invoke(id, info);
        });
    }

    public static void LoadInterstitial(string adUnitIdentifier) => Load(adUnitIdentifier, "INTER", MaxSdkCallbacks.Interstitial);
    public static bool IsInterstitialReady(string adUnitIdentifier) => ready.Contains("INTER" + adUnitIdentifier);
    public static void ShowInterstitial(string adUnitIdentifier) => Show(adUnitIdentifier, "INTER", MaxSdkCallbacks.Interstitial, false);
    public static void LoadRewardedAd(string adUnitIdentifier) => Load(adUnitIdentifier, "REWARDED", MaxSdkCallbacks.Rewarded);
    public static bool IsRewardedAdReady(string adUnitIdentifier) => ready.Contains("REWARDED" + adUnitIdentifier);
    public static void ShowRewardedAd(string adUnitIdentifier) => Show(adUnitIdentifier, "REWARDED", MaxSdkCallbacks.Rewarded, true);
    public static void LoadAppOpenAd(string adUnitIdentifier) => Load(adUnitIdentifier, "APPOPEN", MaxSdkCallbacks.AppOpen);
    public static bool IsAppOpenAdReady(string adUnitIdentifier) => ready.Contains("APPOPEN" + adUnitIdentifier);
    public static void ShowAppOpenAd(string adUnitIdentifier) => Show(adUnitIdentifier, "APPOPEN", MaxSdkCallbacks.AppOpen, false);

    // Banners and MRECs load when created; each show is an impression that pays.
    static void CreateView(string id, string format, MaxSdkCallbacks.ViewEvents events)
    {
        viewFormats[id] = format;
        Load(id, format, events);
    }

    static void ShowView(string id, MaxSdkCallbacks.ViewEvents events)
    {
        if (!viewFormats.TryGetValue(id, out var format) || !showingViews.Add(id)) return;
        var info = Info(id, format);
        ShownAds.Add(info);
        LibraryFrames.Call(1, () => { if (ready.Contains(format + id)) events.OnAdRevenuePaidEvent?.Invoke(id, info); });
    }

    public static void CreateBanner(string adUnitIdentifier, BannerPosition bannerPosition) => CreateView(adUnitIdentifier, "BANNER", MaxSdkCallbacks.Banner);
    /// <summary>
    /// Ignored here, as is the background color below; the MAX SDK applies both to the banner.
    /// </summary>
    public static void SetBannerExtraParameter(string adUnitIdentifier, string key, string value) { }
    public static void SetBannerBackgroundColor(string adUnitIdentifier, Color color) { }
    public static void ShowBanner(string adUnitIdentifier) => ShowView(adUnitIdentifier, MaxSdkCallbacks.Banner);
    public static void HideBanner(string adUnitIdentifier) => showingViews.Remove(adUnitIdentifier);
    public static void CreateMRec(string adUnitIdentifier, AdViewPosition mrecPosition) => CreateView(adUnitIdentifier, "MREC", MaxSdkCallbacks.MRec);
    public static void ShowMRec(string adUnitIdentifier) => ShowView(adUnitIdentifier, MaxSdkCallbacks.MRec);
    public static void HideMRec(string adUnitIdentifier) => showingViews.Remove(adUnitIdentifier);
}

public class MaxSdk : MaxSdkUnityEditor { }

public static class MaxSdkCallbacks
{
    public class FullscreenEvents
    {
        public Action<string, MaxSdkBase.AdInfo> OnAdLoadedEvent, OnAdDisplayedEvent, OnAdHiddenEvent, OnAdClickedEvent, OnAdRevenuePaidEvent;
        public Action<string, MaxSdkBase.ErrorInfo> OnAdLoadFailedEvent;
        public Action<string, MaxSdkBase.ErrorInfo, MaxSdkBase.AdInfo> OnAdDisplayFailedEvent;
        public Action<string, MaxSdkBase.Reward, MaxSdkBase.AdInfo> OnAdReceivedRewardEvent;
    }

    public class ViewEvents : FullscreenEvents { }

    public static Action<MaxSdkBase.SdkConfiguration> OnSdkInitializedEvent;
    public static FullscreenEvents Interstitial { get; private set; } = new FullscreenEvents();
    public static FullscreenEvents Rewarded { get; private set; } = new FullscreenEvents();
    public static FullscreenEvents AppOpen { get; private set; } = new FullscreenEvents();
    public static ViewEvents Banner { get; private set; } = new ViewEvents();
    public static ViewEvents MRec { get; private set; } = new ViewEvents();

    static MaxSdkCallbacks()
    {
        LibraryFrames.OnReset(() =>
        {
            OnSdkInitializedEvent = null;
            Interstitial = new FullscreenEvents(); Rewarded = new FullscreenEvents(); AppOpen = new FullscreenEvents();
            Banner = new ViewEvents(); MRec = new ViewEvents();
        });
    }
}

public static class MaxSdkUtils
{
    // The adaptive banner's height in density-independent pixels, for the screen's width.
    public static float GetAdaptiveBannerHeight()
    {
        // Gives only 90 (from 728 dp wide) or 50 and takes no width, unlike the MAX SDK's optional
        // width argument; e.g. 1080 px at 480 dpi is 1080 / 3 = 360 dp, so 50.
        float width = Screen.width / Mathf.Max(1f, Screen.dpi / 160f);
        return width >= 728f ? 90f : 50f;
    }
}
