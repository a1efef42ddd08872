/*
 * Shows a shop entry for a garden item. Init fills the labels and the preview sprite, then shows
 * either the lock or the buy button by comparing the next level (saved level plus one) with the
 * unlock level. If the player has enough coins, Buy spends them, appends a garden entry with an
 * empty claim time, saves and hides this entry. Otherwise it opens the not-enough-coin popup.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ItemGardenMenu : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI txtName, txtLevelUnlock, txtPrice;
    [SerializeField] private Image imgPreviewItem;
    [SerializeField] private GameObject GO_ButtonBuy, GO_Lock;

    string id;
    int m_price, m_levelUnlock;
    public void Init(string idItem, int price, int levelUnlock, string nameItem, string URLImage)
    {
        id = idItem;
        m_price = price;
        m_levelUnlock = levelUnlock;
        txtName.text = nameItem;
        txtPrice.text = m_price.ToString();
        txtLevelUnlock.text = "Unlock at Level " + m_levelUnlock;
        // With saved level 4 and unlock level 5, 5 < 5 is false, so the lock hides and the buy
        // button shows.
        GO_Lock.SetActive(DataSaveManager.playerSaveData.m_level + 1 < levelUnlock);
        GO_ButtonBuy.SetActive(DataSaveManager.playerSaveData.m_level + 1 >= levelUnlock);
        imgPreviewItem.sprite = Resources.Load<Sprite>(URLImage);
    }

    public void Buy()
    {
        if (DataSaveManager.playerSaveData.m_coin >= m_price)
        {
            DataSaveManager.playerSaveData.m_coin -= m_price;
            ItemGardenData itemGardenData = new ItemGardenData();
            itemGardenData.id = id;
            itemGardenData.dateTimeClaim = "";
            DataSaveManager.playerSaveData.listItemGardenData.Add(itemGardenData);
            DataSaveManager.SavePlayerData();
            CoinManager.Instance.UpdateUICoin();
            gameObject.SetActive(false);
        }
        else
        {
            HomeManager.Instance.popupNotEnoughCoin.gameObject.SetActive(true);
        }
    }
}
