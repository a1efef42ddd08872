/*
 * Adds only a Close action with tap sound and vibration to the base Popup.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PopupWatchOut : Popup
{
    private void UpdateUI()
    {
    }

    public void Close()
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();
        OnHide();
    }
}
