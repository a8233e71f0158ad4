// Stand-in for DOTween (DG.Tweening): the tween types, their timeline and easing. A small working tween
// engine ticked by the engine stand-in's frames; not the real library.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening.Plugins.Options
{
    // Options of path tweens; present so that `using DG.Tweening.Plugins(.Options);` resolves.
    public struct PathOptions { }
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum LoopType { Restart, Yoyo, Incremental }

    public enum Ease { Linear, InSine, OutSine, InOutSine, OutQuad, InQuart, OutQuart, OutCirc, InBack, OutBack, Flash }

    /// <summary>Any tween or sequence. Time runs as: delay (once), then `loops` loops of `duration`.</summary>
    public abstract class Tween
    {
        internal object id, target;
        internal float delay, duration;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease;
        internal bool relative, autoKill = true;
        internal TweenCallback onStart, onComplete;
        internal bool active = true, playing = true, nested, startedUp, playedOnce, complete;
        float delayElapsed, position;
        int loop;

        internal float FullDuration => loops < 0 ? (duration > 0 ? float.PositiveInfinity : 0) : duration * loops;

        /// <summary>Captures the from-values (first time the tween is reached, after its delay).</summary>
        internal abstract void Startup();

        /// <summary>Applies time t (0..duration) of the given loop. seek: set state only (rewind), no callbacks.</summary>
        internal abstract void Apply(int loop, float t, bool callbacks, bool seek);

        /// <summary>Called between two loops.</summary>
        internal virtual void EndLoop() { }

        internal virtual void Deactivate() => active = false;

        /// <summary>Unity's "destroyed == null" for a UnityEngine.Object target.</summary>
        internal static bool IsDead(object target) => target is UnityEngine.Object o && o == null;

        /// <summary>As DOTween's safe mode does, an exception in a callback is logged and the tweens go on.</summary>
        internal static void Safe(TweenCallback callback)
        {
            try { callback?.Invoke(); }
            catch (Exception e) { UnityEngine.Debug.LogException(e); }
        }

        internal void Tick(float dt)
        {
            if (!playing) return;
            if (delayElapsed < delay)
            {
                delayElapsed += dt;
                if (delayElapsed < delay) return;
                dt = delayElapsed - delay;
            }
            Goto(position + dt, true);
        }

        /// <summary>Moves forward to `to` (time after the delay), through loop ends, firing OnStart/OnComplete.</summary>
        internal void Goto(float to, bool callbacks)
        {
            if (!startedUp) { startedUp = true; Startup(); }
            if (!playedOnce) { playedOnce = true; Safe(onStart); if (!active) return; }
            float full = FullDuration;
            if (to > full) to = full;
            if (duration > 0)
            {
                while ((loops < 0 || loop < loops - 1) && to >= (loop + 1) * duration)
                {
                    Apply(loop, duration, callbacks, false);
                    if (!active) return;
                    EndLoop();
                    loop++;
                }
                Apply(loop, to - loop * duration, callbacks, false);
            }
            else Apply(0, 0, callbacks, false);
            position = to;
            if (active && !complete && to >= full)
            {
                complete = true;
                Safe(onComplete);
                if (!nested && autoKill) Deactivate();
            }
        }

        /// <summary>Sets the state at local time `local` without callbacks (a sequence rewinding its tweens).</summary>
        internal void Seek(float local)
        {
            if (!startedUp) return;
            loop = duration > 0 ? Math.Min((int)(local / duration), Math.Max(loops - 1, 0)) : 0;
            position = local;
            complete = false;
            Apply(loop, local - loop * duration, false, true);
        }

        internal void KillTween(bool andComplete)
        {
            if (!active || nested) return;
            if (andComplete && loops >= 0)
            {
                delayElapsed = delay;
                Goto(FullDuration, false);
            }
            Deactivate();
        }
    }

    /// <summary>A tween of one value: `setter` receives the eased progress (0..1, beyond for Back/Incremental).</summary>
    public class Tweener : Tween
    {
        internal Action startup;
        internal Action<float> setter;

        internal Tweener(object target, float duration)
        {
            this.target = target;
            this.duration = duration;
            ease = Ease.OutQuad;
        }

        internal override void Startup() => startup?.Invoke();

        internal override void Apply(int loop, float t, bool callbacks, bool seek)
        {
            float p = duration > 0 ? t / duration : (seek ? 0 : 1);
            if (loopType == LoopType.Yoyo && loop % 2 == 1) p = 1 - p;
            float e = Easing.Evaluate(ease, p);
            if (loopType == LoopType.Incremental) e += loop;
            setter(e);
        }

        /// <summary>A registered tween from the getter's value at start to `end` (or getter + end when relative).</summary>
        internal static Tweener Of<T>(object target, Func<T> get, Action<T> set, T end, float duration,
            Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            var tw = new Tweener(target, duration);
            T from = default, to = default;
            tw.startup = () => { from = get(); to = tw.relative ? add(from, end) : end; };
            tw.setter = p => set(lerp(from, to, p));
            return DOTween.Add(tw);
        }
    }

    /// <summary>A timeline of nested tweens, callbacks and intervals; it controls the tweens it holds.</summary>
    public sealed class Sequence : Tween
    {
        sealed class Item
        {
            public float start, end;
            public Tween tween;
            public TweenCallback callback;
            public bool done;
        }

        List<Item> items = new List<Item>();

        internal Sequence() => ease = Ease.Linear;

        internal Sequence AddTween(float at, Tween t)
        {
            if (startedUp || !active || t == null || t == this || !t.active || t.nested || t.startedUp) return this;
            t.nested = true;
            if (t.loops < 0) t.loops = 1;
            at += t.delay;
            t.delay = 0;
            items.Add(new Item { start = at, end = at + t.FullDuration, tween = t });
            duration = Math.Max(duration, at + t.FullDuration);
            return this;
        }

        internal Sequence AddCallback(float at, TweenCallback callback)
        {
            if (startedUp || !active) return this;
            items.Add(new Item { start = at, end = at, callback = callback });
            duration = Math.Max(duration, at);
            return this;
        }

        internal Sequence AddInterval(float interval)
        {
            if (startedUp || !active) return this;
            duration += interval;
            return this;
        }

        internal override void Startup() => items = items.OrderBy(i => i.start).ToList();

        internal override void Apply(int loop, float t, bool callbacks, bool seek)
        {
            bool back = loopType == LoopType.Yoyo && loop % 2 == 1;
            float tt = duration > 0 ? Math.Clamp(Easing.Evaluate(ease, (back ? duration - t : t) / duration), 0, 1) * duration : 0;
            if (back || seek) { Backward(tt); return; }
            foreach (var it in items)
            {
                if (it.done || tt < it.start) continue;
                if (it.callback != null)
                {
                    it.done = true;
                    if (callbacks) Safe(it.callback);
                }
                else
                {
                    if (tt >= it.end) it.done = true;
                    if (it.tween.active && !IsDead(it.tween.target)) it.tween.Goto(Math.Min(tt, it.end) - it.start, callbacks);
                }
                if (!active) return;
            }
        }

        /// <summary>Sets every reached item back to time tt, latest first, so the earliest tween's value wins.</summary>
        void Backward(float tt)
        {
            for (int i = items.Count - 1; i >= 0; i--)
            {
                var it = items[i];
                if (it.callback != null) { if (tt <= it.start) it.done = false; continue; }
                if (!it.tween.startedUp || (tt >= it.end && tt > it.start)) continue;
                it.done = false;
                if (!IsDead(it.tween.target)) it.tween.Seek(Math.Max(0, tt - it.start));
            }
        }

        internal override void EndLoop()
        {
            if (loopType != LoopType.Yoyo) Backward(0);
        }

        internal override void Deactivate()
        {
            base.Deactivate();
            foreach (var it in items) it.tween?.Deactivate();
        }
    }

    static class Easing
    {
        const float Overshoot = 1.70158f;

        /// <summary>Eased progress; exact at both ends. Flash falls back to Linear.</summary>
        internal static float Evaluate(Ease ease, float p)
        {
            if (p <= 0) return 0;
            if (p >= 1) return 1;
            float q = p - 1;
            switch (ease)
            {
                case Ease.InSine: return 1 - MathF.Cos(p * MathF.PI / 2);
                case Ease.OutSine: return MathF.Sin(p * MathF.PI / 2);
                case Ease.InOutSine: return -0.5f * (MathF.Cos(MathF.PI * p) - 1);
                case Ease.OutQuad: return -p * (p - 2);
                case Ease.InQuart: return p * p * p * p;
                case Ease.OutQuart: return 1 - q * q * q * q;
                case Ease.OutCirc: return MathF.Sqrt(1 - q * q);
                case Ease.InBack: return p * p * ((Overshoot + 1) * p - Overshoot);
                case Ease.OutBack: return q * q * ((Overshoot + 1) * q + Overshoot) + 1;
                default: return p;
            }
        }
    }
}
