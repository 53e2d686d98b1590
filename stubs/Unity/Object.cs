// Plain stand-in for Unity's UnityEngine.Object, its serialized-field rules and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine;

public class Object
{
    static int s_NextId;
    int m_Id = ++s_NextId;
    internal string m_Name = "";
    internal bool m_Destroyed;

    public string name
    {
        get => this is Component c && c.m_GameObject != null ? c.m_GameObject.m_Name : m_Name;
        set { if (this is Component c && c.m_GameObject != null) c.m_GameObject.m_Name = value; else m_Name = value; }
    }

    static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_Destroyed;
    public static bool operator ==(Object a, Object b)
    {
        bool an = IsNull(a), bn = IsNull(b);
        return an || bn ? an && bn : ReferenceEquals(a, b);
    }
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => !IsNull(o);
    public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
    public override int GetHashCode() => m_Id;
    public override string ToString() => IsNull(this) ? "null" : name + " (" + GetType().FullName + ")";

    public static void Destroy(Object obj) => Destroy(obj, 0f);
    public static void Destroy(Object obj, float t) { if (!IsNull(obj)) EngineLoop.ScheduleDestroy(obj, t); }
    public static void DontDestroyOnLoad(Object target) { } // one scene only: nothing to keep

    public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Instantiate(original, null, true);
    public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Cloner.Instantiate(original, parent, worldPositionStays);

    // Copy of a non-GameObject asset (Material overrides to copy its properties).
    internal virtual Object CloneAsset()
    {
        // MemberwiseClone is a shallow copy, so arrays, lists and other reference fields stay
        // shared between original and copy, whereas Unity's Instantiate copies serialized data
        // deeply.
        var c = (Object)MemberwiseClone();
        c.m_Id = ++s_NextId;
        return c;
    }
}

// The fields Unity would serialize (set by views, copied by Instantiate, written by JsonUtility).
internal static class Ser
{
    static readonly Dictionary<Type, FieldInfo[]> s_Fields = new();

    internal static bool IsSerType(Type t)
    {
        if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
        if (typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t)) return true;
        if (t.IsArray) return t.GetArrayRank() == 1 && ElemOk(t.GetElementType());
        if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && ElemOk(t.GetGenericArguments()[0]);
        return (t.IsClass || t.IsValueType) && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false)
            && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly;
    }
    static bool ElemOk(Type e) => !e.IsArray && !(e.IsGenericType && e.GetGenericTypeDefinition() == typeof(List<>)) && IsSerType(e);

    // Base-type fields first, as Unity orders them.
    internal static FieldInfo[] Fields(Type type)
    {
        if (s_Fields.TryGetValue(type, out var r)) return r;
        var levels = new List<FieldInfo>();
        for (var b = type; b != null && b != typeof(object); b = b.BaseType)
        {
            var level = new List<FieldInfo>();
            foreach (var f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                if (IsSerType(f.FieldType)) level.Add(f);
            }
            levels.InsertRange(0, level);
        }
        return s_Fields[type] = levels.ToArray();
    }

    internal static FieldInfo Field(Type type, string name)
    {
        foreach (var f in Fields(type)) if (f.Name == name) return f;
        return null;
    }

    internal static object New(Type t)
    {
        try { return Activator.CreateInstance(t, true); }
        catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
    }

    // Copies a serialized value; Objects inside the map become their copies.
    internal static object Copy(object v, Dictionary<Object, Object> map)
    {
        // A null list, array or [Serializable] class stays null in the copy, whereas Unity's
        // serializer gives an empty collection or a new instance in such a field.
        if (v == null || v is string || v.GetType().IsValueType) return v;
        if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
        if (v is UnityEventBase e)
        {
            var n = (UnityEventBase)New(v.GetType());
            n.m_Calls.Clear();
            foreach (var c in e.m_Calls) n.m_Calls.Add(new PersistentCall { target = (GameObject)Copy(c.target, map), method = c.method });
            return n;
        }
        if (v is IList l)
        {
            var r = v is Array ? Array.CreateInstance(v.GetType().GetElementType(), l.Count) : (IList)New(v.GetType());
            for (int i = 0; i < l.Count; i++)
            {
                if (v is Array) r[i] = Copy(l[i], map);
                else r.Add(Copy(l[i], map));
            }
            return r;
        }
        var copy = New(v.GetType());
        CopyFields(v, copy, map);
        return copy;
    }

    internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
    {
        foreach (var f in Fields(src.GetType())) f.SetValue(dst, Copy(f.GetValue(src), map));
    }
}

internal static class Cloner
{
    internal static Object Instantiate(Object original, Transform parent, bool worldStays)
    {
        if (ReferenceEquals(original, null) || original.m_Destroyed)
            throw new ArgumentException("The Object you want to instantiate is null.");
        var src = original as GameObject ?? (original as Component)?.m_GameObject;
        if (src == null)
        {
            var copy = original.CloneAsset();
            copy.name = original.name + "(Clone)";
            return copy;
        }
        var root = CopyTree(src, out var map);
        root.name = src.name + "(Clone)";
        Transform t = root.m_Transform, ot = src.m_Transform;
        if (ot.m_Parent != null && (parent == null || worldStays))
        {
            t.m_Pos = ot.position;
            t.m_Rot = ot.rotation;
            t.m_Euler = null;
            t.m_Scale = ot.lossyScale;
        }
        if (parent != null) t.SetParentRaw(parent, worldStays);
        foreach (var o in map.Values) if (o is GameObject g) { g.m_Inert = false; EngineLoop.s_Scene.Add(g); }
        root.Refresh();
        return map[original];
    }

    // Copies a GameObject tree as inert objects (no messages), fields copied and remapped.
    internal static GameObject CopyTree(GameObject src, out Dictionary<Object, Object> map)
    {
        map = new Dictionary<Object, Object>();
        var root = CopyObjects(src, map);
        foreach (var kv in map) if (kv.Key is Component c && !(c is Transform)) Ser.CopyFields(c, kv.Value, map);
        return root;
    }

    static GameObject CopyObjects(GameObject src, Dictionary<Object, Object> map)
    {
        var go = new GameObject(src.name, true) { m_Active = src.m_Active, layer = src.layer };
        map[src] = go;
        if (src.m_Transform is RectTransform) go.AddComponent<RectTransform>();
        go.m_Transform.CopyLocals(src.m_Transform);
        map[src.m_Transform] = go.m_Transform;
        foreach (var c in src.m_Components)
        {
            if (c is Transform || c.m_Destroyed) continue;
            var cc = (Component)Ser.New(c.GetType());
            cc.m_GameObject = go;
            go.m_Components.Add(cc);
            map[c] = cc;
        }
        foreach (var child in src.m_Transform.m_Children) CopyObjects(child.m_GameObject, map).m_Transform.SetParentRaw(go.m_Transform, false);
        return go;
    }
}
