/*
 * Toggles the music, sound and vibration settings, saving each one to the config straight away,
 * and offers replay, home and restore-purchase actions. Opening it in GamePlay_Bot pauses the game
 * and records the time. Closing resumes the game and hands the elapsed seconds back to the booster
 * timer. The OFF icons are redrawn from the saved config after every toggle.
 */
using PelreNo;
using UnityEngine;
using TMPro;
public class PopupSetting : Popup
{
    public GameObject GO_IconOFF_Music;
    public GameObject GO_IconOFF_Sound;
    public GameObject GO_IconOFF_Vibration;
    public TextMeshProUGUI txtVersion;
    /// <summary>
    /// Time.time when the popup opened, used by Close to measure how long the game stayed paused.
    /// </summary>
    private float m_timeStart;
    private void Awake()
    {
        txtVersion.text = "Version " + Application.version;
    }
    public override void OnEnable()
    {
        base.OnEnable();
        m_timeStart = Time.time;
        // Compares the active scene with GamePlay_Bot, while Close only tests whether that scene
        // is loaded.
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene() == UnityEngine.SceneManagement.SceneManager.GetSceneByName("GamePlay_Bot"))
        {
            Singleton<GameController>.Instance.OnPauseGame();
        }
        UpdateUI();
    }
    private void UpdateUI()
    {
        //Vibration
        GO_IconOFF_Vibration.SetActive(!DataSaveManager.configSetting.isVibrate);
        //Sound
        GO_IconOFF_Sound.SetActive(!DataSaveManager.configSetting.isOnSound);
        //Music
        GO_IconOFF_Music.SetActive(!DataSaveManager.configSetting.isOnMusic);
    }
    public void BtnClickMusic()
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();
        DataSaveManager.configSetting.isOnMusic = !DataSaveManager.configSetting.isOnMusic;
        DataSaveManager.SaveConfigSetting();
        // Pauses or unpauses the music source rather than stopping it, so playback resumes where
        // it left off.
        if (DataSaveManager.configSetting.isOnMusic)
        {
            Singleton<SoundManager>.Instance.musicSource.UnPause();
        }
        else
        {
            Singleton<SoundManager>.Instance.musicSource.Pause();
        }
        UpdateUI();
    }
    public void BtnClickSound()
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();
        // Only the saved flag changes here; no audio is stopped or started.
        DataSaveManager.configSetting.isOnSound = !DataSaveManager.configSetting.isOnSound;
        DataSaveManager.SaveConfigSetting();
        UpdateUI();
    }
    public void RestorePurchase()
    {
        Purchaser.instance.RestorePurchases(null, null);
    }
    public void BtnClickVibration()
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();
        DataSaveManager.configSetting.isVibrate = !DataSaveManager.configSetting.isVibrate;
        DataSaveManager.SaveConfigSetting();
        UpdateUI();
    }
    public void Replay()
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();
        // With infinite lives the level reloads straight away behind the loading screen and the
        // game is logged as unfinished. Otherwise the confirm-replay popup takes over.
        if (DataSaveManager.playerSaveData.isInfinityLife)
        {
            StartCoroutine(Singleton<CanvasLoading>.Instance.OpenLoadingGamePlay(() =>
            {
                GameManager.Instance.LoadScene("GamePlay");
                Singleton<GameData>.Instance.typePlay = "Replay";
                Singleton<FirebaseEventManager>.Instance.Firebase_LogGameEvent("UnFinished");
            }));
        }
        else
        {
            MainCanvas.Instance.popupConfirmReplay.gameObject.SetActive(true);
        }
    }
    public void Home()
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();
        Singleton<MainCanvas>.Instance.popupQuit.gameObject.SetActive(true);
        Singleton<FirebaseEventManager>.Instance.Firebase_LogGameEvent("UnFinished");
    }
    public void Close()
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();
        if (GameManager.Instance.IsSceneLoaded("GamePlay_Bot"))
        {
            Singleton<GameController>.Instance.OnResume();
            // For example, a popup opened at 10 seconds and closed at 25 passes 15 to
            // ReturnTimeToBooster.
            Singleton<GameController>.Instance.ReturnTimeToBooster(Time.time - m_timeStart);
        }
        OnHide();
    }
}
