/*
 * True when Unity reports any reachability, whether carrier data or a local network.
 */
using UnityEngine;

public class CheckInternetConnection : Singleton<CheckInternetConnection>
{
    public bool IsWifiTurnOn()
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }
}
