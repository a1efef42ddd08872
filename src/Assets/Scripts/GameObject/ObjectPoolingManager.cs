/*
 * Keeps one scene-persistent registry that maps prefab names to prefabs and spawns instances
 * through SimplePool. Start claims the static instance and runs InitPrefab, which fills three
 * name-keyed dictionaries from inspector arrays and then raises isDone. Spawn calls reuse an
 * existing pool for the name or, on first use, look the prefab up in m_PrefabDict, preload a pool
 * of one and retry. Only m_PrefabDict feeds spawning; the online dictionary is read through
 * GetPrefabOnByName, and the ingame dictionary is only filled here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ObjectPoolingManager : MonoBehaviour
{
    /// <summary>
    /// Stays null until the first manager's Start has run, so callers in Awake or in an earlier
    /// Start get null.
    /// </summary>
    public static ObjectPoolingManager Instance
    {
        get
        {
            return ObjectPoolingManager.m_Instance;
        }
    }

    private void Start()
    {
        // A second manager, for example one in a reloaded scene, is destroyed at once so the first
        // one and its dictionaries stay in use.
        if (ObjectPoolingManager.m_Instance != null)
        {
            UnityEngine.Object.DestroyImmediate(base.gameObject);
            return;
        }
        ObjectPoolingManager.m_Instance = this;
        UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
        base.StartCoroutine(InitPrefab());
    }

    /// <summary>
    /// Entries are keyed by GameObject name; null entries are skipped, and a repeated name makes
    /// Add throw, which is caught so the first prefab with that name wins. progress is set only in
    /// the online loop, after each added entry: four valid entries give 0.25, 0.5, 0.75, then 1.
    /// </summary>
    public IEnumerator InitPrefab()
    {
        // ingame
        for (int i = 0; i < m_IngameObjectPrefabs.Length; i++)
        {
            GameObject gameObject = m_IngameObjectPrefabs[i];
            if(gameObject == null) continue;
            string name = gameObject.name;
            try
            {
                m_IngameObjectPrefabDict.Add(name, gameObject);
            }
            catch(Exception)
            {
                continue;
            }
        }
        
        for (int i = 0; i < m_Prefabs.Length; i++)
        {
            GameObject gameObject = m_Prefabs[i];
            if(gameObject == null) continue;
            string name = gameObject.name;
            try
            {
                m_PrefabDict.Add(name, gameObject);
            }
            catch(Exception)
            {
                continue;
            }
        }
        
        // online add res
        for (int i = 0; i < m_OnlineItemPrefabs.Length; i++)
        {
            GameObject gameObject = m_OnlineItemPrefabs[i];
            if(gameObject == null) continue;
            string name = gameObject.name;
            try
            {
                m_PrefabOnDict.Add(name, gameObject);
            }
            catch(Exception)
            {
                continue;
            }

            // A skipped entry does not update the fraction, so a null or repeated last entry
            // leaves it below 1.
            progress = (float)(i + 1) / m_OnlineItemPrefabs.Length;
        }
        
        // isDone turns true only after this extra half-second wait.
        yield return new WaitForSeconds(0.5f);

        isDone = true;
    }

    /// <summary>
    /// Fraction of online prefabs registered so far, written by InitPrefab.
    /// </summary>
    public float progress;

    /// <summary>
    /// True once InitPrefab has finished, which callers can poll before spawning.
    /// </summary>
    public bool isDone;

    /// <summary>
    /// Builds the pool with amount inactive instances ready, so later spawns reuse instead of
    /// instantiating.
    /// </summary>
    public void CreatePool(string name, GameObject prefab, int amount)
    {
        SimplePool.Preload(prefab, amount, name);
    }

    /// <summary>
    /// On a missing pool, the prefab is looked up, a pool of one is preloaded, and the recursive
    /// call then takes the existing-pool branch; null comes back when the name is in m_PrefabDict
    /// neither as a pool nor as a prefab.
    /// </summary>
    public GameObject SpawnPool(string name)
    {
        if (SimplePool.IsHasPool(name))
        {
            return SimplePool.Spawn(name);
        }
        GameObject prefabByName = this.GetPrefabByName(name);
        if (prefabByName != null)
        {
            SimplePool.Preload(prefabByName, 1, name);
            return this.SpawnPool(name);
        }
        return null;
    }

    /// <summary>
    /// Same lazy pool creation as above, placing the instance at pos with no rotation.
    /// </summary>
    public GameObject SpawnPool(string name, Vector3 pos)
    {
        if (SimplePool.IsHasPool(name))
        {
            return SimplePool.Spawn(name, pos, Quaternion.identity);
        }
        GameObject prefabByName = this.GetPrefabByName(name);
        if (prefabByName != null)
        {
            SimplePool.Preload(prefabByName, 1, name);
            return this.SpawnPool(name, pos);
        }
        return null;
    }

    /// <summary>
    /// Same lazy pool creation, with an explicit rotation.
    /// </summary>
    public GameObject SpawnPool(string name, Vector3 pos, Quaternion _quaternion)
    {
        if (SimplePool.IsHasPool(name))
        {
            return SimplePool.Spawn(name, pos, _quaternion);
        }
        GameObject prefabByName = this.GetPrefabByName(name);
        if (prefabByName != null)
        {
            SimplePool.Preload(prefabByName, 1, name);
            return this.SpawnPool(name, pos, _quaternion);
        }
        return null;
    }



    /// <summary>
    /// Objects that did not come from SimplePool are destroyed rather than pooled.
    /// </summary>
    public void DespawnPool(GameObject go)
    {
        SimplePool.Despawn(go);
    }
    
    /// <summary>
    /// Inspector arrays are read once by InitPrefab; entries changed later never reach the
    /// dictionaries.
    /// </summary>
    public GameObject[] m_IngameObjectPrefabs;
    
    public GameObject[] m_Prefabs;

    //online add res
    public GameObject[] m_OnlineItemPrefabs;
    
    private Dictionary<string, GameObject> m_IngameObjectPrefabDict = new Dictionary<string, GameObject>();
    
    private Dictionary<string, GameObject> m_PrefabDict = new Dictionary<string, GameObject>();
    
    //online add res
    private Dictionary<string, GameObject> m_PrefabOnDict = new Dictionary<string, GameObject>();

    /// <summary>
    /// Reads the same dictionary as GetPoolingPrefabByName, returning null when the name is absent.
    /// </summary>
    public GameObject GetPrefabByName(string name)
    {
        GameObject result = null;
        if (this.m_PrefabDict.TryGetValue(name, out result))
        {
            return result;
        }
        return null;
    }

    //online add res
    public GameObject GetPrefabOnByName(string name)
    {
        GameObject result = null;
        if (this.m_PrefabOnDict.TryGetValue(name, out result))
        {
            return result;
        }
        return null;
    }

    public GameObject GetPoolingPrefabByName(string name)
    {
        if (this.m_PrefabDict.ContainsKey(name))
        {
            return this.m_PrefabDict[name];
        }
        return null;
    }

    /// <summary>
    /// Looks the prefab up through GetPoolingPrefabByName and, after preloading, lets SpawnPool
    /// take the existing-pool branch.
    /// </summary>
    public GameObject SpawnPooling(string name, Vector3 pos)
    {
        if (SimplePool.IsHasPool(name))
        {
            return SimplePool.Spawn(name, pos, Quaternion.identity);
        }
        GameObject poolingPrefabByName = this.GetPoolingPrefabByName(name);
        if (poolingPrefabByName != null)
        {
            SimplePool.Preload(poolingPrefabByName, 1, name);
            return this.SpawnPool(name, pos);
        }
        return null;
    }

    /// <summary>
    /// Same as the previous overload but passes the rotation through to the spawned instance.
    /// </summary>
    public GameObject SpawnPooling(string name, Vector3 pos, Quaternion rotation)
    {
        if (SimplePool.IsHasPool(name))
        {
            return SimplePool.Spawn(name, pos, rotation);
        }
        GameObject poolingPrefabByName = this.GetPoolingPrefabByName(name);
        if (poolingPrefabByName != null)
        {
            SimplePool.Preload(poolingPrefabByName, 1, name);
            return this.SpawnPool(name, pos, rotation);
        }
        return null;
    }

    /// <summary>
    /// Set by the first Start and never cleared here.
    /// </summary>
    private static ObjectPoolingManager m_Instance;
}
