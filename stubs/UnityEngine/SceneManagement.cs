// Stand-in for UnityEngine.SceneManagement: scenes built by functions the host registers, single and additive loads, async loads.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    internal sealed class SceneData
    {
        internal int handle; internal string name; internal int buildIndex; internal bool isLoaded;
        internal readonly List<GameObject> roots = new List<GameObject>();
    }

    public struct Scene : IEquatable<Scene>
    {
        readonly int m_Handle;
        internal Scene(int handle) { m_Handle = handle; }
        internal SceneData Data => SceneManager.ByHandle(m_Handle);
        public string name => Data?.name;
        public bool isLoaded => Data?.isLoaded ?? false;
        public bool IsValid() => Data != null;
        public GameObject[] GetRootGameObjects() => Data?.roots.Where(g => g.IsAlive).ToArray() ?? new GameObject[0];
        public static bool operator ==(Scene a, Scene b) => a.m_Handle == b.m_Handle;
        public static bool operator !=(Scene a, Scene b) => a.m_Handle != b.m_Handle;
        public bool Equals(Scene o) => m_Handle == o.m_Handle;
        public override bool Equals(object o) => o is Scene s && s.m_Handle == m_Handle;
        public override int GetHashCode() => m_Handle;
        public override string ToString() => name ?? "(invalid scene)";
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, (int index, Action build)> byName = new Dictionary<string, (int, Action)>();
        static readonly Dictionary<int, string> byIndex = new Dictionary<int, string>();
        static readonly Dictionary<int, SceneData> handles = new Dictionary<int, SceneData>();
        static readonly List<SceneData> loaded = new List<SceneData>();
        static readonly List<Action> pending = new List<Action>();
        static SceneData active, building, dontDestroy;
        static int nextHandle;

        // Host: a scene is made by calling build while new objects go into it.
        public static void RegisterScene(string name, int buildIndex, Action build)
        {
            byName[name] = (buildIndex, build);
            byIndex[buildIndex] = name;
        }

        internal static SceneData ByHandle(int h) => h != 0 && handles.TryGetValue(h, out var s) ? s : null;
        internal static SceneData DontDestroyScene => dontDestroy ??= NewScene("DontDestroyOnLoad", -1, false);
        // Where new root objects go: the scene being built, else the active one (a blank scene if none is loaded).
        internal static SceneData TargetScene => building ?? (active != null && active.isLoaded ? active : active = NewScene("Untitled", -1, true));
        internal static IEnumerable<SceneData> LoadedScenes(bool withDontDestroy)
        {
            var l = loaded.ToList(); if (withDontDestroy && dontDestroy != null) l.Add(dontDestroy); return l;
        }

        static SceneData NewScene(string name, int index, bool listed)
        {
            var s = new SceneData { handle = ++nextHandle, name = name, buildIndex = index, isLoaded = true };
            handles[s.handle] = s;
            if (listed) loaded.Add(s);
            return s;
        }

        internal static void ResetScenes()
        {
            handles.Clear(); loaded.Clear(); pending.Clear();
            active = building = dontDestroy = null;
        }

        public static int sceneCount => loaded.Count;
        public static Scene GetActiveScene() => new Scene(TargetSceneNoBuild().handle);
        static SceneData TargetSceneNoBuild() => active != null && active.isLoaded ? active : (active = NewScene("Untitled", -1, true));
        public static Scene GetSceneByName(string name) { var s = loaded.FirstOrDefault(x => x.name == name); return s == null ? default : new Scene(s.handle); }
        public static Scene GetSceneAt(int index) => new Scene(loaded[index].handle);

        static string NameOf(int index) => byIndex.TryGetValue(index, out var n) ? n : throw new ArgumentException($"Scene with build index {index} is not registered.");
        static void Check(string name) { if (!byName.ContainsKey(name)) throw new ArgumentException($"Scene '{name}' couldn't be loaded because it has not been added to the build settings."); }

        public static void LoadScene(int sceneBuildIndex) => LoadScene(NameOf(sceneBuildIndex), LoadSceneMode.Single);
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Check(sceneName);
            // Within a frame the load completes at its end, as in the engine; from the host it happens at once.
            if (Engine.inStep) pending.Add(() => Load(sceneName, mode));
            else Load(sceneName, mode);
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) => LoadSceneAsync(NameOf(sceneBuildIndex), mode);
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            Check(sceneName);
            var op = new AsyncOperation();
            int frames = 0;
            // Progress here rises by a fixed 0.3 a tick and stops at 0.9, so the scene loads on
            // the first tick after about three that also allows activation. In Unity progress
            // likewise holds at 0.9 until activation is allowed, but how many frames a load takes
            // depends on the real loading.
            op.tick = o =>
            {
                frames++;
                if (o.progress < 0.9f) { o.progress = Math.Min(0.9f, frames * 0.3f); return; }
                if (!o.allowSceneActivation) return;
                Load(sceneName, mode);
                o.Complete();
            };
            Engine.asyncOps.Add(op);
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) { var s = loaded.FirstOrDefault(x => x.buildIndex == sceneBuildIndex); return UnloadSceneAsync(s == null ? default : new Scene(s.handle)); }
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var d = scene.Data;
            if (d == null || !d.isLoaded || d == dontDestroy || loaded.Count <= 1) { Debug.LogWarning("Unloading the last loaded scene or an invalid scene is not supported."); return null; }
            var op = new AsyncOperation();
            op.tick = o => { Unload(d); o.Complete(); };
            Engine.asyncOps.Add(op);
            return op;
        }

        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            var d = scene.Data;
            if (go == null || d == null || !d.isLoaded) throw new ArgumentException("Invalid GameObject or scene.");
            if (go.transform.parent != null) throw new ArgumentException("Only root GameObjects can be moved to a scene.");
            bool was = go.activeInHierarchy; go.MoveToScene(d);
            if (was != go.activeInHierarchy) Engine.Reconcile(go);
        }

        internal static void ProcessPending()
        {
            while (pending.Count > 0) { var a = pending[0]; pending.RemoveAt(0); a(); }
        }

        static void Unload(SceneData d)
        {
            if (!d.isLoaded) return;
            foreach (var g in d.roots.ToArray()) Engine.DestroyNow(g);
            d.isLoaded = false; d.roots.Clear(); loaded.Remove(d);
            if (active == d) active = loaded.FirstOrDefault();
        }

        static void Load(string name, LoadSceneMode mode)
        {
            var (index, build) = byName[name];
            if (mode == LoadSceneMode.Single)
            {
                Engine.ProcessDestroys();
                foreach (var s in loaded.ToArray()) Unload(s);
            }
            var scene = NewScene(name, index, true);
            bool becomesActive = mode == LoadSceneMode.Single || active == null || !active.isLoaded;
            if (becomesActive) active = scene;
            var prevBuilding = building; building = scene;
            try { Engine.Safe(build); }
            finally { building = prevBuilding; }
        }
    }
}
