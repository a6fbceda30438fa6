// Stand-in for the engine's Quaternion (UnityEngine): real rotation math (Euler order Z, X, Y).
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Quaternion : IEquatable<Quaternion>
    {
        private const float kEpsilon = 1e-6f;

        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        public Vector3 eulerAngles
        {
            get
            {
                // Rotation matrix of q = Qy * Qx * Qz; pitch from row 1, yaw and roll from the rest.
                Quaternion q = normalized;
                float r02 = 2f * (q.x * q.z + q.w * q.y);
                float r22 = 1f - 2f * (q.x * q.x + q.y * q.y);
                float r10 = 2f * (q.x * q.y + q.w * q.z);
                float r11 = 1f - 2f * (q.x * q.x + q.z * q.z);
                float r12 = 2f * (q.y * q.z - q.w * q.x);
                float sx = Mathf.Clamp(-r12, -1f, 1f);
                float ex = MathF.Asin(sx);
                float ey;
                float ez;
                if (MathF.Abs(sx) < 0.99999f)
                {
                    ey = MathF.Atan2(r02, r22);
                    ez = MathF.Atan2(r10, r11);
                }
                else
                {
                    // Gimbal lock: yaw and roll share one axis, so all of it goes to yaw.
                    float r00 = 1f - 2f * (q.y * q.y + q.z * q.z);
                    float r20 = 2f * (q.x * q.z - q.w * q.y);
                    ey = MathF.Atan2(-r20, r00);
                    ez = 0f;
                }
                return new Vector3(WrapDegrees(ex * Mathf.Rad2Deg), WrapDegrees(ey * Mathf.Rad2Deg), WrapDegrees(ez * Mathf.Rad2Deg));
            }
            set
            {
                this = Euler(value);
            }
        }

        public Quaternion normalized
        {
            get
            {
                float mag = MathF.Sqrt(Dot(this, this));
                if (mag < Mathf.Epsilon)
                {
                    return identity;
                }
                return new Quaternion(x / mag, y / mag, z / mag, w / mag);
            }
        }

        public void Normalize()
        {
            this = normalized;
        }

        public static float Dot(Quaternion a, Quaternion b)
        {
            return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
        }

        public static Quaternion Euler(float x, float y, float z)
        {
            Quaternion qx = AngleAxis(x, Vector3.right);
            Quaternion qy = AngleAxis(y, Vector3.up);
            Quaternion qz = AngleAxis(z, Vector3.forward);
            return qy * qx * qz;
        }

        public static Quaternion Euler(Vector3 euler)
        {
            return Euler(euler.x, euler.y, euler.z);
        }

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            Vector3 n = axis.normalized;
            if (n.sqrMagnitude < 1e-10f)
            {
                return identity;
            }
            float half = angle * Mathf.Deg2Rad * 0.5f;
            float s = MathF.Sin(half);
            return new Quaternion(n.x * s, n.y * s, n.z * s, MathF.Cos(half));
        }

        public static Quaternion Inverse(Quaternion rotation)
        {
            float sqr = Dot(rotation, rotation);
            if (sqr < Mathf.Epsilon)
            {
                return identity;
            }
            return new Quaternion(-rotation.x / sqr, -rotation.y / sqr, -rotation.z / sqr, rotation.w / sqr);
        }

        public static Quaternion LookRotation(Vector3 forward)
        {
            return LookRotation(forward, Vector3.up);
        }

        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            Vector3 z = forward.normalized;
            if (z.sqrMagnitude < 1e-10f)
            {
                // A zero forward gives identity here without a word; Unity also returns identity
                // but logs that the look rotation viewing vector is zero.
                return identity;
            }
            Vector3 xAxis = Vector3.Cross(upwards, z);
            if (xAxis.sqrMagnitude < 1e-10f)
            {
                // Forward is parallel to up: the shortest turn from the forward axis.
                return FromToRotation(Vector3.forward, z);
            }
            xAxis = xAxis.normalized;
            Vector3 yAxis = Vector3.Cross(z, xAxis);
            return FromAxes(xAxis, yAxis, z);
        }

        public static float Angle(Quaternion a, Quaternion b)
        {
            float dot = MathF.Min(MathF.Abs(Dot(a, b)), 1f);
            return dot > 1f - kEpsilon ? 0f : MathF.Acos(dot) * 2f * Mathf.Rad2Deg;
        }

        public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
        {
            t = Mathf.Clamp01(t);
            if (Dot(a, b) < 0f)
            {
                b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
            }
            return new Quaternion(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t).normalized;
        }

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            t = Mathf.Clamp01(t);
            a = a.normalized;
            b = b.normalized;
            float dot = Dot(a, b);
            if (dot < 0f)
            {
                b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
                dot = -dot;
            }
            if (dot > 0.9995f)
            {
                return Lerp(a, b, t);
            }
            float theta = MathF.Acos(dot);
            float sinTheta = MathF.Sin(theta);
            float wa = MathF.Sin((1f - t) * theta) / sinTheta;
            float wb = MathF.Sin(t * theta) / sinTheta;
            return new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb);
        }

        internal static Quaternion FromAxes(Vector3 xAxis, Vector3 yAxis, Vector3 zAxis)
        {
            // Quaternion of the rotation matrix whose columns are the three axes.
            float m00 = xAxis.x, m01 = yAxis.x, m02 = zAxis.x;
            float m10 = xAxis.y, m11 = yAxis.y, m12 = zAxis.y;
            float m20 = xAxis.z, m21 = yAxis.z, m22 = zAxis.z;
            float trace = m00 + m11 + m22;
            Quaternion q;
            if (trace > 0f)
            {
                float s = MathF.Sqrt(trace + 1f) * 2f;
                q = new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s);
            }
            else if (m00 > m11 && m00 > m22)
            {
                float s = MathF.Sqrt(1f + m00 - m11 - m22) * 2f;
                q = new Quaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
            }
            else if (m11 > m22)
            {
                float s = MathF.Sqrt(1f + m11 - m00 - m22) * 2f;
                q = new Quaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s);
            }
            else
            {
                float s = MathF.Sqrt(1f + m22 - m00 - m11) * 2f;
                q = new Quaternion((m02 + m20) / s, (m12 + m21) / s, 0.25f * s, (m10 - m01) / s);
            }
            return q.normalized;
        }

        public static Quaternion FromToRotation(Vector3 from, Vector3 to)
        {
            from = from.normalized;
            to = to.normalized;
            float dot = Vector3.Dot(from, to);
            if (dot < -0.999999f)
            {
                Vector3 axis = Vector3.Cross(Vector3.right, from);
                if (axis.sqrMagnitude < 1e-6f)
                {
                    axis = Vector3.Cross(Vector3.up, from);
                }
                return AngleAxis(180f, axis);
            }
            Vector3 c = Vector3.Cross(from, to);
            return new Quaternion(c.x, c.y, c.z, 1f + dot).normalized;
        }

        private static float WrapDegrees(float angle)
        {
            angle = angle % 360f + 0f;
            if (angle < 0f)
            {
                angle += 360f;
            }
            return angle >= 360f ? 0f : angle;
        }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
                a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            Vector3 u = new Vector3(rotation.x, rotation.y, rotation.z);
            Vector3 t = 2f * Vector3.Cross(u, point);
            return point + rotation.w * t + Vector3.Cross(u, t);
        }

        public static bool operator ==(Quaternion a, Quaternion b)
        {
            return Dot(a, b) > 1f - kEpsilon;
        }

        public static bool operator !=(Quaternion a, Quaternion b)
        {
            return !(a == b);
        }

        public bool Equals(Quaternion other)
        {
            return x == other.x && y == other.y && z == other.z && w == other.w;
        }

        public override bool Equals(object other)
        {
            return other is Quaternion q && Equals(q);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(x, y, z, w);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F5}, {1:F5}, {2:F5}, {3:F5})", x, y, z, w);
        }
    }
}
