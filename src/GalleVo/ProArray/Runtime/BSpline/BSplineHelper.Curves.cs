/*
 * Edits and samples a cubic Bezier spline kept on a ProArrayHandler in two parallel arrays.
 * BSplinePoints has an anchor at each multiple of 3, with two handles between neighbouring
 * anchors. BSplineModes has one mode per anchor, found for a point index as (index + 1) / 3. The
 * point and mode setters and the curve-adding methods call EnforceMode to reshape the handle
 * across from an edit, and with handler.ClosedShape set they keep the last point and mode equal to
 * the first. GetPoint and GetVelocity map a spline-wide t to one segment, evaluate it with Bezier
 * and return world-space results.
 */
using UnityEngine;
using System;
using System.Linq;

namespace GalleVo.ProArray.Runtime.BSpline
{
    public partial class BSplineHelper
    {
        public static int ControlPointCount(ProArrayHandler handler)
        {
            return handler.BSplinePoints.Length;
        }

        public static Vector3 GetControlPoint(ProArrayHandler handler, int index)
        {
            return handler.BSplinePoints[index];
        }

        /// <summary>
        /// Does nothing for false. For true it copies the first mode onto the last, then re-sets
        /// point 0 to its own position. Nothing moves, but SetControlPoint copies point 0 onto the
        /// last point and enforces modes only when handler.ClosedShape is already true, so that
        /// flag needs setting first.
        /// </summary>
        public static void SetLoop(ref ProArrayHandler handler, bool loop)
        {
            if (loop)
            {
                var modes = handler.BSplineModes;
                modes[modes.Length - 1] = modes[0];
                SetControlPoint(ref handler, 0, handler.BSplinePoints[0]);
            }
        }

        /// <summary>
        /// An anchor (index a multiple of 3) drags its neighbouring handles by the same offset, so
        /// moving anchor 3 by (1,0,0) also shifts points 2 and 4 by (1,0,0). A handle moves alone,
        /// and EnforceMode then reshapes the handle on the other side of its anchor.
        /// </summary>
        public static void SetControlPoint(ref ProArrayHandler handler, int index, Vector3 point)
        {
            var points = handler.BSplinePoints;

            if (index % 3 == 0)
            {
                Vector3 delta = point - points[index];
                // On a closed shape the first and last points are one anchor, so moving either end
                // also shifts handles 1 and Length-2 and writes the position to both ends.
                if (handler.ClosedShape)
                {
                    if (index == 0)
                    {
                        points[1] += delta;
                        points[points.Length - 2] += delta;
                        points[points.Length - 1] = point;
                    }
                    else if (index == points.Length - 1)
                    {
                        points[0] = point;
                        points[1] += delta;
                        points[index - 1] += delta;
                    }
                    else
                    {
                        points[index - 1] += delta;
                        points[index + 1] += delta;
                    }
                }
                else
                {
                    // Open ends have only one handle, hence the bounds checks.
                    if (index > 0)
                    {
                        points[index - 1] += delta;
                    }
                    if (index + 1 < points.Length)
                    {
                        points[index + 1] += delta;
                    }
                }

            }
            points[index] = point;
            EnforceMode(ref handler, index);
        }

        /// <summary>
        /// Handles share the mode of the anchor beside them: indices 2, 3 and 4 all give mode 1.
        /// </summary>
        public static BControlPointMode GetControlPointMode(ProArrayHandler handler, int index)
        {
            return handler.BSplineModes[(index + 1) / 3];
        }

        public static void SetControlPointMode(ref ProArrayHandler handler, int index, BControlPointMode mode)
        {
            int modeIndex = (index + 1) / 3;
            var modes = handler.BSplineModes;
            modes[modeIndex] = mode;

            // Both ends of a closed shape are one anchor, so their modes are kept equal.
            if (handler.ClosedShape)
            {
                if (modeIndex == 0)
                {
                    modes[modes.Length - 1] = mode;
                }
                else if (modeIndex == modes.Length - 1)
                {
                    modes[0] = mode;
                }
            }
            EnforceMode(ref handler, index);
        }

