// Stand-in for Easy Save 2 (ES2, ES2Web, ES2Settings, ES2Types): one JSON file per save name in the data folder, holding tagged values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using UnityEngine;

/// <summary>
/// A path is "name.es?k=v&amp;tag=T": the file name is what comes before '?' (or '&amp;'), in
/// Application.persistentDataPath; the tag is the "tag" query value. A file is a JSON object
/// {tag: value}; values are System.Text.Json with public fields, engine objects written as null.
/// Encryption settings (encrypt, password) are ignored.
/// </summary>
public static class ES2
{
    internal static readonly JsonSerializerOptions Json = new JsonSerializerOptions
    {
        IncludeFields = true,
        Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
        Converters = { new EngineObjectConverter() },
        TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { KeepSerializableMembers } },
    };

    // Unity's rule: fields (not [NonSerialized]); of properties only those with a public setter,
    // and none on engine types (Vector3, Color ...); never delegates.
    static void KeepSerializableMembers(JsonTypeInfo info)
    {
        if (info.Kind != JsonTypeInfoKind.Object) return;
        bool engineType = info.Type.Namespace != null && info.Type.Namespace.StartsWith("UnityEngine");
        for (int i = info.Properties.Count - 1; i >= 0; i--)
        {
            var p = info.Properties[i];
            var m = p.AttributeProvider;
            bool keep = m is FieldInfo f ? !f.IsNotSerialized
                : m is PropertyInfo pi && !engineType && pi.GetSetMethod() != null;
            if (!keep || typeof(Delegate).IsAssignableFrom(p.PropertyType)) info.Properties.RemoveAt(i);
        }
    }

    sealed class EngineObjectConverter : JsonConverterFactory
    {
        public override bool CanConvert(Type t) => typeof(UnityEngine.Object).IsAssignableFrom(t);
        public override JsonConverter CreateConverter(Type t, JsonSerializerOptions o)
            => (JsonConverter)Activator.CreateInstance(typeof(Null<>).MakeGenericType(t));
        sealed class Null<T> : JsonConverter<T> where T : class
        {
            public override T Read(ref Utf8JsonReader r, Type t, JsonSerializerOptions o) { r.Skip(); return null; }
            public override void Write(Utf8JsonWriter w, T v, JsonSerializerOptions o) => w.WriteNullValue();
        }
    }

    internal static void Parse(string path, out string file, out string tag)
    {
        int q = path.IndexOfAny(new[] { '?', '&' });
        file = q < 0 ? path : path.Substring(0, q);
        tag = null;
        if (q >= 0)
            foreach (var part in path.Substring(q + 1).Split('&', '?'))
                if (part.StartsWith("tag=")) tag = Uri.UnescapeDataString(part.Substring(4));
        file = Path.Combine(Application.persistentDataPath, file);
    }

    static JsonObject Read(string file)
    {
        if (!File.Exists(file)) return null;
        var text = File.ReadAllText(file);
        return text.Length == 0 ? new JsonObject() : JsonNode.Parse(text) as JsonObject
            ?? throw new IOException("ES2: " + file + " is not an Easy Save file");
    }

    static void Write(string path, JsonNode value)
    {
        Parse(path, out var file, out var tag);
        var obj = Read(file) ?? new JsonObject();
        obj[tag ?? ""] = value;
        var dir = Path.GetDirectoryName(file);
        if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
        File.WriteAllText(file, obj.ToJsonString(Json));
    }

    static T Get<T>(string path)
    {
        Parse(path, out var file, out var tag);
        var obj = Read(file) ?? throw new FileNotFoundException("ES2: no file " + file, file);
        if (!obj.TryGetPropertyValue(tag ?? "", out var node))
            throw new KeyNotFoundException("ES2: no tag '" + tag + "' in " + file);
        return node == null ? default : node.Deserialize<T>(Json);
    }

    public static void Save<T>(T value, string path) => Write(path, JsonSerializer.SerializeToNode(value, Json));
    public static void Save<T>(T[] value, string path) => Write(path, JsonSerializer.SerializeToNode(value, Json));
    public static void Save<T>(List<T> value, string path) => Write(path, JsonSerializer.SerializeToNode(value, Json));
    public static void Save<TKey, TValue>(Dictionary<TKey, TValue> value, string path) => Write(path, JsonSerializer.SerializeToNode(value, Json));

    public static T Load<T>(string path) => Get<T>(path);
    public static T[] LoadArray<T>(string path) => Get<T[]>(path);
    public static List<T> LoadList<T>(string path) => Get<List<T>>(path);
    public static Dictionary<TKey, TValue> LoadDictionary<TKey, TValue>(string path) => Get<Dictionary<TKey, TValue>>(path);

    /// <summary>A whole file exists, or with a tag, that tag exists in the file.</summary>
    public static bool Exists(string path)
    {
        Parse(path, out var file, out var tag);
        if (tag == null) return File.Exists(file);
        var obj = Read(file);
        return obj != null && obj.ContainsKey(tag);
    }

    /// <summary>Deletes the tag from its file, or the whole file when no tag is given.</summary>
    public static void Delete(string path)
    {
        Parse(path, out var file, out var tag);
        if (tag == null) { if (File.Exists(file)) File.Delete(file); return; }
        var obj = Read(file);
        if (obj != null && obj.Remove(tag)) File.WriteAllText(file, obj.ToJsonString(Json));
    }

    public static string[] GetTags(string path)
    {
        Parse(path, out var file, out _);
        var tags = new List<string>();
        var obj = Read(file);
        if (obj != null) foreach (var kv in obj) tags.Add(kv.Key);
        return tags.ToArray();
    }

    /// <summary>The whole file's bytes.</summary>
    public static byte[] LoadRaw(string path)
    {
        Parse(path, out var file, out _);
        return File.ReadAllBytes(file);
    }

    /// <summary>Replaces the whole file with these bytes.</summary>
    public static void SaveRaw(byte[] bytes, string path)
    {
        Parse(path, out var file, out _);
        var dir = Path.GetDirectoryName(file);
        if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
        File.WriteAllBytes(file, bytes);
    }
}

