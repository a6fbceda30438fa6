/*
 * Evaluates cubic Bézier curves and turns control-point or anchor lists into flat arrays of
 * sampled positions. The list helpers all end in GetPointOnBezierCurve, either directly or through
 * GetPointsOnBezierCurve. The constant distance sets the handle length used for the anchor path's
 * first sample.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GalleVo.ProArray.Runtime
{
    public class MathUtils
    {
        public static Vector3[] CalcPositionsFromControlPoints(List<Vector3> controlPoints, int totalIterationPerCurve = 10)
        {
            // Every four entries form one curve and leftovers are dropped: 10 points give 2
            // curves, each contributing totalIterationPerCurve samples, with any shared endpoint
            // repeated.
            var curveCount = controlPoints.Count / 4;

            List<Vector3> result = new List<Vector3>();

            for (int i = 0; i < curveCount; i++)
            {
                result.AddRange(GetPointsOnBezierCurve(controlPoints[i * 4], controlPoints[i * 4 + 1], controlPoints[i * 4 + 2], controlPoints[i * 4 + 3], totalIterationPerCurve));
            }

            return result.ToArray();
        }

        public static Vector3[] CalcPositionsFromAnchors(List<Vector3> anchors, int totalIterationPerCurve = 10)
        {
            // Fewer than two anchors return null instead of an empty array.
            if (anchors.Count <= 1)
                return null;

            Vector3 currentPoint = anchors[0];
            Vector3 point1 = anchors[0];
            Vector3 point2 = anchors[1];
            Vector3 lastPoint = anchors[1];

            var anglePt1 = Quaternion.Euler(Vector3.forward);
            var anglePt2 = Quaternion.Euler(Vector3.zero);

            List<Vector3> points = new List<Vector3>();

            // At t = 0 the cubic yields its first point, so this adds anchors[0] and the offset
            // handles have no effect.
            points.Add(GetPointOnBezierCurve(anchors[0], anchors[0] + anglePt1 * Vector3.forward * distance, anchors[1] + anglePt2 * Vector3.forward * distance, anchors[1], 0f));

            // Each pass samples t from 1/n to 1 and then shifts the window; with anchors A, B, C
            // and n = 10 the curves are (A,A,B,B) then (B,B,B,C), giving 21 points.
            for (int i = 1; i < anchors.Count; i++)
            {
                for (int j = 1; j <= totalIterationPerCurve; j++)
                {
                    float t = j / (float)totalIterationPerCurve;

                    points.Add(GetPointOnBezierCurve(currentPoint, point1, point2, lastPoint, t));
                }

                currentPoint = anchors[i];

                point1 = point2;
                point2 = lastPoint;

                if (i + 1 < anchors.Count)
                    lastPoint = anchors[i + 1];
                else
                {
                    lastPoint = anchors[i];
                }
            }
            return points.ToArray();
        }

        public static List<Vector3> GetPointsOnBezierCurve(Vector3 point0, Vector3 point1, Vector3 point2, Vector3 point3, int amount, bool controlPoints = false)
        {
            List<Vector3> positions = new List<Vector3>();
            if (amount < 2)
                amount = 2;

            for (int i = 0; i < amount; i++)
            {
                // With amount 5, t runs 0, 0.25, 0.5, 0.75, 1; amount is raised to at least 2 so
                // the divisor is never zero.
                float t = i / (amount - 1f);
                positions.Add(GetPointOnBezierCurve(point0, point1, point2, point3, t));
                if (controlPoints)
                {
                    if (i == 0 || i == amount - 1)
                        positions.Add(GetPointOnBezierCurve(point0, point1, point2, point3, t));
                    else
                    {
                        // Interior samples add a point moving from point0 toward point1 and one
                        // moving from point2 toward point3.
                        positions.Add(GetPointOnBezierCurve(point0, point1, point1, point1, t));
                        positions.Add(GetPointOnBezierCurve(point2, point2, point2, point3, t));
                    }
                }
            }

            return positions;
        }

        public static Vector3 GetPointOnBezierCurve(Vector3 point0, Vector3 point1, Vector3 point2, Vector3 point3, float t, bool controlPoints = false)
        {
            var u = 1 - t;
            var u2 = u * u;
            var u3 = u2 * u;
            var t2 = t * t;
            var t3 = t2 * t;

            var p = new Vector3();

            // The Bernstein weights u³, 3u²t, 3ut² and t³ sum to 1; at t = 0.5 they are 1/8, 3/8,
            // 3/8 and 1/8.
            p.x = (u3 * point0.x) + (3f * u2 * t * point1.x) + (3f * u * t2 * point2.x) + (t3 * point3.x);
            p.y = (u3 * point0.y) + (3f * u2 * t * point1.y) + (3f * u * t2 * point2.y) + (t3 * point3.y);
            p.z = (u3 * point0.z) + (3f * u2 * t * point1.z) + (3f * u * t2 * point2.z) + (t3 * point3.z);

            return p;
        }

        public const float distance = 3;
    }
}
