// Plain stand-in for Unity's JsonUtility: serialized fields only (no properties, no dictionaries).
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine;

public static class JsonUtility
{
    public static string ToJson(object obj) => ToJson(obj, false);
    public static string ToJson(object obj, bool prettyPrint)
    {
        if (obj == null) return "";
        var ms = new MemoryStream();
        var opts = new JsonWriterOptions { Indented = prettyPrint, IndentSize = 4, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        using (var w = new Utf8JsonWriter(ms, opts)) WriteObject(w, obj);
        return Encoding.UTF8.GetString(ms.ToArray());
    }

    public static T FromJson<T>(string json)
    {
        if (string.IsNullOrWhiteSpace(json)) return default(T);
        JsonDocument doc;
        try { doc = JsonDocument.Parse(json); }
        catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
        using (doc)
        {
            if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
            return (T)ReadObject(doc.RootElement, typeof(T), null);
        }
    }

    static bool Skip(Type t)
    {
        var e = t.IsArray ? t.GetElementType() : t.IsGenericType ? t.GetGenericArguments()[0] : t;
        // Fields holding UnityEngine.Object references, or arrays and lists of them, are left out
        // of the JSON entirely in this stub. Unity instead writes such a reference as an object
        // holding its instanceID.
        return typeof(Object).IsAssignableFrom(e) || typeof(Events.UnityEventBase).IsAssignableFrom(e);
    }

    static void WriteObject(Utf8JsonWriter w, object obj)
    {
        w.WriteStartObject();
        foreach (var f in Ser.Fields(obj.GetType()))
        {
            if (Skip(f.FieldType)) continue;
            w.WritePropertyName(f.Name);
            WriteValue(w, f.GetValue(obj), f.FieldType);
        }
        w.WriteEndObject();
    }

    static void WriteValue(Utf8JsonWriter w, object v, Type t)
    {
        if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
        else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
        else if (t == typeof(float)) w.WriteNumberValue((float)v);
        else if (t == typeof(double)) w.WriteNumberValue((double)v);
        else if (t.IsEnum || t.IsPrimitive) w.WriteNumberValue(Convert.ToInt64(v));
        else if (t.IsArray || v is IList || v == null && t.IsGenericType)
        {
            var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
            w.WriteStartArray();
            if (v != null) foreach (var e in (IList)v) WriteValue(w, e, et);
            w.WriteEndArray();
        }
        else WriteObject(w, v ?? Ser.New(t));
    }

    static object ReadObject(JsonElement el, Type t, object existing)
    {
        var o = existing ?? Ser.New(t);
        foreach (var f in Ser.Fields(t))
        {
            if (Skip(f.FieldType)) continue;
            var cur = f.GetValue(o);
            if (el.ValueKind == JsonValueKind.Object && el.TryGetProperty(f.Name, out var v)) f.SetValue(o, ReadValue(v, f.FieldType, cur));
            else if (cur == null && f.FieldType != typeof(string)) f.SetValue(o, ReadValue(default(JsonElement), f.FieldType, null));
        }
        return o;
    }

    // Arrays, lists and nested objects are never left null, as in Unity.
    static object ReadValue(JsonElement v, Type t, object existing)
    {
        var k = v.ValueKind;
        if (t == typeof(string)) return k == JsonValueKind.String ? v.GetString() : null;
        if (t == typeof(bool)) return k == JsonValueKind.True;
        if (t.IsEnum || t.IsPrimitive)
        {
            if (k != JsonValueKind.Number) return Activator.CreateInstance(t);
            if (t.IsEnum) return Enum.ToObject(t, v.GetInt64());
            return Convert.ChangeType(t == typeof(float) || t == typeof(double) || !v.TryGetInt64(out var l) ? v.GetDouble() : (object)l, t);
        }
        if (t.IsArray || t.IsGenericType)
        {
            var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
            var list = (IList)Activator.CreateInstance(typeof(System.Collections.Generic.List<>).MakeGenericType(et));
            if (k == JsonValueKind.Array) foreach (var e in v.EnumerateArray()) list.Add(ReadValue(e, et, null));
            if (!t.IsArray) return list;
            var arr = Array.CreateInstance(et, list.Count);
            list.CopyTo(arr, 0);
            return arr;
        }
        return ReadObject(k == JsonValueKind.Object ? v : default(JsonElement), t, k == JsonValueKind.Object ? existing : null);
    }
}
