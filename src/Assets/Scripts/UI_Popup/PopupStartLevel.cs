/*
 * A pre-level screen that themes itself by the current level's difficulty and shows the level
 * number and the owned booster counts. It lets the player toggle two boosters before loading
 * gameplay. The booster choices are stored on GameData, not here, so they outlast this popup. Play
 * shows the loading screen and loads GamePlay in its callback.
 */
using PelreNo;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PopupStartLevel : Popup
{
    [SerializeField] private TextMeshProUGUI txtLevel;
    [SerializeField] private TextMeshProUGUI txtAmountFlash;
    [SerializeField] private TextMeshProUGUI txtAmountAddTime;
    [SerializeField] private Button btnSelectFlash;
    [SerializeField] private Button btnSelectAddTime;
    [SerializeField] private GameObject GO_SelectedBooster_1;
    [SerializeField] private GameObject GO_SelectedBooster_2;
    [SerializeField] private Image imgPopup;
    [SerializeField] private Image imgButton;
    [SerializeField] private List<Sprite> sprsPopup;
    [SerializeField] private List<Sprite> sprsButton;
    public override void OnEnable()
    {
        base.OnEnable();
        // Difficulty is used directly as an index, so both sprite lists need an entry for every
        // difficulty value in the level data.
        imgPopup.sprite = sprsPopup[Singleton<GameData>.Instance.cSVLevelData[Singleton<GameData>.Instance.m_currentLevel].Difficulty];
        imgButton.sprite = sprsButton[Singleton<GameData>.Instance.cSVLevelData[Singleton<GameData>.Instance.m_currentLevel].Difficulty];
        // The saved level is zero-based, so level 0 shows as "Level 1".
        txtLevel.text = "Level " + (DataSaveManager.playerSaveData.m_level + 1).ToString();
        txtAmountAddTime.text = DataSaveManager.playerSaveData.m_addtime.ToString();
        txtAmountFlash.text = DataSaveManager.playerSaveData.m_flash.ToString();
        // A booster whose count is zero cannot be selected, because its button is disabled.
        if (DataSaveManager.playerSaveData.m_addtime > 0) btnSelectAddTime.interactable = true; else btnSelectAddTime.interactable = false;
        if (DataSaveManager.playerSaveData.m_flash > 0) btnSelectFlash.interactable = true; else btnSelectFlash.interactable = false;
    }
    public void ChooseBooster_1()
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();
        // Each click flips the GameData flag and the marker object follows it, so a second click
        // deselects the booster.
        Singleton<GameData>.Instance.isSelectBooster_1 = !Singleton<GameData>.Instance.isSelectBooster_1;
        GO_SelectedBooster_1.SetActive(Singleton<GameData>.Instance.isSelectBooster_1);
    }
    public void ChooseBooster_2()
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();
        Singleton<GameData>.Instance.isSelectBooster_2 = !Singleton<GameData>.Instance.isSelectBooster_2;
        GO_SelectedBooster_2.SetActive(Singleton<GameData>.Instance.isSelectBooster_2);
    }
    public void Play()
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();
        StartCoroutine(Singleton<CanvasLoading>.Instance.OpenLoadingGamePlay(() =>
        {
            GameManager.Instance.LoadScene("GamePlay");
            // Hidden inside the callback, after LoadScene is called, so the popup stays up while
            // the loading screen runs.
            OnHide();
        }));
    }
    public void Close()
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();
        OnHide();
    }
}
