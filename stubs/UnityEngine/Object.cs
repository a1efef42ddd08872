// Stand-in for UnityEngine.Object: names, null-on-destroy comparison, Instantiate (deep clone of a hierarchy), Destroy, Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum FindObjectsInactive { Exclude, Include }
    public enum FindObjectsSortMode { None }

    public class Object
    {
        static int nextId;
        internal readonly int instanceId = ++nextId;
        internal readonly int epoch = Engine.Epoch;
        internal bool destroyed;
        string objName = "";

        public virtual string name { get => objName; set => objName = value ?? ""; }

        internal bool IsAlive => !destroyed && epoch == Engine.Epoch;
        static bool IsNull(Object o) => o is null || !o.IsAlive;

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        // Identity (two destroyed objects stay distinct in lists and sets); a destroyed object equals null.
        public override bool Equals(object other) => ReferenceEquals(this, other) || (other == null && IsNull(this));
        public override int GetHashCode() => instanceId;
        public override string ToString() => IsNull(this) ? "null" : $"{name} ({GetType().Name})";

        // ---- destruction ----
        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            if (t > 0) Engine.delayedDestroys.Add((Time.time + t, obj));
            else if (!Engine.pendingDestroys.Contains(obj)) Engine.pendingDestroys.Add(obj);
        }
        public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);
        /// <summary>
        /// allowDestroyingAssets is ignored here and anything alive is destroyed. Unity refuses to
        /// destroy an asset unless this argument is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { if (!IsNull(obj)) Engine.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (IsNull(go)) return;
            if (go.transform.parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects."); return; }
            go.MoveToScene(SceneManager.DontDestroyScene);
        }

        // ---- finding ----
        public static T FindFirstObjectByType<T>() where T : Object => (T)FindFirstObjectByType(typeof(T), FindObjectsInactive.Exclude);
        public static Object FindFirstObjectByType(Type type) => FindFirstObjectByType(type, FindObjectsInactive.Exclude);
        public static Object FindFirstObjectByType(Type type, FindObjectsInactive inactive)
        {
            foreach (var o in Engine.FindAll(type, inactive == FindObjectsInactive.Include)) return o;
            return null;
        }
        public static T[] FindObjectsByType<T>(FindObjectsSortMode sort) where T : Object => FindObjectsByType<T>(FindObjectsInactive.Exclude, sort);
        public static T[] FindObjectsByType<T>(FindObjectsInactive inactive, FindObjectsSortMode sort) where T : Object
        {
            var l = new List<T>(); foreach (var o in Engine.FindAll(typeof(T), inactive == FindObjectsInactive.Include)) l.Add((T)o); return l.ToArray();
        }

        // ---- instantiation ----
        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, true, position, rotation);

        static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo is null)
            {
                var copy = (Object)Cloner.NewInstance(original.GetType());
                var m = new Dictionary<object, object>(ReferenceEqualityComparer.Instance) { [original] = copy };
                Cloner.CopyFields(original, copy, m, original.GetType(), typeof(Object));
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var clone = Cloner.CloneHierarchy(srcGo, map);
            clone.name = srcGo.name + "(Clone)";
            var t = clone.transform; var st = srcGo.transform;
            // place the clone: with a position it gets that world pose; else it keeps the source's pose (world or local)
            if (parent != null) t.AttachTo(parent);
            else clone.MoveToScene(SceneManager.TargetScene);
            if (pos.HasValue) { t.position = pos.Value; t.rotation = rot.Value; }
            else if (parent == null || worldStays) { t.position = st.position; t.rotation = st.rotation; }
            clone.activeSelfFlag = srcGo.activeSelfFlag;
            Engine.Reconcile(clone);
            return (Object)map[original];
        }
    }

    // Deep copy of a GameObject hierarchy as the engine's serializer would make it.
    static class Cloner
    {
        internal static object NewInstance(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }

        internal static GameObject CloneHierarchy(GameObject src, Dictionary<object, object> map)
        {
            var pairs = new List<(Component, Component)>();
            var root = Make(src, map, pairs);
            foreach (var (s, c) in pairs)
            {
                if (s is Transform) continue;
                Cloner.CopyFields(s, c, map, s.GetType(), Engine.StopType(s.GetType()));
            }
            return root;
        }

        static GameObject Make(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.name, src.transform is RectTransform, true);
            go.activeSelfFlag = src.activeSelfFlag; go.tag = src.tag; go.layer = src.layer;
            map[src] = go;
            go.transform.CopyLocal(src.transform);
            map[src.transform] = go.transform;
            foreach (var c in src.components)
            {
                if (c is Transform || !c.IsAlive) continue;
                var nc = (Component)NewInstance(c.GetType());
                nc.go = go; go.components.Add(nc); map[c] = nc; pairs.Add((c, nc));
                if (nc is Behaviour nb && c is Behaviour sb) nb.enabledFlag = sb.enabledFlag;
                Engine.OnComponentAdded(nc);
            }
            foreach (var ch in src.transform.children)
            {
                if (!ch.IsAlive) continue;
                var cg = Make(ch.gameObject, map, pairs);
                cg.transform.parentT = go.transform; go.transform.children.Add(cg.transform);
            }
            return go;
        }

        static readonly Dictionary<(Type, Type), FieldInfo[]> fieldCache = new();
        /// <summary>
        /// This stub collects fields of every visibility up the type chain, and Clone copies all of
        /// them. Unity's Instantiate copies only serialized fields, so a private field without
        /// SerializeField starts at its default in the clone.
        /// </summary>
        internal static FieldInfo[] Fields(Type t, Type stop)
        {
            if (fieldCache.TryGetValue((t, stop), out var f)) return f;
            var l = new List<FieldInfo>();
            for (var x = t; x != null && x != stop && x != typeof(object); x = x.BaseType)
                foreach (var fi in x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    l.Add(fi);
            return fieldCache[(t, stop)] = l.ToArray();
        }

        internal static void CopyFields(object src, object dst, Dictionary<object, object> map, Type t, Type stop)
        {
            foreach (var f in Fields(t, stop)) f.SetValue(dst, Value(f.GetValue(src), map));
        }

        static object Value(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (v is Object) return map.TryGetValue(v, out var m) ? m : v;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
            if (map.TryGetValue(v, out var done)) return done;
            // Here a delegate is copied, with its targets moved to the clone. A dictionary or set
            // below is copied as well. Unity's serializer copies none of these, so in a Unity
            // clone a delegate field starts empty.
            if (v is Delegate d) return Rebind(d, map);
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length); map[v] = na;
                for (int i = 0; i < a.Length; i++) na.SetValue(Value(a.GetValue(i), map), i);
                return na;
            }
            if (v is IList list && t.IsGenericType)
            {
                var nl = (IList)Activator.CreateInstance(t); map[v] = nl;
                foreach (var e in list) nl.Add(Value(e, map));
                return nl;
            }
            if (v is IDictionary dict && t.IsGenericType)
            {
                var nd = (IDictionary)Activator.CreateInstance(t); map[v] = nd;
                foreach (DictionaryEntry e in dict) nd[Value(e.Key, map)] = Value(e.Value, map);
                return nd;
            }
            if (t.IsGenericType && v is IEnumerable en && t.Namespace == "System.Collections.Generic")
            {
                var ctor = t.GetConstructor(new[] { typeof(IEnumerable<>).MakeGenericType(t.GetGenericArguments()[0]) });
                if (ctor != null) { var n = ctor.Invoke(new object[] { v }); map[v] = n; return n; }
                return v;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && !typeof(IEnumerator).IsAssignableFrom(t))
            {
                var n = NewInstance(t); map[v] = n;
                CopyFields(v, n, map, t, typeof(object));
                return n;
            }
            return v;
        }

        static Delegate Rebind(Delegate d, Dictionary<object, object> map)
        {
            Delegate result = null;
            foreach (var part in d.GetInvocationList())
            {
                var p = part;
                object nt = null;
                if (p.Target is Object o) map.TryGetValue(o, out nt);
                else if (p.Target != null && p.Target.GetType().IsDefined(typeof(CompilerGeneratedAttribute), false))
                {   // a lambda's closure: copied with its captured references pointed at the clone
                    if (!map.TryGetValue(p.Target, out nt)) { nt = NewInstance(p.Target.GetType()); map[p.Target] = nt; CopyFields(p.Target, nt, map, p.Target.GetType(), typeof(object)); }
                }
                if (nt != null && !p.Method.IsStatic) p = Delegate.CreateDelegate(p.GetType(), nt, p.Method, false) ?? p;
                result = Delegate.Combine(result, p);
            }
            return result;
        }
    }
}
