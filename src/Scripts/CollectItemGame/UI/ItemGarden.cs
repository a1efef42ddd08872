/*
 * Pays a garden item's coin bonus at most once per cooldown day. Init stores the item's id and
 * bonus and finds its entry in the saved garden list by id, and every later save read and write
 * uses that index. While the item is not claimable, each UpdateTimetoClaim call recomputes the
 * remaining time from the saved claim time. When that time reaches zero, the countdown is swapped
 * for the claim button. ClaimCoin stamps the current UTC time, pays the bonus, saves and switches
 * back to the countdown.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ItemGarden : MonoBehaviour
{
    int m_coinBonus;
    string dateTimeClaim;
    [SerializeField] private TextMeshProUGUI txtAmountCoin, txtTimeToClaim;
    [SerializeField] private Image imgItem;
    [SerializeField] private GameObject GO_ClaimCoin, GO_TimeToClaim;
    bool isCanClaim;
    TimeSpan timeLeft;
    int index;
    string id;
    public void Init(string idItem, Sprite spr, int coinBonus, string dateTime)
    {
        id = idItem;
        imgItem.sprite = spr;
        m_coinBonus = coinBonus;
        dateTimeClaim = dateTime;
        txtAmountCoin.text = "+" + coinBonus;

        // Later reads and writes of the saved garden list use this index rather than searching by
        // id again.
        index = DataSaveManager.playerSaveData.listItemGardenData.FindIndex(x => x.id == id);
    }
    const float CLAIM_COOLDOWN_MINUTES = 24f * 60f;   //1 day
    public void UpdateTimetoClaim()
    {
        if (!isCanClaim)
        {
            timeLeft = TimeUntilReset(CLAIM_COOLDOWN_MINUTES);
            if (timeLeft <= TimeSpan.Zero)
            {
                isCanClaim = true;
                txtTimeToClaim.text = "00:00:00";
                GO_ClaimCoin.SetActive(true);
                GO_TimeToClaim.SetActive(false);
                return;
            }
            // TotalHours is used so that hours are not wrapped at 24. For example, 1 h 5 m 9 s
            // left prints 01:05:09.
            txtTimeToClaim.text = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)timeLeft.TotalHours, timeLeft.Minutes, timeLeft.Seconds);

        }
    }
    public void ClaimCoin()
    {
        // TimeUntilReset parses this text back with DateTime.TryParse, so the cooldown is measured
        // from this moment.
        DataSaveManager.playerSaveData.listItemGardenData[index].dateTimeClaim = DateTime.UtcNow.ToString();
        DataSaveManager.playerSaveData.m_coin += m_coinBonus;
        DataSaveManager.SavePlayerData();
        isCanClaim = false;
        GO_ClaimCoin.SetActive(false);
        GO_TimeToClaim.SetActive(true);
        CoinManager.Instance.UpdateUICoin();
    }
    private TimeSpan TimeUntilReset(float time)
    {

        DateTime currentTime = DateTime.UtcNow;
        // An empty saved time, as written when the item is bought, counts as claimable at once.
        if (string.IsNullOrEmpty(DataSaveManager.playerSaveData.listItemGardenData[index].dateTimeClaim))
        {
            return TimeSpan.Zero;
        }

        DateTime targetTime;
        if (!DateTime.TryParse(DataSaveManager.playerSaveData.listItemGardenData[index].dateTimeClaim, out targetTime))
        {
            return TimeSpan.Zero; // Trả về TimeSpan.Zero nếu định dạng thời gian không hợp lệ
        }

        // Cộng thêm thời gian chờ vào thời gian đã được lưu
        DateTime targetTimeWithWaitTime = targetTime.AddMinutes(time);

        // A claim at 08:00 gives a target of 08:00 the next day, so at 20:00 this returns 12
        // hours. A negative result means the cooldown is over.
        return targetTimeWithWaitTime - currentTime;
    }

}
