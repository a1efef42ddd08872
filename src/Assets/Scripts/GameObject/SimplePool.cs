/*
 * Recycles GameObjects through per-name pools of inactive instances. Each Pool keeps a stack of
 * deactivated objects for one prefab; spawning pops one or instantiates a numbered copy tagged
 * with a PoolMember that points back to its pool. Despawn reads that tag to push the object back
 * and parents it under a shared root, while untagged objects are destroyed. Pools are looked up by
 * string name, so a pool must exist for a name before the name-based Spawn calls are made.
 */
using System.Collections.Generic;
using UnityEngine;

public static class SimplePool
{
    /// <summary>
    /// Only inactive instances are tracked here; spawned ones are reached only through their
    /// PoolMember.
    /// </summary>
    private class Pool
    {
        private Stack<GameObject> inactive;

        private GameObject prefab;

        /// <summary>
        /// Appended to instance names, giving "Coin (1)", "Coin (2)" and so on for a prefab named
        /// Coin.
        /// </summary>
        private int nextId = 1;

        public Pool(GameObject prefab, int initialQty)
        {
            this.prefab = prefab;
            // initialQty only sets the stack's starting capacity; no objects are created here.
            this.inactive = new Stack<GameObject>(initialQty);
        }

        /// <summary>
        /// Counts inactive instances only, not the ones currently spawned.
        /// </summary>
        public int Count
        {
            get
            {
                return this.inactive.Count;
            }
        }

        /// <summary>
        /// An empty stack means a fresh tagged instance; a popped entry that Unity has since
        /// destroyed compares equal to null and is dropped, and the recursion pops again until a
        /// live object or an empty stack is found.
        /// </summary>
        public GameObject Spawn(Vector3 pos, Quaternion rot, string name)
        {
            GameObject gameObject;
            if (this.inactive.Count == 0)
            {
                gameObject = UnityEngine.Object.Instantiate(this.prefab, pos, rot);
                gameObject.name = this.prefab.name + " (" + this.nextId++ + ")";
                gameObject.AddComponent<PoolMember>().myPool = this;
            }
            else
            {
                gameObject = this.inactive.Pop();
                if (gameObject == null)
                {
                    return this.Spawn(pos, rot, name);
                }
            }
            // Pose is set before SetActive so OnEnable code on the object already sees the new
            // position.
            gameObject.transform.position = pos;
            gameObject.transform.rotation = rot;
            gameObject.SetActive(true);
            return gameObject;
        }

        /// <summary>
        /// Unlike the posed overload, the object keeps the transform it had when it was despawned
        /// or instantiated.
        /// </summary>
        public GameObject Spawn(string name)
        {
            GameObject gameObject;
            if (this.inactive.Count == 0)
            {
                gameObject = UnityEngine.Object.Instantiate(this.prefab);
                gameObject.name = this.prefab.name + " (" + this.nextId++ + ")";
                gameObject.AddComponent<PoolMember>().myPool = this;
            }
            else
            {
                gameObject = this.inactive.Pop();
                if (gameObject == null)
                {
                    return this.Spawn(name);
                }
            }
            gameObject.SetActive(true);
            return gameObject;
        }

        public void Despawn(GameObject obj)
        {
            // Deactivating first means the pushed object is never active while it sits in the
            // stack.
            obj.SetActive(false);
            if (this.inactive.Count > 0) {
                GameObject temp = this.inactive.Pop();
                this.inactive.Push(temp);
            }
            // then push
            this.inactive.Push(obj);
        }

        /// <summary>
        /// Only inactive instances are destroyed, newest first: 5 inactive clamped to 2 destroys 3,
        /// and spawned ones are untouched.
        /// </summary>
        public void Clamp(int amount)
        {
            while (this.inactive.Count > amount)
            {
                UnityEngine.Object.Destroy(this.inactive.Pop());
            }
        }

        /// <summary>
        /// Objects currently spawned are not destroyed and keep their PoolMember link to this pool.
        /// </summary>
        public void Release()
        {
            while (this.inactive.Count > 0)
            {
                UnityEngine.Object.Destroy(this.inactive.Pop());
            }
            this.inactive.Clear();
        }
    }

    /// <summary>
    /// Added to every instance a pool creates; Despawn relies on it to find the owning pool.
    /// </summary>
    private class PoolMember : MonoBehaviour
    {
        public Pool myPool;
    }

    /// <summary>
    /// Used only as the default quantity of Init.
    /// </summary>
    private const int DEFAULT_POOL_SIZE = 3;

    /// <summary>
    /// Parent for all pooled objects, created on first use.
    /// </summary>
    private static Transform m_sRoot = null;

    /// <summary>
    /// Keyed by name, not by prefab: a second prefab preloaded under an existing name is ignored
    /// and the first pool is reused.
    /// </summary>
    private static Dictionary<string, SimplePool.Pool> pools = new Dictionary<string, SimplePool.Pool>();

