/*
 * A static lookup table from an ad slot, keyed by network, ad type and addition type, to the ad
 * unit id string used on Android. All six entries are for AppLovin with the General addition type,
 * one per ad type, and the dictionary is built once per run.
 */
using System.Collections.Generic;

namespace PelreNo
{
    public static class AdsConfig
    {
        // Ad unit id of each (network, type, addition type), as Applovin.GetIdAds asks for them
        public static readonly Dictionary<(AdsNetwork, AdsType, AdditionAdsType), string> AdsKeyAndroid =
            new Dictionary<(AdsNetwork, AdsType, AdditionAdsType), string>
            {
                { (AdsNetwork.Applovin, AdsType.Banner, AdditionAdsType.General), "a1b2c3d4e5f60001" },
                { (AdsNetwork.Applovin, AdsType.Interstitial, AdditionAdsType.General), "a1b2c3d4e5f60002" },
                { (AdsNetwork.Applovin, AdsType.Mrec, AdditionAdsType.General), "a1b2c3d4e5f60003" },
                { (AdsNetwork.Applovin, AdsType.RewardVideo, AdditionAdsType.General), "a1b2c3d4e5f60004" },
                { (AdsNetwork.Applovin, AdsType.OpenAd, AdditionAdsType.General), "a1b2c3d4e5f60005" },
                { (AdsNetwork.Applovin, AdsType.CollapBanner, AdditionAdsType.General), "a1b2c3d4e5f60006" },
            };
    }
}
