// Plain stand-in for DOTween: tweens and sequences advanced by EngineLoop frames.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, OutQuad, OutBack }

    public static class DOTween
    {
        // Tweens run on their own (not nested in a sequence), oldest first.
        static readonly List<Tween> s_Running = new List<Tween>();

        static DOTween()
        {
            EngineLoop.Tick += Update;
            EngineLoop.Resetting += () => s_Running.Clear();
        }

        public static Sequence Sequence() => Add(new Sequence());

        internal static T Add<T>(T t) where T : Tween { s_Running.Add(t); return t; }
        internal static void Remove(Tween t) { s_Running.Remove(t); }

        internal static int Kill(object target)
        {
            int n = 0;
            foreach (var t in s_Running)
            {
                if (t is Tweener tw && !tw.m_Done && ReferenceEquals(tw.m_Target, target)) { tw.Kill(); n++; }
            }
            return n;
        }

        static void Update(float dt)
        {
            foreach (var t in s_Running.ToArray())
            {
                if (!t.m_Done) t.Step(dt);
            }
            s_Running.RemoveAll(t => t.m_Done);
        }
    }

    public abstract class Tween
    {
        internal int m_Loops = 1, m_LoopsDone;
        internal bool m_Done;
        internal TweenCallback m_OnComplete;

        public void Kill() { m_Done = true; }

        // Runs dt seconds of the tween (loops included): the time left over once it has
        // completed (OnComplete called), or -1 while it runs.
        internal float Step(float dt)
        {
            while (true)
            {
                float left = RunLoop(dt);
                if (m_Done || left < 0) return m_Done ? dt : -1;
                m_LoopsDone++;
                if (m_Loops >= 0 && m_LoopsDone >= m_Loops)
                {
                    m_Done = true;
                    m_OnComplete?.Invoke();
                    return left;
                }
                if (left >= dt && m_Loops < 0) return -1; // an endless loop of no length
                Rewind();
                dt = left;
            }
        }

        internal abstract float RunLoop(float dt);
        internal abstract void Rewind();
    }

    // One value moving from where it is when the tween starts to its end value.
    public class Tweener : Tween
    {
        internal readonly UnityEngine.Object m_Target;
        readonly float m_Duration;
        readonly Func<Action<float>> m_Begin;
        Action<float> m_Apply;
        internal Ease m_Ease = Ease.OutQuad;
        float m_Elapsed;

        internal Tweener(UnityEngine.Object target, float duration, Func<Action<float>> begin)
        {
            m_Target = target;
            m_Duration = duration;
            m_Begin = begin;
        }

        internal override float RunLoop(float dt)
        {
            if (m_Target == null) { m_Done = true; return dt; } // target destroyed: stops silently
            if (m_Apply == null) m_Apply = m_Begin();
            float left = m_Duration - m_Elapsed;
            m_Elapsed = dt < left ? m_Elapsed + dt : m_Duration;
            m_Apply(Eval(m_Duration > 0 ? m_Elapsed / m_Duration : 1f));
            return dt < left ? -1 : dt - left;
        }

        internal override void Rewind() { m_Elapsed = 0; }

        float Eval(float t)
        {
            switch (m_Ease)
            {
                case Ease.Linear: return t;
                case Ease.OutBack: t -= 1; return t * t * (2.70158f * t + 1.70158f) + 1;
                default: return t * (2 - t);
            }
        }
    }

    // Steps run one after another; a Join runs alongside the step appended last.
    public sealed class Sequence : Tween
    {
        readonly List<List<Tween>> m_Steps = new List<List<Tween>>();
        int m_Index;

        internal Sequence() { }

        public Sequence Append(Tween t) { m_Steps.Add(new List<Tween>()); return Join(t); }

        public Sequence Join(Tween t)
        {
            if (m_Steps.Count == 0) m_Steps.Add(new List<Tween>());
            DOTween.Remove(t);
            m_Steps[m_Steps.Count - 1].Add(t);
            return this;
        }

        internal override float RunLoop(float dt)
        {
            while (m_Index < m_Steps.Count)
            {
                // A step ends with its last tween; the time that one leaves goes to the next step.
                float left = dt;
                bool running = false;
                foreach (var t in m_Steps[m_Index])
                {
                    if (t.m_Done) continue;
                    float l = t.Step(dt);
                    if (l < 0) running = true;
                    else left = Math.Min(left, l);
                }
                if (running) return -1;
                m_Index++;
                dt = left;
            }
            return dt;
        }

        internal override void Rewind()
        {
            m_Index = 0;
            foreach (var step in m_Steps)
            {
                foreach (var t in step)
                {
                    t.m_Done = false;
                    t.m_LoopsDone = 0;
                    t.Rewind();
                }
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.m_OnComplete = action; return t; }
        // -1 loops forever.
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.m_Loops = loops == 0 ? 1 : loops; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tweener { t.m_Ease = ease; return t; }
    }

    public static class ShortcutExtensions
    {
        static Tweener To(UnityEngine.Object target, float d, Func<Action<float>> begin) => DOTween.Add(new Tweener(target, d, begin));
        static float Lerp(float a, float b, float p) => a + (b - a) * p;

        public static Tweener DOScale(this Transform t, float endValue, float duration) => t.DOScale(Vector3.one * endValue, duration);
        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
        {
            return To(t, duration, () => { var s = t.localScale; return p => t.localScale = Vector3.LerpUnclamped(s, endValue, p); });
        }

        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration)
        {
            return To(t, duration, () => { var s = t.localPosition.x; return p => { var v = t.localPosition; v.x = Lerp(s, endValue, p); t.localPosition = v; }; });
        }
        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration)
        {
            return To(t, duration, () => { var s = t.localPosition.y; return p => { var v = t.localPosition; v.y = Lerp(s, endValue, p); t.localPosition = v; }; });
        }

        // Moves straight to the end and adds numJumps arcs of jumpPower height on y.
        public static Tweener DOJump(this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            // snapping is ignored here, while in DOTween true rounds the moved values to whole
            // numbers.
            return To(t, duration, () => { var s = t.position; return p => t.position = Jump(s, endValue, jumpPower, numJumps, p); });
        }
        public static Tweener DOLocalJump(this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            // As in DOJump, snapping is ignored here, unlike DOTween, where it rounds to whole
            // numbers.
            return To(t, duration, () => { var s = t.localPosition; return p => t.localPosition = Jump(s, endValue, jumpPower, numJumps, p); });
        }
        static Vector3 Jump(Vector3 s, Vector3 e, float power, int jumps, float p)
        {
            float u = p * Math.Max(1, jumps);
            u -= (float)Math.Floor(u);
            return Vector3.LerpUnclamped(s, e, p) + Vector3.up * (power * 4 * u * (1 - u));
        }

        public static Tweener DOFade(this Graphic g, float endValue, float duration)
        {
            return To(g, duration, () => { var s = g.color.a; return p => { var c = g.color; c.a = Lerp(s, endValue, p); g.color = c; }; });
        }

        public static Tweener DOFillAmount(this Image i, float endValue, float duration)
        {
            return To(i, duration, () => { var s = i.fillAmount; return p => i.fillAmount = Lerp(s, endValue, p); });
        }

        // Kills the tweens running on their own on this transform; returns how many.
        public static int DOKill(this Transform t) => DOTween.Kill(t);
    }
}
