/*
 * Enums for object dimension, size source, fill shape and output order; FillType.Curve is the fill
 * whose spline ProArrayPtControl edits.
 */
using UnityEngine;
using GalleVo.ProArray.Runtime.BSpline;

namespace GalleVo.ProArray.Runtime
{
    public enum ObjectType
    {
        _3D,
        _2D
    }

    public enum SizeSource
    {
        Renderer,
        Collider,
        Fixed
    }

    public enum FillType
    {
        Box,
        Circle,
        Curve
    }

    public enum OutputType
    {
        Incremental,
        Random
    }
}
