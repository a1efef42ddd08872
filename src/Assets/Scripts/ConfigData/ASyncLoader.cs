/*
 * Hides the main menu, shows a loading screen and loads a scene by name in a coroutine, copying
 * the load's progress onto a slider each frame until it completes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ASyncLoader : Singleton<ASyncLoader>
{
    [SerializeField] private GameObject LoadingScreen;
    [SerializeField] private GameObject mainMenu;
    [SerializeField] private Slider loadingSlider;

    public void LoadGamePlay()
    {
        LoadLevel("GamePlay");
    }

    public void LoadLevel(string levelToLoad)
    {
        mainMenu.SetActive(false);
        LoadingScreen.SetActive(true);
        StartCoroutine(LoadLevelASync(levelToLoad));
    }

    IEnumerator LoadLevelASync(string levelToLoad)
    {
        AsyncOperation loadOperation = SceneManager.LoadSceneAsync(levelToLoad);
        while (!loadOperation.isDone)
        {
            // Progress stops at 0.9 until the scene activates, so dividing by 0.9 turns that into
            // a full bar: a progress of 0.45 gives 0.5.
            loadingSlider.value = Mathf.Clamp01(loadOperation.progress / .9f);
            yield return null;
        }
    }
}
