// Stand-in for the DOTween package (DG.Tweening): a tween and its settings (OnComplete, SetUpdate, SetLink).
using System;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public class Tween
    {
        private readonly Action start;
        private readonly Action<float> apply;
        private bool started;
        private float elapsed;

        // start captures the start value on the first step, apply writes the value at a progress of 0..1.
        internal Tween(UnityEngine.Object target, float duration, Action start, Action<float> apply)
        {
            Target = target;
            Duration = duration;
            this.start = start;
            this.apply = apply;
        }

        internal UnityEngine.Object Target { get; }
        internal float Duration { get; }
        internal bool IsIndependentUpdate { get; private set; }
        internal GameObject Link { get; private set; }
        internal bool HasLink { get; private set; }
        internal TweenCallback Completed { get; private set; }

        public Tween OnComplete(TweenCallback action)
        {
            Completed = action;
            return this;
        }

        public Tween SetUpdate(bool isIndependentUpdate)
        {
            IsIndependentUpdate = isIndependentUpdate;
            return this;
        }

        public Tween SetLink(GameObject gameObject)
        {
            Link = gameObject;
            HasLink = true;
            return this;
        }

        // Advances by the time given and returns true once the end is reached.
        internal bool Advance(float deltaTime)
        {
            if (!started)
            {
                started = true;
                start();
            }

            elapsed += deltaTime;
            if (elapsed >= Duration)
            {
                apply(1f);
                return true;
            }

            // The default ease, OutQuad.
            float t = elapsed / Duration;
            apply(t * (2f - t));
            return false;
        }
    }
}
