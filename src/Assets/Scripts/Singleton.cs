/*
 * Gives each derived MonoBehaviour type one static Instance reached through Singleton<T>.Instance.
 * The instance is taken by the first Awake or, if read earlier, found lazily in the loaded scenes,
 * and it is cleared again when that same object is destroyed. Duplicates are not destroyed; they
 * simply are not stored.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;
    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                // The first search skips inactive objects, so a disabled component is found only
                // by the scan of the active scene below.
                instance = (T)UnityEngine.Object.FindFirstObjectByType(typeof(T));
                if (instance == null)
                {
                    // Returns null when the active scene holds no T, and the next read searches
                    // again.
                    instance = FindObjectOfTypeInScene();
                }
            }
            return instance;
        }
    }

    public static bool HasInstance
    {
        get { return instance != null; }
    }

    /// <summary>
    /// Derived classes that override Awake must call base.Awake to claim the instance.
    /// </summary>
    public virtual void Awake()
    {
        if (instance == null)
        {
            instance = this as T;
        }
    }

    public virtual void OnDestroy()
    {
        Destroy();
    }

    /// <summary>
    /// Only the stored instance clears the field, so destroying a duplicate leaves the real one in
    /// place.
    /// </summary>
    public void Destroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    private static T FindObjectOfTypeInScene()
    {
        Scene activeScene = SceneManager.GetActiveScene();
        foreach (GameObject root in activeScene.GetRootGameObjects())
        {
            // includeInactive makes disabled objects and children count as matches; roots are
            // checked in scene order and the first hit wins.
            T component = root.GetComponentInChildren<T>(includeInactive: true);
            if (component != null)
            {
                return component;
            }
        }
        return null;
    }
}
