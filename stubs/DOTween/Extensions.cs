// Stand-in for DOTween (DG.Tweening): chain settings, tween control and the shortcut tweens on Unity components.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>Stops the tween; with complete it first jumps to the end and calls OnComplete. A null tween is ignored.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || t.done)
            {
                return;
            }
            if (complete)
            {
                t.GoTo(t.delay + t.Length);
            }
            t.done = true;
        }

        public static float Duration(this Tween t)
        {
            // DOTween's Duration takes an includeLoops flag; loops don't exist here, so this
            // returns only the length, with the delay left out.
            return t.Length;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            // DOTween's DOMove also takes an optional snapping flag and returns a TweenerCore;
            // this one has no snapping and returns a plain Tweener.
            return Tweener.Create(target, () => target.position, v => target.position = v, endValue, duration, LerpVector);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
        {
            return Tweener.Create(target, () => target.position.x, x => target.position = new Vector3(x, target.position.y, target.position.z), endValue, duration, LerpFloat);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return Tweener.Create(target, () => target.position.y, y => target.position = new Vector3(target.position.x, y, target.position.z), endValue, duration, LerpFloat);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return Tweener.Create(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, LerpVector);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return Tweener.Create(target, () => target.localPosition.x, x => target.localPosition = new Vector3(x, target.localPosition.y, target.localPosition.z), endValue, duration, LerpFloat);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return Tweener.Create(target, () => target.localPosition.y, y => target.localPosition = new Vector3(target.localPosition.x, y, target.localPosition.z), endValue, duration, LerpFloat);
        }

        public static Tweener DORotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            return Tweener.Create(target, () => target.rotation, q => target.rotation = q, endValue, duration, Slerp);
        }

        /// <summary>Image and Text.</summary>
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return Tweener.Create(target, () => target.color.a, a => target.color = WithAlpha(target.color, a), endValue, duration, LerpFloat);
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return Tweener.Create(target, () => target.color.a, a => target.color = WithAlpha(target.color, a), endValue, duration, LerpFloat);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Tweener.Create(target, () => target.alpha, a => target.alpha = a, endValue, duration, LerpFloat);
        }

        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            return Tweener.Create(target, () => target.volume, v => target.volume = v, endValue, duration, LerpFloat);
        }

        /// <summary>Kills (without completing) the running tweens whose target is this component.</summary>
        public static void DOKill(this Component target)
        {
            // DOTween's DOKill has a complete flag and returns the number of tweens it killed;
            // this one never completes them and returns nothing.
            DOTween.Kill(target);
        }

        private static Color WithAlpha(Color c, float a)
        {
            c.a = a;
            return c;
        }

        private static float LerpFloat(float a, float b, float p)
        {
            return a + (b - a) * p;
        }

        private static Vector3 LerpVector(Vector3 a, Vector3 b, float p)
        {
            return new Vector3(a.x + (b.x - a.x) * p, a.y + (b.y - a.y) * p, a.z + (b.z - a.z) * p);
        }

        private static Quaternion Slerp(Quaternion a, Quaternion b, float p)
        {
            float dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
            float sign = 1f;
            if (dot < 0f)
            {
                dot = -dot;
                sign = -1f;
            }
            float wa = 1f - p;
            float wb = p;
            if (dot < 0.9995f)
            {
                double angle = Math.Acos(dot);
                double sin = Math.Sin(angle);
                wa = (float)(Math.Sin((1 - p) * angle) / sin);
                wb = (float)(Math.Sin(p * angle) / sin);
            }
            wb *= sign;
            float x = wa * a.x + wb * b.x;
            float y = wa * a.y + wb * b.y;
            float z = wa * a.z + wb * b.z;
            float w = wa * a.w + wb * b.w;
            float n = (float)Math.Sqrt(x * x + y * y + z * z + w * w);
            return new Quaternion(x / n, y / n, z / n, w / n);
        }
    }
}
