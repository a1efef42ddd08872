/*
 * Runs a tabbed treasure popup with three panels (treasure hunt, noon and night), quest items
 * filled from today's saved treasure quests, and a label showing the saved coin total. Every tab
 * switch goes through UnSelectAllContent, which clears all menu selections and hides all three
 * panels before the chosen one is shown.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using TMPro;

public class PopupTreasure : Popup
{
    [SerializeField] private List<ItemSelectMenuTreasure> listItemSelectMenu= new List<ItemSelectMenuTreasure>();


    [SerializeField] private ContentTreasureHunt contentTreasureHunt;
    [SerializeField] private ContentNoonActive contentNoonActive;
    [SerializeField] private ContentNightActive contentNightActive;
    
    
    [SerializeField] private TextMeshProUGUI txtCoin;

    public List<ItemQuestActive> itemQuestActives = new List<ItemQuestActive>();


    private void Start()
    {
        // Tabs are matched by position, so listItemSelectMenu needs at least three entries: index
        // 0 opens the treasure hunt, 1 the noon panel and 2 the night panel.
        listItemSelectMenu[0].Init(()=>OpenContentTreasure());
        listItemSelectMenu[1].Init(()=>OpenContentNoonActive());
        listItemSelectMenu[2].Init(()=>OpenContentNightActive());

        InitItemQuest();
        UpdateUICoin();
    }

    private void UnSelectAllContent()
    {
        foreach (var item in listItemSelectMenu)
        {
            item.UnSelect();
        }
        contentTreasureHunt.gameObject.SetActive(false);
        contentNoonActive.gameObject.SetActive(false);
        contentNightActive.gameObject.SetActive(false);
    }


    /// <summary>
    /// Pairs each quest item with the saved quest at the same index, so ListToday_QuestTreasure
    /// must hold at least as many entries as itemQuestActives. Indices 0–2 are unlocked and any
    /// index from 3 up is passed as locked; with five items, 3 and 4 lock.
    /// </summary>
    public void InitItemQuest()
    {
        for (int i = 0; i < itemQuestActives.Count; i++)
        {
            bool isLock = false;
            if(i> 2)
            {
                isLock = true;
            }

            itemQuestActives[i].Init(DataSaveManager.dailyRewardSaveData.ListToday_QuestTreasure[i].idQuest,i,isLock);
        }
    }


    public void OpenContentTreasure()
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();

        UnSelectAllContent();
        contentTreasureHunt.gameObject.SetActive(true);
    }

    /// <summary>
    /// Works like OpenContentTreasure, then asks the treasure-hunt panel to open its lucky-treasure
    /// view once that panel is active.
    /// </summary>
    public void OpenLuckyTreasure()
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();

        UnSelectAllContent();
        contentTreasureHunt.gameObject.SetActive(true);

        contentTreasureHunt.OpenLuckyTreasure();
    }


    public void OpenContentNoonActive()
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();

        UnSelectAllContent();
        contentNoonActive.gameObject.SetActive(true);
    }

    public void OpenContentNightActive()
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();

        UnSelectAllContent();
        contentNightActive.gameObject.SetActive(true);
    }

    /// <summary>
    /// Reads the saved coin value at call time, so call it again after the coins change.
    /// </summary>
    public void UpdateUICoin()
    {
        txtCoin.text = DataSaveManager.playerSaveData.m_coin.ToString();
    }

    public void OnClose()
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();
        base.OnHide();
    }
}
