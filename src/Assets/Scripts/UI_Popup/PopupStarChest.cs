/*
 * Shows progress toward the next star chest and lets the player claim it. cSVGifts holds
 * cumulative star thresholds, and m_claimStarChest indexes the last tier claimed. UpdateUI sets
 * the slider and the text from these values. Claim opens the treasure popup, advances the index,
 * saves and redraws.
 */
using PelreNo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PopupStarChest : Popup
{
    [SerializeField] private TextMeshProUGUI txtStep;
    [SerializeField] private Slider sliderChest;
    private int m_maxValueSlider;
    private int m_currentValueSlider;
    [SerializeField] private GameObject GO_Claim;
    [SerializeField] private GameObject GO_Continue;
    public override void OnEnable()
    {
        base.OnEnable();
        UpdateUI();
    }
    private void UpdateUI()
    {
        if (DataSaveManager.playerSaveData.m_claimStarChest + 1 < Singleton<GameData>.Instance.cSVGifts.Length)
        {
            // The slider range is the gap between two tiers. For example, thresholds 0 and 10,
            // claimed index 0 and 7 stars give a max of 10, a value of 7, the text "7/10" and the
            // Continue button.
            m_maxValueSlider = Singleton<GameData>.Instance.cSVGifts[DataSaveManager.playerSaveData.m_claimStarChest + 1].StarChest - Singleton<GameData>.Instance.cSVGifts[DataSaveManager.playerSaveData.m_claimStarChest].StarChest;
            m_currentValueSlider = DataSaveManager.playerSaveData.m_starClaim - Singleton<GameData>.Instance.cSVGifts[DataSaveManager.playerSaveData.m_claimStarChest].StarChest;
            // Once the stars reach the gap, for example 12 stars against a gap of 10, Claim
            // replaces Continue.
            if(m_currentValueSlider >= m_maxValueSlider)
            {
                GO_Continue.SetActive(false);
                GO_Claim.SetActive(true);
            }
            else
            {
                GO_Continue.SetActive(true);
                GO_Claim.SetActive(false);
            }
            txtStep.text = DataSaveManager.playerSaveData.m_starClaim.ToString() + "/" + Singleton<GameData>.Instance.cSVGifts[DataSaveManager.playerSaveData.m_claimStarChest + 1].StarChest.ToString();
        }
        else
        {
            // Past the last tier the slider is empty and Claim is hidden. The text still reads the
            // last row, so cSVGifts must hold at least one row.
            m_maxValueSlider = 0;
            m_currentValueSlider = 0;
            GO_Claim.SetActive(false);
            txtStep.text = DataSaveManager.playerSaveData.m_starClaim.ToString() + "/" +
                Singleton<GameData>.Instance.cSVGifts[Singleton<GameData>.Instance.cSVGifts.Length - 1].StarChest.ToString();
        }
        sliderChest.maxValue = m_maxValueSlider;
        sliderChest.value = m_currentValueSlider;
    }
    public void Claim()
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();
        Singleton<HomeManager>.Instance.popupClaimTreasure.gameObject.SetActive(true);
        // Random.Range with int arguments excludes the upper bound, so the second argument is 1, 2
        // or 3.
        Singleton<HomeManager>.Instance.popupClaimTreasure.Init(1, Random.Range(1, 4));
        // m_starClaim is not reduced, so surplus stars carry over, and Claim can show again at
        // once for the next tier.
        DataSaveManager.playerSaveData.m_claimStarChest ++;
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
