// Stand-in for Addressables (UnityEngine.AddressableAssets, UnityEngine.ResourceManagement.AsyncOperations): loads the files
// under <output>/Assets/Addressables by key, completing on the next frame (or at once through WaitForCompletion).
using System;
using System.Collections;
using System.IO;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    internal sealed class LoadOperation<T>
    {
        internal readonly string key;
        internal T result;
        internal AsyncOperationStatus status;
        internal Exception error;
        internal bool done;
        internal Action<AsyncOperationHandle<T>> completed;
        internal LoadOperation(string key) { this.key = key; }

        internal void Finish()
        {
            if (done) return;
            done = true;
            try
            {
                var asset = AddressableAssets.Addressables.Load(key, typeof(T));
                if (asset is T t) { result = t; status = AsyncOperationStatus.Succeeded; }
                else { status = AsyncOperationStatus.Failed; error = new Exception($"Addressables: no asset of type {typeof(T).Name} at key '{key}'"); }
            }
            catch (Exception e) { status = AsyncOperationStatus.Failed; error = e; }
            var c = completed; completed = null;
            try { c?.Invoke(new AsyncOperationHandle<T>(this)); } catch (Exception e) { Debug.LogException(e); }
        }
    }

    // A load in progress: yield it in a coroutine, await it (UniTask), or WaitForCompletion().
    public struct AsyncOperationHandle<TObject> : IEnumerator
    {
        internal readonly LoadOperation<TObject> op;
        internal AsyncOperationHandle(LoadOperation<TObject> op) { this.op = op; }

        public bool IsDone => op != null && op.done;
        /// <summary>
        /// A handle with no operation gives None and a default result here, whereas Addressables
        /// throws when Status or Result is read on an invalid handle.
        /// </summary>
        public AsyncOperationStatus Status => op?.status ?? AsyncOperationStatus.None;
        public TObject Result => op != null ? op.result : default;
        public Exception OperationException => op?.error;
        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add { if (op == null) return; if (op.done) value?.Invoke(this); else op.completed += value; }
            remove { if (op != null) op.completed -= value; }
        }
        public TObject WaitForCompletion() { op?.Finish(); return Result; }

        object IEnumerator.Current => null;
        bool IEnumerator.MoveNext() => !IsDone;
        void IEnumerator.Reset() { }
    }
}

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        static string Root => Path.Combine(AppContext.BaseDirectory, "Assets/Addressables");

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            var op = new LoadOperation<TObject>(key?.ToString() ?? "");
            int frame = Time.frameCount;
            Action tick = null;
            tick = () =>
            {
                if (Time.frameCount <= frame && !op.done) return;
                EngineLoop.OnFrame -= tick;
                op.Finish();
            };
            EngineLoop.OnFrame += tick;
            return new AsyncOperationHandle<TObject>(op);
        }

        // Nothing is held after a load: releasing frees nothing.
        public static void Release<TObject>(AsyncOperationHandle<TObject> handle) { }

        // A key is a path under the root, with or without its extension, loaded as Resources loads its files.
        internal static object Load(string key, Type type)
        {
            key = key.Replace('\\', '/');
            if (key.StartsWith("Assets/Addressables/", StringComparison.OrdinalIgnoreCase)) key = key.Substring("Assets/Addressables/".Length);
            var file = Resources.FindFile(Root, key);
            return file == null ? null : Resources.Make(file, type);
        }
    }
}
