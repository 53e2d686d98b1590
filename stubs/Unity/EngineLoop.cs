// Plain stand-in for Unity's player loop: frames, messages, invokes, coroutines, deferred destroys.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

public static class EngineLoop
{
    internal static readonly List<GameObject> s_Scene = new();
    internal static readonly List<MonoBehaviour> s_Live = new();
    internal static readonly List<Coroutine> s_Coroutines = new();
    static readonly List<Invocation> s_Invokes = new();
    static readonly List<Object> s_Destroys = new();
    static readonly List<KeyValuePair<Object, double>> s_TimedDestroys = new();
    static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new();

    class Invocation { public MonoBehaviour target; public string method; public double due; public float rate; public bool done; }

    public static event Action<float> Tick;
    public static event Action Resetting;

    public static void RunFrame(float deltaTime)
    {
        Time.deltaTime = deltaTime;
        Time.s_Time += deltaTime;
        Time.frameCount++;
        Input.BeginFrame();

        foreach (var b in s_Live.ToArray())
        {
            if (b.m_OnEnabled && !b.m_Started) { b.m_Started = true; Send(b, "Start"); }
        }
        // FixedUpdate is sent exactly once per RunFrame, whatever deltaTime is. Unity instead runs
        // it on a fixed timestep, zero or several times per frame. LateUpdate is never sent here,
        // while Unity sends it after Update.
        Phase("FixedUpdate");
        Phase("Update");
        RunInvokes();
        foreach (var co in s_Coroutines.ToArray())
        {
            if (co.m_Done) continue;
            if (co.m_Owner.m_Destroyed || !co.m_Owner.m_GameObject.IsLive) co.m_Done = true;
            else if (co.Ready) co.Advance();
        }
        s_Coroutines.RemoveAll(c => c.m_Done);
        foreach (Action<float> h in Tick?.GetInvocationList() ?? new Delegate[0]) Guard(() => h(deltaTime));
        RunDestroys();
        Input.EndFrame();
    }

    static void Phase(string message)
    {
        foreach (var b in s_Live.ToArray()) if (b.m_Started && b.m_OnEnabled) Send(b, message);
    }

    // Destroys the whole scene at once, without messages, and clears the loop's state.
    public static void Reset()
    {
        foreach (var go in s_Scene)
        {
            go.m_Destroyed = true;
            go.m_Live = false;
            foreach (var c in go.m_Components) c.m_Destroyed = true;
        }
        s_Scene.Clear();
        s_Live.Clear();
        s_Coroutines.Clear();
        s_Invokes.Clear();
        s_Destroys.Clear();
        s_TimedDestroys.Clear();
        Time.s_Time = Time.deltaTime = Time.frameCount = 0;
        Input.Reset();
        Resetting?.Invoke();
        Resources.ClearCache();
    }

    // --- messages ---
    internal static void Send(MonoBehaviour b, string message)
    {
        var m = FindMethod(b.GetType(), message);
        if (m == null) return;
        Guard(() =>
        {
            if (Call(m, b, null) is System.Collections.IEnumerator e) b.StartCoroutine(e);
        });
    }

    // Unity logs an exception thrown by a message and goes on with the frame.
    static void Guard(Action a)
    {
        try { a(); }
        catch (Exception e) { Debug.LogException(e); }
    }

    // A parameterless method of that name, most derived type first, private or not.
    internal static MethodInfo FindMethod(Type type, string name)
    {
        if (!s_Methods.TryGetValue((type, name), out var found)) s_Methods[(type, name)] = found = FindMethod(type, name, new object[0]);
        return found;
    }

    // A method taking these arguments, else one taking none.
    internal static MethodInfo FindMethod(Type type, string name, object[] args)
    {
        for (var t = type; t != null; t = t.BaseType)
        {
            MethodInfo none = null;
            foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (m.Name != name || m.ContainsGenericParameters) continue;
                var ps = m.GetParameters();
                if (ps.Length == 0) none = none ?? m;
                else if (ps.Length == args.Length && Fits(ps, args)) return m;
            }
            if (none != null) return none;
        }
        return null;
    }
    static bool Fits(ParameterInfo[] ps, object[] args)
    {
        for (int i = 0; i < ps.Length; i++)
        {
            var t = ps[i].ParameterType;
            if (args[i] == null ? t.IsValueType : !t.IsInstanceOfType(args[i])) return false;
        }
        return true;
    }

    internal static object Call(MethodInfo m, object target, object[] args) =>
        m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : args, null);

    // --- Invoke / InvokeRepeating ---
    internal static void AddInvoke(MonoBehaviour target, string method, float time, float rate) =>
        s_Invokes.Add(new Invocation { target = target, method = method, due = Time.s_Time + time, rate = rate });
    static void RunInvokes()
    {
        foreach (var i in s_Invokes.ToArray())
        {
            if (i.done || Time.s_Time + 1e-5 < i.due) continue;
            if (i.target == null) { i.done = true; continue; }
            if (i.rate < 0) i.done = true;
            else i.due += Math.Max(i.rate, 1e-4f);
            var m = FindMethod(i.target.GetType(), i.method);
            if (m == null) Debug.LogError("Trying to Invoke method: " + i.target.GetType().Name + "." + i.method + " couldn't be called.");
            else Guard(() => Call(m, i.target, null));
        }
        s_Invokes.RemoveAll(i => i.done);
    }

    internal static void StopCoroutines(GameObject go)
    {
        foreach (var co in s_Coroutines) if (co.m_Owner.m_GameObject == go) co.m_Done = true;
    }

    // --- Destroy ---
    internal static void ScheduleDestroy(Object obj, float t)
    {
        if (t > 0) s_TimedDestroys.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + t));
        else s_Destroys.Add(obj);
    }

    static void RunDestroys()
    {
        for (int i = s_TimedDestroys.Count - 1; i >= 0; i--)
        {
            if (Time.s_Time + 1e-5 >= s_TimedDestroys[i].Value)
            {
                s_Destroys.Add(s_TimedDestroys[i].Key);
                s_TimedDestroys.RemoveAt(i);
            }
        }
        while (s_Destroys.Count > 0)
        {
            var batch = s_Destroys.ToArray();
            s_Destroys.Clear();
            foreach (var o in batch) DestroyNow(o);
        }
    }

    // OnDisable for what was enabled, then OnDestroy for what was awake, then gone.
    internal static void DestroyNow(Object obj)
    {
        if (obj.m_Destroyed) return;
        if (obj is GameObject go)
        {
            if (go.m_Dying) return;
            var all = go.Tree();
            foreach (var g in all) g.m_Dying = true;
            go.Refresh();
            foreach (var g in all)
                foreach (var c in g.m_Components.ToArray())
                    if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed) Send(mb, "OnDestroy");
            go.m_Transform.m_Parent?.m_Children.Remove(go.m_Transform);
            foreach (var g in all)
            {
                g.m_Destroyed = true;
                foreach (var c in g.m_Components) c.m_Destroyed = true;
                s_Scene.Remove(g);
                StopCoroutines(g);
            }
        }
        else if (obj is Transform)
        {
            Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
        }
        else if (obj is Component c)
        {
            if (c is MonoBehaviour mb)
            {
                mb.m_Dying = true;
                mb.Sync();
                if (mb.m_Awoken) Send(mb, "OnDestroy");
                foreach (var co in s_Coroutines) if (co.m_Owner == mb) co.m_Done = true;
            }
            c.m_GameObject.m_Components.Remove(c);
            c.m_Destroyed = true;
        }
        else obj.m_Destroyed = true;
    }
}