    /// <summary>
    /// An existing pool for the name is kept with its original prefab, and a null prefab creates
    /// nothing.
    /// </summary>
    private static void Init(GameObject prefab = null, int qty = DEFAULT_POOL_SIZE, string name = "")
    {
        if (SimplePool.pools == null)
        {
            SimplePool.pools = new Dictionary<string, SimplePool.Pool>();
        }
        if (prefab != null && !SimplePool.pools.ContainsKey(name))
        {
            SimplePool.pools[name] = new SimplePool.Pool(prefab, qty);
        }
    }

    /// <summary>
    /// Spawning qty objects and then despawning them all leaves at least qty in the stack. Inactive
    /// ones are popped before any are created, so a pool with 2 inactive preloaded with 5 pops 2,
    /// instantiates 3 and ends with 5.
    /// </summary>
    public static void Preload(GameObject prefab, int qty = 1, string name = "default")
    {
        SimplePool.Init(prefab, qty, name);
        GameObject[] array = new GameObject[qty];
        for (int i = 0; i < qty; i++)
        {
            array[i] = SimplePool.Spawn(name, Vector3.zero, Quaternion.identity);
            array[i].transform.SetParent(GetRootGameObject());
        }
        for (int j = 0; j < qty; j++)
        {
            SimplePool.Despawn(array[j]);
        }
    }

    /// <summary>
    /// Returns 0 for an unknown name as well as for an empty pool.
    /// </summary>
    public static int GetPoolingObjectCount(string name)
    {
        SimplePool.Pool pool = null;
        if (SimplePool.pools.TryGetValue(name, out pool))
        {
            return pool.Count;
        }
        return 0;
    }

    public static void ClampPools(string name, int amount)
    {
        SimplePool.Pool pool = null;
        if (SimplePool.pools.TryGetValue(name, out pool))
        {
            pool.Clamp(amount);
        }
    }

    /// <summary>
    /// The dictionary indexer throws KeyNotFoundException when no pool has this name; callers check
    /// IsHasPool or preload first.
    /// </summary>
    public static GameObject Spawn(string name, Vector3 pos, Quaternion rot)
    {
        return SimplePool.pools[name].Spawn(pos, rot, name);
    }

    public static GameObject Spawn(string name)
    {
        return SimplePool.pools[name].Spawn(name);
    }

    /// <summary>
    /// Uses the prefab's name as the pool key and creates a pool of one on first use.
    /// </summary>
    public static GameObject Spawn(GameObject pb, Vector3 pos, Quaternion rot)
    {
        if (!SimplePool.IsHasPool(pb.name))
        {
            SimplePool.Preload(pb, 1, pb.name);
        }
        return SimplePool.Spawn(pb.name, pos, rot);
    }

    /// <summary>
    /// Also recreates the dictionary if it is null, so the check itself never fails on it.
    /// </summary>
    public static bool IsHasPool(string name)
    {
        if (SimplePool.pools == null)
        {
            SimplePool.pools = new Dictionary<string, SimplePool.Pool>();
        }
        return SimplePool.pools.ContainsKey(name);
    }

    /// <summary>
    /// Null is ignored; an object without PoolMember is destroyed; a pooled one is pushed back and
    /// then moved under the root.
    /// </summary>
    public static void Despawn(GameObject obj)
    {
        if (obj == null)
        {
            return;
        }
        PoolMember component = obj.GetComponent<PoolMember>();
        if (component == null)
        {
            UnityEngine.Object.Destroy(obj);
            return;
        }
        component.myPool.Despawn(obj);
        obj.transform.SetParent(GetRootGameObject());
    }

    /// <summary>
    /// Clears every pool's inactive objects and drops all names, so the next spawn must preload
    /// again.
    /// </summary>
    public static void Release()
    {
        if (SimplePool.pools == null || SimplePool.pools.Count == 0)
        {
            return;
        }
        foreach (KeyValuePair<string, SimplePool.Pool> item in SimplePool.pools)
        {
            item.Value.Release();
        }
        SimplePool.pools.Clear();
    }

    /// <summary>
    /// Releases the named pool's inactive objects and removes the name; unknown names do nothing.
    /// </summary>
    public static void Release(string name)
    {
        if (SimplePool.pools.ContainsKey(name))
        {
            foreach (KeyValuePair<string, SimplePool.Pool> keyValuePair in SimplePool.pools)
            {
                if (keyValuePair.Key == name)
                {
                    keyValuePair.Value.Release();
                }
            }
            SimplePool.pools.Remove(name);
        }
    }

    /// <summary>
    /// If the root has been destroyed, for example with its scene, Unity's null check makes the
    /// next call build a new one, and destroyed children still in the stacks are skipped by
    /// Pool.Spawn.
    /// </summary>
    private static Transform GetRootGameObject()
    {
        if (m_sRoot == null)
        {
            var root = new GameObject();
            root.name = "PoolingRoot";
            m_sRoot = root.transform;
        }
        return m_sRoot;
    }
}
