/*
 * Shows one skin entry in the hole-skin list. Init fills the sprite, name and price. UpdateUI
 * receives the owned and selected flags: the buy control shows when the skin is not owned and the
 * tick when it is. Click reacts only when this skin is not already selected; it then records the
 * selection and hands the price and id to the skin list's buy button.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ItemSelectSkin : MonoBehaviour
{

    [SerializeField] public string m_id;
    [SerializeField] private GameObject GO_Buy, GO_Selected, GO_Tick;
    [SerializeField] TextMeshProUGUI txtPrice, txtName;
    [SerializeField] Image imgSkin;
    int m_price;
    public void Init(string id, string URLspr,string nameSkin, int price)
    {
        m_id = id;
        imgSkin.sprite = Resources.Load<Sprite>(URLspr);
        m_price = price;
        txtPrice.text = m_price.ToString();
        txtName.text = nameSkin;
    }
    public void UpdateUI(bool isActive, bool isSelected)
    {
        GO_Buy.SetActive(!isActive);
        GO_Tick.SetActive(isActive);
        GO_Selected.SetActive(isSelected);
    }

    public void Click()
    {
        SoundManager.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        VibrationManager.Instance.LightVibration();
        if (HomeManager.Instance.skinHoleContent.idSelect != m_id)
        {
            HomeManager.Instance.skinHoleContent.idSelect = m_id;
            HomeManager.Instance.skinHoleContent.UpdateButtonBuy(m_price, m_id);
        }
    }
}
