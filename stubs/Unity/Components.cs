// Plain stand-in for Unity's Animator, Renderer, Rigidbody, colliders, Camera, ParticleSystem and AudioSource: state only, no rendering, physics or sound.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string m_Name;
        internal float m_Time;
        // Seconds in the state: every state lasts 1 s.
        public float normalizedTime => m_Time;
        public bool IsName(string name) => name == m_Name;
    }

    public class Animator : Behaviour
    {
        // Animators that have played a state; advanced each frame while active and enabled.
        static readonly List<Animator> s_Playing = new List<Animator>();

        static Animator()
        {
            EngineLoop.Tick += dt =>
            {
                s_Playing.RemoveAll(a => a == null);
                foreach (var a in s_Playing) if (a.enabled && a.gameObject.activeInHierarchy) a.m_Time += dt;
            };
            EngineLoop.Resetting += () => s_Playing.Clear();
        }

        string m_State;
        float m_Time;

        public void Play(string stateName)
        {
            m_State = stateName;
            m_Time = 0;
            if (!s_Playing.Contains(this)) s_Playing.Add(this);
        }
        // States have names only here: a hash (0 in Unity = the current state) replays the current state.
        public void Play(int stateNameHash) => Play(m_State);

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { m_Name = m_State, m_Time = m_Time };
    }

    public class Renderer : Component
    {
        [SerializeField] Material m_Material;
        Material m_Instance;

        // This renderer's own copy of its material, made on first use.
        public Material material
        {
            get => m_Instance ?? (m_Instance = m_Material != null ? new Material(m_Material) : new Material());
            set => m_Material = m_Instance = value;
        }
    }

    public class MeshRenderer : Renderer { }

    [Flags]
    public enum RigidbodyConstraints { None = 0, FreezePositionZ = 8, FreezeRotation = 112 }

    public class Rigidbody : Component
    {
        public float mass = 1, drag;
        public RigidbodyConstraints constraints;
    }

    public class Collider : Component { }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
    }

    public class BoxCollider : Collider { }

    // World units are screen pixels with the origin at the screen centre.
    public class Camera : Behaviour
    {
        static readonly List<Camera> s_All = new List<Camera>();
        static Camera() => EngineLoop.Resetting += () => s_All.Clear();

        public Camera() => s_All.Add(this);

        // The first enabled camera of the scene.
        public static Camera main
        {
            get
            {
                s_All.RemoveAll(c => c == null);
                return s_All.Find(c => c.enabled && c.gameObject.activeInHierarchy);
            }
        }

        public Vector3 WorldToScreenPoint(Vector3 position) => new Vector3(position.x + Screen.width / 2f, position.y + Screen.height / 2f, position.z);
    }

    public static class RectTransformUtility
    {
        // The screen point (see Camera) in rect's local space.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            var p = new Vector3(screenPoint.x - Screen.width / 2f, screenPoint.y - Screen.height / 2f, 0);
            var chain = new List<Transform>();
            for (Transform t = rect; t != null; t = t.parent) chain.Insert(0, t);
            foreach (var t in chain)
            {
                var s = t.localScale;
                p = Quaternion.Inverse(t.localRotation) * (p - t.localPosition);
                p = new Vector3(p.x / s.x, p.y / s.y, p.z / s.z);
            }
            localPoint = p;
            return true;
        }
    }

    public class ParticleSystem : Component { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;

        public void Play() { }
        public void PlayOneShot(AudioClip clip, float volumeScale = 1) { }
    }
}
