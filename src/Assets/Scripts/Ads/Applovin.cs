/*
 * Wraps the AppLovin MAX SDK as the Applovin ad network behind the shared BaseAds interface. Init
 * registers an SDK-initialized handler, then starts the SDK. When the SDK is ready, that handler
 * wires the global MAX callbacks and creates or loads the app-open, banner, rewarded, interstitial
 * and MREC units. Every callback filters by ad unit id, since MAX events fire for all units.
 * Interstitials and app-open ads share AdsManager.instance.lastTimeShowInter as one cooldown
 * against the remote inter_delay value. Failed interstitial and rewarded loads retry with
 * exponential backoff, and the close and reward callbacks stored by BaseAds are invoked from the
 * SDK events.
 */
using UnityEngine;
using System;
using DG.Tweening;
using Newtonsoft.Json.Linq;
using UnityEngine.SceneManagement;
using Firebase.Analytics;
namespace PelreNo
{
    public class Applovin : BaseAds
    {
        
        private bool isBannerShowing;
        private bool isBannerRequested;
        
        private bool isMrecRequested;
        private bool isMRecShowing;
        
        /// <summary>
        /// Consecutive load-failure counters that set the backoff delay. A successful load for the
        /// same unit resets the counter to zero.
        /// </summary>
        private int interstitialRetryAttempt;
        private int rewardedRetryAttempt;
        private int rewardedInterstitialRetryAttempt;
        private bool isFirstLoadInterAmazon = true;
        /// <summary>
        /// Reads AdsManager.instance, so the manager must exist before this object is built. Both
        /// timestamps start at the current time, so the first interstitial or app-open ad waits a
        /// full inter_delay from construction.
        /// </summary>
        public Applovin() : base()
        {
            adsNetwork = AdsNetwork.Applovin;
            AdsManager.instance.lastTimeShowInter = Time.time;
            AdsManager.instance.lastTimeShowReward = Time.time;
        }
       
        /// <summary>
        /// The handler is attached before InitializeSdk is called, so it is already registered when
        /// the SDK reports completion. All ad units are set up only inside that handler, never
        /// before the SDK is ready.
        /// </summary>
        public override void Init()
        {
            base.Init();
            MaxSdkCallbacks.OnSdkInitializedEvent += (MaxSdkBase.SdkConfiguration sdkConfiguration) =>
            {
                Debug.Log("MAX SDK Initialized");
                InitializeOpenapp(AdditionAdsType.General);
                InitializeBannerAds(AdditionAdsType.General);
                InitializeRewardedAds(AdditionAdsType.General);
                InitializeInterstitialAds(AdditionAdsType.General);
                
                InitializeMRecAds(AdditionAdsType.General);
            };
            string sdkKey  = "YOUR_APPLOVIN_SDK_KEY";
            MaxSdk.SetSdkKey(sdkKey);
            // Initialization completes asynchronously and raises OnSdkInitializedEvent, which runs
            // the unit setup above.
            MaxSdk.InitializeSdk();
        }
        
