// Stand-in for the tween library (DG.Tweening): each tween takes a value from where it is to its end
// over its duration, on the engine loop's clock, eased.
using System;
using System.Collections;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { Linear, OutSine }

    public enum RotateMode { WorldAxisAdd }

    public class Tween
    {
        /// <summary>
        /// Left unset, this is Linear here, whereas DOTween's default ease is OutQuad.
        /// </summary>
        internal Ease ease;

        internal Tween(float duration, Action<float> apply) { Engine.StartCoroutine(Run(duration, apply)); }

        IEnumerator Run(float duration, Action<float> apply)
        {
            float start = Engine.time;
            while (true)
            {
                float p = Math.Min(1f, (Engine.time - start) / duration);
                apply(ease == Ease.OutSine ? (float)Math.Sin(p * Math.PI / 2) : p);
                if (p >= 1f) yield break;
                yield return null;
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tween DOFloat(this Material material, float endValue, string property, float duration)
        {
            float from = material.GetFloat(property);
            return new Tween(duration, p => material.SetFloat(property, from + (endValue - from) * p));
        }

        public static Tween DOMove(this Transform transform, Vector3 endValue, float duration)
        {
            Vector3 from = transform.position;
            return new Tween(duration, p => transform.position = from + (endValue - from) * p);
        }

        // WorldAxisAdd: the angles are added to the current ones.
        public static Tween DORotate(this Transform transform, Vector3 endValue, float duration, RotateMode mode)
        {
            Vector3 from = transform.eulerAngles;
            return new Tween(duration, p => transform.eulerAngles = from + endValue * p);
        }

        public static Tween SetEase(this Tween tween, Ease ease)
        {
            tween.ease = ease;
            return tween;
        }
    }
}
