/*
 * Shows one avatar choice in the profile popup. The lock shows while the id is missing from the
 * player's owned avatar list. The tick shows while the id matches the popup's current avatar id.
 * Clicking an owned avatar makes it current, and clicking one not owned opens the buy popup with
 * its sprite and price. In both cases this item and the popup's avatar view are refreshed.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemSelectAvatar : MonoBehaviour
{
    [SerializeField] string m_id;
    [SerializeField] private GameObject GO_Lock, GO_Tick;
    [SerializeField] Image imgAvatar;
    int m_price;
    public void Init(string id, string URLspr, int price)
    {
        m_id = id;
        imgAvatar.sprite = Resources.Load<Sprite>(URLspr);
        m_price = price;
        UpdateUI();
    }
    public void UpdateUI()
    {
        GO_Lock.SetActive(!DataSaveManager.playerSaveData.listIdAvatar.Contains(m_id));
        GO_Tick.SetActive(HomeManager.Instance.popupProfile.idAvatar == m_id);
    }
    public void Click()
    {
        SoundManager.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        VibrationManager.Instance.LightVibration();
        if (DataSaveManager.playerSaveData.listIdAvatar.Contains(m_id))
        {
            HomeManager.Instance.popupProfile.idAvatar = m_id;
        }
        else
        {
            Buy();
        }
        UpdateUI();
        HomeManager.Instance.popupProfile.UpdateUIAvatar();
    }
    public void Buy()
    {
        SoundManager.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        VibrationManager.Instance.LightVibration();
        HomeManager.Instance.popupProfile.OpenPopupBuy(imgAvatar.sprite, m_price, m_id);
    }
}
