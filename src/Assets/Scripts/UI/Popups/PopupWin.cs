/*
 * Plays the level-complete sequence. OpenPopup hides every element, then after 0.6 s starts the
 * animation and the star coroutine, which pops in the earned stars, counts up the coin reward and
 * reveals the buttons. Continue and X2Reward both end in Next, which goes back to the home scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using PelreNo;

public class PopupWin : Popup
{
    [SerializeField] private List<GameObject> list_Stars;
    [SerializeField] private TextMeshProUGUI txtTime;
    [SerializeField] private Text txtCoin;
    [SerializeField] private Animator anim;

    [SerializeField]private GameObject GO_ButtonContinue;
    [SerializeField] private GameObject GO_ButtonX2;
    [SerializeField] private GameObject GO_Time;
    [SerializeField] private GameObject GO_StarBar;
    [SerializeField] private GameObject GO_CoinBar;


    /// <summary>
    /// Stars start hidden so ActiveStar can reveal only as many as were earned.
    /// </summary>
    private void Awake()
    {
        foreach (GameObject g in list_Stars)
        {
            g.SetActive(false);
        }
    }

    public void OpenPopup(int maxScore, int score,string textTime)
    {
        anim.gameObject.SetActive(false);
        GO_Time.SetActive(false);
        GO_ButtonContinue.SetActive(false);
        GO_ButtonX2.SetActive(false);
        GO_StarBar.SetActive(false);
        GO_CoinBar.SetActive(false);

        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Win);
        txtTime.text = textTime;

        DOVirtual.DelayedCall(0.6f,()=> 
        {
            anim.gameObject.SetActive(true);
            anim.Play("AnimPurrfect");
            StartCoroutine(ActiveStar(GetStarClaim(score, maxScore)));

            // Shown 0.5 s after the animation starts without waiting for the stars; ActiveStar
            // turns them on again when it ends.
            DOVirtual.DelayedCall(0.5f, () =>
            {
                GO_ButtonContinue.SetActive(true);
                GO_Time.SetActive(true);
            });
        });
    }

    /// <summary>
    /// Turns the score into a percentage: 85% or more, or any level of difficulty 3, gives 3 stars,
    /// 60% or more gives 2, and anything else gives 1. For example, 50 of 80 is 62.5%, which gives
    /// 2. The stars are added to the saved total, so each call credits them again.
    /// </summary>
    private int GetStarClaim(int currentScore, int maxScore)
    {
        float value = ((float)currentScore / maxScore) * 100;
        int amount = 1;

        if (value >= 85 || Singleton<GameData>.Instance.cSVLevelData[Singleton<GameData>.Instance.m_currentLevel - 1].Difficulty == 3)
        {
            amount = 3;
        }
        else if (value >= 60)
        {
            amount = 2;
        }
        DataSaveManager.playerSaveData.m_starClaim += amount;
        DataSaveManager.SavePlayerData();

        return amount;
    }


    /// <summary>
    /// amount must not exceed list_Stars.Count. Each star grows from 0.2 to 1.4 scale in 0.2 s,
    /// settles back to 1 in 0.1 s, and the next star follows 0.5 s later.
    /// </summary>
    IEnumerator ActiveStar(int amount)
    {
        for (int i = 0; i < amount; i++)
        {
            list_Stars[i].SetActive(true);
            list_Stars[i].transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);

            Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.StarAppear);
            list_Stars[i].transform.DOScale(new Vector3(1.4f, 1.4f, 1.4f), 0.2f).OnComplete(delegate
            {
                list_Stars[i].transform.DOScale(new Vector3(1f, 1f, 1f), 0.1f);
            });

            yield return new WaitForSeconds(0.5f);
        }
        GO_Time.SetActive(true);
        GO_CoinBar.SetActive(true);
        DOTweenModuleUI.DOCounter(txtCoin, 0, Singleton<GameData>.Instance.cSVLevelData[Singleton<GameData>.Instance.m_currentLevel - 1].Coin, 0.5f);

        DOVirtual.DelayedCall(0.5f, () =>
           {
               GO_ButtonContinue.SetActive(true);
               // The double-reward button is offered only when the saved level is above 1.
               if (DataSaveManager.playerSaveData.m_level > 1)
               {
                   GO_ButtonX2.SetActive(true);
               }
           });
    }

    public void Continue()
    {
        Next();
    }

    /// <summary>
    /// After a completed video, sets the level bonus to twice the level's coins and then leaves.
    /// </summary>
    public void X2Reward()
    {
        if (AdsManager.instance.IsRewardVideoCanShow(AdsNetwork.Applovin, AdditionAdsType.General))
        {
            AdsManager.instance.ShowAds(AdsNetwork.Applovin, AdsType.RewardVideo, AdditionAdsType.General, () =>
            {
                Singleton<FirebaseEventManager>.Instance.Firebase_LogAdsReward("X2EndGame");
                Singleton<GameData>.Instance.m_coinBonusLevel = Singleton<GameData>.Instance.cSVLevelData[Singleton<GameData>.Instance.m_currentLevel - 1].Coin * 2;
                
                Next();
            });
        }
        else
        {
            Singleton<MainCanvas>.Instance.popupNoAdsAvailable.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The music change and the scene load run in the callback passed to the loading coroutine.
    /// </summary>
    public void Next()
    {
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.UI_Tap);
        Singleton<VibrationManager>.Instance.LightVibration();
        StartCoroutine(Singleton<CanvasLoading>.Instance.OpenLoadingHome(() =>
        {
            Singleton<SoundManager>.Instance.StopMusic();
            Singleton<SoundManager>.Instance.PlayBackgroundMusic(SoundType.BGM_Home);

            GameManager.Instance.LoadScene("HomeOnline");
        }));
    }
}
