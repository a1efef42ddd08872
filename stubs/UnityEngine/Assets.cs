// Stand-in for UnityEngine's assets: Resources (files under Assets/Resources next to the program), TextAsset, Sprite, Texture2D, AudioClip, ScriptableObject, JsonUtility.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text ?? ""; }
        public string text { get; }
        public override string ToString() => text;
    }

    public class Texture : Object
    {
        public int width { get; protected set; } = 4;
        public int height { get; protected set; } = 4;
    }
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture?.name ?? "" };
    }

    public class AudioClip : Object
    {
        /// <summary>
        /// Clips built by Resources.Load in this stub keep length 0; Unity's clip reports its
        /// sound's duration.
        /// </summary>
        public float length { get; internal set; }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            Engine.ApplySerializedDefaults(so);
            var m = Engine.Msg(type);
            Engine.Call(so, m.Awake); Engine.Call(so, m.OnEnable);
            return so;
        }
    }

    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
        static string Root => Path.Combine(AppContext.BaseDirectory, "Assets/Resources");
        internal static void ClearCache() => cache.Clear();

        // The file for a path under root (Resources, or Addressables): the path as given, or a file of that name with any extension.
        internal static string FindFile(string root, string path)
        {
            path = path.Replace('\\', '/').Trim('/');
            var full = Path.Combine(root, path);
            // A path that still has its extension is also found here; Unity's Resources.Load only
            // finds paths given without the extension.
            if (File.Exists(full)) return full;
            var dir = Path.GetDirectoryName(full); var stem = Path.GetFileName(full);
            if (!Directory.Exists(dir)) return null;
            // Picks the alphabetically first file of that name whatever its type; Unity's
            // Resources.Load looks among same-named assets for one of the requested type.
            return Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == stem).OrderBy(f => f).FirstOrDefault();
        }

        static Type KindOf(string file)
        {
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".prefab": return typeof(GameObject);
                case ".png": case ".jpg": case ".jpeg": case ".psd": case ".tga": return typeof(Sprite);
                case ".mp3": case ".wav": case ".ogg": case ".aif": return typeof(AudioClip);
                case ".asset": return typeof(ScriptableObject);
                default: return typeof(TextAsset);
            }
        }

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type type)
        {
            if (path == null) return null;
            var key = (path.Replace('\\', '/').Trim('/'), type);
            if (cache.TryGetValue(key, out var hit) && hit) return hit;
            var file = FindFile(Root, path);
            if (file == null) return null;
            var obj = Make(file, type);
            if (obj != null) cache[key] = obj;
            return obj;
        }

        // The asset a file stands for, as the type asked for: text, or a blank sprite, sound or prefab named after it.
        internal static Object Make(string file, Type type)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            if (type == typeof(Object)) type = KindOf(file);
            if (typeof(Component).IsAssignableFrom(type)) return (Make(file, typeof(GameObject)) as GameObject)?.GetComponent(type);
            Object o;
            if (type == typeof(TextAsset)) o = new TextAsset(File.ReadAllText(file));
            else if (type == typeof(GameObject)) o = new GameObject(name, false, true);
            else if (type == typeof(Sprite)) { var tex = new Texture2D(4, 4) { name = name }; o = Sprite.Create(tex, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f)); }
            else if (type == typeof(Texture2D) || type == typeof(Texture)) o = new Texture2D(4, 4);
            else if (type == typeof(AudioClip)) o = new AudioClip();
            else if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
            {
                var so = ScriptableObject.CreateInstance(type);
                var text = File.ReadAllText(file);
                // The file's text is read as JSON into the serialized fields; Unity loads .asset
                // files from its own YAML serialization, not JSON.
                if (!string.IsNullOrWhiteSpace(text)) JsonUtility.FromJsonOverwrite(text, so);
                o = so;
            }
            else return null;
            o.name = name;
            return o;
        }

    }

    // Unity's JsonUtility reads the serialized fields (public, or [SerializeField]) and no properties.
    public static class JsonUtility
    {
        sealed class FieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type t)
            {
                var l = new List<MemberInfo>();
                // Readonly fields, dictionary fields and fields of types not marked [Serializable]
                // are also read here; Unity's JsonUtility skips all three.
                for (var x = t; x != null && x != typeof(object) && x != typeof(Object); x = x.BaseType)
                    foreach (var f in x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !typeof(Object).IsAssignableFrom(f.FieldType) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                            l.Add(f);
                return l;
            }
            protected override JsonProperty CreateProperty(MemberInfo m, MemberSerialization ms)
            {
                var p = base.CreateProperty(m, ms); p.Readable = p.Writable = true; return p;
            }
            protected override JsonObjectContract CreateObjectContract(Type t)
            {
                var c = base.CreateObjectContract(t);
                if (c.DefaultCreator == null && !t.IsAbstract) c.DefaultCreator = () => Cloner.NewInstance(t);
                return c;
            }
        }
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldResolver(), ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore, MissingMemberHandling = MissingMemberHandling.Ignore,
        };
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            return JsonConvert.DeserializeObject(json, type, settings);
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json) || objectToOverwrite == null) return;
            JsonConvert.PopulateObject(json, objectToOverwrite, settings);
        }
    }
}
