// Stand-in for DOTween: a tween jumps to its end value and raises its callbacks on the next frame.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        InOutSine,
        InOutCirc,
        OutBack,
        OutBounce,
        OutQuart
    }

    public partial class Tween
    {
        TweenCallback onComplete;

        internal Tween(Action finish)
        {
            Engine.Post(() =>
            {
                finish();
                onComplete?.Invoke();
            });
        }

        /// <summary>
        /// The ease is ignored in this stub, whereas DOTween shapes the tween's progress with it.
        /// </summary>
        public Tween SetEase(Ease ease) => this;
        public Tween OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }
    }

    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);

    public static partial class DOTween
    {
        /// <summary>
        /// The getter is never read here, while DOTween reads the start value from it.
        /// </summary>
        public static Tween To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration) => new Tween(() => setter(endValue));
    }

    public static partial class ShortcutExtensions
    {
        public static Tween DOScale(this Transform t, Vector3 endValue, float duration) => new Tween(() => t.localScale = endValue);
        public static Tween DOMoveX(this Transform t, float endValue, float duration) => new Tween(() => t.position = new Vector3(endValue, t.position.y, t.position.z));
        public static Tween DOLocalMoveX(this Transform t, float endValue, float duration) => new Tween(() => t.localPosition = new Vector3(endValue, t.localPosition.y, t.localPosition.z));
    }
}
