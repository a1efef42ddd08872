/*
 * Shows progress toward the next level chest and lets the player claim it. cSVGifts is an ordered
 * table of level thresholds, and m_claimLevelChest is the index of the last claimed entry, so
 * progress runs from that entry's threshold to the next one's. Claim opens the treasure popup,
 * advances the index, saves, and redraws. Close refreshes the home chest display before hiding.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PopupLevelChest : Popup
{
    [SerializeField] TextMeshProUGUI txtStep;
    [SerializeField] Slider sliderChest;
    int m_maxValueSlider;
    int m_currentValueSlider;
    [SerializeField] private GameObject GO_Claim;
    [SerializeField] private GameObject GO_Continue;
    public override void OnEnable()
    {
        base.OnEnable();
        UpdateUI();
    }
    void UpdateUI()
    {
        // Example while a next entry exists: thresholds 10 and 20 at indices 2 and 3, claim index
        // 2, and level 15 give a slider at 5/10, the Continue button, and the text "15/20". At
        // level 20 or above, Claim shows instead.
        if (DataSaveManager.playerSaveData.m_claimLevelChest + 1 < Singleton<GameData>.Instance.cSVGifts.Length)
        {
            m_maxValueSlider = Singleton<GameData>.Instance.cSVGifts[DataSaveManager.playerSaveData.m_claimLevelChest + 1].LevelChest - Singleton<GameData>.Instance.cSVGifts[DataSaveManager.playerSaveData.m_claimLevelChest].LevelChest;
            m_currentValueSlider = DataSaveManager.playerSaveData.m_level - Singleton<GameData>.Instance.cSVGifts[DataSaveManager.playerSaveData.m_claimLevelChest].LevelChest;
            if (m_currentValueSlider >= m_maxValueSlider)
            {
                GO_Continue.SetActive(false);
                GO_Claim.SetActive(true);
            }
            else
            {
                GO_Continue.SetActive(true);
                GO_Claim.SetActive(false);
            }
            txtStep.text = DataSaveManager.playerSaveData.m_level.ToString() + "/" + Singleton<GameData>.Instance.cSVGifts[DataSaveManager.playerSaveData.m_claimLevelChest + 1].LevelChest.ToString();
        }
        else
        {
            // Every chest has been claimed: the slider is zeroed, Claim is hidden, and the text
            // compares the level to the last threshold.
            m_maxValueSlider = 0;
            m_currentValueSlider = 0;
            GO_Claim.SetActive(false);
            txtStep.text = DataSaveManager.playerSaveData.m_level.ToString() + "/" + Singleton<GameData>.Instance.cSVGifts[Singleton<GameData>.Instance.cSVGifts.Length - 1].LevelChest.ToString();

        }
        sliderChest.maxValue = m_maxValueSlider;
        sliderChest.value = m_currentValueSlider;
    }
    public void Claim()
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();
        Singleton<HomeManager>.Instance.popupClaimTreasure.gameObject.SetActive(true);
        // Random.Range with ints excludes the upper bound, so the second argument is 1, 2 or 3.
        // Claim does not recheck the threshold itself; it is reached through GO_Claim, which
        // UpdateUI activates only once the threshold is met.
        Singleton<HomeManager>.Instance.popupClaimTreasure.Init(1, UnityEngine.Random.Range(1, 4));
        DataSaveManager.playerSaveData.m_claimLevelChest++;
        DataSaveManager.SavePlayerData();
        UpdateUI();
    }
    public void Close()
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();
        Singleton<HomeManager>.Instance.homeContent.UpdateUIChest();
        OnHide();
    }
}
