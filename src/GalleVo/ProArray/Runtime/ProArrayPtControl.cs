/*
 * Links one spline control point, chosen by Index, to the PtPos field so animation can drive it.
 * UpdatePostion copies the point into PtPos, and once Unity has applied animated properties, PtPos
 * is written back through BSplineHelper.SetControlPoint and the handler is refreshed.
 */
using UnityEngine;
using GalleVo.ProArray.Runtime.BSpline;
using JetBrains.Annotations;

namespace GalleVo.ProArray.Runtime
{
    [ExecuteInEditMode]
    public class ProArrayPtControl : MonoBehaviour
    {

        public int Index;
        public Vector3 PtPos;
        private ProArrayHandler _handlerRef;

        void Start()
        {
            _handlerRef = GetComponent<ProArrayHandler>();
        }

        public void UpdatePostion()
        {
            ProArrayHandler handler = GetComponent<ProArrayHandler>();
            PtPos = handler.BSplinePoints[Index];
        }

        [UsedImplicitly]
        void OnDidApplyAnimationProperties()
        {
            // Acts only when the handler cached in Start exists, the fill type is Curve and Index
            // lies within the points array.
            if (enabled && _handlerRef)
            {
                if (_handlerRef.FillType == FillType.Curve)
                {
                    if (_handlerRef.BSplinePoints.Length > Index)
                    {
                        BSplineHelper.SetControlPoint(ref _handlerRef, Index, PtPos);
                        _handlerRef.UpdateArrayObjectProperty();
                    }
                }
            }
        }
    }
}
