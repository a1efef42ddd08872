using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine.UI;

public class CanvasLoading : Singleton<CanvasLoading>
{
    [SerializeField] private GameObject GO_PopupNoInternet;

    [SerializeField] private GameObject GO_PopupLoadingGamePlay;
    [SerializeField] private Animator animLoadingGamePlay;

    [SerializeField] private GameObject GO_PopupLoadingHome;
    [SerializeField] private Animator animLoadingHome;

    [Header("Loading StartGame")] [SerializeField]
    private GameObject GO_PopupLoadingStartGame;

    [SerializeField] private Animator animLoadingStartGame;
    public Slider loadingSlider;

    private float _progress;
    private bool isStartCheckConnect;

    public override void Awake()
    {
        base.Awake();

        GO_PopupLoadingGamePlay.SetActive(false);
        GO_PopupLoadingHome.SetActive(false);
        DontDestroyOnLoad(this.gameObject);
    }
    
    public void CheckAndShowPopupNoInternet()
    {
        if (!isStartCheckConnect && Singleton<FirebaseRemoteConfigManager>.Instance.allConfigData.is_mustConnectInternet && DataSaveManager.playerSaveData.m_level >= Singleton<FirebaseRemoteConfigManager>.Instance.allConfigData.level_checkInternet)
        {
            isStartCheckConnect = true;
            StartCoroutine(CheckInternetLevel());
        }
    }

    IEnumerator CheckInternetLevel()
    {
        while (true)
        {
            if (!Singleton<CheckInternetConnection>.Instance.IsWifiTurnOn())
            {
                GO_PopupNoInternet.SetActive(true);
            }
            else
            {
                GO_PopupNoInternet.SetActive(false);
            }

            yield return new WaitForSeconds(5);
        }
    }

    public void ClosePopupNoInternet()
    {
        GO_PopupNoInternet.SetActive(false);
    }

    public IEnumerator OpenLoadingGamePlay(System.Action act = null)
    {
        GO_PopupLoadingGamePlay.SetActive(true);

        DOVirtual.DelayedCall(0.5f, () =>
        {
            act?.Invoke();
        });

        DOVirtual.DelayedCall(3.5f, () =>
        {
            CloseLoadingGamePlay();
        });

        yield return null;
    }

    void CloseLoadingGamePlay()
    {
        animLoadingGamePlay.Play("LoadingGamePlay_Close");
        DOVirtual.DelayedCall(0.4f, () =>
        {
            GO_PopupLoadingGamePlay.SetActive(false);
        });
    }

    public IEnumerator OpenLoadingHome(System.Action act = null)
    {
        GO_PopupLoadingHome.SetActive(true);

        DOVirtual.DelayedCall(0.5f, () =>
        {
            act?.Invoke();
        });

        DOVirtual.DelayedCall(2, () =>
        {
            CloseLoadingHome();
        });

        yield return null;
    }

    void CloseLoadingHome()
    {
        animLoadingHome.Play("LoadingHome_Close");
        DOVirtual.DelayedCall(0.4f, () =>
        {
            GO_PopupLoadingHome.SetActive(false);
        });
    }

    public IEnumerator LoadingStartGame()
    {
        while (_progress < 0.90f)
        {
            _progress += 0.01f;
            float progress = _progress * 100;
            loadingSlider.value = Mathf.Round(progress);

            yield return new WaitForSeconds(.03f);
        }

        loadingSlider.value = 100;

        animLoadingStartGame.Play("LoadingStart_Close");
        yield return new WaitForSeconds(.4f);
        GO_PopupLoadingStartGame.SetActive(false);
    }

    public void RequestATTIOS()
    {
#if UNITY_IOS && !UNITY_EDITOR
#else
        Debug.Log(
            "Unity iOS Support: App Tracking Transparency status not checked, because the platform is not iOS.");
#endif
    }
}