/// <summary>Settings of a save or web transfer; the encryption ones are kept but not applied.</summary>
public class ES2Settings
{
    public enum EncryptionType { AES128, Obfuscate }
    public bool encrypt;
    public EncryptionType encryptionType;
    public string encryptionPassword;
    public string webUsername;
    public string webPassword;
    public string webFilename;
    public string tag;
}

/// <summary>
/// Transfers save data with a web server: UploadRaw posts a form (mode=upload, webfilename, tag,
/// webusername, webpassword, and the bytes as file field "data") to the URL.
/// </summary>
public class ES2Web
{
    readonly string url;
    public ES2Settings settings = new ES2Settings();
    public bool isError { get; private set; }
    public string error { get; private set; }

    public ES2Web(string url) { this.url = url; }

    public IEnumerator UploadRaw(byte[] data)
    {
        var form = new WWWForm();
        form.AddField("mode", "upload");
        form.AddField("webfilename", settings.webFilename ?? "");
        form.AddField("tag", settings.tag ?? "");
        form.AddField("webusername", settings.webUsername ?? "");
        form.AddField("webpassword", settings.webPassword ?? "");
        form.AddBinaryData("data", data ?? new byte[0], settings.webFilename ?? "data");
        var www = new WWW(url, form);
        yield return www;
        error = www.error;
        isError = error != null;
        if (isError) Debug.LogWarning("ES2Web upload failed: " + error);
    }
}

namespace ES2Types
{
    /// <summary>Easy Save's type registry namespace; types here are serialized by reflection, so it holds nothing more.</summary>
    public static class ES2TypeRegistry { }
}
