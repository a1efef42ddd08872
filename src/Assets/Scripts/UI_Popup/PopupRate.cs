/*
 * A star rating prompt. Opening it resets the stars, turns off open ads and marks the player as
 * asked, saving at once so the prompt counts as shown even if it is dismissed. Each star button
 * sets the count and redraws the stars.
 */
using UnityEngine;
using UnityEngine.UI;
using PelreNo;
using System.Collections.Generic;

public class PopupRate : Popup
{
    [SerializeField] private List<GameObject> listStars;
    private int valueStars;
    public override void OnEnable()
    {
        base.OnEnable();
        valueStars = 0;
        SetStars(valueStars);
        AdsManager.instance.issCanShowOpenAds = false;
        DataSaveManager.playerSaveData.isRate = true;
        DataSaveManager.SavePlayerData();
    }
    public void Open()
    {
    }
    public override void OnHide()
    {
        base.OnHide();
    }
    private void SetStars(int value)
    {
        // Activates the first value stars. For value 3, indices 0 to 2 are shown and the rest
        // hidden; 0 hides them all.
        for (int i = 0; i < listStars.Count; i++)
        {
            if (i < value)
            {
                listStars[i].SetActive(true);
            }
            else
            {
                listStars[i].SetActive(false);
            }
        }
    }
    public void Star_1()
    {
        valueStars = 1;
        SetStars(valueStars);
    }
    public void Star_2()
    {
        valueStars = 2;
        SetStars(valueStars);
    }
    public void Star_3()
    {
        valueStars = 3;
        SetStars(valueStars);
    }
    public void Star_4()
    {
        valueStars = 4;
        SetStars(valueStars);
    }
    public void Star_5()
    {
        valueStars = 5;
        SetStars(valueStars);
    }
    public void Rate()
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();
        // Open ads are switched back on only for ratings under 4, so after a 4 or a 5 the flag
        // stays false.
        if (valueStars < 4)
        {
            AdsManager.instance.issCanShowOpenAds = true;
        }
        OnHide();
    }
}
