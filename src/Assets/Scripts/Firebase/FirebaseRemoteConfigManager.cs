using UnityEngine;

[System.Serializable]
public class RemoteConfigData
{
    public float inter_delay = 30f;             // seconds between two interstitial / app-open ads
    public bool is_mustConnectInternet = false; // ask for a connection from level_checkInternet on
    public int level_checkInternet = 5;
}

public class FirebaseRemoteConfigManager : Singleton<FirebaseRemoteConfigManager>
{
    // No remote values are fetched here: the defaults hold
    public RemoteConfigData allConfigData = new RemoteConfigData();
}
