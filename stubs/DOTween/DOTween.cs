// Plain stand-in for the DOTween tweening library (DG.Tweening), written for this project: only the members the game calls.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { Unset, Linear, OutQuad, InQuart, OutQuart }
    public enum LoopType { Restart, Yoyo }
    public enum UpdateType { Normal, Fixed }
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    internal static class TweenEngine
    {
        internal static readonly List<Tween> active = new List<Tween>();

        internal static void Update(float deltaTime, bool isFixed)
        {
            foreach (var t in active.ToArray())
            {
                if (t.killed || !t.playing || (t.updateType == UpdateType.Fixed) != isFixed)
                    continue;
                if (t.target is UnityEngine.Object o && !o)
                {
                    t.Kill();
                    continue;
                }
                if (!t.started)
                    t.Startup();
                t.Goto(t.elapsed + deltaTime, 2);
            }
        }

        internal static void Reset()
        {
            foreach (var t in active.ToArray())
                t.Kill();
        }

        internal static float Eval(Ease e, float x)
        {
            float y = 1 - x;
            switch (e)
            {
                case Ease.Linear: return x;
                case Ease.InQuart: return x * x * x * x;
                case Ease.OutQuart: return 1 - y * y * y * y;
                default: return 1 - y * y;
            }
        }
    }

    public abstract class Tween
    {
        internal object target;
        internal float duration, elapsed;
        internal int loops = 1, lastLoop;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal UpdateType updateType;
        internal bool autoKill = true, relative, playing = true, started, complete, killed, nested;
        internal TweenCallback onComplete;

        internal Tween() => TweenEngine.active.Add(this);

        internal float Full => loops < 0 ? float.PositiveInfinity : duration * loops;

        internal virtual void Startup() => started = true;

        internal abstract void Apply(int loop, float pos, int mode);

        // mode: 0 = no callbacks (rewind), 1 = OnComplete only (Complete), 2 = everything (update).
        internal void Goto(float total, int mode)
        {
            float full = Full;
            if (total > full - 1e-4f)
                total = full;
            int k = 0;
            float p = 0;
            if (duration > 0)
            {
                k = (int)(total / duration);
                p = total - k * duration;
                if (loops >= 0 && k >= loops)
                {
                    k = loops - 1;
                    p = duration;
                }
            }
            else if (loops > 1)
                k = loops - 1;
            if (this is Sequence && k > lastLoop)
            {
                Apply(lastLoop, loopType == LoopType.Yoyo && lastLoop % 2 == 1 ? 0 : duration, mode);
                if (loopType != LoopType.Yoyo)
                    Apply(k, 0, 0);
            }
            lastLoop = k;
            if (loopType == LoopType.Yoyo && k % 2 == 1)
                p = duration - p;
            elapsed = total;
            Apply(k, p, mode);
            bool was = complete;
            complete = total >= full;
            if (complete && !was)
            {
                playing = false;
                if (mode > 0)
                    onComplete?.Invoke();
                if (autoKill && !nested)
                    Kill();
            }
        }

        internal void Kill()
        {
            killed = true;
            playing = false;
            TweenEngine.active.Remove(this);
        }
    }

    public abstract class Tweener : Tween
    {
        internal abstract void SetFrom(float v);
    }

    internal sealed class Tweener<T> : Tweener
    {
        readonly DOGetter<T> get;
        readonly DOSetter<T> set;
        readonly System.Func<T, T, float, T> lerp;
        readonly System.Func<T, T, T> add;
        T from, to;

        internal Tweener(object target, DOGetter<T> g, DOSetter<T> s, T end, float d, System.Func<T, T, float, T> l, System.Func<T, T, T> a = null) =>
            (this.target, get, set, to, duration, lerp, add) = (target, g, s, end, d, l, a);

        internal override void Startup()
        {
            started = true;
            from = get();
            if (relative && add != null)
                to = add(from, to);
        }

        internal override void SetFrom(float v)
        {
            // This accepts only a float, so for a tween of any other type the cast throws
            // InvalidCastException. DOTween's own From takes a value of the tween's type.
            from = (T)(object)v;
            started = true;
            set(from);
        }

        internal override void Apply(int loop, float pos, int mode)
        {
            float f = duration > 0 ? TweenEngine.Eval(ease, pos / duration) : 1;
            set(lerp(from, to, f));
        }
    }

    public sealed class Sequence : Tween
    {
        internal readonly List<(float time, Tween tween, TweenCallback callback)> items = new List<(float, Tween, TweenCallback)>();
        float at, lastInsert;

        Sequence Insert(float time, Tween t, TweenCallback cb)
        {
            if (t != null)
            {
                TweenEngine.active.Remove(t);
                t.nested = true;
                duration = System.Math.Max(duration, time + t.Full);
            }
            lastInsert = time;
            items.Add((time, t, cb));
            return this;
        }

        public Sequence Append(Tween t) => Insert(duration, t, null);

        public Sequence Join(Tween t) => Insert(lastInsert, t, null);

        public Sequence AppendInterval(float interval)
        {
            lastInsert = duration;
            duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback cb) => Insert(duration, null, cb);

        internal override void Apply(int loop, float pos, int mode)
        {
            bool fwd = pos >= at;
            float prev = at;
            at = pos;
            int n = items.Count;
            for (int j = 0; j < n && !killed; j++)
            {
                var it = items[fwd ? j : n - 1 - j];
                var t = it.tween;
                if (t == null)
                {
                    if (mode == 2 && fwd && it.time <= pos && (it.time > prev || it.time == 0 && prev == 0))
                        it.callback?.Invoke();
                    continue;
                }
                if (t.killed || t.target is UnityEngine.Object o && !o)
                    continue;
                float full = t.Full, local = System.Math.Clamp(pos - it.time, 0, full);
                bool s = t.started;
                if (!s)
                {
                    if (pos < it.time)
                        continue;
                    t.Startup();
                }
                if (!s || local != t.elapsed || local >= full && !t.complete)
                    t.Goto(local, mode);
            }
        }
    }

    public static class DOTween
    {
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            ShortcutExtensions.F(null, getter, setter, endValue, duration);

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) =>
            ShortcutExtensions.V(null, getter, setter, endValue, duration);

        public static Sequence Sequence() => new Sequence();

        internal static Color LerpC(Color a, Color b, float f) =>
            new Color(a.r + (b.r - a.r) * f, a.g + (b.g - a.g) * f, a.b + (b.b - a.b) * f, a.a + (b.a - a.a) * f);
    }

    public static class TweenExtensions
    {
        static T Do<T>(T t, System.Action a)
        {
            a();
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween => Do(t, () => t.ease = ease == Ease.Unset ? Ease.OutQuad : ease);

        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween =>
            Do(t, () => (t.loops, t.loopType) = (loops == 0 ? 1 : loops, loopType));

        public static T SetAutoKill<T>(this T t, bool autoKill = true) where T : Tween => Do(t, () => t.autoKill = autoKill);

        public static T SetRelative<T>(this T t, bool relative = true) where T : Tween => Do(t, () => t.relative = relative);

        public static T SetUpdate<T>(this T t, UpdateType updateType) where T : Tween => Do(t, () => t.updateType = updateType);

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween => Do(t, () => t.onComplete = action);

        public static T From<T>(this T t, float fromValue) where T : Tweener => Do(t, () => t.SetFrom(fromValue));

        public static T Play<T>(this T t) where T : Tween => Do(t, () => t.playing |= !t.killed && !t.complete);

        public static T Pause<T>(this T t) where T : Tween => Do(t, () => t.playing = false);

        public static void Rewind(this Tween t)
        {
            if (t.killed)
                return;
            if (t.started)
                t.Goto(0, 0);
            t.complete = t.playing = false;
        }

        public static void Complete(this Tween t)
        {
            if (t.killed || t.complete || t.loops < 0)
                return;
            if (!t.started)
                t.Startup();
            t.Goto(t.Full, 1);
        }

        public static bool IsPlaying(this Tween t) => !t.killed && t.playing;

        public static bool IsComplete(this Tween t) => !t.killed && t.complete;
    }

    public static class ShortcutExtensions
    {
        internal static Tweener F(object o, DOGetter<float> g, DOSetter<float> s, float end, float d) =>
            new Tweener<float>(o, g, s, end, d, Mathf.LerpUnclamped, (a, b) => a + b);

        internal static Tweener V(object o, DOGetter<Vector3> g, DOSetter<Vector3> s, Vector3 end, float d) =>
            new Tweener<Vector3>(o, g, s, end, d, (a, b, f) => a + (b - a) * f, (a, b) => a + b);

        static Vector3 Y(Vector3 p, float y) => new Vector3(p.x, y, p.z);

        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration) =>
            V(t, () => t.localPosition, v => t.localPosition = v, endValue, duration);

        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration) =>
            F(t, () => t.localPosition.y, v => t.localPosition = Y(t.localPosition, v), endValue, duration);

        public static Tweener DOMoveY(this Transform t, float endValue, float duration) =>
            F(t, () => t.position.y, v => t.position = Y(t.position, v), endValue, duration);

        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration) =>
            t.DOLocalRotateQuaternion(Quaternion.Euler(endValue), duration);

        public static Tweener DOLocalRotateQuaternion(this Transform t, Quaternion endValue, float duration) =>
            new Tweener<Quaternion>(t, () => t.localRotation, v => t.localRotation = v, endValue, duration, Quaternion.Slerp);

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) =>
            V(t, () => t.localScale, v => t.localScale = v, endValue, duration);

        public static Tweener DOFade(this SpriteRenderer r, float endValue, float duration) =>
            F(r, () => r.color.a, v => r.color = new Color(r.color.r, r.color.g, r.color.b, v), endValue, duration);

        public static Tweener DOColor(this SpriteRenderer r, Color endValue, float duration) =>
            new Tweener<Color>(r, () => r.color, v => r.color = v, endValue, duration, DOTween.LerpC);

        public static void DOKill(this Component c)
        {
            foreach (var t in TweenEngine.active.ToArray())
                if (ReferenceEquals(t.target, c))
                    t.Kill();
        }
    }
}
