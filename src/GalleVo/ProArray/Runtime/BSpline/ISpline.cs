/*
 * Declares what a spline offers: its length (computed, cached or read), a position at parameter t,
 * and sampled positions and control points.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GalleVo.ProArray.Runtime.BSpline
{
    public interface ISpline
    {
        float CalculateLength(float accuracy = 1.0f);
        Vector3 GetPosition(float t);
        float GetLength();
        void CalculateLengthAndCache();
        List<Vector3> GetPosition(int iteration = 5);
        List<Vector3> GetControlPoints(int iteration = 5);
    }
}
