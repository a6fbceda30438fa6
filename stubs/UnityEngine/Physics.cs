// Stand-in for the engine's physics queries and colliders: raycasts and overlaps computed from the colliders' shapes in world space.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;

        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public int triangleIndex;
        public Collider collider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public class Collider : Component
    {
        private bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set => isEnabled = value;
        }

        /// World bounds; a disabled collider has empty bounds, as in the engine.
        public Bounds bounds => enabled && gameObject.activeInHierarchy ? WorldBounds() : new Bounds(Vector3.zero, Vector3.zero);

        internal virtual Bounds WorldBounds()
        {
            return new Bounds(transform.position, Vector3.zero);
        }

        internal virtual bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = default;
            return false;
        }

        /// The shape as an oriented box: centre, three unit axes and half sizes.
        internal virtual void Box(out Vector3 center, out Vector3[] axes, out Vector3 half)
        {
            Bounds b = WorldBounds();
            center = b.center;
            axes = new[] { Vector3.right, Vector3.up, Vector3.forward };
            half = b.extents;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override Bounds WorldBounds()
        {
            return Physics.WorldBounds(transform, new Bounds(center, size));
        }

        internal override void Box(out Vector3 worldCenter, out Vector3[] axes, out Vector3 half)
        {
            Transform t = transform;
            Vector3 scale = t.lossyScale;
            worldCenter = t.TransformPoint(center);
            axes = new[] { t.right, t.up, t.forward };
            half = new Vector3(Mathf.Abs(size.x * scale.x), Mathf.Abs(size.y * scale.y), Mathf.Abs(size.z * scale.z)) * 0.5f;
        }

        internal override bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = default;
            Transform t = transform;
            Vector3 origin = t.InverseTransformPoint(ray.origin);
            Vector3 direction = t.InverseTransformPoint(ray.origin + ray.direction) - origin;
            Vector3 min = center - size * 0.5f;
            Vector3 max = center + size * 0.5f;
            float enter = float.NegativeInfinity;
            float exit = float.PositiveInfinity;
            int enterAxis = -1;
            for (int axis = 0; axis < 3; axis++)
            {
                if (Mathf.Abs(direction[axis]) < 1e-9f)
                {
                    if (origin[axis] < min[axis] || origin[axis] > max[axis])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (min[axis] - origin[axis]) / direction[axis];
                float t2 = (max[axis] - origin[axis]) / direction[axis];
                if (t1 > t2)
                {
                    (t1, t2) = (t2, t1);
                }
                if (t1 > enter)
                {
                    enter = t1;
                    enterAxis = axis;
                }
                exit = Mathf.Min(exit, t2);
            }
            // A ray that starts inside the box does not hit it.
            if (enterAxis < 0 || enter > exit || enter < 0f)
            {
                return false;
            }
            Vector3 localNormal = Vector3.zero;
            localNormal[enterAxis] = direction[enterAxis] > 0f ? -1f : 1f;
            hit.point = ray.GetPoint(enter);
            hit.distance = enter;
            hit.normal = (t.rotation * localNormal).normalized;
            hit.triangleIndex = -1;
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }

        internal override Bounds WorldBounds()
        {
            return new Bounds(transform.TransformPoint(center), Vector3.one * WorldRadius * 2f);
        }

        internal override bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = default;
            Vector3 c = transform.TransformPoint(center);
            float r = WorldRadius;
            Vector3 m = ray.origin - c;
            float b = Vector3.Dot(m, ray.direction);
            float q = Vector3.Dot(m, m) - r * r;
            float discriminant = b * b - q;
            if (q <= 0f || discriminant < 0f)
            {
                return false;
            }
            float distance = -b - Mathf.Sqrt(discriminant);
            if (distance < 0f)
            {
                return false;
            }
            hit.point = ray.GetPoint(distance);
            hit.distance = distance;
            hit.normal = (hit.point - c).normalized;
            hit.triangleIndex = -1;
            return true;
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        /// <summary>
        /// convex is never read here, so a convex MeshCollider is still raycast against its own
        /// triangles and overlapped as its world bounds, whereas Unity tests a convex collider
        /// against the mesh's convex hull.
        /// </summary>
        public bool convex;

        internal override Bounds WorldBounds()
        {
            return sharedMesh == null ? new Bounds(transform.position, Vector3.zero) : Physics.WorldBounds(transform, sharedMesh.bounds);
        }

        /// Hits the front faces of the mesh's triangles; triangleIndex is the index in Mesh.triangles / 3.
        internal override bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = default;
            if (sharedMesh == null)
            {
                return false;
            }
            Transform t = transform;
            Vector3[] world = sharedMesh.vertices.Select(t.TransformPoint).ToArray();
            int[] triangles = sharedMesh.triangles;
            bool found = false;
            hit.distance = float.PositiveInfinity;
            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                Vector3 a = world[triangles[i]];
                Vector3 e1 = world[triangles[i + 1]] - a;
                Vector3 e2 = world[triangles[i + 2]] - a;
                Vector3 normal = Vector3.Cross(e1, e2);
                if (Vector3.Dot(normal, ray.direction) >= 0f)
                {
                    continue;
                }
                Vector3 p = Vector3.Cross(ray.direction, e2);
                float det = Vector3.Dot(e1, p);
                if (Mathf.Abs(det) < 1e-12f)
                {
                    continue;
                }
                Vector3 s = ray.origin - a;
                float u = Vector3.Dot(s, p) / det;
                Vector3 qv = Vector3.Cross(s, e1);
                float v = Vector3.Dot(ray.direction, qv) / det;
                float distance = Vector3.Dot(e2, qv) / det;
                if (u < 0f || v < 0f || u + v > 1f || distance < 0f || distance >= hit.distance)
                {
                    continue;
                }
                found = true;
                hit.distance = distance;
                hit.point = ray.GetPoint(distance);
                hit.normal = normal.normalized;
                hit.triangleIndex = i / 3;
            }
            return found;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;

        internal static Bounds WorldBounds(Transform t, Bounds local)
        {
            var world = new Bounds(t.TransformPoint(local.center), Vector3.zero);
            Vector3 e = local.extents;
            for (int i = 0; i < 8; i++)
            {
                var corner = new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
                world.Encapsulate(t.TransformPoint(local.center + corner));
            }
            return world;
        }

        private static IEnumerable<Collider> Colliders(int layerMask)
        {
            return Player.SceneObjects.ToArray()
                .Where(g => g && g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0)
                .SelectMany(g => g.GetComponents<Collider>())
                .Where(c => c.enabled);
        }

        private static List<RaycastHit> Hits(Ray ray, float maxDistance, int layerMask)
        {
            ray.direction = ray.direction.normalized;
            var hits = new List<RaycastHit>();
            foreach (Collider c in Colliders(layerMask))
            {
                if (c.Raycast(ray, out RaycastHit hit) && hit.distance <= maxDistance)
                {
                    hit.collider = c;
                    hits.Add(hit);
                }
            }
            return hits.OrderBy(h => h.distance).ToList();
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit> hits = Hits(ray, maxDistance, layerMask);
            hitInfo = hits.FirstOrDefault();
            return hits.Count > 0;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        }

        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit> hits = Hits(ray, maxDistance, layerMask);
            // The list arrives sorted nearest first, so results holds hits in that order, and when
            // results is too short the nearest hits are kept. Unity's RaycastNonAlloc gives its
            // hits in no defined order.
            int count = Mathf.Min(hits.Count, results.Length);
            hits.CopyTo(0, results, 0, count);
            return count;
        }

        public static int OverlapBoxNonAlloc(Vector3 center, Vector3 halfExtents, Collider[] results, Quaternion orientation, int mask = DefaultRaycastLayers)
        {
            Vector3[] axes = { orientation * Vector3.right, orientation * Vector3.up, orientation * Vector3.forward };
            return Fill(Colliders(mask).Where(c =>
            {
                if (c is SphereCollider sphere)
                {
                    return SphereTouchesBox(sphere.transform.TransformPoint(sphere.center), sphere.WorldRadius, center, axes, halfExtents);
                }
                // Every collider except a sphere is tested as the box that Box gives. A
                // MeshCollider does not override Box, so it counts as its axis-aligned world
                // bounds, and with no sharedMesh as a point at its position. Unity tests the mesh
                // itself, so overlaps here can report meshes that Unity would miss.
                c.Box(out Vector3 otherCenter, out Vector3[] otherAxes, out Vector3 otherHalf);
                return BoxesOverlap(center, axes, halfExtents, otherCenter, otherAxes, otherHalf);
            }), results);
        }

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = DefaultRaycastLayers)
        {
            return Fill(Colliders(layerMask).Where(c =>
            {
                if (c is SphereCollider sphere)
                {
                    return (sphere.transform.TransformPoint(sphere.center) - position).magnitude <= radius + sphere.WorldRadius;
                }
                // Meshes are tested as their axis-aligned world bounds here too, just as in
                // OverlapBoxNonAlloc.
                c.Box(out Vector3 otherCenter, out Vector3[] otherAxes, out Vector3 otherHalf);
                return SphereTouchesBox(position, radius, otherCenter, otherAxes, otherHalf);
            }), results);
        }

        /// Transforms are read live, so there is nothing to sync.
        public static void SyncTransforms()
        {
        }

        private static int Fill(IEnumerable<Collider> found, Collider[] results)
        {
            int count = 0;
            foreach (Collider c in found)
            {
                if (count == results.Length)
                {
                    break;
                }
                results[count++] = c;
            }
            return count;
        }

        private static bool SphereTouchesBox(Vector3 sphereCenter, float radius, Vector3 center, Vector3[] axes, Vector3 half)
        {
            Vector3 d = sphereCenter - center;
            Vector3 closest = center;
            for (int i = 0; i < 3; i++)
            {
                closest += axes[i] * Mathf.Clamp(Vector3.Dot(d, axes[i]), -half[i], half[i]);
            }
            return (sphereCenter - closest).magnitude <= radius;
        }

        /// Separating axis test of two oriented boxes; touching counts as overlapping.
        private static bool BoxesOverlap(Vector3 ca, Vector3[] a, Vector3 ha, Vector3 cb, Vector3[] b, Vector3 hb)
        {
            var axes = new List<Vector3>(a);
            axes.AddRange(b);
            foreach (Vector3 x in a)
            {
                foreach (Vector3 y in b)
                {
                    Vector3 cross = Vector3.Cross(x, y);
                    if (cross.sqrMagnitude > 1e-8f)
                    {
                        axes.Add(cross.normalized);
                    }
                }
            }
            Vector3 d = cb - ca;
            foreach (Vector3 axis in axes)
            {
                float ra = Mathf.Abs(Vector3.Dot(a[0], axis)) * ha.x + Mathf.Abs(Vector3.Dot(a[1], axis)) * ha.y + Mathf.Abs(Vector3.Dot(a[2], axis)) * ha.z;
                float rb = Mathf.Abs(Vector3.Dot(b[0], axis)) * hb.x + Mathf.Abs(Vector3.Dot(b[1], axis)) * hb.y + Mathf.Abs(Vector3.Dot(b[2], axis)) * hb.z;
                if (Mathf.Abs(Vector3.Dot(d, axis)) > ra + rb + 1e-5f)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
