/*
 * Shows one frame choice in the profile popup. Clicking sets the popup's frame id and refreshes
 * its frame view. The tick shows while that id equals this item's id; Init does not update the
 * tick, so UpdateUI sets the initial state.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemSelectFrame : MonoBehaviour
{
    [SerializeField] string m_id;
    [SerializeField] private GameObject GO_Tick;
    [SerializeField] Image imgFrame;

    public void Init(string id, string URLspr)
    {
        m_id = id;
        imgFrame.sprite = Resources.Load<Sprite>(URLspr);
    }
    public void UpdateUI()
    {
        GO_Tick.SetActive(HomeManager.Instance.popupProfile.idFrame == m_id);
    }
    public void Click()
    {
        SoundManager.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        VibrationManager.Instance.LightVibration();
        HomeManager.Instance.popupProfile.idFrame = m_id;
        HomeManager.Instance.popupProfile.UpdateUIFrame();

        UpdateUI();
    }
}
