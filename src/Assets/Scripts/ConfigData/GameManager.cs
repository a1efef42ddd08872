/*
 * Keeps a single manager that persists across scenes, offers scene checks and loading, and sets
 * the tween capacity and frame rate once for the whole program.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    private static GameManager m_Instance;
    public static GameManager Instance
    {
        get
        {
            return m_Instance;
        }
    }
    
    public bool IsSceneLoaded(string sceneName)
    {
        for (int i = 0; i < SceneManager.sceneCount; i++)
        {
            Scene scene = SceneManager.GetSceneAt(i);
            if (scene.name == sceneName && scene.isLoaded)
            {
                return true;
            }
        }
        return false;
    }
    public void LoadScene(string nameScene)
    {
        SceneManager.LoadScene(nameScene);
    }
    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
        // A second copy arriving with a later scene is destroyed at once, so the first instance
        // and its settings stay in effect.
        if (m_Instance != null)
        {
            DestroyImmediate(gameObject);
            return;
        }
        m_Instance = this;
        DontDestroyOnLoad(gameObject);
        // Preallocates room for 500 tweens and 50 sequences.
        DOTween.SetTweensCapacity(500, 50);
        Application.targetFrameRate = 60;
    }
}