        /// <summary>
        /// Reshapes one handle of the anchor that owns index so the pair obeys that anchor's mode.
        /// Free anchors are left as they are, and so are the end anchors of an open spline, which
        /// have only one handle.
        /// </summary>
        private static void EnforceMode(ref ProArrayHandler handler, int index)
        {
            var modes = handler.BSplineModes;
            var points = handler.BSplinePoints;
            bool closed = handler.ClosedShape;

            int modeIndex = (index + 1) / 3;
            BControlPointMode mode = modes[modeIndex];

            if (mode == BControlPointMode.Free || !closed && (modeIndex == 0 || modeIndex == modes.Length - 1))
            {
                return;
            }

            int middleIndex = modeIndex * 3;
            int fixedIndex, enforcedIndex;
            // Editing the anchor or its earlier handle keeps that handle and adjusts the later
            // one, and editing the later handle does the reverse. Indices past either end wrap to
            // Length-2 or 1, which only a closed shape reaches, since open ends returned above.
            if (index <= middleIndex)
            {
                fixedIndex = middleIndex - 1;
                if (fixedIndex < 0)
                {
                    fixedIndex = points.Length - 2;
                }

                enforcedIndex = middleIndex + 1;
                if (enforcedIndex >= points.Length)
                {
                    enforcedIndex = 1;
                }
            }
            else
            {
                fixedIndex = middleIndex + 1;
                if (fixedIndex >= points.Length)
                {
                    fixedIndex = 1;
                }

                enforcedIndex = middleIndex - 1;
                if (enforcedIndex < 0)
                {
                    enforcedIndex = points.Length - 2;
                }
            }

            Vector3 middle = points[middleIndex];
            // Mirrored places the enforced handle opposite the fixed one at the same distance;
            // Aligned keeps that direction but the enforced handle's own distance. Anchor (0,0,0),
            // fixed (-1,0,0) and enforced (0,3,0) give (1,0,0) when Mirrored and (3,0,0) when
            // Aligned. A fixed handle lying on the anchor gives a zero tangent, which puts the
            // enforced handle on the anchor.
            Vector3 enforcedTangent = middle - points[fixedIndex];

            if (mode == BControlPointMode.Aligned)
            {
                enforcedTangent = enforcedTangent.normalized * Vector3.Distance(middle, points[enforcedIndex]);
            }
            points[enforcedIndex] = middle + enforcedTangent;
        }

        /// <summary>
        /// Each segment adds three points to the first one, so 7 points give 2 curves.
        /// </summary>
        public static int GetCurveCount(ProArrayHandler handler)
        {
            return (handler.BSplinePoints.Length - 1) / 3;
        }

        /// <summary>
        /// t covers the whole spline: scaled by the curve count, its integer part picks the segment
        /// and the fraction is the local parameter. With 2 curves, t = 0.75 gives 1.5, so segment
        /// points 3 to 6 at local 0.5. A t of 1 or more takes the last segment's end, since scaling
        /// would index past the array, and negative values clamp to 0. At least 4 points are
        /// needed.
        /// </summary>
        public static Vector3 GetPoint(ProArrayHandler handler, float t)
        {
            var points = handler.BSplinePoints;
            int i;
            if (t >= 1f)
            {
                t = 1f;
                i = points.Length - 4;
            }
            else
            {
                t = Mathf.Clamp01(t) * GetCurveCount(handler);
                i = (int)t;
                t -= i;
                i *= 3;
            }
            return handler.GetTargetTransform().TransformPoint(Bezier.GetPoint(points[i], points[i + 1], points[i + 2], points[i + 3], t));
        }

        /// <summary>
        /// Picks the segment as GetPoint does. Transforming the derivative as a point and
        /// subtracting the transform's position cancels translation, leaving it rotated and scaled
        /// like a direction.
        /// </summary>
        public static Vector3 GetVelocity(ProArrayHandler handler, float t)
        {
            var points = handler.BSplinePoints;
            int i;
            if (t >= 1f)
            {
                t = 1f;
                i = points.Length - 4;
            }
            else
            {
                t = Mathf.Clamp01(t) * GetCurveCount(handler);
                i = (int)t;
                t -= i;
                i *= 3;
            }
            return handler.GetTargetTransform().TransformPoint(Bezier.GetFirstDerivative(points[i], points[i + 1], points[i + 2], points[i + 3], t)) - handler.GetTargetTransform().position;
        }

