/*
 * Keeps one persistent AdsManager that owns the ad networks and routes every show request to them.
 * Awake keeps the first instance, then creates and initialises the AppLovin wrapper, the only
 * network registered, so requests for any other network fail at once. ShowAds checks remove-ads,
 * asks the network whether the ad is ready and reports through onDone or onFail; interstitials and
 * rewarded videos hand onDone to the network, the other formats call it at once.
 * OnApplicationPause shows an app-open ad on resume unless causeLeaveGame says an ad caused the
 * pause.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PelreNo
{
    public class AdsManager : MonoBehaviour
    {
        /// <summary>
        /// Set by the first Awake; a duplicate destroys itself, and OnDestroy clears the field only
        /// for the object it points to.
        /// </summary>
        public static AdsManager instance;

        public float lastTimeShowInter;
        public float lastTimeShowReward;
        /// <summary>
        /// While false, every OpenAd request reports failure, though ShowOpenAd is still called.
        /// </summary>
        public bool issCanShowOpenAds;
        public CauseLeaveGame causeLeaveGame = CauseLeaveGame.None;

        private readonly Dictionary<AdsNetwork, BaseAds> adsNetworks = new Dictionary<AdsNetwork, BaseAds>();

        private void Awake()
        {
            if (instance != null && instance != this)
            {
                Destroy(gameObject);
                return;
            }
            instance = this;
            // DontDestroyOnLoad works only on a root object, so a manager placed under a parent
            // lives and dies with that parent.
            if (transform.parent == null)
            {
                DontDestroyOnLoad(gameObject);
            }
            // Applovin's constructor reads AdsManager.instance, so it is created once instance is set
            BaseAds applovin = new Applovin();
            adsNetworks[AdsNetwork.Applovin] = applovin;
            applovin.Init();
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        private void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                return;
            }
            // Back in the game: an app-open ad, unless the game was left to show an ad
            if (causeLeaveGame != CauseLeaveGame.ShowAds)
            {
                ShowAds(AdsNetwork.Applovin, AdsType.OpenAd, AdditionAdsType.General);
            }
            // Reset on every resume, so one ShowAds value suppresses exactly one app-open ad.
            causeLeaveGame = CauseLeaveGame.None;
        }

        private bool IsRemoveAds()
        {
            return DataSaveManager.shopSaveData.isBuyRemoveAds || DataSaveManager.playerSaveData.isBuyRemoveAds;
        }

        public void ShowAds(AdsNetwork network, AdsType type, AdditionAdsType additionType, Action onDone = null, Action onFail = null)
        {
            // An unregistered network always fails; so does every type except RewardVideo when
            // either save says remove-ads was bought.
            if (!adsNetworks.TryGetValue(network, out BaseAds ads) || (type != AdsType.RewardVideo && IsRemoveAds()))
            {
                onFail?.Invoke();
                return;
            }

            // Stays true for CollapBanner, which has no readiness check, so its onDone always
            // runs.
            bool isShown = true;
            switch (type)
            {
                case AdsType.Interstitial:
                    isShown = ads.IsCheckAdsInterAvaible(additionType);
                    if (isShown)
                    {
                        // onDone runs when the interstitial closes
                        ads.ShowInterstitial(additionType, onDone);
                        return;
                    }
                    break;
                case AdsType.RewardVideo:
                    isShown = ads.IsRewardVideoCanShow(additionType);
                    if (isShown)
                    {
                        // onDone runs when the rewarded ad pays out
                        ads.ShowRewardvideo(additionType, () =>
                        {
                            // Only a paid-out reward counts toward today's watched ads, and the
                            // count is saved before the caller's onDone runs.
                            DataSaveManager.dailyRewardSaveData.Today_WatchAds++;
                            DataSaveManager.SaveDailyRewardData();
                            onDone?.Invoke();
                        });
                        return;
                    }
                    break;
                case AdsType.Banner:
                    isShown = ads.IsBannerLoaded(additionType);
                    if (isShown) ads.ShowBanner(additionType);
                    break;
                case AdsType.CollapBanner:
                    ads.ShowCollapBanner(additionType);
                    break;
                case AdsType.Mrec:
                    isShown = ads.IsMrecLoaded(additionType);
                    if (isShown) ads.ShowMrec(additionType);
                    break;
                case AdsType.OpenAd:
                    isShown = issCanShowOpenAds && ads.IsOpenAppLoaded(additionType);
                    // Shows it when ready and allowed, loads it otherwise
                    ads.ShowOpenAd(additionType);
                    break;
            }

            // Reached for Banner, Mrec, CollapBanner and OpenAd, and for an interstitial or reward
            // that wasn't ready; e.g. an unloaded Mrec runs onFail, a loaded one runs onDone at
            // once.
            if (isShown)
            {
                onDone?.Invoke();
            }
            else
            {
                onFail?.Invoke();
            }
        }

        public bool IsRewardVideoCanShow(AdsNetwork network, AdditionAdsType additionType)
        {
            return adsNetworks.TryGetValue(network, out BaseAds ads) && ads.IsRewardVideoCanShow(additionType);
        }

        public void HideMrec(AdsNetwork network, AdditionAdsType additionType)
        {
            if (adsNetworks.TryGetValue(network, out BaseAds ads))
            {
                ads.HideMrec(additionType);
            }
        }
    }
}
