/*
 * Runs the shop panel. Start fills each price label from Purchaser's price text for its product,
 * shows the saved coin balance, hides one-time offers already owned, and picks the free-coin or
 * ad-coin button. Each Buy method logs a "Click" event and passes its product to
 * Purchaser.OnPurchaseProduct with two lambdas. The first lambda adds rewards to
 * DataSaveManager.playerSaveData, saves, refreshes CoinManager and the local coin label, and logs
 * "Success". The second only writes a log line. One-time packs also set a flag in shopSaveData, so
 * UpdateStatusBuy keeps their entry hidden on later loads, and the daily coin buttons share
 * dailyRewardSaveData.m_claimCoinFreeToday as a claim counter.
 */
using PelreNo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ShopContent : MonoBehaviour
{
    /// <summary>
    /// Price labels for the bundle packs; each is filled once in Start from the matching Purchaser
    /// product.
    /// </summary>
    [SerializeField] private Text txtPrice_PackBeginner;
    [SerializeField] private Text txtPrice_PackSmall;
    [SerializeField] private Text txtPrice_PackMedium;
    [SerializeField] private Text txtPrice_PackRemove;
    [SerializeField] private Text txtPrice_SuperPack;
    [SerializeField] private Text txtPrice_SkinPack;
    
    /// <summary>
    /// Price labels for the five coin-only packs, in the same order as coin_pack_1 to coin_pack_5.
    /// </summary>
    [SerializeField] private Text txtPrice_PackCoin_1;
    [SerializeField] private Text txtPrice_PackCoin_2;
    [SerializeField] private Text txtPrice_PackCoin_3;
    [SerializeField] private Text txtPrice_PackCoin_4;
    [SerializeField] private Text txtPrice_PackCoin_5;
    
    /// <summary>
    /// Shop-local coin label, rewritten from m_coin after every grant; CoinManager.UpdateUICoin
    /// refreshes its own display separately.
    /// </summary>
    [SerializeField] private TextMeshProUGUI txtCoin;

    /// <summary>
    /// Root objects of the one-time offers; each is deactivated once its purchase flag is set.
    /// </summary>
    [SerializeField] private GameObject GO_IAPRemoveAds;
    [SerializeField] private GameObject GO_IAPBeginner;
    [SerializeField] private GameObject GO_IAPSkinHole;

    /// <summary>
    /// UpdateCoinFreeDaily keeps exactly one of these two buttons active.
    /// </summary>
    [SerializeField] private GameObject GO_Button_Coin_Free;
    [SerializeField] private GameObject GO_Button_Coin_Ads;

    // Start is called before the first frame update
    void Start()
    {
        // Start runs once per object lifetime, so these labels are set when the panel first starts
        // and are not refreshed on later enables.
        txtPrice_PackBeginner.text = Purchaser.instance.GetPriceText(Purchaser.instance.beginner_pack);
        txtPrice_PackSmall.text = Purchaser.instance.GetPriceText(Purchaser.instance.small_pack);
        txtPrice_PackMedium.text = Purchaser.instance.GetPriceText(Purchaser.instance.medium_pack);
        txtPrice_PackRemove.text = Purchaser.instance.GetPriceText(Purchaser.instance.remove_ads);
        txtPrice_SuperPack.text = Purchaser.instance.GetPriceText(Purchaser.instance.super_pack);
        txtPrice_SkinPack.text = Purchaser.instance.GetPriceText(Purchaser.instance.skin_pack);
        
        txtPrice_PackCoin_1.text = Purchaser.instance.GetPriceText(Purchaser.instance.coin_pack_1);
        txtPrice_PackCoin_2.text = Purchaser.instance.GetPriceText(Purchaser.instance.coin_pack_2);
        txtPrice_PackCoin_3.text = Purchaser.instance.GetPriceText(Purchaser.instance.coin_pack_3);
        txtPrice_PackCoin_4.text = Purchaser.instance.GetPriceText(Purchaser.instance.coin_pack_4);
        txtPrice_PackCoin_5.text = Purchaser.instance.GetPriceText(Purchaser.instance.coin_pack_5);
        
        // The balance shown here is whatever is saved at Start; UpdateStatusBuy below writes the
        // same value again.
        txtCoin.text =  DataSaveManager.playerSaveData.m_coin.ToString();

        // Hides owned offers first, then chooses the daily coin button from the saved claim count.
        UpdateStatusBuy();
        UpdateCoinFreeDaily();
    }

    private void OnEnable()
    {
        // OnEnable fires on every enable, so each opening of the panel is logged, unlike the
        // one-time setup in Start.
        FirebaseEventManager.Instance.Firebase_LogMenuClick("Menu_Shop");
    }

    /// <summary>
    /// Only ever deactivates offers, never reactivates them, so an offer hidden in this session
    /// stays hidden. It also resyncs the coin label, which lets outside code call it after a
    /// change.
    /// </summary>
    public void UpdateStatusBuy()
    {
        if (DataSaveManager.shopSaveData.isBuyBeginnerPack)
        {
            GO_IAPBeginner.SetActive(false);
        }

        if (DataSaveManager.shopSaveData.isBuyRemoveAds)
        {
            GO_IAPRemoveAds.SetActive(false);
        }

        if (DataSaveManager.shopSaveData.isBuyHoleSkin)
        {
            GO_IAPSkinHole.SetActive(false);
        }
        
        txtCoin.text =  DataSaveManager.playerSaveData.m_coin.ToString();
    }
    
    /// <summary>
    /// One-time bundle whose flag is stored in shopSaveData, so Start hides it on every later run.
    /// </summary>
    public void BuyBegninerPack()
    {
        FirebaseEventManager.Instance.Firebase_LogShopIAP("IAP_BeginnerPack", "Click");
        
        Purchaser.instance.OnPurchaseProduct(Purchaser.instance.beginner_pack, () =>
        {
            // Grants 10 of each of the six booster counters plus 5000 coins, and saves before any
            // UI work. If a UI call throws, the grant is already persisted.
            DataSaveManager.playerSaveData.m_booster_Freeze += 10;
            DataSaveManager.playerSaveData.m_booster_Indicator += 10;
            DataSaveManager.playerSaveData.m_booster_Magnet += 10;
            DataSaveManager.playerSaveData.m_flash += 10;
            DataSaveManager.playerSaveData.m_addtime += 10;
            DataSaveManager.playerSaveData.m_booster_UpSize += 10;
            DataSaveManager.playerSaveData.m_coin += 5000;
            DataSaveManager.SavePlayerData();
            
            CoinManager.Instance.UpdateUICoin();
            // Plays a 15-coin fly animation from CoinManager's spawn point toward this panel's
            // coin label.
            CoinManager.Instance.SpawnCoin(15, CoinManager.Instance.tfSpawnCoin.GetComponent<RectTransform>(), txtCoin.GetComponent<RectTransform>());

            // The ownership flag lives in shop data and is saved with its own call, separate from
            // the player data save above.
            DataSaveManager.shopSaveData.isBuyBeginnerPack = true;
            DataSaveManager.SaveShopData();
            
            txtCoin.text =  DataSaveManager.playerSaveData.m_coin.ToString();

            GO_IAPBeginner.SetActive(false);
            
            FirebaseEventManager.Instance.Firebase_LogShopIAP("IAP_BeginnerPack", "Success");
        }, () =>
           {
               Debug.Log("UnSuccessful");
           });
    }
    
    /// <summary>
    /// Repeatable pack with no ownership flag: 2 of each booster plus 2000 coins per purchase. For
    /// example, 500 coins becomes 2500.
    /// </summary>
    public void BuySmallPack()
    {
        FirebaseEventManager.Instance.Firebase_LogShopIAP("IAP_SmallPack", "Click");
        Purchaser.instance.OnPurchaseProduct(Purchaser.instance.small_pack, () =>
        {
            DataSaveManager.playerSaveData.m_booster_Freeze += 2;
            DataSaveManager.playerSaveData.m_booster_Indicator += 2;
            DataSaveManager.playerSaveData.m_booster_Magnet += 2;
            DataSaveManager.playerSaveData.m_flash += 2;
            DataSaveManager.playerSaveData.m_addtime += 2;
            DataSaveManager.playerSaveData.m_booster_UpSize += 2;
            DataSaveManager.playerSaveData.m_coin += 2000;
            DataSaveManager.SavePlayerData();
            
            CoinManager.Instance.UpdateUICoin();
            
            txtCoin.text =  DataSaveManager.playerSaveData.m_coin.ToString();
            
            FirebaseEventManager.Instance.Firebase_LogShopIAP("IAP_SmallPack", "Success");
            
            CoinManager.Instance.SpawnCoin(15, CoinManager.Instance.tfSpawnCoin.GetComponent<RectTransform>(), txtCoin.GetComponent<RectTransform>());


        }, () =>
           {
               Debug.Log("UnSuccessful");
           });
    }
    
    /// <summary>
    /// Grants 5 of each booster plus 5000 coins. No shop flag is set, so the offer stays visible
    /// after purchase.
    /// </summary>
    public void BuyMediumPack()
    {
        FirebaseEventManager.Instance.Firebase_LogShopIAP("IAP_MediumPack", "Click");
        
        Purchaser.instance.OnPurchaseProduct(Purchaser.instance.medium_pack, () =>
        {
            DataSaveManager.playerSaveData.m_booster_Freeze += 5;
            DataSaveManager.playerSaveData.m_booster_Indicator += 5;
            DataSaveManager.playerSaveData.m_booster_Magnet += 5;
            DataSaveManager.playerSaveData.m_flash += 5;
            DataSaveManager.playerSaveData.m_addtime += 5;
            DataSaveManager.playerSaveData.m_booster_UpSize += 5;
            DataSaveManager.playerSaveData.m_coin += 5000;
            DataSaveManager.SavePlayerData();
            CoinManager.Instance.UpdateUICoin();
            txtCoin.text =  DataSaveManager.playerSaveData.m_coin.ToString();
            
            CoinManager.Instance.SpawnCoin(15, CoinManager.Instance.tfSpawnCoin.GetComponent<RectTransform>(), txtCoin.GetComponent<RectTransform>());
            
            FirebaseEventManager.Instance.Firebase_LogShopIAP("IAP_MediumPack", "Success");
            
        }, () =>
           {
               Debug.Log("UnSuccessful");
           });
    }

    /// <summary>
    /// A count of zero means the free claim has not been used today and shows the free button. Any
    /// count of 1 or more shows the ad button instead.
    /// </summary>
    void UpdateCoinFreeDaily()
    {
        if (DataSaveManager.dailyRewardSaveData.m_claimCoinFreeToday == 0) // trong ngay hom nay chua nhan coin free
        {
            GO_Button_Coin_Ads.SetActive(false);
            GO_Button_Coin_Free.SetActive(true);
        }
        else
        {
            GO_Button_Coin_Ads.SetActive(true);
            GO_Button_Coin_Free.SetActive(false);
        }
    }

    /// <summary>
    /// Increments the claim counter and saves it before granting, then awards 100 coins. The final
    /// UpdateCoinFreeDaily sees a count of at least 1 and swaps to the ad button, so the free
    /// button is available once per counter reset.
    /// </summary>
    public void ClaimCoinFree()
    {
        DataSaveManager.dailyRewardSaveData.m_claimCoinFreeToday++;
        DataSaveManager.SaveDailyRewardData();
            
        DataSaveManager.playerSaveData.m_coin += 100;
        DataSaveManager.SavePlayerData();
            
        CoinManager.Instance.UpdateUICoin();
            
        // Logged through FirebaseManager directly, unlike the other events here, which go through
        // FirebaseEventManager.Instance.
        FirebaseManager.FireBaseLogEvent("ClaimCoin_Free");
        
        txtCoin.text =  DataSaveManager.playerSaveData.m_coin.ToString();
                
        CoinManager.Instance.SpawnCoin(15, CoinManager.Instance.tfSpawnCoin.GetComponent<RectTransform>(), txtCoin.GetComponent<RectTransform>());
        
        UpdateCoinFreeDaily(); // update UI lai ndung
        // Lets the home screen recompute its notice badge now that the free claim is used.
        HomeManager.Instance.UpdateNoticeUI();
    }

    public void RestorePurchase()
    {
        // Both callbacks are null, so nothing in this class reacts to the restore result; any
        // re-granting happens inside Purchaser.
        Purchaser.instance.RestorePurchases(null, null);
    }

    /// <summary>
    /// Checks that a reward video can be shown on the Applovin network before showing it. If none
    /// is available, it opens the home screen's no-ads popup instead.
    /// </summary>
    public void ClaimCoinByAds()
    {
        if (AdsManager.instance.IsRewardVideoCanShow((AdsNetwork.Applovin), AdditionAdsType.General))
        {
            // The reward lambda grants 100 coins and bumps the same daily counter as the free
            // claim. The last argument is null, so nothing runs here for the other outcome.
            AdsManager.instance.ShowAds(AdsNetwork.Applovin, AdsType.RewardVideo, AdditionAdsType.General,
                ()=> 
                {
                    FirebaseEventManager.Instance.Firebase_LogAdsReward("ClaimCoin_Shop");
                
                    DataSaveManager.dailyRewardSaveData.m_claimCoinFreeToday++;
                    DataSaveManager.SaveDailyRewardData();
            
                    DataSaveManager.playerSaveData.m_coin += 100;
                    DataSaveManager.SavePlayerData();
            
                    CoinManager.Instance.UpdateUICoin();
            
                    txtCoin.text =  DataSaveManager.playerSaveData.m_coin.ToString();
            
                    CoinManager.Instance.SpawnCoin(15, CoinManager.Instance.tfSpawnCoin.GetComponent<RectTransform>(), txtCoin.GetComponent<RectTransform>());
                }, null);
        }
        else
        {
            HomeManager.Instance.popupNoAdsAvailable.gameObject.SetActive(true);
        }
    }
    
    /// <summary>
    /// Largest bundle: 20 of each booster plus 50000 coins. It has no ownership flag, so it can be
    /// bought repeatedly.
    /// </summary>
    public void BuySuperPack()
    {
        FirebaseEventManager.Instance.Firebase_LogShopIAP("IAP_SuperPack", "Click");
        Purchaser.instance.OnPurchaseProduct(Purchaser.instance.super_pack, () =>
        {
            DataSaveManager.playerSaveData.m_booster_Freeze += 20;
            DataSaveManager.playerSaveData.m_booster_Indicator += 20;
            DataSaveManager.playerSaveData.m_booster_Magnet += 20;
            DataSaveManager.playerSaveData.m_flash += 20;
            DataSaveManager.playerSaveData.m_addtime += 20;
            DataSaveManager.playerSaveData.m_booster_UpSize += 20;
            DataSaveManager.playerSaveData.m_coin += 50000;
            DataSaveManager.SavePlayerData();
            CoinManager.Instance.UpdateUICoin();
            
            FirebaseEventManager.Instance.Firebase_LogShopIAP("IAP_SuperPack", "Success");
            
            txtCoin.text =  DataSaveManager.playerSaveData.m_coin.ToString();
            
            CoinManager.Instance.SpawnCoin(15, CoinManager.Instance.tfSpawnCoin.GetComponent<RectTransform>(), txtCoin.GetComponent<RectTransform>());
        }, () =>
           {
               Debug.Log("UnSuccessful");
           });
       ;
    }
    
    /// <summary>
    /// One-time pack that unlocks every skin listed in GameData instead of granting coins or
    /// boosters.
    /// </summary>
    public void BuySkinPack()
    {
        FirebaseEventManager.Instance.Firebase_LogShopIAP("IAP_SkinPack", "Click");
        
        Purchaser.instance.OnPurchaseProduct(Purchaser.instance.skin_pack, () =>
        {
            // The Contains check stops duplicate IDs, so skins the player already owned are not
            // added a second time.
            foreach (CSVSkinHole item in GameData.Instance.cSVSkinHoles)
            {
                if (!DataSaveManager.playerSaveData.listIdSkinHole.Contains(item.ID))
                {
                    DataSaveManager.playerSaveData.listIdSkinHole.Add(item.ID);
                }
            }
            
            DataSaveManager.SavePlayerData();
            DataSaveManager.shopSaveData.isBuyHoleSkin = true;
            DataSaveManager.SaveShopData();
            
            // Switches the home screen to the skin tab right after unlocking, so the player sees
            // the newly owned skins.
            HomeManager.Instance.SelectTab_Skin();
            
            FirebaseEventManager.Instance.Firebase_LogShopIAP("IAP_SkinPack", "Success");
            
            GO_IAPSkinHole.SetActive(false);

        }, () =>
           {
               Debug.Log("UnSuccessful");
           });
    }
    
    /// <summary>
    /// Grants 5 of each booster and no coins. It sets isBuyRemoveAds in both playerSaveData and
    /// shopSaveData, and each is saved by its own call.
    /// </summary>
    public void BuyRemoveAds()
    {
        FirebaseEventManager.Instance.Firebase_LogShopIAP("IAP_RemoveAds", "Click");
        
        Purchaser.instance.OnPurchaseProduct(Purchaser.instance.remove_ads, () =>
        {
            DataSaveManager.playerSaveData.m_booster_Freeze += 5;
            DataSaveManager.playerSaveData.m_booster_Indicator += 5;
            DataSaveManager.playerSaveData.m_booster_Magnet += 5;
            DataSaveManager.playerSaveData.m_flash += 5;
            DataSaveManager.playerSaveData.m_addtime += 5;
            DataSaveManager.playerSaveData.m_booster_UpSize += 5;
            DataSaveManager.playerSaveData.isBuyRemoveAds = true;
            DataSaveManager.SavePlayerData();
            
            DataSaveManager.shopSaveData.isBuyRemoveAds = true;
            DataSaveManager.SaveShopData();
            
            FirebaseEventManager.Instance.Firebase_LogShopIAP("IAP_RemoveAds", "Success");

            // Hides the offer immediately, matching what UpdateStatusBuy does on later loads.
            GO_IAPRemoveAds.SetActive(false);
        }, () =>
           {
               Debug.Log("UnSuccessful");
           });
        ;
    }
    
    /// <summary>
    /// Coin-only packs follow one pattern: add coins, save, refresh displays, log, then animate.
    /// The amounts are 1000, 3000, 5000, 10000 and 20000 for packs 1 to 5.
    /// </summary>
    public void BuyCoinPack_1()
    {
        FirebaseEventManager.Instance.Firebase_LogShopIAP("IAP_CoinPack1", "Click");
        
        Purchaser.instance.OnPurchaseProduct(Purchaser.instance.coin_pack_1, () =>
        {
            DataSaveManager.playerSaveData.m_coin += 1000;
            DataSaveManager.SavePlayerData();
            CoinManager.Instance.UpdateUICoin();
            
            FirebaseEventManager.Instance.Firebase_LogShopIAP("IAP_CoinPack1", "Success");
            
            txtCoin.text =  DataSaveManager.playerSaveData.m_coin.ToString();
            
            CoinManager.Instance.SpawnCoin(15, CoinManager.Instance.tfSpawnCoin.GetComponent<RectTransform>(), txtCoin.GetComponent<RectTransform>());
        }, () =>
           {
               Debug.Log("UnSuccessful");
           });
        ;
    }
    
    /// <summary>
    /// Same flow as pack 1 with 3000 coins; for example, 1200 coins becomes 4200.
    /// </summary>
    public void BuyCoinPack_2()
    {
        FirebaseEventManager.Instance.Firebase_LogShopIAP("IAP_CoinPack2", "Click");

        Purchaser.instance.OnPurchaseProduct(Purchaser.instance.coin_pack_2, () =>
        {
            DataSaveManager.playerSaveData.m_coin += 3000;
            DataSaveManager.SavePlayerData();
            CoinManager.Instance.UpdateUICoin();
            
            FirebaseEventManager.Instance.Firebase_LogShopIAP("IAP_CoinPack2", "Success");
            
            txtCoin.text =  DataSaveManager.playerSaveData.m_coin.ToString();
            
            CoinManager.Instance.SpawnCoin(15, CoinManager.Instance.tfSpawnCoin.GetComponent<RectTransform>(), txtCoin.GetComponent<RectTransform>());
        }, () =>
           {
               Debug.Log("UnSuccessful");
           });
        ;
    }
    
    /// <summary>
    /// Same flow with 5000 coins.
    /// </summary>
    public void BuyCoinPack_3()
    {
        FirebaseEventManager.Instance.Firebase_LogShopIAP("IAP_CoinPack3", "Click");
        
        Purchaser.instance.OnPurchaseProduct(Purchaser.instance.coin_pack_3, () =>
        {
            DataSaveManager.playerSaveData.m_coin += 5000;
            DataSaveManager.SavePlayerData();
            CoinManager.Instance.UpdateUICoin();
            
            FirebaseEventManager.Instance.Firebase_LogShopIAP("IAP_CoinPack3", "Success");
            
            txtCoin.text =  DataSaveManager.playerSaveData.m_coin.ToString();
            
            CoinManager.Instance.SpawnCoin(15, CoinManager.Instance.tfSpawnCoin.GetComponent<RectTransform>(), txtCoin.GetComponent<RectTransform>());
        }, () =>
           {
               Debug.Log("UnSuccessful");
           });
        ;
    }
    
    /// <summary>
    /// Same flow with 10000 coins.
    /// </summary>
    public void BuyCoinPack_4()
    {
        FirebaseEventManager.Instance.Firebase_LogShopIAP("IAP_CoinPack4", "Click");
        
        Purchaser.instance.OnPurchaseProduct(Purchaser.instance.coin_pack_4, () =>
        {
            DataSaveManager.playerSaveData.m_coin += 10000;
            DataSaveManager.SavePlayerData();
            CoinManager.Instance.UpdateUICoin();
            
            FirebaseEventManager.Instance.Firebase_LogShopIAP("IAP_CoinPack4", "Success");
            
            txtCoin.text =  DataSaveManager.playerSaveData.m_coin.ToString();
            
            CoinManager.Instance.SpawnCoin(15, CoinManager.Instance.tfSpawnCoin.GetComponent<RectTransform>(), txtCoin.GetComponent<RectTransform>());
        }, () =>
           {
               Debug.Log("UnSuccessful");
           });
        ;
    }
    
    /// <summary>
    /// Same flow with 20000 coins, the largest coin-only pack.
    /// </summary>
    public void BuyCoinPack_5()
    {
        FirebaseEventManager.Instance.Firebase_LogShopIAP("IAP_CoinPack5", "Click");
        
        Purchaser.instance.OnPurchaseProduct(Purchaser.instance.coin_pack_5, () =>
        {
            DataSaveManager.playerSaveData.m_coin += 20000;
            DataSaveManager.SavePlayerData();
            CoinManager.Instance.UpdateUICoin();
            
            FirebaseEventManager.Instance.Firebase_LogShopIAP("IAP_CoinPack5", "Success");
            
            txtCoin.text =  DataSaveManager.playerSaveData.m_coin.ToString();
            
            CoinManager.Instance.SpawnCoin(15, CoinManager.Instance.tfSpawnCoin.GetComponent<RectTransform>(), txtCoin.GetComponent<RectTransform>());
        }, () =>
           {
               Debug.Log("UnSuccessful");
           });
        ;
    }
}
