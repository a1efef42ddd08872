/*
 * Shows a startup loading bar: after two seconds it loads build scene 1 additively, plays a timed
 * fill, waits for the real load to finish, then hides the bar and unloads scene 0.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingGame : MonoBehaviour
{
    [SerializeField] GameObject GO_LoadingGame;
    [SerializeField] Slider sliderProgress;
    [Header("References")]
    List<AsyncOperation> scenesLoading = new List<AsyncOperation>();

    float _progress;

    void Start()
    {
        LoadGame();
    }

    IEnumerator GetSceneLoadProgress() 
    {
        _progress = 0f;
        for (int i = 0; i < scenesLoading.Count; i++) 
        {
            _progress = 0f;
            // About 90 steps of 0.01 every 0.015 s, roughly 1.35 s whatever the real progress; the
            // slider gets progress times 100, so it reaches about 90.
            while (_progress < 0.9f) 
            {
                _progress += 0.01f;
                sliderProgress.value = _progress* 100;
                yield return new WaitForSeconds(0.015f);
            }
            while (!scenesLoading[i].isDone)
                yield return new WaitForSeconds(0.1f);
        }
        yield return new WaitForSeconds(0.5f);
        GO_LoadingGame.SetActive(false);
        SceneManager.UnloadSceneAsync(0);
    }

    public void LoadGame() 
    {
        DOVirtual.DelayedCall(2.0f, () =>
        {
            scenesLoading.Add(SceneManager.LoadSceneAsync(1, LoadSceneMode.Additive));
            StartCoroutine(GetSceneLoadProgress());
        });
    }

}
