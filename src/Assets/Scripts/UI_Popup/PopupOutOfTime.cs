/*
 * Offers a revive when the timer runs out, either by paying coins or by watching a rewarded video,
 * and otherwise hands off to the lose popup. Each time it is enabled it shows the current coin
 * cost and enables the pay button only when the saved balance covers it. It also rebuilds a list
 * of the remaining targets, copied from the gameplay popup. Both revive paths call
 * GameController.Revive and then hide the popup.
 */
using PelreNo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class PopupOutOfTime : Popup
{
    [SerializeField] Transform TF_ContentTargetItem;
    [SerializeField] TextMeshProUGUI txtCoinToPlayOn;
    [SerializeField] Button btnPlayOn;
    [SerializeField] GameObject Prefab_ItemTarget;
    /// <summary>
    /// Coin cost of a revive. It starts at 900 in Awake and rises by 200 after each paid revive, so
    /// while this component lives the costs run 900, 1100, 1300.
    /// </summary>
    private int m_coinToPlayOn;
    void Awake()
    {
        m_coinToPlayOn = 900;
    }
    public override void OnEnable()
    {
        base.OnEnable();
        txtCoinToPlayOn.text = m_coinToPlayOn.ToString();
        // The button state is set only here, so it reflects the balance at the moment the popup
        // opens.
        if (DataSaveManager.playerSaveData.m_coin >= m_coinToPlayOn)
        {
            btnPlayOn.interactable = true;
        }
        else
        {
            btnPlayOn.interactable = false;
        }
        UpdateUI();
    }
    public void PlayOn()
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();
        // Checked again at click time, so a paid revive never spends more coins than the save data
        // holds, whatever the button state.
        if (DataSaveManager.playerSaveData.m_coin >= m_coinToPlayOn)
        {
            Singleton<FirebaseEventManager>.Instance.game_Event.revive = "Yes";
            DataSaveManager.playerSaveData.m_coin -= m_coinToPlayOn;
            DataSaveManager.SavePlayerData();
            // Raised after the save, so the new cost is not stored and first appears the next time
            // the popup is enabled.
            m_coinToPlayOn += 200;
            Singleton<GameController>.Instance.Revive();
            OnHide();
        }
    }
    public void PlayOnWithAds()
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();
        // The revive runs inside the callback handed to ShowAds, not here, so nothing changes
        // until AdsManager invokes it.
        if (AdsManager.instance.IsRewardVideoCanShow(AdsNetwork.Applovin, AdditionAdsType.General))
        {
            AdsManager.instance.ShowAds(AdsNetwork.Applovin, AdsType.RewardVideo, AdditionAdsType.General,
                () =>
                {
                    Singleton<FirebaseEventManager>.Instance.game_Event.revive = "Yes";
                    Singleton<FirebaseEventManager>.Instance.Firebase_LogAdsReward("PlayOn");
                    //Add Event
                    FirebaseManager.FireBaseLogEvent("Ads_PlayOn");
                    Singleton<GameController>.Instance.Revive();
                    OnHide();
                }, null
            );
        }
        else
        {
            //Popup no ads
            Singleton<MainCanvas>.Instance.popupNoAdsAvailable.gameObject.SetActive(true);
        }
    }
    private void UpdateUI()
    {
        // Walks the children from last to first and returns only the active ones to the pool,
        // clearing entries from an earlier showing before new ones are spawned.
        for (int i = TF_ContentTargetItem.childCount - 1; i >= 0; i--)
            if (TF_ContentTargetItem.GetChild(i).gameObject.activeSelf) ObjectPoolingManager.Instance.DespawnPool(TF_ContentTargetItem.GetChild(i).gameObject);
        for (int i = 0; i < Singleton<MainCanvas>.Instance.popupGameplay.itemTargets.Count; i++)
        {
            // Spawns one entry per target in the gameplay popup, set up with that target's ID and
            // the count of its listTF_Item.
            ItemTargetEndGame itemTargetEndGame = ObjectPoolingManager.Instance.SpawnPooling(Prefab_ItemTarget.name, transform.position).GetComponent<ItemTargetEndGame>();
            itemTargetEndGame.transform.SetParent(TF_ContentTargetItem);
            // SetParent keeps world scale by default, so the local scale is reset to one to match
            // the container.
            itemTargetEndGame.transform.localScale = Vector3.one;
            itemTargetEndGame.Init(Singleton<MainCanvas>.Instance.popupGameplay.itemTargets[i].m_ID, Singleton<MainCanvas>.Instance.popupGameplay.itemTargets[i].listTF_Item.Count);
        }
    }
    public void Close()
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();
        // Closing without a revive opens the lose popup before this one hides.
        Singleton<MainCanvas>.Instance.popupLose.gameObject.SetActive(true);
        OnHide();
    }
}
