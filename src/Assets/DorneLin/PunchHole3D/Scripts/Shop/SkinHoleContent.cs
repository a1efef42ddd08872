/*
 * Runs the skin selection panel. On its first enable it builds one pooled ItemSelectSkin for each
 * entry in GameData.Instance.cSVSkinHoles. It keeps the focused skin's id and price in m_id and
 * m_price. The public UpdateButtonBuy moves that focus, and Click either equips the focused skin
 * if owned or buys it with coins. UpdateUI then redraws the action button, every list item and the
 * preview image from the saved owned list and chosen id.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SkinHoleContent : MonoBehaviour
{
    public List<ItemSelectSkin> itemSelectSkins = new List<ItemSelectSkin>();

    [SerializeField] private Image imgHolePreview;
    [SerializeField] private GameObject prefabItemSelectSkin;
    [SerializeField] private Transform tfParentListSkin; 

    [SerializeField] private GameObject GO_Selected;
    [SerializeField] private GameObject GO_Buy;
    [SerializeField] private GameObject GO_Select;

    [SerializeField] private GameObject GO_Button;

    [SerializeField] private Sprite sprAvailable; // select v mua bth
    [SerializeField] private Sprite sprUnAvailable; // da select

    [SerializeField] private TextMeshProUGUI txtPrice;
    [SerializeField] private TextMeshProUGUI txtCoin;
    
    private int m_price;
    private string m_id;
    public string idSelect;
    
    private void OnEnable()
    {
        txtCoin.text = DataSaveManager.playerSaveData.m_coin.ToString();
        // The list is built only while it holds fewer items than there are skin entries. After the
        // first build the counts match, so re-enabling does not duplicate items.
        if (itemSelectSkins.Count < GameData.Instance.cSVSkinHoles.Length)
        {
            for (int i = 0; i < GameData.Instance.cSVSkinHoles.Length; i++)
            {
                // Items come from ObjectPoolingManager keyed by prefab name, then are reparented
                // under the list with unit scale and zero local position.
                ItemSelectSkin item = ObjectPoolingManager.Instance.SpawnPooling(prefabItemSelectSkin.name, transform.position).GetComponent<ItemSelectSkin>();
                item.Init(GameData.Instance.cSVSkinHoles[i].ID, GameData.Instance.cSVSkinHoles[i].URL_SpritePreview, 
                    GameData.Instance.cSVSkinHoles[i].Name, GameData.Instance.cSVSkinHoles[i].Price);
                item.transform.SetParent(tfParentListSkin);
                item.transform.localScale = Vector3.one;
                item.transform.localPosition = Vector3.zero;
                
                itemSelectSkins.Add(item);
            }

            // Focus starts on the equipped skin only during the build pass, so later enables keep
            // whichever skin was last focused.
            m_id = DataSaveManager.playerSaveData.idChosen_skinhole;
        }
        
        FirebaseEventManager.Instance.Firebase_LogMenuClick("Menu_Skin");
        
        UpdateUI();
    }

    public void OpenShop()
    {
        HomeManager.Instance.SelectTab_Shop();
    }

    /// <summary>
    /// Stores the focused skin and its price, then redraws; the price is what Click later charges.
    /// </summary>
    public void UpdateButtonBuy(int price, string id)
    {
        m_id = id;
        m_price = price;
        
        UpdateUI();
    }

    /// <summary>
    /// Click has three outcomes. An owned skin is equipped. An unowned skin is bought if coins are
    /// at least the price: 300 coins and price 250 leaves 50, with the skin owned and equipped.
    /// Otherwise the not-enough-coin popup opens and nothing is saved.
    /// </summary>
    public void Click()
    {
        if (DataSaveManager.playerSaveData.listIdSkinHole.Contains(m_id))
        {
            // select skin
            DataSaveManager.playerSaveData.idChosen_skinhole = m_id;
            DataSaveManager.SavePlayerData();
            
        }
        else
        {
            // buy skin
            if (DataSaveManager.playerSaveData.m_coin >= m_price)
            {
                DataSaveManager.playerSaveData.listIdSkinHole.Add(m_id);
                DataSaveManager.playerSaveData.idChosen_skinhole = m_id;
                DataSaveManager.playerSaveData.m_coin -= m_price;
                DataSaveManager.SavePlayerData();
                
                FirebaseEventManager.Instance.Firebase_LogShopSkin(m_id);
                FirebaseEventManager.Instance.Firebase_LogSpend("BuySkin_" + m_id);

                txtCoin.text = DataSaveManager.playerSaveData.m_coin.ToString();
                CoinManager.Instance.UpdateUICoin();
            }
            else
            {
                HomeManager.Instance.popupNotEnoughCoin.gameObject.SetActive(true);
            }
        }
        
        UpdateUI();
    }

    /// <summary>
    /// Hides all three states, then enables exactly one. If the focused skin is the equipped one,
    /// the button is disabled and shows the unavailable sprite.
    /// </summary>
    public void UpdateUI()
    {
        GO_Selected.SetActive(false);
        GO_Buy.SetActive(false);
        GO_Select.SetActive(false);

        bool isSelected = false;

        if (DataSaveManager.playerSaveData.idChosen_skinhole == m_id)
        {
            isSelected = true;
        }
        
        if (isSelected)
        {
            GO_Button.GetComponent<Image>().sprite = sprUnAvailable;
            GO_Button.GetComponent<Button>().interactable = false;
            GO_Selected.SetActive(true);
        }
        else
        {
            GO_Button.GetComponent<Image>().sprite = sprAvailable;
            GO_Button.GetComponent<Button>().interactable = true;
            
            if (DataSaveManager.playerSaveData.listIdSkinHole.Contains(m_id))
            {
                GO_Select.SetActive(true);
            }
            else
            {
                GO_Buy.SetActive(true);
                txtPrice.text = m_price.ToString();
            }
        }
        
        // update in the list selectskin
        foreach (ItemSelectSkin item in itemSelectSkins)
        {
            // Each item is told whether it is owned and whether it is the focused skin; focus is
            // compared by id, not by the equipped skin.
            item.UpdateUI(DataSaveManager.playerSaveData.listIdSkinHole.Contains(item.m_id), (m_id == item.m_id));
        }
        
        // update preview
        var index = Array.FindIndex(GameData.Instance.cSVSkinHoles, x => x.ID == m_id);
        // The preview sprite is loaded from Resources using the focused entry's path.
        imgHolePreview.sprite = Resources.Load<Sprite>(GameData.Instance.cSVSkinHoles[index].URL_SpritePreview);
    }
}
