/*
 * Wraps the AppStore for in-app purchases as one persistent Purchaser: Awake keeps the first
 * instance, then registers every product id with a default price. The product ids are public
 * serialized fields, so values set in the Inspector are the ones registered. Prices come from the
 * store once it is initialised and gives a non-empty price, else from the default table.
 * OnPurchaseProduct turns the store's two callbacks into onSuccess or onFail, and RestorePurchases
 * passes the store's done flag on the same way.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Purchaser : MonoBehaviour
{
    public static Purchaser instance;

    public string beginner_pack = "beginner_pack";
    public string small_pack = "small_pack";
    public string medium_pack = "medium_pack";
    public string remove_ads = "remove_ads";
    public string super_pack = "super_pack";
    public string skin_pack = "skin_pack";
    public string coin_pack_1 = "coin_pack_1";
    public string coin_pack_2 = "coin_pack_2";
    public string coin_pack_3 = "coin_pack_3";
    public string coin_pack_4 = "coin_pack_4";
    public string coin_pack_5 = "coin_pack_5";
    public string mega_piggy_pack = "mega_piggy_pack";

    // Default store prices, shown until the store answers with its own
    private Dictionary<string, string> defaultPrices;
    /// <summary>
    /// Set while a purchase awaits the store's answer; any other purchase started meanwhile fails
    /// at once.
    /// </summary>
    private bool isPurchasing;

    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        if (transform.parent == null)
        {
            DontDestroyOnLoad(gameObject);
        }
        InitializePurchasing();
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    private void InitializePurchasing()
    {
        // Keys are the product-id fields' current values, so two fields set to the same id would
        // make this initializer throw ArgumentException.
        defaultPrices = new Dictionary<string, string>
        {
            { beginner_pack, "$1.99" }, { small_pack, "$2.99" }, { medium_pack, "$4.99" },
            { remove_ads, "$2.99" }, { super_pack, "$9.99" }, { skin_pack, "$4.99" },
            { coin_pack_1, "$0.99" }, { coin_pack_2, "$1.99" }, { coin_pack_3, "$4.99" },
            { coin_pack_4, "$9.99" }, { coin_pack_5, "$19.99" }, { mega_piggy_pack, "$4.99" },
        };
        foreach (var product in defaultPrices)
        {
            AppStore.AddProduct(product.Key, product.Value);
        }
    }

    public bool IsInitialized()
    {
        return AppStore.IsInitialized;
    }

    public string GetPriceText(string productId)
    {
        if (IsInitialized())
        {
            string price = AppStore.GetPrice(productId);
            if (!string.IsNullOrEmpty(price))
            {
                return price;
            }
        }
        // Empty for an unknown id or before Awake built the table; e.g. coin_pack_5 before the
        // store is ready shows "$19.99".
        return defaultPrices != null && defaultPrices.TryGetValue(productId, out string text) ? text : "";
    }

    // onSuccess runs only when the store reports this product paid; anything else is a failure
    public void OnPurchaseProduct(string productId, Action onSuccess, Action onFail)
    {
        if (!IsInitialized() || isPurchasing)
        {
            Debug.Log("Purchase not possible now: " + productId);
            onFail?.Invoke();
            return;
        }
        isPurchasing = true;
        AppStore.Purchase(productId, paidId =>
        {
            // Cleared before the caller's callbacks run, so they can start another purchase.
            isPurchasing = false;
            // A success reported for another product id runs onFail instead.
            if (paidId == productId)
            {
                Debug.Log("Purchase succeeded: " + productId);
                onSuccess?.Invoke();
            }
            else
            {
                onFail?.Invoke();
            }
        }, (failedId, reason) =>
        {
            isPurchasing = false;
            Debug.Log("Purchase failed: " + failedId + " " + reason);
            onFail?.Invoke();
        });
    }

    public void RestorePurchases(Action onSuccess, Action onFail)
    {
        if (!IsInitialized())
        {
            onFail?.Invoke();
            return;
        }
        AppStore.Restore(isDone =>
        {
            Debug.Log("Restore purchases: " + isDone);
            if (isDone)
            {
                onSuccess?.Invoke();
            }
            else
            {
                onFail?.Invoke();
            }
        });
    }
}
