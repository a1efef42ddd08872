/*
 * Pauses the game whenever the popup is enabled; Close resets the game's start time and resumes
 * play before hiding.
 */
using UnityEngine;
using TMPro;
using PelreNo;

public class PopupTutorialMove : Popup
{
    public override void OnEnable()
    {
        base.OnEnable();
        Singleton<GameController>.Instance.OnPauseGame();
    }

    public void Close()
    {
        Singleton<GameController>.Instance.SetDateTimeStart();
        Singleton<GameController>.Instance.OnResume();
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();
        base.OnHide();
    }
}
