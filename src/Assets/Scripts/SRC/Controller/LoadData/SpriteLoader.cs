using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;

public static class SpriteLoader
{
    // Loads the sprite at that address and sets it on the image (if the image still exists then; else the load is released)
    public static async UniTask LoadSpriteAsync(string key, Image image)
    {
        if (string.IsNullOrEmpty(key) || image == null)
        {
            return;
        }

        AsyncOperationHandle<Sprite> handle = Addressables.LoadAssetAsync<Sprite>(key);
        await handle;

        if (handle.Status != AsyncOperationStatus.Succeeded || handle.Result == null)
        {
            Debug.LogWarning("[Addressables] Load sprite failed: " + key);
            Addressables.Release(handle);
            return;
        }

        if (image != null)
        {
            image.sprite = handle.Result;
        }
        else
        {
            Addressables.Release(handle);
        }
    }
}
