// Stand-in for the DOTween package (DG.Tweening): the update loop of the live tweens, stepped by UnityEngine.Player.Frame.
using System.Collections.Generic;

namespace DG.Tweening
{
    internal static class TweenRunner
    {
        private static readonly List<Tween> Tweens = new List<Tween>();

        internal static void Add(Tween tween)
        {
            Tweens.Add(tween);
        }

        // Tweens started by a callback during this step begin on the next one.
        internal static void Step(float deltaTime, float unscaledDeltaTime)
        {
            foreach (Tween tween in Tweens.ToArray())
            {
                if (!Tweens.Contains(tween))
                {
                    continue;
                }

                if ((tween.HasLink && tween.Link == null) || tween.Target == null)
                {
                    Tweens.Remove(tween);
                    continue;
                }

                if (tween.Advance(tween.IsIndependentUpdate ? unscaledDeltaTime : deltaTime))
                {
                    Tweens.Remove(tween);
                    tween.Completed?.Invoke();
                }
            }
        }

        internal static void KillAll()
        {
            Tweens.Clear();
        }
    }
}
