/*
 * Defeat or draw screen for the bot match. OpenPopup sets the title text and its tilt, and the two
 * booster toggles flip shared GameData flags. Replay reloads the bot gameplay scene. Close
 * switches to the home music and scene through CanvasLoading's loading screen.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PopupLose : Popup
{
    [SerializeField] private TextMeshProUGUI txtAmountFlash;
    [SerializeField] private TextMeshProUGUI txtAmountAddTime;
    [SerializeField] private Button btnSelectFlash;
    [SerializeField] private Button btnSelectAddTime;
    [SerializeField] private GameObject GO_SelectedBooster_1;
    [SerializeField] private GameObject GO_SelectedBooster_2;
    [SerializeField] private TextMeshProUGUI txtTitle;
    /// <summary>
    /// This Z tilt is applied to the title only on a defeat; a draw keeps the title upright.
    /// </summary>
    public static Vector3 rotationLose = new Vector3(0, 0, 7.845f);
    public bool isDraw = false;
    public override void OnEnable()
    {
        base.OnEnable();
    }
    public void OpenPopup(bool isDraw)
    {
        txtTitle.text = isDraw ? "Draw" : "Defeated";
        txtTitle.transform.rotation = isDraw ? Quaternion.Euler(Vector3.zero) : Quaternion.Euler(rotationLose);

    }
    public void ChooseBooster_1()
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();
        // The selection is stored in GameData rather than in this popup, and the checkmark object
        // mirrors the new flag value.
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
        // Close runs two loading passes. The first runs on this popup, swaps to the home music in
        // its callback, and starts a second pass hosted on CanvasLoading, whose callback loads
        // HomeOnline. Hosting the second pass on CanvasLoading keeps it independent of this popup,
        // which OnHide dismisses right after the first pass starts.
        StartCoroutine(Singleton<CanvasLoading>.Instance.OpenLoadingHome(() =>
        {
            Singleton<SoundManager>.Instance.StopMusic();
            Singleton<SoundManager>.Instance.PlayBackgroundMusic(SoundType.BGM_Home);
            Singleton<CanvasLoading>.Instance.StartCoroutine(Singleton<CanvasLoading>.Instance.OpenLoadingHome(() =>
            {
                GameManager.Instance.LoadScene("HomeOnline");
            }));
        }));
        OnHide();
    }
}
