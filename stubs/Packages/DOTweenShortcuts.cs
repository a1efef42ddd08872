// Stand-in for DOTween's shortcut extensions (DO... on Transform, RectTransform, UI graphics, Slider, TMP text) and DOVirtual.
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static T On<T>(T t, object target) where T : Tween { t.target = target; return t; }
        static Vector3 Snap(Vector3 v, bool snapping) => snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v;

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => On(DOTween.To(() => target.position, x => target.position = Snap(x, snapping), endValue, duration), target);
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveX(this Transform target, float endValue, float duration)
            => On(DOTween.To(() => target.position, x => { var p = target.position; p.x = x.x; target.position = p; }, new Vector3(endValue, 0, 0), duration), target);
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveY(this Transform target, float endValue, float duration)
            => On(DOTween.To(() => target.position, x => { var p = target.position; p.y = x.y; target.position = p; }, new Vector3(0, endValue, 0), duration), target);
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
            => On(DOTween.To(() => target.localScale, x => target.localScale = x, endValue, duration), target);

        // Punch: a damped oscillation of the scale toward `punch` that settles back where it started.
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato, float elasticity)
            => Punch(target, () => target.localScale, v => target.localScale = v, punch, duration, vibrato, elasticity);
        static Tweener Punch(Transform target, DOGetter<Vector3> get, DOSetter<Vector3> set, Vector3 punch, float duration, int vibrato, float elasticity)
        {
            Vector3 start = default;
            var t = new CallbackTweener(duration, k =>
            {
                float w = Mathf.Sin(k * Mathf.PI * Mathf.Max(1, vibrato));
                if (w < 0) w *= Mathf.Clamp01(elasticity);
                set(start + punch * (w * (1f - k)));
            }) { target = target, easeType = Ease.Linear };
            t.startup = () => start = get();
            return DOTween.Register(t);
        }

        public static int DOKill(this Component target) => DOTween.Kill(target);
    }

    public static class DOTweenModuleUI
    {
        static T On<T>(T t, object target) where T : Tween { t.target = target; return t; }

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Graphic target, float endValue, float duration)
            => On(DOTween.ToAlpha(() => target.color, x => target.color = x, endValue, duration), target);
        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosX(this RectTransform target, float endValue, float duration)
            => On(DOTween.To(() => target.anchoredPosition, x => { var p = target.anchoredPosition; p.x = x.x; target.anchoredPosition = p; }, new Vector2(endValue, 0), duration), target);
        public static TweenerCore<float, float, FloatOptions> DOValue(this Slider target, float endValue, float duration)
            => On(DOTween.To(() => target.value, x => target.value = x, endValue, duration), target);

        // Counts the text from one number to another ("1,234" with the thousands separator).
        public static TweenerCore<int, int, NoOptions> DOCounter(this Text target, int fromValue, int endValue, float duration)
        {
            // This always uses the invariant culture's thousands separator. DOTween's DOCounter
            // instead takes optional addThousandsSeparator and culture arguments.
            int v = fromValue;
            var ci = CultureInfo.InvariantCulture;
            var t = DOTween.To(() => v, x => { v = x; target.text = v.ToString("N0", ci); }, endValue, duration);
            return On(t, target);
        }
    }

    public static class DOVirtual
    {
        // Calls back after `delay` seconds of real time (as DOTween does by default).
        public static Tween DelayedCall(float delay, TweenCallback callback)
            => DOTween.Register(new CallbackTweener(delay, null) { onStepComplete = callback, isIndependentUpdate = true, easeType = Ease.Linear });
    }
}
