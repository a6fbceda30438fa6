/*
 * Modes that BSplineHelper.EnforceMode applies to the handles around each spline anchor.
 */
using UnityEngine;
namespace GalleVo.ProArray.Runtime.BSpline
{
    public enum BControlPointMode
    {
        Free,
        Aligned,
        Mirrored
    }
}
