/*
 * Drives one daily-reward slot. Init stores whether the slot is already claimed and whether it can
 * be claimed now, then UpdateUI chooses the sprite, the scale and the claimed marker from those
 * two flags. Claim and ClaimX2Reward both go through ClaimItem. ClaimItem marks the slot claimed,
 * adds the amount to the matching field of the shared player save data and writes the save, and
 * the caller then refreshes the visuals.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemDailyReward : MonoBehaviour
{
    bool isAvailableClaim;
    bool isClaimed;
    [SerializeField] private GameObject GO_Claimed;
    [SerializeField] private Sprite sprAvailable, sprUnAvailable;
    [SerializeField] private Image imgDay;
    public TypeItem typeItem;
    public int amount;
    public void Init(bool isclaim, bool isavaiable)
    {
        isClaimed = isclaim;
        isAvailableClaim = isavaiable;

        UpdateUI();
    }
    public void UpdateUI()
    {
        // There are three visible states. Claimable and unclaimed shows the available sprite at
        // scale 1.2. Claimable and claimed returns to scale 1 with the unavailable sprite and the
        // claimed marker. Not claimable shows the unavailable sprite without the marker.
        if (isAvailableClaim)
        {
            imgDay.sprite = sprAvailable;
            transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
            if (isClaimed)
            {
                transform.localScale = Vector3.one;
                imgDay.sprite = sprUnAvailable;
                GO_Claimed.SetActive(true);
            }
            else
            {
                GO_Claimed.SetActive(false);
            }
        }
        else
        {
            imgDay.sprite = sprUnAvailable;
            GO_Claimed.SetActive(false);
        }
    }

    public void Claim()
    {
        ClaimItem(typeItem, amount);
        UpdateUI();
    }

    public void ClaimX2Reward()
    {
        // With amount 5 this grants 10, because the doubled value is only passed in; amount itself
        // keeps its value.
        ClaimItem(typeItem, amount * 2);
        UpdateUI();
    }

    private void ClaimItem(TypeItem typeItem, int amount)
    {
        // isClaimed is set before the grant, so the UpdateUI call that follows shows the claimed
        // state.
        isClaimed = true;
        switch (typeItem)
        {
            case TypeItem.COIN:
                DataSaveManager.playerSaveData.m_coin += amount;
                break;
            case TypeItem.ADDTIME:
                DataSaveManager.playerSaveData.m_addtime += amount;
                break;
            case TypeItem.FLASH:
                DataSaveManager.playerSaveData.m_flash += amount;
                break;
            case TypeItem.BOOSTER_UPSIZE:
                DataSaveManager.playerSaveData.m_booster_UpSize += amount;
                break;
            case TypeItem.BOOSTER_INDICATOR:
                DataSaveManager.playerSaveData.m_booster_Indicator += amount;
                break;
            case TypeItem.BOOSTER_MAGNET:
                DataSaveManager.playerSaveData.m_booster_Magnet += amount;
                break;
            case TypeItem.BOOSTER_FREEZE:
                DataSaveManager.playerSaveData.m_booster_Freeze += amount;
                break;
            // GIFT ignores the amount and opens the treasure popup with fixed arguments, but it
            // still marks the slot claimed and saves.
            case TypeItem.GIFT:
                HomeManager.Instance.popupClaimTreasure.Init(1, 1);
                break;
            default:
                break;
        }
        DataSaveManager.SavePlayerData();
    }
   
}
