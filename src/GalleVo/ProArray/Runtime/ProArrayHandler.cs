using System.Collections.Generic;
using GalleVo.ProArray.Runtime.BSpline;
using UnityEngine;

namespace GalleVo.ProArray.Runtime
{
    /// <summary>
    /// Makes Count copies of the listed objects under the target, placed by FillType, and then lets
    /// the post-processing components (such as ProArrayBoolMask) work on them.
    /// </summary>
    [ExecuteInEditMode]
    public class ProArrayHandler : MonoBehaviour
    {
        public FillType FillType = FillType.Curve;
        public List<ListEntity> Objects = new List<ListEntity>();
        public int Count = 1;
        /// <summary>
        /// Holds the copies; the handler's own transform when not set.
        /// </summary>
        public Transform Target;
        public bool ClosedShape;
        /// <summary>
        /// Anchors at 0, 3, 6 and so on with two handles between each pair; starts as one curve.
        /// </summary>
        public Vector3[] BSplinePoints = { Vector3.zero, new Vector3(1f, 0f, 0f), new Vector3(2f, 0f, 0f), new Vector3(3f, 0f, 0f) };
        /// <summary>
        /// One mode per anchor.
        /// </summary>
        public BControlPointMode[] BSplineModes = { BControlPointMode.Free, BControlPointMode.Free };

        public Transform GetTargetTransform()
        {
            return Target != null ? Target : transform;
        }

        public void UpdateArrayObjectProperty()
        {
            Transform target = GetTargetTransform();
            foreach (ProArrayEntity entity in target.GetComponentsInChildren<ProArrayEntity>(true))
            {
                if (entity.transform.parent == target)
                {
                    DestroyImmediate(entity.gameObject);
                }
            }

            if (Objects.Count > 0)
            {
                for (int i = 0; i < Count; i++)
                {
                    GameObject copy = Instantiate(Objects[i % Objects.Count].Obj, target);
                    if (!copy.TryGetComponent(out ProArrayEntity _))
                    {
                        copy.AddComponent<ProArrayEntity>();
                    }
                    PlaceCopy(copy.transform, i);
                }
            }

            SendMessage("OnProArrayPostProcessing", this, SendMessageOptions.DontRequireReceiver);
        }

        private void PlaceCopy(Transform copy, int i)
        {
            switch (FillType)
            {
                case FillType.Curve:
                    copy.position = BSplineHelper.GetPoint(this, Count > 1 ? i / (ClosedShape ? Count : Count - 1f) : 0f);
                    break;
                case FillType.Box:
                    copy.localPosition = new Vector3(i, 0f, 0f);
                    break;
                case FillType.Circle:
                    float angle = 2f * Mathf.PI * i / Count;
                    copy.localPosition = new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle));
                    break;
            }
        }
    }
}
