/*
 * Loads assets through TryToLoad, caching them by type name plus path plus file name; a cached
 * object is reused only while it still exists, and misses aren't cached, so each retries and
 * warns.
 */
using UnityEngine;

public partial class LoadResourceController
{
    public T Load<T>(string path, string fileName) where T : Object
    {
        string key = typeof(T).Name + ":" + path + fileName;
        if (_resourceCache.TryGetValue(key, out Object cached) && cached != null)
        {
            return cached as T;
        }

        T res = TryToLoad<T>(path, fileName);
        if (res != null)
        {
            _resourceCache[key] = res;
        }
        else
        {
            Debug.LogWarning("Resource not found: " + path + fileName);
        }
        return res;
    }
}
