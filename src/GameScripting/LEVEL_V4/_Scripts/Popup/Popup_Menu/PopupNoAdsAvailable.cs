/*
 * Tells the player that no ad is available; Close hides it with tap sound and vibration.
 */
using TMPro;
using UnityEngine;

public class PopupNoAdsAvailable : Popup
{
    public void Close()
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();
        OnHide();
    }
}