        /// <summary>
        /// Looks up the ad unit id by the tuple of this network, the ad type and the addition type.
        /// It always reads the Android table, whichever platform is running.
        /// </summary>
        string GetIdAds(AdsType adsType, AdditionAdsType additionAdsType = AdditionAdsType.General)
        {
            return AdsConfig.AdsKeyAndroid[(adsNetwork, adsType, additionAdsType)];
        }
        #region Banner
        /// <summary>
        /// Callbacks and the banner view are set up only for General. isBannerRequested is set for
        /// any type, and IsBannerLoaded reports that flag rather than the SDK's load state.
        /// </summary>
        public void InitializeBannerAds(AdditionAdsType additionType)
        {
            if (additionType == AdditionAdsType.General)
            {
                // Attach Callback
                MaxSdkCallbacks.Banner.OnAdLoadedEvent += (id, adinfo) =>
                {
                    
                    // Banner events arrive for every banner unit, so each handler acts only when
                    // the id matches this unit.
                    if (id.Equals(GetIdAds(AdsType.Banner, additionType)))
                    {
                        Debug.Log("Banner ad loaded");
                    }
                    
                };
                
                MaxSdkCallbacks.Banner.OnAdLoadFailedEvent += (id, errorInfo) =>
                {
                    
                    if (id.Equals(GetIdAds(AdsType.Banner, additionType)))
                    {
                        Debug.Log("Banner ad failed to load with error code: " + errorInfo.Code);
                    }
                    
                };
               
                MaxSdkCallbacks.Banner.OnAdClickedEvent += (id, adinfo) =>
                {
                    
                    if (id.Equals(GetIdAds(AdsType.Banner, additionType)))
                    {
                        Debug.Log("Banner ad clicked");
                    }
                    
                };
                
                // Revenue is passed as the full adInfo to both FirebaseManager trackers. The
                // locals read above it are not used further.
                MaxSdkCallbacks.Banner.OnAdRevenuePaidEvent += (id, adInfo) =>
                {
                    
                    if (id.Equals(GetIdAds(AdsType.Banner, additionType)))
                    {
                       
                        Debug.Log("Banner ad revenue paid");
                        double revenue = adInfo.Revenue;
                        string countryCode = MaxSdk.GetSdkConfiguration().CountryCode;
                        string networkName = adInfo.NetworkName;
                        string adUnitIdentifier = adInfo.AdUnitIdentifier;
                        string placement = adInfo.Placement;
                        FirebaseManager.FirebaseTrackRevenue(adInfo);
                        FirebaseManager.AdjustTrackRevenue(adInfo);
                        
                    }
                };
               
                // Banners are automatically sized to 320x50 on phones and 728x90 on tablets
                MaxSdk.CreateBanner(GetIdAds(AdsType.Banner, additionType), MaxSdkBase.BannerPosition.BottomCenter);

                // Set background or background color for banners to be fully functional
                
                MaxSdk.SetBannerExtraParameter(GetIdAds(AdsType.Banner,additionType), "adaptive_banner", "true");
                // The banner is created at bottom center with adaptive sizing and a black
                // background. It stays hidden until ShowBanner is called.
                MaxSdk.SetBannerBackgroundColor(GetIdAds(AdsType.Banner, additionType), Color.black);
            }
            // This line is reached whether or not additionType is General.
            isBannerRequested = true;
        }
#endregion
        #region Interstitial
        
