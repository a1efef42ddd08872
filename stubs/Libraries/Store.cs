// A plain stand-in for the platform's in-app purchase store, which answers unpaid: products have prices, every
// purchase runs its failure callback ("PaymentDeclined") unless a test itself sets TestPays, and restoring
// restores nothing. Purchases asked for are kept in AppStore.Requests.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AppStore
{
    public const string PaymentDeclined = "PaymentDeclined";
    static readonly Dictionary<string, string> prices = new Dictionary<string, string>();
    public static readonly List<string> Requests = new List<string>();
    public static bool IsInitialized { get; private set; }
    // Only a test's own code sets this; the engine's reset clears it.
    public static bool TestPays;

    static AppStore() { LibraryFrames.OnReset(() => { prices.Clear(); Requests.Clear(); IsInitialized = false; TestPays = false; }); }

    public static void AddProduct(string id, string price)
    {
        prices[id] = price;
        IsInitialized = true;
    }

    public static string GetPrice(string id) => id != null && prices.TryGetValue(id, out var p) ? p : "";

    // Answers at once: onPaid(id) when paid, else onFailed(id, reason).
    public static void Purchase(string id, Action<string> onPaid, Action<string, string> onFailed)
    {
        Requests.Add(id);
        if (id == null || !prices.ContainsKey(id)) { onFailed?.Invoke(id, "ProductUnavailable"); return; }
        if (TestPays) onPaid?.Invoke(id);
        else onFailed?.Invoke(id, PaymentDeclined);
    }

    public static void Restore(Action<bool> onDone) => onDone?.Invoke(true);
}
