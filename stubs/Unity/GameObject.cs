// Plain stand-in for Unity's GameObject and Component (components, activity, SendMessage).
using System;
using System.Collections.Generic;

namespace UnityEngine;

public sealed class GameObject : Object
{
    internal readonly List<Component> m_Components = new();
    internal Transform m_Transform;
    internal bool m_Active = true;
    internal bool m_Inert;   // prefab asset or clone under construction: no messages, not in the scene
    internal bool m_Live;    // state the components were last told (awake/enabled)
    internal bool m_Dying;
    public int layer;

    public GameObject() : this("New Game Object") { }
    public GameObject(string name) : this(name, false) { }
    internal GameObject(string name, bool inert)
    {
        this.name = name;
        m_Inert = inert;
        m_Transform = new Transform { m_GameObject = this };
        m_Components.Add(m_Transform);
        if (!inert) EngineLoop.s_Scene.Add(this);
        m_Live = !inert;
    }

    public Transform transform => m_Transform;
    public GameObject gameObject => this;
    public bool activeSelf => m_Active;
    public bool activeInHierarchy => m_Active && (m_Transform.m_Parent == null || m_Transform.m_Parent.m_GameObject.activeInHierarchy);
    internal bool IsLive => !m_Inert && !m_Dying && !m_Destroyed && activeInHierarchy;

    public void SetActive(bool value)
    {
        if (m_Active == value) return;
        m_Active = value;
        Refresh();
    }

    // Sends Awake/OnEnable/OnDisable where the live state changed, parent first.
    internal void Refresh()
    {
        bool now = IsLive;
        if (now == m_Live) return;
        m_Live = now;
        if (!now) EngineLoop.StopCoroutines(this);
        foreach (var c in m_Components.ToArray()) (c as MonoBehaviour)?.Sync();
        foreach (var child in m_Transform.m_Children.ToArray()) child.m_GameObject.Refresh();
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
    public Component AddComponent(Type componentType)
    {
        if (componentType == typeof(Transform)) return m_Transform;
        if (componentType == typeof(RectTransform))
        {
            if (!(m_Transform is RectTransform)) ReplaceTransform(new RectTransform());
            return m_Transform;
        }
        foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
        {
            if (rc.m_Type0 != null && GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
        }
        var c = (Component)Activator.CreateInstance(componentType, true);
        c.m_GameObject = this;
        m_Components.Add(c);
        if (c is MonoBehaviour mb && m_Live) mb.Sync();
        return c;
    }

    void ReplaceTransform(Transform t)
    {
        var old = m_Transform;
        t.m_GameObject = this;
        t.CopyLocals(old);
        t.m_Parent = old.m_Parent;
        if (t.m_Parent != null) t.m_Parent.m_Children[t.m_Parent.m_Children.IndexOf(old)] = t;
        t.m_Children.AddRange(old.m_Children);
        foreach (var c in t.m_Children) c.m_Parent = t;
        m_Transform = t;
        m_Components[0] = t;
        old.m_Destroyed = true;
    }

    public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
    public Component GetComponent(Type type)
    {
        foreach (var c in m_Components) if (type.IsInstanceOfType(c)) return c;
        return null;
    }
    // This object and all below it, depth first.
    internal List<GameObject> Tree(List<GameObject> r = null)
    {
        r = r ?? new List<GameObject>();
        r.Add(this);
        foreach (var child in m_Transform.m_Children) child.m_GameObject.Tree(r);
        return r;
    }

    public static GameObject Find(string name)
    {
        // The name is matched whole, so a name containing '/' finds only an object literally
        // called that. Unity instead treats such a name as a path through the hierarchy.
        foreach (var go in EngineLoop.s_Scene) if (!go.m_Destroyed && go.name == name && go.activeInHierarchy) return go;
        return null;
    }

    public void SendMessage(string methodName, object value = null)
    {
        if (!Send(methodName, value)) Debug.LogError("SendMessage " + methodName + " has no receiver!");
    }
    public void SendMessageUpwards(string methodName, object value = null)
    {
        bool any = false;
        for (var t = m_Transform; t != null; t = t.m_Parent) any |= t.m_GameObject.Send(methodName, value);
        if (!any) Debug.LogError("SendMessage " + methodName + " has no receiver!");
    }
    // Calls the method on every MonoBehaviour of this (active) object that has it.
    bool Send(string methodName, object value)
    {
        if (!activeInHierarchy) return false;
        bool any = false;
        var args = new[] { value };
        foreach (var c in m_Components.ToArray())
        {
            if (!(c is MonoBehaviour) || c.m_Destroyed) continue;
            var m = EngineLoop.FindMethod(c.GetType(), methodName, args);
            if (m == null) continue;
            any = true;
            EngineLoop.Call(m, c, args);
        }
        return any;
    }
}

public class Component : Object
{
    internal GameObject m_GameObject;

    public GameObject gameObject => m_GameObject;
    public Transform transform => m_GameObject.m_Transform;

    public T GetComponent<T>() => m_GameObject.GetComponent<T>();
    public void SendMessageUpwards(string methodName, object value = null) => m_GameObject.SendMessageUpwards(methodName, value);
}
