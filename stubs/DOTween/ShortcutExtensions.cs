// Stand-in for the DOTween package (DG.Tweening): the shortcut that starts a tween on a Transform.
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        // Rotates to the end angles along the shortest path.
        public static Tween DORotate(this Transform target, Vector3 endValue, float duration)
        {
            return target.DORotateQuaternion(Quaternion.Euler(endValue), duration);
        }

        public static Tween DORotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            Quaternion from = Quaternion.identity;
            var tween = new Tween(target, duration,
                () => from = target.rotation,
                t => target.rotation = t >= 1f ? endValue : Quaternion.Slerp(from, endValue, t));
            TweenRunner.Add(tween);
            return tween;
        }

        public static Tween DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            var tween = new Tween(target, duration,
                () => from = target.position,
                t => target.position = t >= 1f ? endValue : Vector3.Lerp(from, endValue, t));
            TweenRunner.Add(tween);
            return tween;
        }
    }
}
