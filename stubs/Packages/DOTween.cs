// Stand-in for DOTween (DG.Tweening): tweens, eases and their settings, advanced once a frame by
// EngineLoop.OnFrame in game time (DOVirtual's delayed calls: unscaled time); cleared by EngineLoop.OnReset.
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening.Plugins.Options
{
    public interface IPlugOptions { }
    public struct NoOptions : IPlugOptions { }
    public struct FloatOptions : IPlugOptions { }
    public struct VectorOptions : IPlugOptions { }
    public struct ColorOptions : IPlugOptions { }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    // Value arithmetic for the tweened types.
    static class Ops<T>
    {
        internal static readonly Func<T, T, float, T> Lerp;
        static Ops()
        {
            object l = null; var t = typeof(T);
            if (t == typeof(float)) { l = (Func<float, float, float, float>)((x, y, k) => x + (y - x) * k); }
            else if (t == typeof(int)) { l = (Func<int, int, float, int>)((x, y, k) => (int)Math.Round(x + (y - x) * (double)k)); }
            else if (t == typeof(Vector2)) { l = (Func<Vector2, Vector2, float, Vector2>)((x, y, k) => x + (y - x) * k); }
            else if (t == typeof(Vector3)) { l = (Func<Vector3, Vector3, float, Vector3>)((x, y, k) => x + (y - x) * k); }
            else if (t == typeof(Color)) { l = (Func<Color, Color, float, Color>)((x, y, k) => x + (y - x) * k); }
            else throw new NotSupportedException("No tween arithmetic for " + t);
            Lerp = (Func<T, T, float, T>)l;
        }
    }

    // A tween of one value read by a getter and written by a setter.
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct, IPlugOptions
    {
        public T2 startValue, endValue;
        public DOGetter<T1> getter;
        public DOSetter<T1> setter;
        internal bool fromSet;

        internal TweenerCore(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration)
        {
            this.getter = getter; this.setter = setter; this.endValue = endValue; this.duration = duration;
        }
        static T2 To2(T1 v) => v is T2 x ? x : default;
        static T1 To1(T2 v) => v is T1 x ? x : default;

        internal override void Startup()
        {
            if (!fromSet) startValue = To2(getter());
        }

        internal override void Apply(float k)
        {
            setter(To1(Ops<T2>.Lerp(startValue, endValue, k)));
        }

        // From(): the tween runs from the given value to the value the target has now.
        internal void SetFrom(T2 from)
        {
            startValue = from;
            fromSet = true;
            setter(To1(startValue));
        }
    }

    // Tracks and advances every tween that is not nested in a sequence.
    static class TweenManager
    {
        internal static readonly List<Tween> tweens = new List<Tween>();
        internal static void Add(Tween t)
        {
            EngineLoop.OnFrame -= Update; EngineLoop.OnFrame += Update;
            EngineLoop.OnReset -= Clear; EngineLoop.OnReset += Clear;
            tweens.Add(t);
        }
        internal static void Clear()
        {
            foreach (var t in tweens) t.active = false;
            tweens.Clear();
        }
        static void Update()
        {
            if (tweens.Count == 0) return;
            float dt = Time.deltaTime, udt = Time.unscaledDeltaTime;
            foreach (var t in tweens.ToArray())
            {
                if (!t.active) continue;
                if (t.TargetGone) { t.active = false; continue; }   // target destroyed: ends quietly
                try { t.Tick(t.isIndependentUpdate ? udt : dt); }
                catch (Exception e) { Debug.LogException(e); t.active = false; }
            }
            tweens.RemoveAll(t => !t.active);
        }
    }
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    // The ease arithmetic below reads the order of this list, so the eases before the last one used stay.
    public enum Ease
    {
        /// <summary>
        /// Only nine eases exist here; DOTween's Ease also has Quart, Quint, Expo, Circ, Elastic,
        /// Back and Bounce eases among others.
        /// </summary>
        Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic
    }

    public abstract class Tween
    {
        public object target;
        public TweenCallback onUpdate, onStepComplete, onComplete;
        internal float duration, position;
        internal int loops = 1, stepsDone;
        internal Ease easeType = DOTween.defaultEaseType;
        internal bool active = true, isPlaying = true, autoKill = DOTween.defaultAutoKill, isIndependentUpdate;
        internal bool startupDone, completed;

        internal float Total => loops < 0 ? float.PositiveInfinity : duration * loops;
        internal bool TargetGone => target is UnityEngine.Object o && o == null;
        internal virtual void Startup() { }
        internal abstract void Apply(float easedT);

        internal void Tick(float dt)
        {
            if (!isPlaying || !active) return;
            Goto(position + dt);
        }

        // Moves to a position (seconds from the start, loops included) and fires the callbacks.
        internal void Goto(float p)
        {
            if (!startupDone) { startupDone = true; Startup(); }
            float total = Total;
            p = Mathf.Clamp(p, 0, total);
            position = p;
            int loop = 0; float k = 1f;
            if (duration > 0)
            {
                loop = (int)(p / duration);
                if (loops >= 0 && loop >= loops) { loop = loops - 1; k = 1f; }
                else k = (p - loop * duration) / duration;
            }
            Apply(Eases.Evaluate(easeType, k));
            int steps = duration > 0 ? (int)(p / duration) : (loops < 0 ? 0 : loops);
            if (loops >= 0) steps = Math.Min(steps, loops);
            onUpdate?.Invoke();
            if (steps > stepsDone) { stepsDone = steps; onStepComplete?.Invoke(); }
            else if (steps < stepsDone) stepsDone = steps;
            if (p >= total)
            {
                if (!completed) { completed = true; isPlaying = false; onComplete?.Invoke(); if (autoKill) this.Kill(); }
            }
            else completed = false;
        }

        internal void DoKill()
        {
            if (!active) return;
            active = false; isPlaying = false;
        }
    }

    public abstract class Tweener : Tween { }

    sealed class CallbackTweener : Tweener
    {
        internal Action<float> apply;
        internal Action startup;
        internal CallbackTweener(float duration, Action<float> apply) { this.duration = duration; this.apply = apply; }
        internal override void Startup() => startup?.Invoke();
        internal override void Apply(float k) => apply?.Invoke(k);
    }

    static class Eases
    {
        internal static float Evaluate(Ease e, float t)
        {
            if (e == Ease.Linear) return t;
            int kind = (e - Ease.InSine) / 3, mode = (e - Ease.InSine) % 3;
            switch (mode)
            {
                case 0: return In(kind, t);
                case 1: return 1f - In(kind, 1f - t);
                default: return t < 0.5f ? In(kind, t * 2f) / 2f : 1f - In(kind, 2f - t * 2f) / 2f;
            }
        }
        static float In(int kind, float t)
        {
            switch (kind)
            {
                case 0: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
                case 1: return t * t;
                default: return t * t * t;
            }
        }
    }

    public static class DOTween
    {
        public static Ease defaultEaseType = Ease.OutQuad;
        public static bool defaultAutoKill = true;

        internal static T Register<T>(T t) where T : Tween { TweenManager.Add(t); return t; }

        public static void SetTweensCapacity(int tweenersCapacity, int sequencesCapacity)
        {
            var l = TweenManager.tweens;
            // Grows one shared list to the sum of both numbers; DOTween sets separate capacities
            // for tweeners and sequences.
            if (l.Capacity < tweenersCapacity + sequencesCapacity) l.Capacity = tweenersCapacity + sequencesCapacity;
        }

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => Register(new TweenerCore<float, float, FloatOptions>(getter, setter, endValue, duration));
        public static TweenerCore<int, int, NoOptions> To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
            => Register(new TweenerCore<int, int, NoOptions>(getter, setter, endValue, duration));
        public static TweenerCore<Vector2, Vector2, VectorOptions> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
            => Register(new TweenerCore<Vector2, Vector2, VectorOptions>(getter, setter, endValue, duration));
        public static TweenerCore<Vector3, Vector3, VectorOptions> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
            => Register(new TweenerCore<Vector3, Vector3, VectorOptions>(getter, setter, endValue, duration));
        public static TweenerCore<Color, Color, ColorOptions> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
            => Register(new TweenerCore<Color, Color, ColorOptions>(getter, setter, endValue, duration));
        // Tweens only the alpha of a colour.
        public static TweenerCore<Color, Color, ColorOptions> ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            var t = To(getter, c => { var k = getter(); k.a = c.a; setter(k); }, new Color(0, 0, 0, endValue), duration);
            return t;
        }

        /// <summary>
        /// Only the target is compared here; DOTween.Kill also kills tweens whose id equals the
        /// given object.
        /// </summary>
        static bool Matches(Tween t, object target) => t.active && Equals(t.target, target);
        public static int Kill(object target)
        {
            int n = 0;
            foreach (var t in TweenManager.tweens.ToArray()) if (Matches(t, target)) { t.Kill(); n++; }
            return n;
        }
    }

    // Settings, chained while building a tween.
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.easeType = ease; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

        public static TweenerCore<Color, Color, ColorOptions> From(this TweenerCore<Color, Color, ColorOptions> t, float fromAlphaValue)
        { var c = t.getter(); c.a = fromAlphaValue; t.SetFrom(c); return t; }
        public static TweenerCore<Vector3, Vector3, VectorOptions> From(this TweenerCore<Vector3, Vector3, VectorOptions> t, float fromValue)
        { t.SetFrom(new Vector3(fromValue, fromValue, fromValue)); return t; }
    }

    // Control; safe on a null or finished tween.
    public static class TweenExtensions
    {
        public static void Kill(this Tween t)
        {
            if (t == null || !t.active) return;
            t.DoKill();
            TweenManager.tweens.Remove(t);
        }
    }
}
