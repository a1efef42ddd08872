/*
 * Defines the ad-network contract that Applovin overrides. Every member is virtual with an inert
 * default: request and show methods do nothing, and each availability check returns false. The two
 * show methods for interstitial and rewarded ads store the caller's callback in a public field,
 * which a subclass invokes later from its SDK events. A subclass therefore calls
 * base.ShowInterstitial or base.ShowRewardvideo to register the callback before showing.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;

namespace PelreNo
{
    public class BaseAds
    {
        /// <summary>
        /// Each field holds only the most recent callback, because each new show call overwrites
        /// it.
        /// </summary>
        public Action callbackRewardvideoDone;
        public Action callbackInterstitialClose;
        /// <summary>
        /// Set by each subclass constructor and used as the first part of the ad-unit key.
        /// </summary>
        protected AdsNetwork adsNetwork;
        
        public virtual void Init()
        {
            
        }
        public virtual void RequestBanner(AdditionAdsType additionType)
        {
           
        }
        public virtual void RequestCollapsibleBanner(AdditionAdsType additionType)
        {
           
        }
      
        public virtual void RequestInterstitial(AdditionAdsType additionType)
        {

        }
        public virtual void RequestRewardvideo(AdditionAdsType additionType)
        {
            
        }
        public virtual void RequestOpenAd(AdditionAdsType additionType)
        {
           
        }
        public virtual void ShowBanner(AdditionAdsType additionType)
        {
           
        }
        
        public virtual void HideBanner(AdditionAdsType additionType)
        {
           
        }
      
        public virtual void ShowCollapBanner(AdditionAdsType additionType)
        {
            
        }
        public virtual void HideCollapBanner(AdditionAdsType additionType)
        {
           
        }
        public virtual void RequestMrec(AdditionAdsType additionType)
        {
           
        }
        public virtual void ShowMrec(AdditionAdsType additionType)
        {
           
        }
        
        public virtual void HideMrec(AdditionAdsType additionType)
        {
           
        }
        
        /// <summary>
        /// Only stores the callback and shows nothing. The subclass decides when to invoke it.
        /// </summary>
        public virtual void ShowInterstitial(AdditionAdsType additionType,Action callbackInterClose)
        {
           callbackInterstitialClose = callbackInterClose;
        }
        public virtual void ShowRewardvideo(AdditionAdsType additionType,Action callbackrewardDone)
        {
           callbackRewardvideoDone = callbackrewardDone;
        }
        public virtual void ShowOpenAd(AdditionAdsType additionType)
        {
            
        }
        /// <summary>
        /// Returns false until overridden, so a network without an implementation is always treated
        /// as having nothing loaded.
        /// </summary>
        public virtual bool IsBannerLoaded(AdditionAdsType additionType)
        {
            return false;
        }
        public virtual bool IsMrecLoaded(AdditionAdsType additionType)
        {
            return false;
        }
        public virtual bool IsBannerCollapLoaded(AdditionAdsType additionType)
        {
            return false;
        }
        public virtual bool IsInterstitialLoaded(AdditionAdsType additionType)
        {
            return false;
        }
        public virtual bool IsRewardVideoLoaded(AdditionAdsType additionType)
        {
            return false;
        }
        
        public virtual bool IsOpenAppLoaded(AdditionAdsType additionType)
        {
            return false;
        }

       

        /// <summary>
        /// Falls back to 6% of screen height. Example: 1920 px tall gives 115.2.
        /// </summary>
        public virtual float GetHeightBanner()
        {
            return Screen.height * 0.06f;
        }

        public virtual bool IsInterstitialCanShow(AdditionAdsType additionType)
        {
            return false;
        }

        public virtual bool IsRewardVideoCanShow(AdditionAdsType additionType)
        {
            return false;
        }
        public virtual bool IsCheckAdsInterAvaible(AdditionAdsType additionType)
        {
            return false;
        }
    }
}