        /// <summary>
        /// Handlers attach only for General, but the first load below runs for any type. Later
        /// loads are driven by the load-failed, display-failed and hidden events.
        /// </summary>
        void InitializeInterstitialAds(AdditionAdsType additionType)
        {
            if (additionType == AdditionAdsType.General)
            {
                // Attach Callbacks
                MaxSdkCallbacks.Interstitial.OnAdLoadedEvent += (id, adinfo) =>
                {
                    if (id.Equals(GetIdAds(AdsType.Interstitial, additionType)))
                    {
                        Debug.Log("Interstitial loaded");

                        // Reset retry attempt
                        interstitialRetryAttempt = 0;
                    }
                   
                };

                // Each failure increments the counter and schedules another load through a DOTween
                // delayed call, so retries continue until a load succeeds.
                MaxSdkCallbacks.Interstitial.OnAdLoadFailedEvent += (id, errorInfo) =>
                {
                    if (id.Equals(GetIdAds(AdsType.Interstitial, additionType)))
                    {
                        interstitialRetryAttempt++;
                        // The exponent is capped at 6. Attempt 1 waits 2 s, attempt 3 waits 8 s,
                        // and attempt 6 or later waits 64 s.
                        double retryDelay = Math.Pow(2, Math.Min(6, interstitialRetryAttempt));

                        Debug.Log("Interstitial failed to load with error code: " + errorInfo.Code);
                        DOVirtual.DelayedCall((float) retryDelay, (() =>
                        {
                            LoadInterstitial(additionType);
                        }));
                }
                    
                };

                // The close callback is invoked even when display fails, so the caller resumes as
                // if the ad had closed. A new ad is then requested.
                MaxSdkCallbacks.Interstitial.OnAdDisplayFailedEvent += (id, errorInfo, adInfo) =>
                {
                    
                    if (id.Equals(GetIdAds(AdsType.Interstitial, additionType)))
                    {
                        callbackInterstitialClose?.Invoke();
                        LoadInterstitial(additionType);
                    }
                   
                }; 
                // On close, the caller's callback runs, the next interstitial is loaded, and the
                // shared cooldown restarts from now.
                MaxSdkCallbacks.Interstitial.OnAdHiddenEvent += (id, adinfo) =>
                {
                    if (id.Equals(GetIdAds(AdsType.Interstitial, additionType)))
                    {
                        
                        callbackInterstitialClose?.Invoke();
                        LoadInterstitial(additionType);
                        AdsManager.instance.lastTimeShowInter =  Time.time;
                    }
                   
                };
                MaxSdkCallbacks.Interstitial.OnAdRevenuePaidEvent += (id, adInfo) =>
                {
                    
                    if (id.Equals(GetIdAds(AdsType.Interstitial, additionType)))
                    {
                       
                        Debug.Log("Interstitial revenue paid");
                        double revenue = adInfo.Revenue;
                        string countryCode = MaxSdk.GetSdkConfiguration().CountryCode;
                     string networkName = adInfo.NetworkName;
                        string adUnitIdentifier = adInfo.AdUnitIdentifier;
                        string placement = adInfo.Placement;
                        FirebaseManager.FirebaseTrackRevenue(adInfo);
                        FirebaseManager.AdjustTrackRevenue(adInfo);
                    }
                };
                MaxSdkCallbacks.Interstitial.OnAdDisplayedEvent += (id, adInfo) =>
                {
                   
                  
                };
            }
            // Load the first interstitial
            MaxSdk.LoadInterstitial(GetIdAds(AdsType.Interstitial, additionType));
        }
#endregion
        #region Rewardvideo
        /// <summary>
        /// Mirrors the interstitial setup. The reward callback runs only from
        /// OnAdReceivedRewardEvent, not when the ad closes, so closing early gives no reward.
        /// </summary>
        void InitializeRewardedAds(AdditionAdsType additionType)
        {
            if (additionType == AdditionAdsType.General)
            {
                // Attach Callbacks
                MaxSdkCallbacks.Rewarded.OnAdLoadedEvent += (id, adinfo) =>
                {
                    
                    if (id.Equals(GetIdAds(AdsType.RewardVideo ,additionType)))
                    {
                        Debug.Log("Rewarded ad loaded");
                        rewardedRetryAttempt = 0;
                    }
                    
                };

                MaxSdkCallbacks.Rewarded.OnAdLoadFailedEvent += (id, errorInfo) =>
                {
                    
                    if (id.Equals(GetIdAds(AdsType.RewardVideo, additionType)))
                    {
                        // Rewarded ad failed to load 
                        // AppLovin recommends that you retry with exponentially higher delays up to a maximum delay (in this case 64 seconds).
                        rewardedRetryAttempt++;
                        // Same backoff as interstitials: 2^min(6, attempt) seconds, so 2, 4, 8 …
                        // up to 64 s.
                        double retryDelay = Math.Pow(2, Math.Min(6, rewardedRetryAttempt));

                        Debug.Log("Rewarded ad failed to load with error code: " + errorInfo.Code);
                        DOVirtual.DelayedCall((float) retryDelay, (() =>
                        {
                            LoadRewardedAd(additionType);
                        }));
                }
                    
                };

                MaxSdkCallbacks.Rewarded.OnAdDisplayFailedEvent += (id, errorInfo, adinfo) =>
                {
                    
                    if (id.Equals(GetIdAds(AdsType.RewardVideo,additionType)))
                    {
                        Debug.Log("Rewarded ad failed to display with error code: " + errorInfo.Code);
                        LoadRewardedAd(additionType);
                    }
                   
                };
                MaxSdkCallbacks.Rewarded.OnAdDisplayedEvent += (id, adinfo) =>
                {
                    if (id.Equals(GetIdAds(AdsType.RewardVideo, additionType)))
                    {
                        
                    }
                
                };
                MaxSdkCallbacks.Rewarded.OnAdClickedEvent += (id, adinfo) =>
                {
                    if (id.Equals(GetIdAds(AdsType.RewardVideo, additionType)))
                    {
                    
                    }
                
                };
               
                MaxSdkCallbacks.Rewarded.OnAdHiddenEvent += (id, adinfo) =>
                {
                    
                    if (id.Equals(GetIdAds(AdsType.RewardVideo, additionType)))
                    {
                        Debug.Log("Rewarded ad dismissed");
                        // Closing a rewarded ad restarts the shared interstitial/app-open
                        // cooldown, not lastTimeShowReward.
                        AdsManager.instance.lastTimeShowInter =  Time.time;
                        LoadRewardedAd(additionType);
                    }
                    
                };
                // The callback stored by ShowRewardvideo through BaseAds is invoked here. The
                // null-conditional call does nothing if no callback was set.
                MaxSdkCallbacks.Rewarded.OnAdReceivedRewardEvent += (id, reward, adinfo) =>
                {
                    
                    if (id.Equals(GetIdAds(AdsType.RewardVideo,additionType)))
                    {
                        
                        callbackRewardvideoDone?.Invoke();
                       
                        Debug.Log("Rewarded ad received reward");
                    }
                    
                };
                MaxSdkCallbacks.Rewarded.OnAdRevenuePaidEvent += (id, adInfo) =>
                {
                    
                    if (id.Equals(GetIdAds(AdsType.RewardVideo,additionType)))
                    {
                        Debug.Log("Rewarded ad revenue paid");
                        double revenue = adInfo.Revenue;
                        string countryCode = MaxSdk.GetSdkConfiguration().CountryCode;
                        string networkName = adInfo.NetworkName;
                        string adUnitIdentifier = adInfo.AdUnitIdentifier;
                        string placement = adInfo.Placement;
                        FirebaseManager.FirebaseTrackRevenue(adInfo);
                        FirebaseManager.AdjustTrackRevenue(adInfo);
                    }
                };
            }

            // Load the first rewarded ad
            MaxSdk.LoadRewardedAd(GetIdAds(AdsType.RewardVideo,additionType));
        }

