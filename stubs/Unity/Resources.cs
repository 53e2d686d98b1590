// Plain stand-in for Unity's Resources: files under Resources.Root, views (JSON prefabs), placeholders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.Events;

namespace UnityEngine;

public static class Resources
{
    static readonly Dictionary<(string, Type), Object> s_Cache = new();
    static readonly Dictionary<string, Type> s_Types = new();

    public static string Root { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

    public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
    public static Object Load(string path, Type systemTypeInstance)
    {
        var type = systemTypeInstance;
        if (string.IsNullOrEmpty(path)) return null;
        var key = Path.Combine(Root, path.ToLowerInvariant());
        if (s_Cache.TryGetValue((key, type), out var r)) return r;
        bool wantsView = type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
        if (wantsView || type == typeof(Object))
        {
            if (!s_Cache.TryGetValue((key, typeof(GameObject)), out var view))
            {
                var file = FindFile(path, true);
                s_Cache[(key, typeof(GameObject))] = view = file == null ? null : LoadView(file);
            }
            r = view == null || !wantsView || type == typeof(GameObject) ? view : ((GameObject)view).GetComponent(type);
        }
        if (r == null && !wantsView)
        {
            var f = FindFile(path, false);
            if (f != null) r = Placeholder(type, f, path);
        }
        return s_Cache[(key, type)] = r;
    }

    /// <summary>
    /// Unloads nothing and leaves the cache as it is, while Unity frees assets that are no longer
    /// referenced.
    /// </summary>
    public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();

    internal static void ClearCache() => s_Cache.Clear();

    // Resources/<path>.<ext>, names matched ignoring case as Unity does.
    static string FindFile(string path, bool view)
    {
        var o = new EnumerationOptions { MatchCasing = MatchCasing.CaseInsensitive };
        var parts = path.Split('/');
        var dir = Root;
        for (int i = 0; i < parts.Length - 1 && dir != null; i++)
        {
            dir = Directory.Exists(dir) ? Directory.EnumerateDirectories(dir, parts[i], o).FirstOrDefault() : null;
        }
        if (dir == null || !Directory.Exists(dir)) return null;
        return Directory.EnumerateFiles(dir, parts[^1] + ".*", o).OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault(f =>
            Path.GetFileNameWithoutExtension(f).Equals(parts[^1], StringComparison.OrdinalIgnoreCase) && (Path.GetExtension(f).ToLowerInvariant() == ".prefab") == view);
    }

    static Object Placeholder(Type type, string file, string path)
    {
        var ext = Path.GetExtension(file).ToLowerInvariant();
        if (type == typeof(Object))
        {
            // An untyped load picks the type from the file extension, and any other file is taken
            // as a Sprite, whereas Unity uses the type the asset was imported as.
            type = ext == ".txt" || ext == ".json" || ext == ".csv" || ext == ".bytes" ? typeof(TextAsset)
                : ext == ".mat" ? typeof(Material)
                : ext == ".wav" || ext == ".mp3" || ext == ".ogg" ? typeof(AudioClip) : typeof(Sprite);
            return Load(path, type);
        }
        Object r;
        // Only a text asset gets the file's content. A texture is a blank 100 by 100 Texture2D,
        // and any other type is a fresh instance with no data from the file, where Unity would
        // load the real asset.
        if (type == typeof(TextAsset)) r = new TextAsset(File.ReadAllText(file));
        else if (type == typeof(Texture) || type == typeof(Texture2D)) r = new Texture2D(100, 100);
        else if (type.IsAbstract || typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject)) return null;
        else r = (Object)Activator.CreateInstance(type, true);
        r.name = Path.GetFileNameWithoutExtension(file);
        return r;
    }

    internal static Type FindType(string name)
    {
        if (s_Types.TryGetValue(name, out var found)) return found;
        var asms = AppDomain.CurrentDomain.GetAssemblies().OrderBy(a => a == typeof(Object).Assembly ? 0 : 1);
        foreach (var asm in asms)
        {
            if (asm.IsDynamic) continue;
            Type[] types;
            try { types = asm.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types; }
            found = types.FirstOrDefault(t => t != null && (t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t));
            if (found != null) return s_Types[name] = found;
        }
        return null;
    }

