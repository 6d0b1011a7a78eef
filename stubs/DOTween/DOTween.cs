// Stand-in for the DOTween tween library (DG.Tweening): real, linear tweens advanced every frame by
// a hidden engine object, on scaled or unscaled time.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);

    public enum LoopType { Restart, Yoyo }
    public enum LogBehaviour { Default, Verbose, ErrorsOnly }

    public abstract class Tween
    {
        internal float duration, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal bool relative, from, unscaled, started;
        internal TweenCallback onComplete;
        internal UnityEngine.Object target;

        internal float FullDuration => loops < 0 ? float.PositiveInfinity : duration * loops;

        /// <summary>Puts the tween at a time of one loop: 0 is its start, duration its end.</summary>
        internal abstract void Goto(float time);

        /// <summary>Puts the tween at a time since its start, loops included: yoyo loops run backward.</summary>
        internal void GotoElapsed(float time)
        {
            elapsed = time;
            var loop = duration > 0 ? Math.Min((int)(elapsed / duration), loops < 0 ? int.MaxValue : loops - 1) : 0;
            var inLoop = duration > 0 ? elapsed - loop * duration : 0;
            Goto(loopType == LoopType.Yoyo && loop % 2 == 1 ? duration - inLoop : inLoop);
        }

        /// <summary>Moves on by the time passed; true once it has completed.</summary>
        internal bool Advance(float delta)
        {
            GotoElapsed(Math.Min(elapsed + delta, FullDuration));
            if (elapsed < FullDuration) return false;
            onComplete?.Invoke();
            return true;
        }
    }

    public class Tweener : Tween { internal override void Goto(float time) { } }

    internal sealed class Tweener<T> : Tweener
    {
        private readonly DOGetter<T> _getter;
        private readonly DOSetter<T> _setter;
        private readonly Func<T, T, float, T> _lerp;
        private readonly Func<T, T, T> _add;
        private T _start, _end;

        public Tweener(DOGetter<T> getter, DOSetter<T> setter, T end, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            _getter = getter; _setter = setter; _end = end; this.duration = duration; _lerp = lerp; _add = add;
        }

        internal override void Goto(float time)
        {
            if (!started)
            {
                started = true;
                _start = _getter();
                if (relative) _end = _add(_start, _end);
                if (from) (_start, _end) = (_end, _start);
            }
            _setter(_lerp(_start, _end, duration > 0 ? time / duration : 1));
        }
    }

    public sealed class Sequence : Tween
    {
        private readonly List<(Tween tween, float at)> _children = new List<(Tween, float)>();
        private float _lastAt;

        public Sequence Append(Tween t) => Insert(duration, t);
        public Sequence Join(Tween t) => Insert(_lastAt, t);

        public Sequence Insert(float at, Tween t)
        {
            DOTween.Tweens.Remove(t);
            _children.Add((t, at));
            _lastAt = at;
            duration = Math.Max(duration, at + t.FullDuration);
            return this;
        }

        internal override void Goto(float time)
        {
            foreach (var (tween, at) in _children)
                if (time >= at || tween.started)
                    tween.GotoElapsed(Mathf.Clamp(time - at, 0, tween.FullDuration));
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> Tweens = new List<Tween>();
        private static GameObject _driver;

        public static void Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null) => Driver();

        public static Sequence Sequence() => Add(new Sequence());

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            Add(new Tweener<float>(getter, setter, endValue, duration, Mathf.Lerp, (a, b) => a + b));

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) =>
            Add(new Tweener<Vector3>(getter, setter, endValue, duration, Vector3.LerpUnclamped, (a, b) => a + b));

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration) =>
            Add(new Tweener<Color>(getter, setter, endValue, duration, Color.Lerp, (a, b) => a + b));

        private static T Add<T>(T tween) where T : Tween
        {
            Driver();
            Tweens.Add(tween);
            return tween;
        }

        /// <summary>The hidden engine object that advances the tweens each frame; tweens die with it.</summary>
        private static void Driver()
        {
            if (_driver) return;
            Tweens.Clear();
            _driver = new GameObject("[DOTween]");
            UnityEngine.Object.DontDestroyOnLoad(_driver);
            _driver.AddComponent<DOTweenComponent>();
        }

        internal static void Update()
        {
            foreach (var tween in Tweens.ToArray())
            {
                if (!ReferenceEquals(tween.target, null) && !tween.target)
                    Tweens.Remove(tween);
                else if (tween.Advance(tween.unscaled ? Time.unscaledDeltaTime : Time.deltaTime))
                    Tweens.Remove(tween);
            }
        }
    }

    internal sealed class DOTweenComponent : MonoBehaviour
    {
        private void Update() => DOTween.Update();
    }

    public static class TweenSettingsExtensions
    {
        public static T SetRelative<T>(this T t) where T : Tween { t.relative = true; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }
        public static T From<T>(this T t) where T : Tweener { t.from = true; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T Play<T>(this T t) where T : Tween => t;
        public static float Duration(this Tween t, bool includeLoops = true) => includeLoops ? t.FullDuration : t.duration;

        /// <summary>Stops the tween, first completing it when asked; does nothing on null.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !DOTween.Tweens.Remove(t)) return;
            if (complete) t.Advance(t.FullDuration);
        }
    }

    public static class ShortcutExtensions
    {
        private static T On<T>(this T tween, UnityEngine.Object target) where T : Tween { tween.target = target; return tween; }

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration) =>
            DOTween.To(() => t.position, v => t.position = v, endValue, duration).On(t);

        public static Tweener DOMoveX(this Transform t, float endValue, float duration) =>
            DOTween.To(() => t.position.x, v => t.position = new Vector3(v, t.position.y, t.position.z), endValue, duration).On(t);

        public static Tweener DOMoveY(this Transform t, float endValue, float duration) =>
            DOTween.To(() => t.position.y, v => t.position = new Vector3(t.position.x, v, t.position.z), endValue, duration).On(t);

        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration) =>
            DOTween.To(() => t.eulerAngles, v => t.eulerAngles = v, endValue, duration).On(t);

        public static Tweener DOScaleY(this Transform t, float endValue, float duration) =>
            DOTween.To(() => t.localScale.y, v => t.localScale = new Vector3(t.localScale.x, v, t.localScale.z), endValue, duration).On(t);

        public static Tweener DOFade(this Graphic g, float endValue, float duration) =>
            DOTween.To(() => g.color.a, v => g.color = new Color(g.color.r, g.color.g, g.color.b, v), endValue, duration).On(g);
    }
}
