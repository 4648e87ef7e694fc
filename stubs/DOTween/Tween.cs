// Stand-in for DOTween (DG.Tweening): the tween types (Tween, Tweener, Sequence), Ease and TweenCallback.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    /// <summary>Unset (the default field value) plays as OutQuad, DOTween's default ease.</summary>
    public enum Ease
    {
        Unset,
        Linear,
        OutExpo
    }

    public delegate void TweenCallback();

    /// <summary>
    /// A tween's clock: time runs from 0 through the delay, then over the tween's length. Start values
    /// are read when the delay is over; reaching the end applies the end value, then OnComplete.
    /// </summary>
    public abstract class Tween
    {
        internal UnityEngine.Object target;
        internal float delay;
        internal Ease ease;
        internal TweenCallback onComplete;
        internal Sequence sequence;
        internal int createdFrame;
        internal float elapsed;
        internal bool started;
        internal bool done;

        /// <summary>Position after the delay; setting it jumps there (the end completes the tween).</summary>
        public float fullPosition
        {
            get { return Math.Max(0f, elapsed - delay); }
            set
            {
                if (!done)
                {
                    GoTo(delay + value);
                }
            }
        }

        internal abstract float Length { get; }

        internal abstract void Begin();

        internal abstract void Render(float position);

        internal bool TargetGone
        {
            get { return (object)target != null && target == null; }
        }

        // Frame steps of 1/60 s add up with float error; this keeps e.g. 30 steps at the end of 0.5 s.
        private const float Tolerance = 0.0001f;

        internal void GoTo(float time)
        {
            elapsed = time;
            if (time < delay - Tolerance)
            {
                return;
            }
            if (!started)
            {
                started = true;
                Begin();
            }
            float position = Math.Max(0f, time - delay);
            if (position >= Length - Tolerance)
            {
                Render(Length);
                done = true;
                if (onComplete != null)
                {
                    onComplete();
                }
            }
            else
            {
                Render(position);
            }
        }

        internal static float Evaluate(Ease ease, float p)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return p;
                case Ease.OutExpo:
                    return 1f - (float)Math.Pow(2, -10 * p);
                default:
                    return 1f - (1f - p) * (1f - p);
            }
        }
    }

    /// <summary>Tweens one value of a target from its value at start to an end value.</summary>
    public sealed class Tweener : Tween
    {
        private readonly float duration;
        private readonly Action capture;
        private readonly Action<float> apply;

        private Tweener(UnityEngine.Object target, float duration, Action capture, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            this.capture = capture;
            this.apply = apply;
        }

        internal static Tweener Create<T>(UnityEngine.Object target, Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            T start = default(T);
            var tweener = new Tweener(target, duration,
                () => start = getter(),
                p => setter(p >= 1f ? endValue : lerp(start, endValue, p)));
            DOTween.Register(tweener);
            return tweener;
        }

        internal override float Length
        {
            get { return duration; }
        }

        internal override void Begin()
        {
            capture();
        }

        internal override void Render(float position)
        {
            float p = duration > 0f ? Math.Min(1f, position / duration) : 1f;
            apply(p >= 1f ? 1f : Evaluate(ease, p));
        }
    }

    /// <summary>Plays the tweens added to it on its own clock; they are no longer driven on their own.</summary>
    public sealed class Sequence : Tween
    {
        private readonly List<Tween> children = new List<Tween>();
        private readonly List<float> insertTimes = new List<float>();
        private float lastInsertTime;

        internal Sequence()
        {
        }

        public Sequence Append(Tween t)
        {
            return Add(t, Length);
        }

        public Sequence Join(Tween t)
        {
            return Add(t, lastInsertTime);
        }

        private Sequence Add(Tween t, float at)
        {
            if (t == null)
            {
                return this;
            }
            t.sequence = this;
            children.Add(t);
            insertTimes.Add(at);
            lastInsertTime = at;
            return this;
        }

        internal override float Length
        {
            get
            {
                float length = 0f;
                for (int i = 0; i < children.Count; i++)
                {
                    length = Math.Max(length, insertTimes[i] + children[i].delay + children[i].Length);
                }
                return length;
            }
        }

        internal override void Begin()
        {
        }

        internal override void Render(float position)
        {
            for (int i = 0; i < children.Count; i++)
            {
                Tween child = children[i];
                if (child.done)
                {
                    continue;
                }
                if (child.TargetGone)
                {
                    child.done = true;
                    continue;
                }
                child.GoTo(position - insertTimes[i]);
            }
        }
    }
}