    // --- view files (contract: "View file format") ---
    static GameObject LoadView(string file)
    {
        using var doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { AllowTrailingCommas = true });
        var view = new View();
        view.root = view.Build(doc.RootElement, Path.GetFileNameWithoutExtension(file), null);
        foreach (var p in view.pending) view.SetMembers(p.Key, p.Value);
        return view.root;
    }

    class View
    {
        public GameObject root;
        public readonly List<KeyValuePair<Component, JsonElement>> pending = new();

        // First pass: objects and components.
        public GameObject Build(JsonElement node, string defaultName, Transform parent)
        {
            GameObject go = null;
            if (node.TryGetProperty("view", out var v))
            {
                var asset = Load<GameObject>(v.GetString());
                if (asset == null) Debug.LogError("View not found: " + v.GetString());
                else go = Cloner.CopyTree(asset, out _);
            }
            go = go ?? new GameObject(defaultName ?? "GameObject", true);
            if (node.TryGetProperty("name", out var n)) go.name = n.GetString();
            if (node.TryGetProperty("active", out var a)) go.m_Active = a.GetBoolean();
            if (node.TryGetProperty("layer", out var l)) go.layer = l.GetInt32();
            if (parent != null) go.m_Transform.SetParentRaw(parent, false);
            if (node.TryGetProperty("components", out var comps))
            {
                foreach (var entry in comps.EnumerateArray())
                {
                    var typeName = entry.GetProperty("type").GetString();
                    var type = FindType(typeName);
                    if (type == null) { Debug.LogError("View: unknown component type " + typeName); continue; }
                    var c = typeof(Transform).IsAssignableFrom(type) ? go.AddComponent(type)
                        : go.m_Components.FirstOrDefault(x => x.GetType() == type) ?? go.AddComponent(type);
                    pending.Add(new KeyValuePair<Component, JsonElement>(c, entry));
                }
            }
            if (node.TryGetProperty("children", out var children))
                foreach (var child in children.EnumerateArray()) Build(child, null, go.m_Transform);
            return go;
        }

        // Second pass: a serialized field, else a settable property, per key.
        public void SetMembers(object target, JsonElement values)
        {
            var type = target.GetType();
            foreach (var p in values.EnumerateObject())
            {
                if (p.Name == "type" && target is Component) continue;
                var f = Ser.Field(type, p.Name);
                if (f != null) { f.SetValue(target, Convert(p.Value, f.FieldType, f.GetValue(target))); continue; }
                PropertyInfo prop = null;
                for (var t = type; t != null && prop == null; t = t.BaseType)
                {
                    prop = t.GetProperty(p.Name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                    if (prop?.SetMethod == null || !prop.SetMethod.IsPublic) prop = null;
                }
                if (prop == null) Debug.LogError("View: " + type.Name + " has no member " + p.Name);
                else prop.SetValue(target, Convert(p.Value, prop.PropertyType, prop.GetMethod != null ? prop.GetValue(target) : null));
            }
        }

        GameObject Find(string path)
        {
            var rest = path.Substring(1).Trim('/');
            var t = rest.Length == 0 ? root.m_Transform : root.m_Transform.Find(rest);
            if (t == null) Debug.LogError("View: no object at " + path + " in " + root.name);
            return t?.m_GameObject;
        }

        object Convert(JsonElement v, Type t, object existing)
        {
            if (v.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            if (t.IsEnum) return v.ValueKind == JsonValueKind.Number ? Enum.ToObject(t, v.GetInt64()) : Enum.Parse(t, v.GetString(), true);
            if (t == typeof(bool)) return v.GetBoolean();
            if (t.IsPrimitive) return System.Convert.ChangeType(v.GetDouble(), t, System.Globalization.CultureInfo.InvariantCulture);
            if (t == typeof(Vector2) || t == typeof(Vector3) || t == typeof(Vector4) || t == typeof(Quaternion) || t == typeof(Color) || t == typeof(Rect))
            {
                var f = v.EnumerateArray().Select(e => e.GetSingle()).Concat(new float[4]).ToArray();
                if (t == typeof(Vector2)) return new Vector2(f[0], f[1]);
                if (t == typeof(Vector3)) return new Vector3(f[0], f[1], f[2]);
                if (t == typeof(Vector4)) return new Vector4(f[0], f[1], f[2], f[3]);
                if (t == typeof(Quaternion)) return Quaternion.Euler(f[0], f[1], f[2]);
                if (t == typeof(Color)) return new Color(f[0], f[1], f[2], v.GetArrayLength() > 3 ? f[3] : 1f);
                return new Rect(f[0], f[1], f[2], f[3]);
            }
            if (typeof(UnityEventBase).IsAssignableFrom(t))
            {
                var e = existing as UnityEventBase ?? (UnityEventBase)Ser.New(t);
                e.m_Calls.Clear();
                foreach (var c in v.EnumerateArray())
                    e.m_Calls.Add(new PersistentCall { target = Find(c.GetProperty("target").GetString()), method = c.GetProperty("method").GetString() });
                return e;
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                var s = v.GetString();
                if (!s.StartsWith("@")) return Load(s, t);
                var go = Find(s);
                if (go == null || t == typeof(GameObject)) return go;
                return t.IsInstanceOfType(go.m_Transform) ? go.m_Transform : go.GetComponent(t);
            }
            if (t.IsArray || typeof(IList).IsAssignableFrom(t))
            {
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(et));
                foreach (var e in v.EnumerateArray()) list.Add(Convert(e, et, null));
                if (!t.IsArray) return list;
                var arr = Array.CreateInstance(et, list.Count);
                list.CopyTo(arr, 0);
                return arr;
            }
            var o = existing ?? Ser.New(t);
            SetMembers(o, v);
            return o;
        }
    }
}
