// Plain stand-in for Unity's Behaviour, MonoBehaviour (messages, Invoke, coroutines) and yield instructions.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

public class Behaviour : Component
{
    [SerializeField] bool m_Enabled = true;

    public bool enabled
    {
        get => m_Enabled;
        set
        {
            if (m_Enabled == value) return;
            m_Enabled = value;
            (this as MonoBehaviour)?.Sync();
        }
    }
}

public class MonoBehaviour : Behaviour
{
    internal bool m_Awoken, m_OnEnabled, m_Started, m_Dying;

    // Brings Awake/OnEnable/OnDisable in line with the object's activity and `enabled`.
    internal void Sync()
    {
        var go = m_GameObject;
        if (m_Destroyed || go == null) return;
        if (go.m_Live && !m_Awoken && !m_Dying)
        {
            m_Awoken = true;
            EngineLoop.Send(this, "Awake");
        }
        bool want = go.m_Live && enabled && !m_Dying && !m_Destroyed;
        if (want == m_OnEnabled) return;
        m_OnEnabled = want;
        if (want) EngineLoop.s_Live.Add(this);
        else EngineLoop.s_Live.Remove(this);
        EngineLoop.Send(this, want ? "OnEnable" : "OnDisable");
    }

    public void Invoke(string methodName, float time) => EngineLoop.AddInvoke(this, methodName, time, -1f);
    public void InvokeRepeating(string methodName, float time, float repeatRate) => EngineLoop.AddInvoke(this, methodName, time, repeatRate);

    public Coroutine StartCoroutine(IEnumerator routine)
    {
        if (routine == null) return null;
        if (!m_GameObject.IsLive)
        {
            Debug.LogWarning("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
            return null;
        }
        var co = new Coroutine { m_Owner = this };
        co.m_Stack.Push(routine);
        EngineLoop.s_Coroutines.Add(co);
        co.Advance();
        return co;
    }
}

public class YieldInstruction { }

public sealed class WaitForSeconds : YieldInstruction
{
    internal readonly float m_Seconds;
    public WaitForSeconds(float seconds) { m_Seconds = seconds; }
}

public class AsyncOperation : YieldInstruction
{
    /// <summary>
    /// Every AsyncOperation here reports done at once, so a coroutine yielding one resumes on the
    /// next frame's coroutine pass. In Unity, isDone stays false until the load or request
    /// finishes.
    /// </summary>
    public virtual bool isDone => true;
}

public sealed class Coroutine : YieldInstruction
{
    internal MonoBehaviour m_Owner;
    internal readonly Stack<IEnumerator> m_Stack = new();
    internal object m_Wait;
    internal double m_ResumeAt;
    internal int m_Frame;
    internal bool m_Done;

    internal Coroutine() { }

    internal bool Ready => m_Wait switch
    {
        WaitForSeconds _ => Time.s_Time + 1e-5 >= m_ResumeAt,
        AsyncOperation op => op.isDone,
        Coroutine co => co.m_Done,
        _ => Time.frameCount > m_Frame,
    };

    // Runs the routine (and nested ones) up to its next wait; an exception is logged and ends it.
    internal void Advance()
    {
        while (!m_Done && m_Stack.Count > 0)
        {
            var e = m_Stack.Peek();
            bool more;
            try { more = e.MoveNext(); }
            catch (System.Exception ex) { Debug.LogException(ex); break; }
            if (!more) { m_Stack.Pop(); continue; }
            if (e.Current is IEnumerator nested) { m_Stack.Push(nested); continue; }
            m_Wait = e.Current;
            m_Frame = Time.frameCount;
            if (m_Wait is WaitForSeconds w) m_ResumeAt = Time.s_Time + w.m_Seconds;
            return;
        }
        m_Done = true;
        foreach (var c in EngineLoop.s_Coroutines.ToArray()) if (c.m_Wait == this && !c.m_Done) c.Advance(); // waiters go on now
    }
}
