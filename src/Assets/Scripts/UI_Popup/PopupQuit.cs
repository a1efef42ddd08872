/*
 * Confirms leaving a game. Home shows the loading screen and, in its callback, switches to the
 * home music and loads HomeOnline; Replay loads GamePlay_Bot at once; Close just hides the popup.
 */
using PelreNo;
using UnityEngine;
public class PopupQuit : Popup
{
    public void Home()
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();
        // The coroutine runs on this popup, so it stops if this object is deactivated before the
        // callback fires.
        StartCoroutine(Singleton<CanvasLoading>.Instance.OpenLoadingHome(() =>
        {
           
            Singleton<SoundManager>.Instance.StopMusic();
            Singleton<SoundManager>.Instance.PlayBackgroundMusic(SoundType.BGM_Home);
            GameManager.Instance.LoadScene("HomeOnline");
        }));
    }
    public void Replay()
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();
        GameManager.Instance.LoadScene("GamePlay_Bot");
    }
    public void Close()
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();
        OnHide();
    }
}
