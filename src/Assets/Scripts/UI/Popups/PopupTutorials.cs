/*
 * Shows one tutorial page chosen by step while play and time counting are stopped. A click resumes
 * the game, fires the booster for that step and closes the popup.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopupTutorials : Popup
{
    [SerializeField] private List<GameObject> GO_Tutorials;

    private int stepTut;
    public void Open(int step)
    {
        Singleton<GameController>.Instance.isPlaying = false;
        Singleton<GameController>.Instance.isCountingTime = false;
        this.gameObject.SetActive(true);
        stepTut = step;
        foreach (GameObject g in GO_Tutorials)
        {
            g.SetActive(false);
        }
        // Only the requested page stays visible, so step must be a valid index into GO_Tutorials.
        GO_Tutorials[step].SetActive(true);
    }

    public void Click()
    {
        Singleton<GameController>.Instance.SetDateTimeStart();
        Singleton<GameController>.Instance.OnResume();
        // Steps 0, 1, 3 and 4 trigger up-size, magnet, indicator and freeze; any other step only
        // resumes and closes.
        if(stepTut == 0)
        {
            Singleton<MainCanvas>.Instance.popupGameplay.Booster_UpSize();
        }else if (stepTut == 1)
        {
            Singleton<MainCanvas>.Instance.popupGameplay.Booster_Magnet();
        }
        else if( stepTut == 3)
        {
            Singleton<MainCanvas>.Instance.popupGameplay.Booster_Indicator();
        }
        else if (stepTut == 4)
        {
            Singleton<MainCanvas>.Instance.popupGameplay.Booster_Freeze();
        }
        Close();
    }

    public void Close()
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        OnHide();
    }
}
