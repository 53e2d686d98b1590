// Plain stand-in for Unity's Transform and RectTransform (real parent-child matrices, no layout).
using System.Collections;
using System.Collections.Generic;
using N = System.Numerics;

namespace UnityEngine;

/// <summary>
/// Only Self is defined, whereas Unity's Space also has World.
/// </summary>
public enum Space { Self }

public class Transform : Component, IEnumerable
{
    internal Vector3 m_Pos;
    internal Quaternion m_Rot = Quaternion.identity;
    internal Vector3? m_Euler;   // local euler angles as last set, so they read back the same
    internal Vector3 m_Scale = Vector3.one;
    internal Transform m_Parent;
    internal readonly List<Transform> m_Children = new();

    internal virtual void CopyLocals(Transform s)
    {
        m_Pos = s.m_Pos; m_Rot = s.m_Rot; m_Euler = s.m_Euler; m_Scale = s.m_Scale;
    }

    public Transform parent { get => m_Parent; set => SetParent(value, true); }
    public void SetParent(Transform p, bool worldPositionStays)
    {
        if (ReferenceEquals(p, m_Parent)) return;
        for (var a = p; a != null; a = a.m_Parent)
        {
            if (a == this) { Debug.LogError("SetParent: a transform cannot be its own ancestor"); return; }
        }
        SetParentRaw(p, worldPositionStays);
        m_GameObject.Refresh();
    }
    internal void SetParentRaw(Transform p, bool worldPositionStays)
    {
        Vector3 pos = Vector3.zero, scale = Vector3.one;
        Quaternion rot = Quaternion.identity;
        if (worldPositionStays) { pos = position; scale = lossyScale; rot = rotation; }
        m_Parent?.m_Children.Remove(this);
        m_Parent = p;
        p?.m_Children.Add(this);
        if (worldPositionStays)
        {
            position = pos;
            rotation = rot;
            Vector3 ps = p == null ? Vector3.one : p.lossyScale;
            m_Scale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
        }
    }
    static float Div(float a, float b) => b == 0 ? a : a / b;

    public int childCount => m_Children.Count;
    public Transform GetChild(int index)
    {
        if (index < 0 || index >= m_Children.Count) throw new UnityException("Transform child out of bounds");
        return m_Children[index];
    }
    public IEnumerator GetEnumerator()
    {
        for (int i = 0; i < m_Children.Count; i++) yield return m_Children[i];
    }
    public Transform Find(string n)
    {
        var t = this;
        foreach (var part in n.Split('/'))
        {
            Transform next = null;
            foreach (var c in t.m_Children) if (c.name == part) { next = c; break; }
            if (next == null) return null;
            t = next;
        }
        return t;
    }

    /// <summary>
    /// A root transform is left where it is, whereas Unity also reorders root objects within the
    /// scene.
    /// </summary>
    public void SetSiblingIndex(int index)
    {
        if (m_Parent == null) return;
        var list = m_Parent.m_Children;
        list.Remove(this);
        list.Insert(Mathf.Clamp(index, 0, list.Count), this);
    }
    public void SetAsFirstSibling() => SetSiblingIndex(0);
    public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

    public Vector3 localPosition { get => m_Pos; set => m_Pos = value; }
    public Vector3 localScale { get => m_Scale; set => m_Scale = value; }
    public Quaternion localRotation { get => m_Rot; set { m_Rot = value; m_Euler = null; } }
    public Vector3 localEulerAngles
    {
        get => m_Euler ?? m_Rot.eulerAngles;
        set
        {
            m_Euler = new Vector3(Quaternion.Wrap(value.x), Quaternion.Wrap(value.y), Quaternion.Wrap(value.z));
            m_Rot = Quaternion.Euler(value);
        }
    }

    N.Matrix4x4 LocalMatrix => N.Matrix4x4.CreateScale(m_Scale.x, m_Scale.y, m_Scale.z)
        * N.Matrix4x4.CreateFromQuaternion(new N.Quaternion(m_Rot.x, m_Rot.y, m_Rot.z, m_Rot.w))
        * N.Matrix4x4.CreateTranslation(m_Pos.x, m_Pos.y, m_Pos.z);
    N.Matrix4x4 WorldMatrix => m_Parent == null ? LocalMatrix : LocalMatrix * m_Parent.WorldMatrix;

    public Vector3 position
    {
        get { var m = WorldMatrix; return new Vector3(m.M41, m.M42, m.M43); }
        set
        {
            if (m_Parent == null) { m_Pos = value; return; }
            if (!N.Matrix4x4.Invert(m_Parent.WorldMatrix, out var inv)) { m_Pos = value - m_Parent.position; return; }
            var p = N.Vector3.Transform(new N.Vector3(value.x, value.y, value.z), inv);
            m_Pos = new Vector3(p.X, p.Y, p.Z);
        }
    }
    public Quaternion rotation
    {
        get => m_Parent == null ? m_Rot : m_Parent.rotation * m_Rot;
        set => localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
    }
    /// <summary>
    /// Internal here, while Unity's lossyScale is public.
    /// </summary>
    internal Vector3 lossyScale => m_Parent == null ? m_Scale : Vector3.Scale(m_Parent.lossyScale, m_Scale);

    public void RotateAround(Vector3 point, Vector3 axis, float angle)
    {
        var q = Quaternion.AngleAxis(angle, axis);
        position = point + q * (position - point);
        rotation = q * rotation;
    }
    public void Translate(Vector3 translation, Space relativeTo = Space.Self)
    {
        position += relativeTo == Space.Self ? rotation * translation : translation;
    }
}

// Anchors are taken as centred: anchoredPosition is the local x/y.
public class RectTransform : Transform
{
    Vector2 m_SizeDelta;
    Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

    internal override void CopyLocals(Transform s)
    {
        base.CopyLocals(s);
        if (s is RectTransform r) { m_SizeDelta = r.m_SizeDelta; m_Pivot = r.m_Pivot; }
    }

    public Vector2 anchoredPosition { get => m_Pos; set => m_Pos = new Vector3(value.x, value.y, m_Pos.z); }
    public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
    public Vector2 pivot { get => m_Pivot; set => m_Pivot = value; }
    public Rect rect => new Rect(-m_Pivot.x * m_SizeDelta.x, -m_Pivot.y * m_SizeDelta.y, m_SizeDelta.x, m_SizeDelta.y);
}

public class UnityException : System.Exception
{
    public UnityException(string message) : base(message) { }
}
