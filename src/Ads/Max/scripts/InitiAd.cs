using UnityEngine;
using UnityEngine.Events;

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
