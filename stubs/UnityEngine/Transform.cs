// Stand-in for the engine's Transform and RectTransform: the hierarchy and local/world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space
    {
        World,
        Self
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> Children = new List<Transform>();
        private Transform parentTransform;
        private Vector3 localPositionValue;
        private Quaternion localRotationValue = Quaternion.identity;
        private Vector3 localScaleValue = Vector3.one;

        public bool hasChanged = true;

        internal Transform()
        {
        }

        internal void SetLocal(Vector3 position, Quaternion rotation, Vector3 scale)
        {
            localPositionValue = position;
            localRotationValue = rotation;
            localScaleValue = scale;
            MarkChanged();
        }

        private void MarkChanged()
        {
            hasChanged = true;
            foreach (Transform child in Children)
            {
                child.MarkChanged();
            }
        }

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value, true);
        }

        public Transform root => parentTransform == null ? this : parentTransform.root;

        public int childCount => Children.Count;

        public Transform GetChild(int index)
        {
            return Children[index];
        }

        /// <summary>
        /// A root transform always reports 0 here, while Unity gives its place among the scene's
        /// root objects.
        /// </summary>
        public int GetSiblingIndex()
        {
            return parentTransform == null ? 0 : parentTransform.Children.IndexOf(this);
        }

        public void SetSiblingIndex(int index)
        {
            // Root transforms are not reordered here, unlike Unity, which moves them among the
            // scene's root objects.
            if (parentTransform != null)
            {
                parentTransform.Children.Remove(this);
                parentTransform.Children.Insert(Mathf.Clamp(index, 0, parentTransform.Children.Count), this);
            }
        }

        public IEnumerator GetEnumerator()
        {
            return Children.ToArray().GetEnumerator();
        }

        public Transform Find(string childName)
        {
            Transform current = this;
            foreach (string part in childName.Split('/'))
            {
                current = current.Children.Find(c => c.gameObject.name == part);
                if (current == null)
                {
                    return null;
                }
            }
            return current;
        }

        public void SetParent(Transform newParent)
        {
            SetParent(newParent, true);
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (ReferenceEquals(newParent, parentTransform))
            {
                return;
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            parentTransform?.Children.Remove(this);
            parentTransform = newParent;
            newParent?.Children.Add(this);
            if (worldPositionStays)
            {
                localPositionValue = newParent == null ? worldPosition : newParent.InverseTransformPoint(worldPosition);
                localRotationValue = newParent == null ? worldRotation : Quaternion.Inverse(newParent.rotation) * worldRotation;
                Vector3 parentScale = newParent == null ? Vector3.one : newParent.lossyScale;
                localScaleValue = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
            }
            MarkChanged();
            if (!wasActive && gameObject.activeInHierarchy)
            {
                gameObject.ActivateHierarchy();
            }
        }

        private static float Divide(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }

        public Vector3 localPosition
        {
            get => localPositionValue;
            set
            {
                localPositionValue = value;
                MarkChanged();
            }
        }

        public Quaternion localRotation
        {
            get => localRotationValue;
            set
            {
                localRotationValue = value;
                MarkChanged();
            }
        }

        public Vector3 localScale
        {
            get => localScaleValue;
            set
            {
                localScaleValue = value;
                MarkChanged();
            }
        }

        public Vector3 position
        {
            get => parentTransform == null ? localPositionValue : parentTransform.TransformPoint(localPositionValue);
            set => localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRotationValue : parentTransform.rotation * localRotationValue;
            set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 lossyScale => parentTransform == null ? localScaleValue : Vector3.Scale(parentTransform.lossyScale, localScaleValue);

        public Vector3 forward
        {
            get => rotation * Vector3.forward;
            set => rotation = Quaternion.LookRotation(value);
        }

        public Vector3 up
        {
            get => rotation * Vector3.up;
            set => rotation = Quaternion.FromToRotation(Vector3.up, value);
        }

        public Vector3 right
        {
            get => rotation * Vector3.right;
            set => rotation = Quaternion.FromToRotation(Vector3.right, value);
        }

        public void SetPositionAndRotation(Vector3 newPosition, Quaternion newRotation)
        {
            position = newPosition;
            rotation = newRotation;
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 local = localPositionValue + localRotationValue * Vector3.Scale(localScaleValue, point);
            return parentTransform == null ? local : parentTransform.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 local = parentTransform == null ? point : parentTransform.InverseTransformPoint(point);
            Vector3 unrotated = Quaternion.Inverse(localRotationValue) * (local - localPositionValue);
            return new Vector3(Divide(unrotated.x, localScaleValue.x), Divide(unrotated.y, localScaleValue.y), Divide(unrotated.z, localScaleValue.z));
        }

        public Vector3 TransformVector(Vector3 vector)
        {
            Vector3 local = localRotationValue * Vector3.Scale(localScaleValue, vector);
            return parentTransform == null ? local : parentTransform.TransformVector(local);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100f, 100f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        internal RectTransform()
        {
        }

        /// The rectangle in local space around the pivot; anchors are not laid out (no canvas scaler).
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);

        /// Screen-space rectangle of an overlay UI element: its world position is in pixels.
        internal Rect ScreenRect
        {
            get
            {
                Vector3 scale = lossyScale;
                Vector3 p = position;
                return new Rect(p.x - pivot.x * sizeDelta.x * scale.x, p.y - pivot.y * sizeDelta.y * scale.y, sizeDelta.x * scale.x, sizeDelta.y * scale.y);
            }
        }
    }
}
