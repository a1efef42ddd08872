/*
 * Holds the inspector-assigned popups of the gameplay canvas and exposes them through the
 * singleton Instance, which is how other scripts reach them (for example
 * MainCanvas.Instance.popupGameplay). Both open methods only activate the popup's GameObject, so
 * the popup's own OnEnable does the showing.
 */
using UnityEngine;

public class MainCanvas : Singleton<MainCanvas>
{
    public PopupWin popupWin;
    public PopupGameplay popupGameplay;
    public PopupSetting popupSetting;
    public Transform TF_MidPanel;
    public PopupQuit popupQuit;
    /// <summary>
    /// Reuses the PopupQuit component type for a second, separately assigned popup.
    /// </summary>
    public PopupQuit popupConfirmReplay;
    public PopupLose popupLose;
    public PopupOutOfTime popupOutOfTime;
    public PopupRefillLive popupRefillLive;
    public PopupWatchOut popupWatchOutBomb;
    public PopupBuyBooster popupBuyBooster;
    public PopupNoAdsAvailable popupNoAdsAvailable;
    public PopupNotEnoughCoin popupNotEnoughCoin;
    public PopupTutorials popupTutorials;
    public PopupTutorialMove popupTutorialMove;
    public PopupWatchAdsToPassLevel popupWatchAdsToPassLevel;

    public void OpenPopupSetting()
    {
        this.popupSetting.gameObject.SetActive(true);
    }

    public void OpenWatchAdsToPassLevel()
    {
        this.popupWatchAdsToPassLevel.gameObject.SetActive(true);
    }
}
