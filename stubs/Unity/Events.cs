// Plain stand-in for Unity's UnityEngine.Events: UnityAction delegates and the UnityEvent family.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events;

public delegate void UnityAction();
public delegate void UnityAction<T0>(T0 arg0);
public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

// A listener set by a view file: the method of that name on the first component of target having it.
[Serializable]
internal class PersistentCall
{
    public GameObject target;
    public string method;
}

[Serializable]
public abstract class UnityEventBase
{
    internal readonly List<PersistentCall> m_Calls = new();
    readonly List<Delegate> m_Listeners = new();

    internal void Add(Delegate d) { m_Listeners.Add(d); }
    internal void Remove(Delegate d) { m_Listeners.Remove(d); }

    // Persistent listeners first, then the ones added in code.
    internal Delegate[] Prepare(params object[] args)
    {
        foreach (var call in m_Calls.ToArray())
        {
            if (call.target == null) continue;
            bool found = false;
            foreach (var c in call.target.m_Components.ToArray())
            {
                var m = EngineLoop.FindMethod(c.GetType(), call.method, args);
                if (m == null) continue;
                EngineLoop.Call(m, c, args);
                found = true;
                break;
            }
            if (!found) Debug.LogError("UnityEvent: no method " + call.method + " on " + call.target.name);
        }
        return m_Listeners.ToArray();
    }
}

[Serializable]
public class UnityEvent : UnityEventBase
{
    /// <summary>
    /// This UnityEvent has only AddListener, unlike Unity's, which also has RemoveListener and
    /// RemoveAllListeners.
    /// </summary>
    public void AddListener(UnityAction call) { Add(call); }
    public void Invoke() { foreach (UnityAction d in Prepare()) d(); }
}

[Serializable]
public class UnityEvent<T0> : UnityEventBase
{
    public void AddListener(UnityAction<T0> call) { Add(call); }
    public void RemoveListener(UnityAction<T0> call) { Remove(call); }
    public void Invoke(T0 arg0) { foreach (UnityAction<T0> d in Prepare(arg0)) d(arg0); }
}

[Serializable]
public class UnityEvent<T0, T1> : UnityEventBase
{
    public void AddListener(UnityAction<T0, T1> call) { Add(call); }
    public void Invoke(T0 arg0, T1 arg1) { foreach (UnityAction<T0, T1> d in Prepare(arg0, arg1)) d(arg0, arg1); }
}
