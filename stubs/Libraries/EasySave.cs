// Stand-in for Easy Save 3 (ES3): one value per key, all keys in one JSON file, SaveFile.es3, under
// Application.persistentDataPath, written and read through Newtonsoft.Json.
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public static class ES3
{
    public const string DefaultFile = "SaveFile.es3";
    static readonly JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings
    {
        ObjectCreationHandling = ObjectCreationHandling.Replace,
        ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
    });

    static string PathOf() => Path.Combine(Application.persistentDataPath, DefaultFile);

    static JObject Read()
    {
        string path = PathOf();
        if (!File.Exists(path)) return new JObject();
        try { return JObject.Parse(File.ReadAllText(path)); }
        catch (JsonException e) { Debug.LogError($"ES3: {path} is not readable: {e.Message}"); return new JObject(); }
    }

    static void Write(JObject all)
    {
        string path = PathOf();
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        string tmp = path + ".tmp";
        File.WriteAllText(tmp, all.ToString(Formatting.Indented));
        File.Move(tmp, path, true);
    }

    /// <summary>
    /// Values are written as plain Newtonsoft JSON with no type record, unlike Easy Save, which
    /// stores each value's type beside it.
    /// </summary>
    public static void Save<T>(string key, T value)
    {
        var all = Read();
        all[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value, serializer);
        Write(all);
    }

    public static T Load<T>(string key, T defaultValue) => Read().TryGetValue(key, out var token) ? token.ToObject<T>(serializer) : defaultValue;
}
