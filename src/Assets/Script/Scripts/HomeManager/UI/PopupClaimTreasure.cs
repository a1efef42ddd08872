/*
 * Treasure reward popup: Init shows up to amountGift gift slots, each given a random item kind,
 * and hides the rest. Claim pays each shown gift once, and ClaimX2 pays each twice after a
 * rewarded ad. Every close path runs OnHide, which refreshes the coin displays before the base
 * hide.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupClaimTreasure : Popup
{
    [SerializeField] List<ItemGift> listItemGift = new List<ItemGift>();

    [SerializeField] ParticleSystem VFX;

    public void Init(int levelGift, int amountGift = 1)
    {
        gameObject.SetActive(true);
        VFX.Clear();
        VFX.Play();

        // If amountGift exceeds the slot count every slot is shown; 0 hides them all.
        for (int i = 0; i < listItemGift.Count; i++)
        {
            if (i < amountGift)
            {
                // isShow marks which slots Claim and ClaimX2 pay out; hidden slots are set false
                // so gifts left from an earlier opening are skipped.
                listItemGift[i].isShow = true;
                listItemGift[i].gameObject.SetActive(true);
                // Random.Range with ints excludes the upper bound, so itemRandom runs from 0 to 6,
                // covering the seven kinds listed.
                int itemRandom = UnityEngine.Random.Range(0, 7); // 0. Coin, 1. Live, 2. Key, 3. Item UpSize, 4. Item Indicator, 5. Item Magnet, 6. Item Freeze
                listItemGift[i].Init(itemRandom, GameData.Instance.SO_ItemBonusData.itemBonusDatas[itemRandom].spr, levelGift);
            }
            else
            {
                listItemGift[i].isShow = false;
                listItemGift[i].gameObject.SetActive(false);
            }
        }
    }

    public void Claim()
    {
        SoundManager.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        VibrationManager.Instance.LightVibration();

        foreach(var item in listItemGift)
        {
            if (item.isShow)
                item.ClaimItem(1);
        }

        OnHide();
    }

    public void ClaimX2()
    {
        SoundManager.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        VibrationManager.Instance.LightVibration();

        if (PelreNo.AdsManager.instance.IsRewardVideoCanShow(PelreNo.AdsNetwork.Applovin, PelreNo.AdditionAdsType.General))
        {
            // Gifts are paid only inside the reward callback; without an ad the no-ads popup opens
            // and this one stays.
            PelreNo.AdsManager.instance.ShowAds(PelreNo.AdsNetwork.Applovin, PelreNo.AdsType.RewardVideo, PelreNo.AdditionAdsType.General, () =>
            {
                FirebaseEventManager.Instance.Firebase_LogAdsReward("X2Treasure");

                foreach (var item in listItemGift)
                {
                    if (item.isShow)
                        item.ClaimItem(2);
                }

                OnHide();
            });
        }
        else
        {
            MainCanvas.Instance.popupNoAdsAvailable.gameObject.SetActive(true);
        }
    }

    public void OnClose()
    {
        SoundManager.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        VibrationManager.Instance.LightVibration();

        OnHide();
    }

    public override void OnHide()
    {
        CoinManager.Instance.UpdateUICoin();
        HomeManager.Instance.popupTreasure.UpdateUICoin();

        base.OnHide();
    }
}
