/*
 * Enums naming two ad networks, six ad formats and one extra ad category, each numbered from zero
 * by default.
 */
using UnityEngine;
using UnityEngine.Events;

namespace PelreNo
{
    public enum AdsNetwork 
    {
        Admob,
        Applovin
    }
    public enum AdsType 
    {
        Banner,
        Interstitial,
        Mrec,
        RewardVideo,
        OpenAd,
        CollapBanner,
    }

    public enum AdditionAdsType
    {
        General
    }
}
