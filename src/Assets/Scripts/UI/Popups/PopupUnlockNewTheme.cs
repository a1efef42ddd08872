/*
 * Announces a newly unlocked theme with its image and name.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.AddressableAssets;
using Cysharp.Threading.Tasks;

public class PopupUnlockNewTheme : Popup
{
    [SerializeField] private Image imgTheme;
    [SerializeField] private TMPro.TextMeshProUGUI txtNameTheme;
    public void Init(string URL,string text)
    {
        // The sprite load is started but not awaited, so the text is set at once and the image
        // appears when loading finishes.
        SpriteLoader.LoadSpriteAsync(URL, imgTheme).Forget();
        txtNameTheme.text = text + " Theme Unlocked!";
    }

    public void OnClose()
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();
        base.OnHide();
    }
}
