// Plain stand-in for Unity's Application, Screen, Input, Time, Debug, PlayerPrefs and LayerMask.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine;

public enum SystemLanguage { English, ChineseSimplified }

public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

// Player settings: the host and tests set them.
public static class Application
{
    static string s_DataPath;

    public static string identifier { get; set; } = "com.DefaultCompany.Game";
    public static string persistentDataPath
    {
        get
        {
            // Unlike Unity, where this path is read-only and set by the platform, the host may set
            // it here; when it is unset, a temp folder named after identifier is used, and it is
            // created on every read.
            var p = s_DataPath ?? Path.Combine(Path.GetTempPath(), "UnityStandIn", identifier);
            Directory.CreateDirectory(p);
            return p;
        }
        set => s_DataPath = value;
    }
    public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
    public static bool isEditor { get; set; }
    public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
    public static string lastOpenedURL { get; set; }

    /// <summary>
    /// Unlike Unity, nothing opens here: the URL is only recorded and logged.
    /// </summary>
    public static void OpenURL(string url)
    {
        lastOpenedURL = url;
        Debug.Log("OpenURL: " + url);
    }
}

public static class Screen
{
    public static int width { get; set; } = 1080;
    public static int height { get; set; } = 1920;
}

public static class Input
{
    static bool s_TapPending, s_Down;

    // A tap: GetMouseButtonDown(0) is true during the next RunFrame only.
    public static void Tap() => s_TapPending = true;
    public static bool GetMouseButtonDown(int button) => button == 0 && s_Down;

    internal static void BeginFrame() { s_Down = s_TapPending; s_TapPending = false; }
    internal static void EndFrame() { s_Down = false; }
    internal static void Reset() { s_Down = s_TapPending = false; }
}

public static class Time
{
    internal static double s_Time;
    public static float time => (float)s_Time;
    public static float deltaTime { get; internal set; }
    public static int frameCount { get; internal set; }
}

public static class Debug
{
    public static void Log(object message) => Console.Out.WriteLine(message ?? "Null");
    public static void LogWarning(object message) => Console.Out.WriteLine("Warning: " + (message ?? "Null"));
    public static void LogError(object message) => Console.Out.WriteLine("Error: " + (message ?? "Null"));
    public static void LogException(Exception exception) => Console.Out.WriteLine("Exception: " + exception);
}

public struct LayerMask
{
    public static int NameToLayer(string layerName) => layerName == "Default" ? 0 : layerName == "UI" ? 5 : -1;
}

// Kept in <persistentDataPath>/PlayerPrefs.json, written on every change.
public static class PlayerPrefs
{
    class Store
    {
        public Dictionary<string, int> Ints = new();
        public Dictionary<string, string> Strings = new();
    }

    static readonly JsonSerializerOptions s_Options = new JsonSerializerOptions { IncludeFields = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping, NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals };
    static string s_Dir;
    static Store s_Store;

    static Store Data
    {
        get
        {
            var dir = Application.persistentDataPath;
            if (s_Dir != dir)
            {
                s_Dir = dir;
                s_Store = null;
                var file = Path.Combine(dir, "PlayerPrefs.json");
                try { if (File.Exists(file)) s_Store = JsonSerializer.Deserialize<Store>(File.ReadAllText(file), s_Options); }
                catch (JsonException e) { Debug.LogError("PlayerPrefs: " + e.Message); }
                s_Store = s_Store ?? new Store();
            }
            return s_Store;
        }
    }

    public static int GetInt(string key, int defaultValue = 0) => Data.Ints.TryGetValue(key, out var v) ? v : defaultValue;
    public static string GetString(string key, string defaultValue = "") => Data.Strings.TryGetValue(key, out var v) ? v : defaultValue;
    /// <summary>
    /// Unlike Unity, which writes to disk on Save or at quit, every set here rewrites the whole
    /// file.
    /// </summary>
    public static void SetInt(string key, int value) { Remove(key); s_Store.Ints[key] = value; Save(); }
    public static void SetString(string key, string value) { Remove(key); s_Store.Strings[key] = value ?? ""; Save(); }
    static void Remove(string key)
    {
        var d = Data;
        d.Ints.Remove(key);
        d.Strings.Remove(key);
    }
    public static void Save() => File.WriteAllText(Path.Combine(Dir(), "PlayerPrefs.json"), JsonSerializer.Serialize(s_Store, s_Options));
    static string Dir() { var _ = Data; return s_Dir; }
}
