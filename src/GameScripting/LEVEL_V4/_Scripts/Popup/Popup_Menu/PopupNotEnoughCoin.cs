/*
 * Not-enough-coin notice; Close gives tap feedback and calls GameManager.IsSceneLoaded for "Home"
 * before hiding.
 */
using TMPro;
using UnityEngine;

public class PopupNotEnoughCoin : Popup
{
    public void Close()
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();
        GameManager.Instance.IsSceneLoaded("Home");
        OnHide();
    }
}
