// Stand-in for DOTween: a tween jumps to its end value and raises its callbacks on the next frame.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        InOutSine,
        InOutCirc,
        OutBack,
        OutBounce,
        OutQuart
    }

    public partial class Tween
    {
        TweenCallback onComplete;
        TweenCallback onUpdate;
        bool killed;

        internal Tween(Action finish)
        {
            Engine.Post(() =>
            {
                if (killed) return;
                finish();
                onUpdate?.Invoke();
                onComplete?.Invoke();
            });
        }

        public Tween SetEase(Ease ease) => this;
        public Tween OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }

        public Tween OnUpdate(TweenCallback action)
        {
            onUpdate = action;
            return this;
        }

        public Tween Play() => this;
        public void Kill(bool complete = false) => killed = true;
    }

    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);

    public static partial class DOTween
    {
        public static Tween To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration) => new Tween(() => setter(endValue));
        public static Tween To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) => new Tween(() => setter(endValue));
        public static Tween To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) => new Tween(() => setter(endValue));
        public static Tween To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration) => new Tween(() => setter(endValue));
    }

    public static partial class ShortcutExtensions
    {
        public static Tween DOScale(this Transform t, Vector3 endValue, float duration) => new Tween(() => t.localScale = endValue);
        public static Tween DOMoveX(this Transform t, float endValue, float duration) => new Tween(() => t.position = new Vector3(endValue, t.position.y, t.position.z));
        public static Tween DOLocalMoveX(this Transform t, float endValue, float duration) => new Tween(() => t.localPosition = new Vector3(endValue, t.localPosition.y, t.localPosition.z));
    }
}
