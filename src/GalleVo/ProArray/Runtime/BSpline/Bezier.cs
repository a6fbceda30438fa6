/*
 * Holds one cubic Bézier segment as four points with a cached length, and evaluates it through
 * MathUtils. CalculateLengthAndCache must run before GetLength returns anything but zero. The
 * list-returning overloads read p1 and p3 differently from GetPosition(float).
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GalleVo.ProArray.Runtime.BSpline
{
    [Serializable]
    public partial class Bezier : ISpline
    {
        public Vector3 p0, p1, p2, p3;
        public float length;
        float tolerance;
        /// <summary>
        /// Step size for CalculateLength; the parameterless constructor leaves it at zero.
        /// </summary>
        float minStepSize;

        public Bezier() { }

        public Bezier(Vector3 _p0, Vector3 _p1, Vector3 _p2, Vector3 _p3, float _tolerance, float _minStepSize)
        {
            p0 = _p0;
            p1 = _p1;
            p2 = _p2;
            p3 = _p3;
            tolerance = _tolerance;
            minStepSize = _minStepSize;
        }

        /// <summary>
        /// Sums chord lengths between samples, the last one ending at t = 1; minStepSize * accuracy
        /// must be positive or the loop never ends. Step 0.01 gives about 100 chords.
        /// </summary>
        public float CalculateLength(float accuracy = 1.0f)
        {
            Vector3 a = GetPosition(0.0f), b, prev = a;
            float step = minStepSize * accuracy, length = 0;
            for (float t = step; t < 1.0f; t += step)
            {
                b = GetPosition(t);
                length += Vector3.Distance(prev, b);
                prev = b;
            }
            length += Vector3.Distance(prev, GetPosition(1.0f));
            return length;
        }

        public Vector3 GetPosition(float t)
        {
            return GetPosition(p0, p1, p2, p3, t);
        }

        public float GetLength()
        {
            return length;
        }

        public void CalculateLengthAndCache()
        {
            length = CalculateLength();
        }

        public static Vector3 GetPosition(Vector3 a, Vector3 b, Vector3 c, Vector3 d, float t)
        {
            return MathUtils.GetPointOnBezierCurve(a, b, c, d, t);
        }

        /// <summary>
        /// Samples iteration evenly spaced points, treating p1 and p3 as offsets added to p0 and
        /// p2, so the curve ends at p2 rather than p3.
        /// </summary>
        public List<Vector3> GetPosition(int iteration = 5)
        {
            return MathUtils.GetPointsOnBezierCurve(p0, p0 + p1, p2 + p3, p2, iteration);
        }

        /// <summary>
        /// Adds helper points per sample: for iteration 5 the result has 13 entries, two at each
        /// end and three at each interior sample.
        /// </summary>
        public List<Vector3> GetControlPoints(int iteration = 5)
        {
            return MathUtils.GetPointsOnBezierCurve(p0, p0 + p1, p2 + p3, p2, iteration, true);
        }
    }
}