        public static Vector3 GetDirection(ProArrayHandler handler, float t)
        {
            return GetVelocity(handler, t).normalized;
        }

        /// <summary>
        /// Appends a segment whose two handles and anchor all start at position. The new mode
        /// copies the previous one, and EnforceMode on the former last anchor (Length-4) reshapes
        /// the first new handle from the handle before that anchor. A closed shape then snaps the
        /// new end onto point 0, gives it point 0's mode and re-enforces point 0. If there were no
        /// modes before, nothing is enforced.
        /// </summary>
        public static void AddCurve(ref ProArrayHandler handler, Vector3 position)
        {
            Array.Resize(ref handler.BSplinePoints, handler.BSplinePoints.Length + 3);
            handler.BSplinePoints[handler.BSplinePoints.Length - 1] = position;
            handler.BSplinePoints[handler.BSplinePoints.Length - 2] = position;
            handler.BSplinePoints[handler.BSplinePoints.Length - 3] = position;

            Array.Resize(ref handler.BSplineModes, handler.BSplineModes.Length + 1);
            if (handler.BSplineModes.Length > 1)
            {
                handler.BSplineModes[handler.BSplineModes.Length - 1] = handler.BSplineModes[handler.BSplineModes.Length - 2];
                EnforceMode(ref handler, handler.BSplinePoints.Length - 4);

                if (handler.ClosedShape)
                {
                    handler.BSplinePoints[handler.BSplinePoints.Length - 1] = handler.BSplinePoints[0];
                    handler.BSplineModes[handler.BSplineModes.Length - 1] = handler.BSplineModes[0];
                    EnforceMode(ref handler, 0);
                }
            }
        }

        /// <summary>
        /// Same steps as AddCurve(handler, position), so this segment also goes on the end.
        /// </summary>
        public static void AddCurveFirst(ref ProArrayHandler handler, Vector3 position)
        {
            Array.Resize(ref handler.BSplinePoints, handler.BSplinePoints.Length + 3);
            handler.BSplinePoints[handler.BSplinePoints.Length - 1] = position;
            handler.BSplinePoints[handler.BSplinePoints.Length - 2] = position;
            handler.BSplinePoints[handler.BSplinePoints.Length - 3] = position;

            Array.Resize(ref handler.BSplineModes, handler.BSplineModes.Length + 1);
            if (handler.BSplineModes.Length > 1)
            {
                handler.BSplineModes[handler.BSplineModes.Length - 1] = handler.BSplineModes[handler.BSplineModes.Length - 2];
                EnforceMode(ref handler, handler.BSplinePoints.Length - 4);

                if (handler.ClosedShape)
                {
                    handler.BSplinePoints[handler.BSplinePoints.Length - 1] = handler.BSplinePoints[0];
                    handler.BSplineModes[handler.BSplineModes.Length - 1] = handler.BSplineModes[0];
                    EnforceMode(ref handler, 0);
                }
            }
        }

        /// <summary>
        /// Same steps as AddCurve(handler, position).
        /// </summary>
        public static void AddCurveLast(ref ProArrayHandler handler, Vector3 position)
        {
            Array.Resize(ref handler.BSplinePoints, handler.BSplinePoints.Length + 3);
            handler.BSplinePoints[handler.BSplinePoints.Length - 1] = position;
            handler.BSplinePoints[handler.BSplinePoints.Length - 2] = position;
            handler.BSplinePoints[handler.BSplinePoints.Length - 3] = position;

            Array.Resize(ref handler.BSplineModes, handler.BSplineModes.Length + 1);
            if (handler.BSplineModes.Length > 1)
            {
                handler.BSplineModes[handler.BSplineModes.Length - 1] = handler.BSplineModes[handler.BSplineModes.Length - 2];
                EnforceMode(ref handler, handler.BSplinePoints.Length - 4);

                if (handler.ClosedShape)
                {
                    handler.BSplinePoints[handler.BSplinePoints.Length - 1] = handler.BSplinePoints[0];
                    handler.BSplineModes[handler.BSplineModes.Length - 1] = handler.BSplineModes[0];
                    EnforceMode(ref handler, 0);
                }
            }
        }