        #endregion
       
        
        
        /// <summary>
        /// Left empty because the banner and MREC are created once in their Initialize methods
        /// after the SDK starts.
        /// </summary>
        public override void RequestBanner(AdditionAdsType additionType)
        {
            
        }
        public override void RequestMrec(AdditionAdsType additionType)
        {
             
        }
       
        /// <summary>
        /// The base call is a no-op in BaseAds, so the work is a direct load of the interstitial
        /// unit.
        /// </summary>
        public override void RequestInterstitial(AdditionAdsType additionType)
        {
            base.RequestInterstitial(additionType);
            LoadInterstitial(additionType);
        }
       
        public override void RequestRewardvideo(AdditionAdsType additionType)
        {
            base.RequestRewardvideo(additionType);
            LoadRewardedAd(additionType);
        }
        public override void ShowBanner(AdditionAdsType additionType)
        {
            MaxSdk.ShowBanner(GetIdAds(AdsType.Banner, additionType));
        }
        public override void HideBanner(AdditionAdsType additionType)
        {
            base.HideBanner(additionType);
            MaxSdk.HideBanner(GetIdAds(AdsType.Banner, additionType));
        }
       
        /// <summary>
        /// The cooldown is checked first. The base call then stores the close callback before the
        /// readiness check, so if no ad is ready the callback is kept but not invoked here.
        /// </summary>
        public override void ShowInterstitial(AdditionAdsType additionType, Action callbackInterClose)
        {
            // Example: with inter_delay 30 and the last show at 100 s, a call at 120 s gives 20 <
            // 30 and returns without showing anything.
            if (Time.time - AdsManager.instance.lastTimeShowInter < FirebaseRemoteConfigManager.Instance.allConfigData.inter_delay)
                return;
            base.ShowInterstitial(additionType, callbackInterClose);
            if (MaxSdk.IsInterstitialReady(GetIdAds(AdsType.Interstitial, additionType)))
            {
                // Marks the upcoming app pause as caused by an ad, for AdsManager to read. The
                // cooldown timestamp is set at show time and set again when the ad is hidden.
                AdsManager.instance.causeLeaveGame = CauseLeaveGame.ShowAds;
                AdsManager.instance.lastTimeShowInter =  Time.time;
                MaxSdk.ShowInterstitial(GetIdAds(AdsType.Interstitial, additionType));
            }
           
        }
        /// <summary>
        /// Uses a strict greater-than against inter_delay and also requires a ready ad. With
        /// inter_delay 30 and the last show at 100 s, it returns true only after 130 s.
        /// </summary>
        public override bool IsCheckAdsInterAvaible(AdditionAdsType additionType)
        {
            if (Time.time - AdsManager.instance.lastTimeShowInter > FirebaseRemoteConfigManager.Instance.allConfigData.inter_delay && MaxSdk.IsInterstitialReady(GetIdAds(AdsType.Interstitial, additionType)))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        public override bool IsRewardVideoCanShow(AdditionAdsType additionType)
        {
            if (MaxSdk.IsRewardedAdReady(GetIdAds(AdsType.RewardVideo, additionType)))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// The callback is stored through base only when an ad is ready, so a call without a ready
        /// ad leaves the previous callback in place.
        /// </summary>
        public override void ShowRewardvideo(AdditionAdsType additionType, Action callbackrewardDone)
        {
            if (Time.time - AdsManager.instance.lastTimeShowReward < 0)
                return;
            if (MaxSdk.IsRewardedAdReady(GetIdAds(AdsType.RewardVideo,additionType)))
            {
                base.ShowRewardvideo(additionType, callbackrewardDone);
                AdsManager.instance.causeLeaveGame = CauseLeaveGame.ShowAds;
                MaxSdk.ShowRewardedAd(GetIdAds(AdsType.RewardVideo, additionType));
                AdsManager.instance.lastTimeShowReward = Time.time;
            }
          
        }
        
        /// <summary>
        /// Returns the flag set during initialization, not whether a banner has actually loaded.
        /// </summary>
        public override bool IsBannerLoaded(AdditionAdsType additionType)
        {
            return isBannerRequested;
        }
        public override bool IsMrecLoaded(AdditionAdsType additionType)
        {
            return isMrecRequested;
        }

        public override bool IsInterstitialLoaded(AdditionAdsType additionType)
        {
            return MaxSdk.IsInterstitialReady(GetIdAds(AdsType.Interstitial,additionType));
        }
        public override bool IsRewardVideoLoaded(AdditionAdsType additionType)
        {
            return MaxSdk.IsRewardedAdReady(GetIdAds(AdsType.RewardVideo, additionType));
        }

        

        
        /// <summary>
        /// Scales the SDK's adaptive banner height by dpi/160. At 320 dpi the factor is 2, so a
        /// height of 50 becomes 100.
        /// </summary>
        public static float GetBannerHeight() {
            float dpi = Screen.dpi;
            float density = dpi / 160;
            return MaxSdkUtils.GetAdaptiveBannerHeight() * density;
        }
        
        private void LoadRewardedAd(AdditionAdsType additionType)
        {
            MaxSdk.LoadRewardedAd(GetIdAds(AdsType.RewardVideo, additionType));
        }
        
        private void LoadInterstitial(AdditionAdsType additionType)
        {
            MaxSdk.LoadInterstitial(GetIdAds(AdsType.Interstitial, additionType));
        }
        
        /// <summary>
        /// The hidden handler reloads regardless of id, so the next app-open ad is always being
        /// fetched after one closes. Revenue is filtered by the configured unit id.
        /// </summary>
        private void InitializeOpenapp(AdditionAdsType additionType)
        {
            MaxSdkCallbacks.AppOpen.OnAdHiddenEvent += (id, info) =>
            {
                MaxSdk.LoadAppOpenAd(GetIdAds(AdsType.OpenAd, AdditionAdsType.General));
            };
            MaxSdkCallbacks.AppOpen.OnAdRevenuePaidEvent += (id, adInfo) =>
            {
                if (id.Equals(GetIdAds(AdsType.OpenAd, additionType)))
                {
                    Debug.Log("Open ad revenue paid");
                    double revenue = adInfo.Revenue;
                    string countryCode = MaxSdk.GetSdkConfiguration().CountryCode;
                    string networkName = adInfo.NetworkName;
                    string adUnitIdentifier = adInfo.AdUnitIdentifier;
                    string placement = adInfo.Placement;
                    FirebaseManager.FirebaseTrackRevenue(adInfo);
                    FirebaseManager.AdjustTrackRevenue(adInfo);
                    
                }
            };
            MaxSdk.LoadAppOpenAd(GetIdAds(AdsType.OpenAd, AdditionAdsType.General));
        }
        public override bool IsOpenAppLoaded(AdditionAdsType additionType)
        {
            return MaxSdk.IsAppOpenAdReady(GetIdAds(AdsType.OpenAd, additionType));
        }
        
       
        /// <summary>
        /// Gated by the same cooldown as interstitials and by AdsManager's issCanShowOpenAds flag.
        /// A successful show restarts that shared cooldown, so an app-open ad also delays the next
        /// interstitial.
        /// </summary>
        public override void ShowOpenAd(AdditionAdsType additionType)
        {
            if (Time.time - AdsManager.instance.lastTimeShowInter < FirebaseRemoteConfigManager.Instance.allConfigData.inter_delay || !AdsManager.instance.issCanShowOpenAds)
                return;
            base.ShowOpenAd(additionType);
            if (MaxSdk.IsAppOpenAdReady(GetIdAds(AdsType.OpenAd, additionType)))
            {
                AdsManager.instance.causeLeaveGame = CauseLeaveGame.ShowAds;
                MaxSdk.ShowAppOpenAd(GetIdAds(AdsType.OpenAd, additionType));
                AdsManager.instance.lastTimeShowInter = Time.time;
            }
            else
            {
                // When no ad is ready, a load is requested so a later call can show one. Nothing
                // is shown on this call.
                MaxSdk.LoadAppOpenAd(GetIdAds(AdsType.OpenAd, additionType));
            }
        }
        #region MREC

        /// <summary>
        /// Unlike the other initializers, there is no General check, so callbacks attach and the
        /// General MREC is created whichever type is passed.
        /// </summary>
        private void InitializeMRecAds(AdditionAdsType additionType)
        {
            // Attach Callbacks
            MaxSdkCallbacks.MRec.OnAdLoadedEvent += (id, adinfo) =>
            {
                if (id.Equals(GetIdAds(AdsType.Mrec, additionType)))
                {
                    Debug.Log("Mrec ad loaded");
                }
                
            };
            
            MaxSdkCallbacks.MRec.OnAdLoadFailedEvent += (id, errorInfo) =>
            {
                if (id.Equals(GetIdAds(AdsType.Mrec, additionType)))
                {
                    Debug.Log("Mrec ad failed to load with error code: " + errorInfo.Code);
                }
                
            };
           
            MaxSdkCallbacks.MRec.OnAdClickedEvent += (id, adinfo) =>
            {
                
                if (id.Equals(GetIdAds(AdsType.Mrec,additionType)))
                {
                    Debug.Log("Mrec ad clicked");
                }
                
            };
            
            // Forwards the full adInfo to both FirebaseManager revenue trackers, the same as the
            // other ad types.
            MaxSdkCallbacks.MRec.OnAdRevenuePaidEvent += (id, adInfo) =>
            {
                if (id.Equals(GetIdAds(AdsType.Mrec,additionType)))
                {
                    
                    Debug.Log("MRec ad revenue paid");
                    double revenue = adInfo.Revenue;
                    string countryCode = MaxSdk.GetSdkConfiguration().CountryCode;
                    string networkName = adInfo.NetworkName;
                    string adUnitIdentifier = adInfo.AdUnitIdentifier;
                    string placement = adInfo.Placement;
                    
                    Debug.Log("Mrec ad revenue paid");
                        FirebaseManager.FirebaseTrackRevenue(adInfo);
                        FirebaseManager.AdjustTrackRevenue(adInfo);
                }
            };
            
            // MRECs are sized to 300x250 on phones and tablets
            MaxSdk.CreateMRec(GetIdAds(AdsType.Mrec, AdditionAdsType.General), MaxSdkBase.AdViewPosition.BottomCenter);
            
            // The MREC is created at bottom center and stays hidden until shown. This flag is what
            // IsMrecLoaded returns.
            isMrecRequested = true;
        }

        /// <summary>
        /// Calls the SDK directly and does not update isMRecShowing.
        /// </summary>
        public override void ShowMrec(AdditionAdsType additionType)
        {
            MaxSdk.ShowMRec(GetIdAds(AdsType.Mrec, additionType));
           
        }

        public override void HideMrec(AdditionAdsType additionType)
        {
            base.HideMrec(additionType);
            MaxSdk.HideMRec(GetIdAds(AdsType.Mrec, additionType));
           
        }

        /// <summary>
        /// Shows or hides the General MREC based on isMRecShowing, then flips the flag. The flag
        /// tracks only calls made through this method.
        /// </summary>
        private void ToggleMRecVisibility()
        {
            if ( !isMRecShowing )
            {
                MaxSdk.ShowMRec(GetIdAds(AdsType.Mrec, AdditionAdsType.General));
            }
            else
            {
                
                MaxSdk.HideMRec(GetIdAds(AdsType.Mrec, AdditionAdsType.General));
            }

            isMRecShowing = !isMRecShowing;
        }

        #endregion
        }
}
