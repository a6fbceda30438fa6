// Stand-in for the engine's Bounds (UnityEngine): an axis-aligned box as centre and extents.
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Bounds : IEquatable<Bounds>
    {
        private Vector3 m_Center;
        private Vector3 m_Extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            m_Center = center;
            m_Extents = size * 0.5f;
        }

        public Vector3 center
        {
            get { return m_Center; }
            set { m_Center = value; }
        }

        public Vector3 extents
        {
            get { return m_Extents; }
            set { m_Extents = value; }
        }

        public Vector3 size
        {
            get { return m_Extents * 2f; }
            set { m_Extents = value * 0.5f; }
        }

        public Vector3 min
        {
            get { return m_Center - m_Extents; }
            set { SetMinMax(value, max); }
        }

        public Vector3 max
        {
            get { return m_Center + m_Extents; }
            set { SetMinMax(min, value); }
        }

        public void SetMinMax(Vector3 min, Vector3 max)
        {
            m_Extents = (max - min) * 0.5f;
            m_Center = min + m_Extents;
        }

        public void Encapsulate(Vector3 point)
        {
            SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point));
        }

        public void Encapsulate(Bounds bounds)
        {
            Encapsulate(bounds.min);
            Encapsulate(bounds.max);
        }

        public bool Contains(Vector3 point)
        {
            Vector3 lo = min;
            Vector3 hi = max;
            return point.x >= lo.x && point.x <= hi.x
                && point.y >= lo.y && point.y <= hi.y
                && point.z >= lo.z && point.z <= hi.z;
        }

        public bool Intersects(Bounds bounds)
        {
            Vector3 lo = min;
            Vector3 hi = max;
            Vector3 otherLo = bounds.min;
            Vector3 otherHi = bounds.max;
            return lo.x <= otherHi.x && hi.x >= otherLo.x
                && lo.y <= otherHi.y && hi.y >= otherLo.y
                && lo.z <= otherHi.z && hi.z >= otherLo.z;
        }

        public Vector3 ClosestPoint(Vector3 point)
        {
            return Vector3.Min(Vector3.Max(point, min), max);
        }

        public bool IntersectRay(Ray ray)
        {
            return IntersectRay(ray, out float _);
        }

        // Slab test. The distance is where the ray enters the box, or 0 when it starts inside.
        public bool IntersectRay(Ray ray, out float distance)
        {
            Vector3 origin = ray.origin;
            Vector3 dir = ray.direction;
            Vector3 lo = min;
            Vector3 hi = max;
            float tNear = float.NegativeInfinity;
            float tFar = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (MathF.Abs(dir[i]) < 1e-12f)
                {
                    if (origin[i] < lo[i] || origin[i] > hi[i])
                    {
                        distance = 0f;
                        return false;
                    }
                    continue;
                }
                float t1 = (lo[i] - origin[i]) / dir[i];
                float t2 = (hi[i] - origin[i]) / dir[i];
                if (t1 > t2)
                {
                    float tmp = t1;
                    t1 = t2;
                    t2 = tmp;
                }
                tNear = MathF.Max(tNear, t1);
                tFar = MathF.Min(tFar, t2);
                if (tNear > tFar || tFar < 0f)
                {
                    distance = 0f;
                    return false;
                }
            }
            distance = MathF.Max(tNear, 0f);
            return true;
        }

        public static bool operator ==(Bounds lhs, Bounds rhs)
        {
            return lhs.m_Center == rhs.m_Center && lhs.m_Extents == rhs.m_Extents;
        }

        public static bool operator !=(Bounds lhs, Bounds rhs)
        {
            return !(lhs == rhs);
        }

        public bool Equals(Bounds other)
        {
            return m_Center.Equals(other.m_Center) && m_Extents.Equals(other.m_Extents);
        }

        public override bool Equals(object other)
        {
            return other is Bounds b && Equals(b);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(m_Center, m_Extents);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "Center: {0}, Extents: {1}", m_Center, m_Extents);
        }
    }
}
