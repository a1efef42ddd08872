/*
 * Sends the game's analytics events to Firebase Analytics: each public method names one event and
 * its parameters, and LogEvent appends a "level" parameter to every one. game_Event holds the
 * booster counts and revive flag of the level in play; ResetEventGame replaces it with zeros and
 * "No", and Firebase_LogGameEvent sends its current values with a status.
 */
using System.Collections.Generic;
using Firebase.Analytics;
using UnityEngine;

[System.Serializable]
public class GameEventLog
{
    public int booster_Flash;
    public int booster_AddTime;
    public int booster_UpSize;
    public int booster_Magnet;
    public int booster_Freeze;
    public string revive = "No";
}

public class FirebaseEventManager : Singleton<FirebaseEventManager>
{
    // What the level in play has used, sent with its game event
    public GameEventLog game_Event = new GameEventLog();

    public void ResetEventGame()
    {
        game_Event = new GameEventLog();
    }

    private void LogEvent(string nameEvent, params Parameter[] parameters)
    {
        // Copied into a list because the params array is fixed-size; a call with no parameters
        // still gets the level.
        List<Parameter> list = new List<Parameter>(parameters);
        // Firebase parameters take long, double or string values, hence the cast; e.g. m_level 4
        // logs level 5.
        list.Add(new Parameter("level", (long)(DataSaveManager.playerSaveData.m_level + 1)));
        FirebaseAnalytics.LogEvent(nameEvent, list.ToArray());
    }

    public void Firebase_LogShopIAP(string pack, string status)
    {
        LogEvent("shop_iap", new Parameter("pack", pack), new Parameter("status", status));
    }

    public void Firebase_LogAdsReward(string placement)
    {
        LogEvent("ads_reward", new Parameter("placement", placement));
    }

    public void Firebase_LogMenuClick(string menu)
    {
        LogEvent("menu_click", new Parameter("menu", menu));
    }

    public void Firebase_LogSpend(string item)
    {
        LogEvent("spend_coin", new Parameter("item", item));
    }

    public void Firebase_LogBuyBooster(string booster, string currency)
    {
        LogEvent("buy_booster", new Parameter("booster", booster), new Parameter("currency", currency));
    }

    public void Firebase_LogShopSkin(string idSkin)
    {
        LogEvent("shop_skin", new Parameter("skin_id", idSkin));
    }

    public void Firebase_LogGameEvent(string status)
    {
        // Counts are widened to long for the same reason; sending does not reset the record, so
        // without ResetEventGame the next level's counts start from these.
        LogEvent("game_event",
            new Parameter("status", status),
            new Parameter("booster_flash", (long)game_Event.booster_Flash),
            new Parameter("booster_addtime", (long)game_Event.booster_AddTime),
            new Parameter("booster_upsize", (long)game_Event.booster_UpSize),
            new Parameter("booster_magnet", (long)game_Event.booster_Magnet),
            new Parameter("booster_freeze", (long)game_Event.booster_Freeze),
            new Parameter("revive", game_Event.revive));
    }
}
