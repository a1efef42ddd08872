// Stand-in for UnityEngine.GameObject: components, activation (Awake/OnEnable/OnDisable), tag, layer, scene membership.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal SceneData sceneData;       // set on roots only
        internal Transform tr;
        string tagName = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = Array.Exists(components, t => t == typeof(RectTransform));
            CreateTransform(rect);
            MoveToScene(SceneManager.TargetScene);
            foreach (var t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }
        internal GameObject(string name, bool rect, bool detached)
        {
            this.name = name; CreateTransform(rect);
        }
        void CreateTransform(bool rect)
        {
            tr = rect ? new RectTransform() : new Transform();
            tr.go = this; components.Add(tr);
        }

        public Transform transform => tr;
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy
        {
            get
            {
                for (var t = tr; t != null; t = t.parentT)
                {
                    if (!t.go.activeSelfFlag || t.go.destroyed) return false;
                    if (t.parentT == null) return t.go.sceneData != null && t.go.sceneData.isLoaded;
                }
                return false;
            }
        }
        /// <summary>
        /// Any string becomes the tag here, and null gives "Untagged". Unity throws when the tag is
        /// not defined in the project's tag list.
        /// </summary>
        public string tag { get => tagName; set => tagName = value ?? "Untagged"; }
        /// <summary>
        /// Any int is kept as the layer here, while Unity accepts only 0 to 31.
        /// </summary>
        public int layer { get; set; }
        public bool CompareTag(string t) => tagName == t;
        public Scene scene { get { var r = tr.root.go.sceneData; return r == null ? default : new Scene(r.handle); } }

        public void SetActive(bool value)
        {
            if (!IsAlive || activeSelfFlag == value) return;
            activeSelfFlag = value;
            Engine.Reconcile(this);
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (!IsAlive) return null;
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { rc.m_Type0 })
                {
                    if (req == null) continue;
                    if (req == typeof(RectTransform)) { if (!(tr is RectTransform)) SwapToRectTransform(); }
                    else if (!typeof(Transform).IsAssignableFrom(req) && GetComponent(req) == null && req != type) AddComponent(req);
                }
            if (type == typeof(RectTransform)) { if (!(tr is RectTransform)) SwapToRectTransform(); return tr; }
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this; components.Add(c);
            Engine.ApplySerializedDefaults(c);
            Engine.OnComponentAdded(c);
            if (activeInHierarchy && c is Behaviour b) Engine.ReconcileBehaviour(b);
            return c;
        }

        // Replaces the plain Transform by a RectTransform, keeping pose, parent and children.
        internal void SwapToRectTransform()
        {
            var old = tr; var rt = new RectTransform { go = this };
            rt.CopyLocal(old);
            rt.parentT = old.parentT; rt.children.AddRange(old.children);
            foreach (var c in rt.children) c.parentT = rt;
            if (old.parentT != null) old.parentT.children[old.parentT.children.IndexOf(old)] = rt;
            components[0] = rt; tr = rt; old.destroyed = true;
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (c.IsAlive && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>() { foreach (var c in components) if (c.IsAlive && c is T t) return t; return default; }
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T[] GetComponents<T>() { var l = new List<T>(); foreach (var c in components) if (c.IsAlive && c is T t) l.Add(t); return l.ToArray(); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return default;
            var c = GetComponent<T>(); if (c != null) return c;
            foreach (var ch in tr.children)
            {
                if (!ch.IsAlive) continue;
                var r = ch.go.GetComponentInChildren<T>(includeInactive); if (r != null) return r;
            }
            return default;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var l = new List<T>(); Collect(this, l, includeInactive); return l.ToArray();
        }
        static void Collect<T>(GameObject g, List<T> l, bool inc)
        {
            if (!inc && !g.activeInHierarchy) return;
            l.AddRange(g.GetComponents<T>());
            foreach (var ch in g.tr.children) if (ch.IsAlive) Collect(ch.go, l, inc);
        }
        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (var t = tr; t != null; t = t.parentT)
            {
                if (!includeInactive && !t.go.activeInHierarchy) continue;
                var c = t.go.GetComponent<T>(); if (c != null) return c;
            }
            return default;
        }

        // ---- scene membership ----
        internal void MoveToScene(SceneData s)
        {
            if (sceneData == s && s != null && s.roots.Contains(this)) return;
            sceneData?.roots.Remove(this);
            sceneData = s;
            s?.roots.Add(this);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that is not defined gives null here, while Unity throws for a tag not defined
            // in the project.
            foreach (var g in Engine.AllGameObjects(false)) if (g.tagName == tag) return g;
            return null;
        }
    }
}
