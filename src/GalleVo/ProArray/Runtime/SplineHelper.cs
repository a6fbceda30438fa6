/*
 * Samples a chain of Bézier segments into one point array, and defines a serializable spline node
 * holding a position and two tangents.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GalleVo.ProArray.Runtime.BSpline;

namespace GalleVo.ProArray.Runtime
{
    public class SplineHelper
    {
        /// <summary>
        /// Samples each curve in turn, totalStep / count samples per curve.
        /// </summary>
        public static Vector3[] CalcStepMovePath(List<Bezier> controlPoints, double totalStep, int step = 2)
        {

            List<Vector3> allPoints = new List<Vector3>();
            // Integer division spreads the budget evenly: totalStep 100 over 3 curves gives 33
            // samples each, 99 points in all; counts below 2 become 2.
            int amount = (int)(totalStep / controlPoints.Count);

            for (int i = 0; i < controlPoints.Count; i++)
            {
                // p0 to p3 are passed directly here, unlike in Bezier.GetPosition(int).
                allPoints.AddRange(MathUtils.GetPointsOnBezierCurve(controlPoints[i].p0, controlPoints[i].p1, controlPoints[i].p2, controlPoints[i].p3, amount));
            }
            return allPoints.ToArray();
        }

        [Serializable]
        public class SplineNode
        {
            public Vector3 position;
            public Vector3 previousTangent;
            public Vector3 nextTangent;
            public bool enableTangentUpdate;

            public SplineNode(Vector3 p, Vector3 v)
            {
                position = p;
                previousTangent = v;
                // Both tangents start equal to v, and tangent updates start enabled.
                nextTangent = v;
                enableTangentUpdate = true;
            }

            public static SplineNode Copy(SplineNode from)
            {
                // Copy yields an independent node with the same position, tangents and flag.
                SplineNode to = new SplineNode(from.position, from.previousTangent);
                to.nextTangent = new Vector3(from.nextTangent.x, from.nextTangent.y, from.nextTangent.z);
                to.enableTangentUpdate = from.enableTangentUpdate;
                return to;
            }
        }
    }
}