        /// <summary>
        /// Appends a straight segment in which each new point lies 2 units past the previous one,
        /// along the direction found below or along +x when there are fewer than 3 points. A last
        /// handle at (0,0,0) and anchor at (1,0,0) give new points at x = 3, 5 and 7. Modes and
        /// closing follow AddCurve(handler, position), without its check for an earlier mode.
        /// </summary>
        public static void AddCurve(ref ProArrayHandler handler)
        {
            bool pointsFound = handler.BSplinePoints.Length >= 3;
            Vector3 direction = Vector3.zero;
            if (pointsFound)
            {
                // Unit direction from the last handle to the last anchor, so the new segment
                // carries straight on. Where the two coincide there is no direction, and the new
                // points coincide with the last anchor.
                direction = handler.BSplinePoints[handler.BSplinePoints.Length - 1] - handler.BSplinePoints[handler.BSplinePoints.Length - 2];
                direction = direction.normalized;
            }

            Vector3 point = handler.BSplinePoints[handler.BSplinePoints.Length - 1];
            Array.Resize(ref handler.BSplinePoints, handler.BSplinePoints.Length + 3);
            if (pointsFound)
            {
                point += direction * 2f;
            }
            else
            {
                point.x += 2f;
            }
            handler.BSplinePoints[handler.BSplinePoints.Length - 3] = point;
            if (pointsFound)
            {
                point += direction * 2f;
            }
            else
            {
                point.x += 2f;
            }
            handler.BSplinePoints[handler.BSplinePoints.Length - 2] = point;
            if (pointsFound)
            {
                point += direction * 2f;
            }
            else
            {
                point.x += 2f;
            }
            handler.BSplinePoints[handler.BSplinePoints.Length - 1] = point;

            Array.Resize(ref handler.BSplineModes, handler.BSplineModes.Length + 1);
            handler.BSplineModes[handler.BSplineModes.Length - 1] = handler.BSplineModes[handler.BSplineModes.Length - 2];
            EnforceMode(ref handler, handler.BSplinePoints.Length - 4);

            if (handler.ClosedShape)
            {
                handler.BSplinePoints[handler.BSplinePoints.Length - 1] = handler.BSplinePoints[0];
                handler.BSplineModes[handler.BSplineModes.Length - 1] = handler.BSplineModes[0];
                EnforceMode(ref handler, 0);
            }
        }

        /// <summary>
        /// Removes one anchor, two neighbouring points and the anchor's mode. An index of -1
        /// returns at once; any other index snaps to its owning anchor, so 4 becomes 3.
        /// </summary>
        public static void RemoveCurve(ref ProArrayHandler handler, int index)
        {
            if (index == -1)
                return;

            int modeIndex = (index + 1) / 3;
            index = modeIndex * 3;
            if (index % 3 == 0)
            {
                var points = handler.BSplinePoints.ToList();
                var modes = handler.BSplineModes.ToList();
                // Dropping points 0 to 2 makes the old anchor 3 the new start.
                if (index == 0)
                {
                    points.RemoveAt(0);
                    points.RemoveAt(0);
                    points.RemoveAt(0);
                    modes.RemoveAt(0);
                }
                else if (index == handler.BSplinePoints.Length - 1)
                {
                    points.RemoveAt(points.Count - 1);
                    points.RemoveAt(points.Count - 1);
                    points.RemoveAt(points.Count - 1);
                    modes.RemoveAt(modes.Count - 1);
                }
                else
                {
                    // Removes the handle before, the anchor and the handle after, since each
                    // removal shifts the next one into index-1, and the anchor's own mode.
                    points.RemoveAt(index - 1);
                    points.RemoveAt(index - 1);
                    points.RemoveAt(index - 1);
                    modes.RemoveAt(modeIndex);
                }
                // Both arrays are replaced by new ones rather than edited in place.
                handler.BSplinePoints = points.ToArray();
                handler.BSplineModes = modes.ToArray();
            }
        }
    }
}
