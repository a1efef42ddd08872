/*
 * Holds one reward inside a gift. Init rolls or fixes the amount from the item id and the gift
 * level. ClaimItem multiplies that amount, adds it to the matching player save field and saves. Id
 * 0 is coins, and ids 1 to 6 map to flash, add time and the four boosters in that order.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ItemGift : MonoBehaviour
{
    [SerializeField] private Image imgGift;
    public bool isShow;
    [SerializeField] private TextMeshProUGUI txtAmount;
    int m_amount, m_id;
    public void Init(int id, Sprite spr, int levelGift)
    {
        m_id = id;
        if(id == 0)
        {
            // Random.Range with int arguments excludes the upper bound, so level 1 gives 50 to
            // 109, level 2 gives 100 to 299 and level 3 gives 300 to 1000. Any other level leaves
            // m_amount unchanged.
            switch (levelGift)
            {
                case 1:
                    m_amount = Random.Range(50, 110);
                    break;
                case 2:
                    m_amount = Random.Range(100, 300);
                    break;
                case 3:
                    m_amount = Random.Range(300,1001);
                    break;
            }
        }
        else
        {
            switch (levelGift)
            {
                case 1:
                    m_amount = 1;
                    break;
                case 2:
                    m_amount = 2;
                    break;
                case 3:
                    m_amount = 4;
                    break;
            }
        }
        imgGift.sprite = spr;
        txtAmount.text = "x" + m_amount;
    }

    public void ClaimItem(int multiplier)
    {
        // m_amount itself is multiplied, so 3 with multiplier 2 becomes 6, and 6 is the value
        // granted and kept.
        m_amount *= multiplier;
        switch (m_id)
        {
            case 0:
                DataSaveManager.playerSaveData.m_coin += m_amount;
                break;
            case 1:
                DataSaveManager.playerSaveData.m_flash += m_amount;
                break;
            case 2:
                DataSaveManager.playerSaveData.m_addtime += m_amount;
                break;
            case 3:
                DataSaveManager.playerSaveData.m_booster_UpSize += m_amount;
                break;
            case 4:
                DataSaveManager.playerSaveData.m_booster_Indicator += m_amount;
                break;
            case 5:
                DataSaveManager.playerSaveData.m_booster_Magnet += m_amount;
                break;
            case 6:
                DataSaveManager.playerSaveData.m_booster_Freeze += m_amount;
                break;   
        }
        DataSaveManager.SavePlayerData();
    }
}
