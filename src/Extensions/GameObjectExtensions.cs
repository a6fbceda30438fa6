using System;
using DG.Tweening;
using UnityEngine;

namespace Extensions
{
    public static class GameObjectExtensions
    {
        /// <summary>
        /// Tweens the object to the position and the rotation, each over its own duration, and calls
        /// back when both have finished.
        /// </summary>
        public static void MoveAndRotateAnim(this GameObject gameObject, Vector3 position, Quaternion rotation, float moveDuration, float rotateDuration, Action onComplete)
        {
            Transform transform = gameObject.transform;
            Tween move = transform.DOMove(position, moveDuration).SetLink(gameObject);
            Tween rotate = transform.DORotateQuaternion(rotation, rotateDuration).SetLink(gameObject);
            (moveDuration >= rotateDuration ? move : rotate).OnComplete(() => onComplete?.Invoke());
        }
    }
}
