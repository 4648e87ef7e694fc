// Stand-in for DOTween (DG.Tweening): the DOTween entry points and the hidden kept object that advances tweens each frame.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public static class DOTween
    {
        private static readonly List<Tween> tweens = new List<Tween>();
        private static DOTweenDriver driver;

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return Tweener.Create<int>(null, () => getter(), x => setter(x), endValue, duration,
                (a, b, p) => (int)Math.Round(a + (b - a) * p));
        }

        public static Sequence Sequence()
        {
            var sequence = new Sequence();
            Register(sequence);
            return sequence;
        }

        /// <summary>Kills (without completing) the running tweens of that target; tweens inside a sequence are left to it.</summary>
        public static void Kill(object target)
        {
            foreach (Tween t in tweens)
            {
                if (t.sequence == null && (object)t.target == target)
                {
                    t.done = true;
                }
            }
        }

        /// <summary>A new tween starts on the first frame after the one it was made in.</summary>
        internal static void Register(Tween t)
        {
            if (!driver)
            {
                tweens.Clear();
                var go = new GameObject("[DOTween]");
                go.hideFlags = HideFlags.HideAndDontSave;
                UnityEngine.Object.DontDestroyOnLoad(go);
                driver = go.AddComponent<DOTweenDriver>();
            }
            t.createdFrame = Engine.FrameCount;
            tweens.Add(t);
        }

        internal static void Step(float deltaTime)
        {
            int frame = Engine.FrameCount;
            for (int i = 0; i < tweens.Count; i++)
            {
                Tween t = tweens[i];
                if (t.done || t.sequence != null || t.createdFrame == frame)
                {
                    continue;
                }
                if (t.TargetGone)
                {
                    t.done = true;
                    continue;
                }
                t.GoTo(t.elapsed + deltaTime);
            }
            tweens.RemoveAll(t => t.done || t.sequence != null);
        }
    }

    internal sealed class DOTweenDriver : MonoBehaviour
    {
        private void Update()
        {
            DOTween.Step(Time.deltaTime);
        }
    }
}
