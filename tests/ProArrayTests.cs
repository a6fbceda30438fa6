/*
 * Exercises the ProArray runtime end to end: spline editing through BSplineHelper, curve sampling,
 * copies laid along a curve, masking copies with a mesh, an animated control point and node
 * snapshots. Small static builders make handlers, straight splines and a box-shaped cutter, and
 * each test builds its own scene objects, acts on them and checks positions with Near.
 * Player.Reset runs before and after every test, so a test that sets Player.InEditor or steps
 * Player.Frame leaves no such state for the next one. Positions are compared by distance, not
 * equality, because sampled curve points carry float error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalleVo.ProArray.Runtime;
using GalleVo.ProArray.Runtime.BSpline;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// xUnit makes a new instance per test and calls Dispose after it, so the constructor and
    /// Dispose bracket every single test.
    /// </summary>
    public class ProArrayTests : IDisposable
    {
        public ProArrayTests()
        {
            Player.Reset();
        }

        public void Dispose()
        {
            Player.Reset();
        }

        /// <summary>
        /// Passes only when the distance is strictly below the tolerance (default 1e-4); the
        /// message shows both vectors so a failure reads directly.
        /// </summary>
        static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-4f)
        {
            Assert.True(Vector3.Distance(expected, actual) < tolerance, $"expected {expected}, got {actual}");
        }

        /// <summary>
        /// Shorthand for a point on the x axis; most splines here are straight along x.
        /// </summary>
        static Vector3 X(float x)
        {
            return new Vector3(x, 0f, 0f);
        }

        /// <summary>
        /// With no points, the component keeps whatever it starts with;
        /// AddCurveFormsAddOneCurveOfThreePointsAndOneMode expects that to be 4 points and 2 modes.
        /// </summary>
        static ProArrayHandler Handler(params Vector3[] points)
        {
            var handler = new GameObject("Array").AddComponent<ProArrayHandler>();
            if (points.Length > 0)
            {
                handler.BSplinePoints = points;
                // One mode per anchor, and anchors sit at every third index: 7 points give
                // (7-1)/3+1 = 3 modes. Entries take the enum's default value.
                handler.BSplineModes = new BControlPointMode[(points.Length - 1) / 3 + 1];
            }
            return handler;
        }

        static Vector3[] Line(int count)
        {
            // Evenly spaced points, so every cubic segment built from them is a straight line
            // traversed at constant speed.
            return Enumerable.Range(0, count).Select(i => X(i)).ToArray();
        }

        // Copies a straight spline 0..Count-1 along x, one unit apart.
        static ProArrayHandler Row(int count, params GameObject[] objects)
        {
            // Handles at a third and two thirds make the single curve linear in t: for count 5 the
            // points are 0, 4/3, 8/3 and 4, and t = i/4 lands on x = i.
            ProArrayHandler handler = Handler(X(0f), X(count - 1f) / 3f, X(count - 1f) * 2f / 3f, X(count - 1f));
            handler.Objects = objects.Select(o => new ListEntity(o)).ToList();
            // Count is set after Objects, once the list it cycles through is in place.
            handler.Count = count;
            return handler;
        }

        static List<ProArrayEntity> Copies(ProArrayHandler handler)
        {
            // The true argument includes inactive children, so copies a mask has deactivated are
            // still returned, in hierarchy order.
            return handler.GetTargetTransform().GetComponentsInChildren<ProArrayEntity>(true).ToList();
        }

        // A closed unit box (-0.5..0.5) with Unity's winding: each face's normal points out.
        static Mesh Box()
        {
            var vertices = new List<Vector3>();
            var triangles = new List<int>();
            // For each axis and sign, n is the face centre and u, v are half-extents along the
            // other two axes.
            for (int axis = 0; axis < 3; axis++)
            {
                for (int sign = -1; sign <= 1; sign += 2)
                {
                    Vector3 n = Vector3.zero, u = Vector3.zero, v = Vector3.zero;
                    n[axis] = sign * 0.5f;
                    u[(axis + 1) % 3] = 0.5f;
                    v[(axis + 2) % 3] = 0.5f;
                    int b = vertices.Count;
                    vertices.AddRange(new[] { n - u - v, n + u - v, n + u + v, n - u + v });
                    // Picks the triangle order whose cross product points along n. For axis 0,
                    // sign +1: v1-v0 = (0,1,0), v2-v0 = (0,1,1), cross = (1,0,0), dot with n is
                    // positive, so the first order is kept; for sign -1 the dot is negative and
                    // the order is reversed.
                    bool outward = Vector3.Dot(Vector3.Cross(vertices[b + 1] - vertices[b], vertices[b + 2] - vertices[b]), n) > 0f;
                    triangles.AddRange(outward ? new[] { b, b + 1, b + 2, b, b + 2, b + 3 } : new[] { b, b + 2, b + 1, b, b + 3, b + 2 });
                }
            }
            // Only vertices and triangles are set; no normals or bounds are assigned here.
            return new Mesh { vertices = vertices.ToArray(), triangles = triangles.ToArray() };
        }

        static GameObject Cutter(Vector3 position, Vector3 scale)
        {
            var cutter = new GameObject("Cutter");
            cutter.AddComponent<MeshFilter>().sharedMesh = Box();
            cutter.transform.position = position;
            // The box is one unit wide, so the scale is the cutter's full extent: scale 2.5 at x 3
            // spans 1.75..4.25.
            cutter.transform.localScale = scale;
            return cutter;
        }

        // Spline editing ---------------------------------------------------------------------

        [Fact]
        public void MovingAnAnchorDragsItsHandles()
        {
            // Seven points form two curves, with anchor 3 shared by handles 2 and 4.
            ProArrayHandler handler = Handler(Line(7));
            BSplineHelper.SetControlPoint(ref handler, 3, new Vector3(3f, 1f, 0f));
            // Moving anchor 3 by (0,1,0) shifts both its handles by the same offset, while handle
            // 1 belongs to anchor 0 and stays.
            Near(new Vector3(2f, 1f, 0f), handler.BSplinePoints[2]);
            Near(new Vector3(4f, 1f, 0f), handler.BSplinePoints[4]);
            Near(X(1f), handler.BSplinePoints[1]);
            BSplineHelper.SetControlPoint(ref handler, 4, new Vector3(4f, 5f, 0f));
            // Moving a handle leaves its anchor where it was.
            Near(new Vector3(3f, 1f, 0f), BSplineHelper.GetControlPoint(handler, 3));
            Assert.Equal(7, BSplineHelper.ControlPointCount(handler));
            Assert.Equal(2, BSplineHelper.GetCurveCount(handler));
        }

        [Fact]
        public void AlignedAndMirroredFixTheOppositeHandle()
        {
            // The EnforceMode comment's example: anchor 3 at the origin, handle 2 at (-1,0,0).
            ProArrayHandler handler = Handler(X(-3f), X(-2f), X(-1f), Vector3.zero, new Vector3(0f, 2f, 0f), X(2f), X(3f));
            // Aligned keeps handle 4's own length 2 but turns it opposite handle 2 (direction +x),
            // giving (2,0,0).
            BSplineHelper.SetControlPointMode(ref handler, 3, BControlPointMode.Aligned);
            Near(X(2f), handler.BSplinePoints[4]);
            handler.BSplinePoints[4] = new Vector3(0f, 2f, 0f);
            // The mode is set through a handle index; it applies to the joint at anchor 3, and
            // Mirrored copies handle 2's length 1 as well: (1,0,0).
            BSplineHelper.SetControlPointMode(ref handler, 2, BControlPointMode.Mirrored);
            Near(X(1f), handler.BSplinePoints[4]);
            // Both handles of a joint report the joint's mode.
            Assert.Equal(BControlPointMode.Mirrored, BSplineHelper.GetControlPointMode(handler, 4));
            // Editing the later handle fits the earlier one.
            BSplineHelper.SetControlPoint(ref handler, 4, new Vector3(0f, 0f, 3f));
            // Handle 4 at (0,0,3) puts handle 2 at the opposite offset around the anchor at the
            // origin.
            Near(new Vector3(0f, 0f, -3f), handler.BSplinePoints[2]);
            // The ends of an open curve have one handle: nothing to enforce.
            BSplineHelper.SetControlPointMode(ref handler, 0, BControlPointMode.Mirrored);
            Near(X(-2f), handler.BSplinePoints[1]);
        }

        [Fact]
        public void ClosedShapeKeepsFirstAndLastAnchorOneJoint()
        {
            // Seven points with the last anchor X(5) deliberately off the first anchor, so the
            // effect of SetLoop is visible.
            ProArrayHandler handler = Handler(Vector3.zero, X(1f), new Vector3(1f, 0f, 1f), new Vector3(0f, 0f, 2f), new Vector3(-1f, 0f, 1f), X(-2f), X(5f));
            handler.ClosedShape = true;
            BSplineHelper.SetLoop(ref handler, false);
            // Turning the loop off leaves the points untouched.
            Near(X(5f), handler.BSplinePoints[6]);
            handler.BSplineModes[0] = BControlPointMode.Mirrored;
            BSplineHelper.SetLoop(ref handler, true);
            // Turning it on snaps the last anchor onto the first and copies mode 0 into the last
            // mode slot.
            Near(Vector3.zero, handler.BSplinePoints[6]);
            Assert.Equal(BControlPointMode.Mirrored, handler.BSplineModes[2]);
            // The wrap: handle 1 mirrors handle 5 (Length-2) around point 0.
            Near(X(2f), handler.BSplinePoints[1]);
            BSplineHelper.SetControlPointMode(ref handler, 6, BControlPointMode.Aligned);
            // Setting the mode through the last anchor also writes mode 0: the two ends share one
            // joint.
            Assert.Equal(BControlPointMode.Aligned, handler.BSplineModes[0]);
            // Moving the shared anchor by (0,1,0) carries point 0 and the handles on both sides of
            // the wrap, 5 and 1.
            BSplineHelper.SetControlPoint(ref handler, 6, new Vector3(0f, 1f, 0f));
            Near(new Vector3(0f, 1f, 0f), handler.BSplinePoints[0]);
            Near(new Vector3(-2f, 1f, 0f), handler.BSplinePoints[5]);
            Near(new Vector3(2f, 1f, 0f), handler.BSplinePoints[1]);
            // Moving point 0 back also brings point 6 and handle 5 back: either index of the joint
            // drives both.
            BSplineHelper.SetControlPoint(ref handler, 0, Vector3.zero);
            Near(Vector3.zero, handler.BSplinePoints[6]);
            Near(X(-2f), handler.BSplinePoints[5]);
        }

        [Fact]
        public void AddCurveFormsAddOneCurveOfThreePointsAndOneMode()
        {
            ProArrayHandler handler = Handler();
            Assert.Equal(4, handler.BSplinePoints.Length);
            Assert.Equal(2, handler.BSplineModes.Length);
            handler.BSplineModes[1] = BControlPointMode.Aligned;
            BSplineHelper.AddCurve(ref handler);
            // Three points are appended after the old four and one mode is appended; the new mode
            // repeats the previous last one, Aligned.
            Assert.Equal(new[] { X(5f), X(7f), X(9f) }, handler.BSplinePoints.Skip(4));
            Assert.Equal(new[] { BControlPointMode.Free, BControlPointMode.Aligned, BControlPointMode.Aligned }, handler.BSplineModes);

            var p = new Vector3(1f, 2f, 3f);
            // Each form adds three points and one mode: 7 points become 16, 3 modes become 6, and
            // 16 points make (16-1)/3 = 5 curves.
            BSplineHelper.AddCurve(ref handler, p);
            BSplineHelper.AddCurveFirst(ref handler, p);
            BSplineHelper.AddCurveLast(ref handler, p);
            Assert.Equal(16, handler.BSplinePoints.Length);
            Assert.Equal(6, handler.BSplineModes.Length);
            Assert.Equal(5, BSplineHelper.GetCurveCount(handler));
            // After AddCurveLast the last three points sit on p, so the curve ends at p.
            Assert.All(handler.BSplinePoints.Skip(13), q => Near(p, q));
            Near(p, BSplineHelper.GetPoint(handler, 1f));

            // The last handle sits on the last anchor: no direction, so the new points stay there.
            BSplineHelper.AddCurve(ref handler);
            Assert.All(handler.BSplinePoints.Skip(16), q => Near(p, q));
        }

        [Fact]
        public void AddCurveFitsTheNewJointAndClosesTheShape()
        {
            ProArrayHandler handler = Handler(Line(4));
            handler.BSplineModes[1] = BControlPointMode.Mirrored;
            // Mirrored on mode 1 applies to anchor 3, which stops being an end once the new curve
            // follows it.
            BSplineHelper.AddCurve(ref handler);
            // Handle 4 mirrors handle 2 around the old end, now a middle joint.
            Near(X(4f), handler.BSplinePoints[4]);

            handler = Handler(Vector3.zero, X(1f), new Vector3(2f, 0f, 1f), new Vector3(2f, 0f, 2f));
            handler.ClosedShape = true;
            handler.BSplineModes[0] = BControlPointMode.Aligned;
            BSplineHelper.AddCurve(ref handler, new Vector3(0f, 0f, 4f));
            // With ClosedShape set, the new end anchor is snapped to point 0 rather than left at
            // (0,0,4), and the new mode copies mode 0.
            Near(Vector3.zero, handler.BSplinePoints[6]);
            Assert.Equal(BControlPointMode.Aligned, handler.BSplineModes[2]);
            // The joint is re-fitted: handle 1 lines up with handle 5 at its own length.
            Near(new Vector3(0f, 0f, -1f), handler.BSplinePoints[1]);
        }

        [Fact]
        public void RemoveCurveAtFirstLastAndMiddleAnchor()
        {
            var modes = new[] { BControlPointMode.Free, BControlPointMode.Aligned, BControlPointMode.Mirrored, BControlPointMode.Free };
            // Builds a fresh three-curve handler with its own copy of the modes, so the removals
            // below never share an array.
            ProArrayHandler Three()
            {
                ProArrayHandler h = Handler(Line(10));
                h.BSplineModes = modes.ToArray();
                return h;
            }

            ProArrayHandler handler = Three();
            // A negative index changes nothing.
            BSplineHelper.RemoveCurve(ref handler, -1);
            Assert.Equal(10, handler.BSplinePoints.Length);

            // Removing at the first anchor drops points 0, 1 and 2 with the first mode.
            BSplineHelper.RemoveCurve(ref handler, 0);
            Assert.Equal(Line(10).Skip(3), handler.BSplinePoints);
            Assert.Equal(modes.Skip(1), handler.BSplineModes);

            handler = Three();
            // Index 8 is a handle of the last anchor, 9; the last three points and the last mode
            // go.
            BSplineHelper.RemoveCurve(ref handler, 8);
            Assert.Equal(Line(7), handler.BSplinePoints);
            Assert.Equal(modes.Take(3), handler.BSplineModes);

            handler = Three();
            // Index 5 is a handle of anchor 6, so anchor 6 and both its handles (5, 6, 7) go along
            // with its Mirrored mode.
            BSplineHelper.RemoveCurve(ref handler, 5);
            Assert.Equal(new[] { 0f, 1f, 2f, 3f, 4f, 8f, 9f }.Select(X), handler.BSplinePoints);
            Assert.Equal(new[] { BControlPointMode.Free, BControlPointMode.Aligned, BControlPointMode.Free }, handler.BSplineModes);
        }

        // Curve sampling ---------------------------------------------------------------------

        [Fact]
        public void GetPointVelocityAndDirectionGoThroughTheTarget()
        {
            ProArrayHandler handler = Handler(Line(7));
            var target = new GameObject("Target").transform;
            target.position = X(10f);
            // Local x = 6t is scaled by 2 to 12t, then the 90° yaw turns +x into -z, then the
            // position adds (10,0,0): t = 0.5 gives (10,0,-6).
            target.rotation = Quaternion.Euler(0f, 90f, 0f);
            target.localScale = Vector3.one * 2f;
            handler.Target = target;
            Assert.Same(target, handler.GetTargetTransform());

            // Evenly spaced control points make the curve linear: local x = 6t.
            Near(new Vector3(10f, 0f, -6f), BSplineHelper.GetPoint(handler, 0.5f));
            Near(new Vector3(10f, 0f, -12f), BSplineHelper.GetPoint(handler, 1f));
            // t outside 0..1 is clamped to the ends, as t = 3 and t = -1 show.
            Near(new Vector3(10f, 0f, -12f), BSplineHelper.GetPoint(handler, 3f));
            Near(X(10f), BSplineHelper.GetPoint(handler, -1f));
            Near(new Vector3(0f, 0f, -6f), BSplineHelper.GetVelocity(handler, 0.25f));
            Near(new Vector3(0f, 0f, -6f), BSplineHelper.GetVelocity(handler, 1f));
            // Direction is the unit-length counterpart of the velocity.
            Near(new Vector3(0f, 0f, -1f), BSplineHelper.GetDirection(handler, 0.7f));
        }

        [Fact]
        public void BezierStaticAndInstanceMembers()
        {
            Vector3 a = Vector3.zero, b = new Vector3(0f, 8f, 0f), c = new Vector3(8f, 8f, 0f), d = X(8f);
            // (a + 3b + 3c + d)/8 = (32, 48, 0)/8 = (4,6,0).
            Near(new Vector3(4f, 6f, 0f), Bezier.GetPoint(a, b, c, d, 0.5f));
            // t above 1 is clamped to the end point.
            Near(d, Bezier.GetPoint(a, b, c, d, 2f));
            Near(Bezier.GetPoint(a, b, c, d, 0.3f), Bezier.GetPosition(a, b, c, d, 0.3f));
            Near(3f * (b - a), Bezier.GetFirstDerivative(a, b, c, d, 0f));
            // The three-point form is quadratic: (a + 2b + c)/4 = (8, 24, 0)/4 = (2,6,0).
            Near(new Vector3(2f, 6f, 0f), Bezier.GetPoint(a, b, c, 0.5f));
            Near(2f * (b - a), Bezier.GetFirstDerivative(a, b, c, 0f));

            ISpline spline = new Bezier(Vector3.zero, X(1f), X(2f), X(3f), 0.01f, 0.25f);
            Near(X(1.5f), spline.GetPosition(0.5f));
            // The length stays zero until CalculateLengthAndCache has run.
            Assert.Equal(0f, spline.GetLength());
            spline.CalculateLengthAndCache();
            // Chords up to t = 1: the whole straight curve.
            Assert.Equal(3f, spline.GetLength(), 4);
            // The list forms read p1 and p3 as offsets: from p0, to p2 through p2 + p3.
            List<Vector3> samples = spline.GetPosition(5);
            Assert.Equal(5, samples.Count);
            Near(Vector3.zero, samples[0]);
            Near(X(2f), samples[4]);
            Assert.Equal(7, spline.GetControlPoints(3).Count);
        }

        [Fact]
        public void MathUtilsSplineHelperAndSplineNode()
        {
            // The straight, evenly spaced cubic is at its midpoint, x 1.5, at t = 0.5.
            Near(X(1.5f), MathUtils.GetPointOnBezierCurve(Vector3.zero, X(1f), X(2f), X(3f), 0.5f));
            // An argument of 1 yields just the start and end points.
            Assert.Equal(new[] { X(0f), X(3f) }, MathUtils.GetPointsOnBezierCurve(Vector3.zero, X(1f), X(2f), X(3f), 1));
            Assert.Equal(20, MathUtils.CalcPositionsFromControlPoints(Line(10).ToList()).Length);
            // A single anchor gives null, not an empty array.
            Assert.Null(MathUtils.CalcPositionsFromAnchors(new List<Vector3> { X(1f) }));
            // One segment per pair of anchors, each ending on its anchor.
            Vector3[] fromAnchors = MathUtils.CalcPositionsFromAnchors(new List<Vector3> { X(0f), X(4f), X(8f), X(12f) }, 4);
            // Three segments of four steps each plus the starting point: 3 * 4 + 1 = 13.
            Assert.Equal(13, fromAnchors.Length);
            Near(X(0f), fromAnchors[0]);
            Near(X(8f), fromAnchors[8]);
            Near(X(12f), fromAnchors[12]);
            Near(X(4f), MathUtils.CalcPositionsFromAnchors(new List<Vector3> { X(0f), X(4f) }, 4).Last());

            var curves = new List<Bezier>
            {
                new Bezier(X(0f), X(1f), X(2f), X(3f), 0f, 0.1f),
                new Bezier(X(6f), X(7f), X(8f), X(9f), 0f, 0.1f)
            };
            // Five samples along each curve.
            Vector3[] path = SplineHelper.CalcStepMovePath(curves, 10);
            // Each curve's five samples include both its ends, so index 4 is the end of the first
            // curve, index 5 the start of the second, and nothing is sampled in the gap between
            // them.
            Assert.Equal(10, path.Length);
            Near(X(0f), path[0]);
            Near(X(3f), path[4]);
            Near(X(6f), path[5]);
            Near(X(9f), path[9]);

            // enableTangentUpdate is set false before nextTangent is assigned, and the copy is
            // expected to keep it.
            var node = new SplineHelper.SplineNode(X(1f), Vector3.up) { enableTangentUpdate = false };
            node.nextTangent = Vector3.forward;
            SplineHelper.SplineNode copy = SplineHelper.SplineNode.Copy(node);
            Assert.NotSame(node, copy);
            Assert.Equal((X(1f), Vector3.up, Vector3.forward, false), (copy.position, copy.previousTangent, copy.nextTangent, copy.enableTangentUpdate));
            copy.nextTangent = Vector3.back;
            // Changing the copy leaves the original untouched: Copy gives an independent node.
            Assert.Equal(Vector3.forward, node.nextTangent);
        }

        // Copies along the curve -------------------------------------------------------------

        [Fact]
        public void CopiesGoAlongTheCurveInARowOrOnACircle()
        {
            var a = new GameObject("A");
            var b = new GameObject("B");
            ProArrayHandler handler = Row(5, a, b);
            // Moving the end anchor to (4,0,4) bends the curve, so copies follow the curve rather
            // than the x axis.
            handler.BSplinePoints[3] = new Vector3(4f, 0f, 4f);
            var target = new GameObject("Target").transform;
            target.position = new Vector3(0f, 1f, 0f);
            handler.Target = target;
            handler.UpdateArrayObjectProperty();
            // A second update must not add more copies; the child count below stays at the array
            // Count.
            handler.UpdateArrayObjectProperty();

            List<ProArrayEntity> copies = Copies(handler);
            Assert.Equal(5, target.childCount);
            // Copies cycle through Objects in order: A, B, A, B, A.
            Assert.Equal(new[] { "A(Clone)", "B(Clone)", "A(Clone)", "B(Clone)", "A(Clone)" }, copies.Select(c => c.name));
            for (int i = 0; i < 5; i++)
            {
                Assert.Same(target, copies[i].transform.parent);
                // With Count 5 the copies sit at t = i/4, including both ends.
                Near(BSplineHelper.GetPoint(handler, i / 4f), copies[i].transform.position);
            }
            // The end point (4,0,4) plus the target's (0,1,0).
            Near(new Vector3(4f, 1f, 4f), copies[4].transform.position);

            handler.FillType = FillType.Box;
            handler.UpdateArrayObjectProperty();
            // Box places the copies one unit apart along local x, ignoring the bent curve.
            Assert.Equal(Enumerable.Range(0, 5).Select(i => X(i)), Copies(handler).Select(c => c.transform.localPosition));

            handler.FillType = FillType.Circle;
            handler.Count = 4;
            handler.UpdateArrayObjectProperty();
            // Circle places Count copies on a unit ring in local x-z, counter-clockwise seen from
            // above: +x, +z, -x, -z.
            Vector3[] ring = { X(1f), Vector3.forward, X(-1f), Vector3.back };
            Assert.Equal(4, target.childCount);
            for (int i = 0; i < 4; i++)
            {
                Near(ring[i], Copies(handler)[i].transform.localPosition);
            }

            // A closed shape's last copy does not land on the first one's joint.
            handler.FillType = FillType.Curve;
            handler.ClosedShape = true;
            handler.UpdateArrayObjectProperty();
            for (int i = 0; i < 4; i++)
            {
                // For a closed shape the step is 1/Count, so with 4 copies the last one is at t =
                // 0.75, not 1.
                Near(BSplineHelper.GetPoint(handler, i / 4f), Copies(handler)[i].transform.position);
            }
        }

        // Bool mask --------------------------------------------------------------------------

        static (ProArrayHandler, ProArrayBoolMask, GameObject) Masked(ProArrayBoolMask.BoolOperation operation, params GameObject[] objects)
        {
            // Seven copies at x 0..6; with no objects given, one plain object A is used.
            ProArrayHandler handler = Row(7, objects.Length > 0 ? objects : new[] { new GameObject("A") });
            var mask = handler.gameObject.AddComponent<ProArrayBoolMask>();
            mask.Operation = operation;
            // Spans x 1.75..4.25: copies 2, 3 and 4 are inside.
            mask.TargetObject = Cutter(X(3f), new Vector3(2.5f, 1f, 1f));
            return (handler, mask, mask.TargetObject);
        }

        static int[] Active(ProArrayHandler handler)
        {
            // Reports each active copy by its rounded world x, which equals its index in a Row.
            return Copies(handler).Where(c => c.gameObject.activeSelf).Select(c => Mathf.RoundToInt(c.transform.position.x)).ToArray();
        }

        [Fact]
        public void DifferenceHidesCopiesInsideAndRefreshesWhenTheTargetMoves()
        {
            Player.InEditor = true;
            (ProArrayHandler handler, ProArrayBoolMask mask, GameObject cutter) = Masked(ProArrayBoolMask.BoolOperation.Difference);
            // OnDrawGizmos is sent first so the Frame after it runs with the mask already primed.
            handler.SendMessage("OnDrawGizmos");
            Player.Frame();
            Assert.Equal(new[] { 0, 1, 5, 6 }, Active(handler));
            // Difference deactivates copies 2, 3 and 4 instead of destroying them, so all seven
            // remain.
            Assert.Equal(7, Copies(handler).Count);
            // After applying, the mask has cleared the cutter's hasChanged flag.
            Assert.False(cutter.transform.hasChanged);

            ProArrayEntity kept = Copies(handler)[0];
            Player.Frame();
            // An idle frame keeps the same copy objects; a destroyed UnityEngine.Object would test
            // false.
            Assert.True(kept);

            cutter.transform.position = X(5f);
            // Moving the cutter changes nothing until the next frame.
            Assert.Equal(new[] { 0, 1, 5, 6 }, Active(handler));
            Player.Frame();
            Assert.False(kept);
            // The copies are rebuilt, so the old one is destroyed; the cutter now spans
            // 3.75..6.25, hiding 4, 5 and 6.
            Assert.Equal(new[] { 0, 1, 2, 3 }, Active(handler));

            // An array inside another array's copy: its target is a copy itself, and the mask leaves it.
            var nested = new GameObject("Nested").AddComponent<ProArrayEntity>();
            nested.transform.position = X(5f);
            handler.Target = nested.transform;
            handler.UpdateArrayObjectProperty();
            // The nested copy used as target stays active.
            Assert.True(nested.gameObject.activeSelf);
        }

        [Fact]
        public void IntersectHidesCopiesOutsideAndDestroysWithoutDeactivate()
        {
            Player.InEditor = true;
            (ProArrayHandler handler, ProArrayBoolMask mask, GameObject _) = Masked(ProArrayBoolMask.BoolOperation.Intersect);
            Player.Frame();
            // Intersect keeps only the copies inside the cutter.
            Assert.Equal(new[] { 2, 3, 4 }, Active(handler));
            Assert.Equal(7, Copies(handler).Count);

            mask.DeactiveObject = false;
            handler.UpdateArrayObjectProperty();
            // With DeactiveObject off, copies outside are destroyed rather than hidden; with no
            // Target set they sit under the handler's own transform.
            Assert.Equal(3, handler.transform.childCount);
            Assert.Equal(new[] { 2, 3, 4 }, Active(handler));
        }

        [Fact]
        public void IgnoredCopiesAndRunsOutsideTheEditorAreLeftAlone()
        {
            var plain = new GameObject("A");
            var ignored = new GameObject("I");
            ignored.AddComponent<ProArrayIgnore>();
            Player.InEditor = true;
            (ProArrayHandler handler, ProArrayBoolMask _, GameObject _) = Masked(ProArrayBoolMask.BoolOperation.Difference, plain, ignored);
            Player.Frame();
            // Copies 1, 3 and 5 are of the ignored object; 3 is inside but stays.
            Assert.Equal(new[] { 0, 1, 3, 5, 6 }, Active(handler));

            Player.Reset();
            // Reset also turns InEditor off.
            Assert.False(Player.InEditor);
            (handler, _, _) = Masked(ProArrayBoolMask.BoolOperation.Difference);
            Player.Frame();
            // With InEditor off the mask hides nothing: all seven copies stay active.
            Assert.Equal(Enumerable.Range(0, 7), Active(handler));
        }

        // Animated spline point --------------------------------------------------------------

        [Fact]
        public void AnimatedPointMovesTheSplineAfterStart()
        {
            ProArrayHandler handler = Row(4, new GameObject("A"));
            var control = handler.gameObject.AddComponent<ProArrayPtControl>();
            control.Index = 3;
            control.PtPos = new Vector3(3f, 3f, 0f);
            handler.SendMessage("OnDidApplyAnimationProperties");
            // Before the first frame, the animated value is not applied and no copies exist.
            Near(X(3f), handler.BSplinePoints[3]);
            Assert.Equal(0, handler.transform.childCount);

            Player.Frame();
            handler.SendMessage("OnDidApplyAnimationProperties");
            Near(new Vector3(3f, 3f, 0f), handler.BSplinePoints[3]);
            // After a frame the anchor moves by (0,3,0) and its handle 2 moves by the same offset,
            // from (2,0,0) to (2,3,0).
            Near(new Vector3(2f, 3f, 0f), handler.BSplinePoints[2]);
            Assert.Equal(4, handler.transform.childCount);
            Near(new Vector3(3f, 3f, 0f), Copies(handler)[3].transform.position);

            control.PtPos = Vector3.zero;
            control.Index = 4;
            // Index 4 is past the last point of Row(4), and the expected point 3 below is
            // unchanged.
            handler.SendMessage("OnDidApplyAnimationProperties");
            handler.FillType = FillType.Box;
            control.Index = 3;
            handler.SendMessage("OnDidApplyAnimationProperties");
            // Under Box fill, applying index 3 with a zero PtPos leaves point 3 where it was.
            Near(new Vector3(3f, 3f, 0f), handler.BSplinePoints[3]);

            control.Index = 1;
            control.UpdatePostion();
            // UpdatePostion reads the point at Index back into PtPos.
            Near(X(1f), control.PtPos);
        }

        // Node snapshot ----------------------------------------------------------------------

        [Fact]
        public void NodesTakeWorldPositionAndLocalRotation()
        {
            ProArrayHandler handler = Row(3, new GameObject("A"));
            handler.FillType = FillType.Box;
            // Copies are at local x 0, 1, 2 under a parent at (1,2,3) with a 90° yaw.
            handler.transform.position = new Vector3(1f, 2f, 3f);
            handler.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
            handler.UpdateArrayObjectProperty();
            List<ProArrayEntity> copies = Copies(handler);
            copies[1].transform.localRotation = Quaternion.Euler(30f, 0f, 0f);

            PlayableNode[] nodes = BSplineHelper.FromNodeTransforms(copies);
            Assert.Equal(3, nodes.Length);
            // Local (1,0,0) turns to (0,0,-1), plus (1,2,3) gives (1,2,2).
            Near(new Vector3(1f, 2f, 2f), nodes[1].position);
            for (int i = 0; i < 3; i++)
            {
                Near(copies[i].transform.position, nodes[i].position);
                Assert.True(Quaternion.Angle(copies[i].transform.localRotation, nodes[i].rotation) < 0.01f);
            }
            Assert.True(Quaternion.Angle(Quaternion.Euler(30f, 0f, 0f), nodes[1].rotation) < 0.01f);
            // Node rotation is the local one: copy 0's world rotation carries the parent's 90°
            // yaw, so the two differ by at least 89°.
            Assert.True(Quaternion.Angle(copies[0].transform.rotation, nodes[0].rotation) > 89f);
        }
    }
}
