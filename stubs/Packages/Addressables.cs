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

        // The file for a key: the key as a path under the root (with or without its extension).
        internal static string Find(string key)
        {
            key = key.Replace('\\', '/');
            if (key.StartsWith("Assets/Addressables/", StringComparison.OrdinalIgnoreCase)) key = key.Substring("Assets/Addressables/".Length);
            var path = Path.Combine(Root, key);
            if (File.Exists(path)) return path;
            var dir = Path.GetDirectoryName(path);
            if (Directory.Exists(dir))
                foreach (var f in Directory.GetFiles(dir, Path.GetFileName(path) + ".*")) return f;
            return null;
        }

        // A text file is a TextAsset; any other file a blank Sprite or Texture2D named after it.
        internal static object Load(string key, Type type)
        {
            var path = Find(key);
            if (path == null) return null;
            string name = Path.GetFileNameWithoutExtension(path), ext = Path.GetExtension(path).ToLowerInvariant();
            bool text = ext == ".json" || ext == ".txt" || ext == ".csv" || ext == ".bytes" || ext == ".xml";
            if (type == typeof(TextAsset) || (text && type.IsAssignableFrom(typeof(TextAsset))))
                return new TextAsset(File.ReadAllText(path)) { name = name };
            if (type == typeof(Texture2D)) return new Texture2D(4, 4) { name = name };
            if (type == typeof(Sprite) || type.IsAssignableFrom(typeof(Sprite)))
            {
                var s = Sprite.Create(new Texture2D(4, 4) { name = name }, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
                s.name = name;
                return s;
            }
            return null;
        }
    }
}
