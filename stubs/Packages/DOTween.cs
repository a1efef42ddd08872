// Stand-in for DOTween (DG.Tweening): tweens, sequences, eases and their settings, advanced once a frame by
// EngineLoop.OnFrame in game time (SetUpdate(true): unscaled time); cleared by EngineLoop.OnReset.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening.Plugins.Options
{
    public interface IPlugOptions { }
    public struct NoOptions : IPlugOptions { }
    public struct FloatOptions : IPlugOptions { public bool snapping; }
    public struct VectorOptions : IPlugOptions { public bool snapping; }
    public struct ColorOptions : IPlugOptions { public bool alphaOnly; }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    // Value arithmetic for the tweened types.
    static class Ops<T>
    {
        internal static readonly Func<T, T, float, T> Lerp;
        internal static readonly Func<T, T, T> Add;
        static Ops()
        {
            object l = null, a = null; var t = typeof(T);
            if (t == typeof(float)) { l = (Func<float, float, float, float>)((x, y, k) => x + (y - x) * k); a = (Func<float, float, float>)((x, y) => x + y); }
            else if (t == typeof(int)) { l = (Func<int, int, float, int>)((x, y, k) => (int)Math.Round(x + (y - x) * (double)k)); a = (Func<int, int, int>)((x, y) => x + y); }
            else if (t == typeof(Vector2)) { l = (Func<Vector2, Vector2, float, Vector2>)((x, y, k) => x + (y - x) * k); a = (Func<Vector2, Vector2, Vector2>)((x, y) => x + y); }
            else if (t == typeof(Vector3)) { l = (Func<Vector3, Vector3, float, Vector3>)((x, y, k) => x + (y - x) * k); a = (Func<Vector3, Vector3, Vector3>)((x, y) => x + y); }
            else if (t == typeof(Color)) { l = (Func<Color, Color, float, Color>)((x, y, k) => x + (y - x) * k); a = (Func<Color, Color, Color>)((x, y) => x + y); }
            else throw new NotSupportedException("No tween arithmetic for " + t);
            Lerp = (Func<T, T, float, T>)l; Add = (Func<T, T, T>)a;
        }
    }

    // A tween of one value read by a getter and written by a setter.
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct, IPlugOptions
    {
        public T2 startValue, endValue;
        public TPlugOptions plugOptions;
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
            if (isRelative && !fromSet) endValue = Ops<T2>.Add(startValue, endValue);
        }

        internal override void Apply(float k, int loop)
        {
            if (loopType == LoopType.Incremental) k += loop;
            setter(To1(Ops<T2>.Lerp(startValue, endValue, k)));
        }

        // From(): the tween runs from the given value to the value the target has now.
        internal void SetFrom(T2 from, bool setImmediately, bool relative)
        {
            T2 cur = To2(getter());
            if (!fromSet && isRelative) endValue = Ops<T2>.Add(cur, endValue);
            startValue = relative ? Ops<T2>.Add(cur, from) : from;
            fromSet = true;
            if (setImmediately) setter(To1(startValue));
        }
        internal override void SwapFrom(bool relative)
        {
            T2 cur = To2(getter());
            T2 from = relative || isRelative ? Ops<T2>.Add(cur, endValue) : endValue;
            endValue = cur; startValue = from; fromSet = true;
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
            float dt = Time.deltaTime * DOTween.timeScale, udt = Time.unscaledDeltaTime * DOTween.timeScale;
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
    public delegate void TweenCallback<in T>(T value);

    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }
    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce, Flash, InFlash, OutFlash, InOutFlash
    }

    public abstract class Tween
    {
        public object id;
        public object target;
        public float timeScale = 1f;
        public TweenCallback onPlay, onPause, onUpdate, onStepComplete, onComplete, onKill;
        internal TweenCallback onStart;
        internal float duration, delay, delayLeft, position, overshoot = 1.70158f, period;
        internal int loops = 1, stepsDone;
        internal LoopType loopType;
        internal Ease easeType = DOTween.defaultEaseType;
        internal bool active = true, isPlaying = true, autoKill = DOTween.defaultAutoKill, isIndependentUpdate, isRelative;
        internal bool startupDone, started, completed;
        internal Sequence parent;

        internal float Total => loops < 0 ? float.PositiveInfinity : duration * loops;
        internal bool TargetGone => target is UnityEngine.Object o && o == null;
        internal virtual void Startup() { }
        internal abstract void Apply(float easedT, int loop);

        internal void Tick(float dt)
        {
            if (!isPlaying || !active) return;
            dt *= timeScale;
            if (delayLeft > 0) { delayLeft -= dt; if (delayLeft > 0) return; dt = -delayLeft; delayLeft = 0; }
            Goto(position + dt);
        }

        // Moves to a position (seconds from the start, loops included, delay excluded) and fires the callbacks.
        internal void Goto(float p)
        {
            if (!startupDone) { startupDone = true; Startup(); }
            if (!started) { started = true; onStart?.Invoke(); onPlay?.Invoke(); }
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
            if (loopType == LoopType.Yoyo && (loop & 1) == 1) k = 1f - k;
            Apply(Eases.Evaluate(easeType, k, overshoot, period), loop);
            int steps = duration > 0 ? (int)(p / duration) : (loops < 0 ? 0 : loops);
            if (loops >= 0) steps = Math.Min(steps, loops);
            onUpdate?.Invoke();
            if (steps > stepsDone) { stepsDone = steps; onStepComplete?.Invoke(); }
            else if (steps < stepsDone) stepsDone = steps;
            if (p >= total)
            {
                if (!completed) { completed = true; isPlaying = false; onComplete?.Invoke(); if (autoKill && parent == null) this.Kill(); }
            }
            else completed = false;
        }

        internal void DoKill(bool callback)
        {
            if (!active) return;
            active = false; isPlaying = false;
            if (callback) onKill?.Invoke();
        }
    }

    public abstract class Tweener : Tween
    {
        internal virtual void SwapFrom(bool relative) => throw new InvalidOperationException("From() needs a value tween");
    }

    sealed class CallbackTweener : Tweener
    {
        internal Action<float> apply;
        internal Action startup;
        internal CallbackTweener(float duration, Action<float> apply) { this.duration = duration; this.apply = apply; }
        internal override void Startup() => startup?.Invoke();
        internal override void Apply(float k, int loop) => apply?.Invoke(k);
    }

    public sealed class Sequence : Tween
    {
        internal readonly List<(float at, Tween t)> items = new List<(float, Tween)>();
        internal float lastAt;
        internal Sequence() { easeType = Ease.Linear; }

        internal void Place(float at, Tween t)
        {
            if (t == null) return;
            TweenManager.tweens.Remove(t);
            t.parent = this; t.isPlaying = true;
            at += t.delay; t.delay = t.delayLeft = 0;
            if (t.loops < 0) t.loops = 1;
            items.Add((at, t)); lastAt = at;
            duration = Mathf.Max(duration, at + t.Total);
        }
        internal void Shift(float by)
        {
            for (int i = 0; i < items.Count; i++) items[i] = (items[i].at + by, items[i].t);
            duration += by; lastAt += by;
        }
        internal override void Apply(float k, int loop)
        {
            float local = k * duration;
            foreach (var (at, t) in items.ToArray())
                if (t.active && (local >= at || t.startupDone)) t.Goto(local - at);
        }
    }

    // Rises when its tween completes or is killed; yield it in a coroutine.
    public sealed class TweenWaiter : CustomYieldInstruction
    {
        readonly Tween t;
        internal TweenWaiter(Tween t) { this.t = t; }
        public override bool keepWaiting => t != null && t.active && !t.completed;
    }

    static class Eases
    {
        internal static float Evaluate(Ease e, float t, float s, float p)
        {
            if (e == Ease.Unset) e = DOTween.defaultEaseType;
            if (e == Ease.Linear || e >= Ease.Flash) return t;
            int kind = (e - Ease.InSine) / 3, mode = (e - Ease.InSine) % 3;
            switch (mode)
            {
                case 0: return In(kind, t, s, p);
                case 1: return 1f - In(kind, 1f - t, s, p);
                default: return t < 0.5f ? In(kind, t * 2f, s, p) / 2f : 1f - In(kind, 2f - t * 2f, s, p) / 2f;
            }
        }
        static float In(int kind, float t, float s, float p)
        {
            switch (kind)
            {
                case 0: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
                case 1: return t * t;
                case 2: return t * t * t;
                case 3: return t * t * t * t;
                case 4: return t * t * t * t * t;
                case 5: return t <= 0 ? 0 : Mathf.Pow(2f, 10f * (t - 1f));
                case 6: return 1f - Mathf.Sqrt(Mathf.Max(0, 1f - t * t));
                case 7:
                    if (t <= 0 || t >= 1) return t;
                    if (p <= 0) p = 0.3f;
                    return -Mathf.Pow(2f, 10f * (t - 1f)) * Mathf.Sin((t - 1f - p / 4f) * (2f * Mathf.PI) / p);
                case 8: return t * t * ((s + 1f) * t - s);
                default: return 1f - OutBounce(1f - t);
            }
        }
        static float OutBounce(float t)
        {
            if (t < 1f / 2.75f) return 7.5625f * t * t;
            if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
            if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
            t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
        }
    }

    public static class DOTween
    {
        public static Ease defaultEaseType = Ease.OutQuad;
        public static bool defaultAutoKill = true;
        public static float timeScale = 1f;

        internal static T Register<T>(T t) where T : Tween { TweenManager.Add(t); return t; }

        public static void SetTweensCapacity(int tweenersCapacity, int sequencesCapacity)
        {
            var l = TweenManager.tweens;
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
            t.plugOptions.alphaOnly = true;
            return t;
        }

        public static Sequence Sequence() => Register(new Sequence());

        static bool Matches(Tween t, object targetOrId) => t.active && (Equals(t.target, targetOrId) || Equals(t.id, targetOrId));
        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (var t in TweenManager.tweens.ToArray()) if (Matches(t, targetOrId)) { t.Kill(complete); n++; }
            return n;
        }
        public static int KillAll(bool complete = false)
        {
            int n = 0;
            foreach (var t in TweenManager.tweens.ToArray()) if (t.active) { t.Kill(complete); n++; }
            return n;
        }
        public static int Complete(object targetOrId)
        {
            int n = 0;
            foreach (var t in TweenManager.tweens.ToArray()) if (Matches(t, targetOrId)) { t.Complete(); n++; }
            return n;
        }
        public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false)
            => TweenManager.tweens.Exists(t => Matches(t, targetOrId) && (!alsoCheckIfIsPlaying || t.isPlaying));
        public static int TotalPlayingTweens() => TweenManager.tweens.FindAll(t => t.active && t.isPlaying).Count;
    }

    // Settings, chained while building a tween.
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.easeType = ease; return t; }
        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween { t.easeType = ease; t.overshoot = overshoot; return t; }
        public static T SetEase<T>(this T t, Ease ease, float amplitude, float period) where T : Tween { t.easeType = ease; t.period = period; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = t.delayLeft = delay; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops == 0 ? 1 : loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops == 0 ? 1 : loops; t.loopType = loopType; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.isIndependentUpdate = isIndependentUpdate; return t; }
        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { if (!t.startupDone) t.isRelative = isRelative; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween { t.onPlay = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween { t.onStepComplete = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { t.onKill = action; return t; }

        public static T From<T>(this T t) where T : Tweener { From(t, false); return t; }
        public static T From<T>(this T t, bool isRelative) where T : Tweener { t.SwapFrom(isRelative); return t; }
        public static TweenerCore<T1, T2, TPlugOptions> From<T1, T2, TPlugOptions>(this TweenerCore<T1, T2, TPlugOptions> t, T2 fromValue, bool setImmediately = true, bool isRelative = false)
            where TPlugOptions : struct, IPlugOptions
        { t.SetFrom(fromValue, setImmediately, isRelative); return t; }
        public static TweenerCore<Color, Color, ColorOptions> From(this TweenerCore<Color, Color, ColorOptions> t, float fromAlphaValue, bool setImmediately = true, bool isRelative = false)
        { var c = t.getter(); c.a = isRelative ? c.a + fromAlphaValue : fromAlphaValue; t.SetFrom(c, setImmediately, false); return t; }
        public static TweenerCore<Vector3, Vector3, VectorOptions> From(this TweenerCore<Vector3, Vector3, VectorOptions> t, float fromValue, bool setImmediately = true, bool isRelative = false)
        { t.SetFrom(new Vector3(fromValue, fromValue, fromValue), setImmediately, isRelative); return t; }

        public static Sequence Append(this Sequence s, Tween t) { s.Place(s.duration, t); return s; }
        public static Sequence Join(this Sequence s, Tween t) { s.Place(s.lastAt, t); return s; }
        public static Sequence Insert(this Sequence s, float atPosition, Tween t) { s.Place(atPosition, t); return s; }
        public static Sequence Prepend(this Sequence s, Tween t)
        {
            if (t == null) return s;
            s.Shift(t.delay + t.Total); s.Place(0, t); return s;
        }
        public static Sequence AppendInterval(this Sequence s, float interval) { s.duration += interval; return s; }
        public static Sequence PrependInterval(this Sequence s, float interval) { s.Shift(interval); return s; }
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) => s.InsertCallback(s.duration, callback);
        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback)
        {
            var c = new CallbackTweener(0, null) { onComplete = callback };
            s.Place(atPosition, c); return s;
        }
    }

    // Control; every call is safe on a null or finished tween.
    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active) return;
            if (complete && t.loops >= 0 && !t.completed) { t.autoKill = false; t.Goto(t.Total); }
            if (t is Sequence s) foreach (var (_, c) in s.items) c.DoKill(false);
            t.DoKill(true);
            TweenManager.tweens.Remove(t);
        }
        public static void Complete(this Tween t)
        {
            if (t == null || !t.active || t.loops < 0 || t.completed) return;
            t.delayLeft = 0; t.Goto(t.Total);
        }
        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null && t.active && !t.isPlaying && !t.completed) { t.isPlaying = true; t.onPlay?.Invoke(); }
            return t;
        }
        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null && t.active && t.isPlaying) { t.isPlaying = false; t.onPause?.Invoke(); }
            return t;
        }
        public static void TogglePause(this Tween t) { if (t == null) return; if (t.isPlaying) t.Pause(); else t.Play(); }
        public static void Restart(this Tween t, bool includeDelay = true)
        {
            if (t == null || !t.active) return;
            t.completed = false; t.stepsDone = 0; t.isPlaying = true;
            t.delayLeft = includeDelay ? t.delay : 0;
            t.Goto(0);
        }
        public static bool IsActive(this Tween t) => t != null && t.active;
        public static bool IsPlaying(this Tween t) => t != null && t.active && t.isPlaying;
        public static bool IsComplete(this Tween t) => t != null && t.active && t.completed;
        public static float Duration(this Tween t, bool includeLoops = true) => t == null ? 0 : includeLoops ? t.Total : t.duration;
        public static float Elapsed(this Tween t, bool includeLoops = true) => t == null ? 0 : includeLoops || t.duration <= 0 ? t.position : t.position % t.duration;
        public static CustomYieldInstruction WaitForCompletion(this Tween t) => new TweenWaiter(t);
    }
}
