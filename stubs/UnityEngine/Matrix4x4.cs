// Stand-in for the engine's Matrix4x4 (UnityEngine): a real 4x4 matrix (column vectors, m<row><column>).
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Matrix4x4 : IEquatable<Matrix4x4>
    {
        public float m00, m10, m20, m30;
        public float m01, m11, m21, m31;
        public float m02, m12, m22, m32;
        public float m03, m13, m23, m33;

        public Matrix4x4(Vector4 column0, Vector4 column1, Vector4 column2, Vector4 column3)
        {
            m00 = column0.x; m10 = column0.y; m20 = column0.z; m30 = column0.w;
            m01 = column1.x; m11 = column1.y; m21 = column1.z; m31 = column1.w;
            m02 = column2.x; m12 = column2.y; m22 = column2.z; m32 = column2.w;
            m03 = column3.x; m13 = column3.y; m23 = column3.z; m33 = column3.w;
        }

        public static Matrix4x4 zero => new Matrix4x4();

        public static Matrix4x4 identity => new Matrix4x4(
            new Vector4(1f, 0f, 0f, 0f), new Vector4(0f, 1f, 0f, 0f), new Vector4(0f, 0f, 1f, 0f), new Vector4(0f, 0f, 0f, 1f));

        public float this[int row, int column]
        {
            get { return this[row + column * 4]; }
            set { this[row + column * 4] = value; }
        }

        public float this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return m00;
                    case 1: return m10;
                    case 2: return m20;
                    case 3: return m30;
                    case 4: return m01;
                    case 5: return m11;
                    case 6: return m21;
                    case 7: return m31;
                    case 8: return m02;
                    case 9: return m12;
                    case 10: return m22;
                    case 11: return m32;
                    case 12: return m03;
                    case 13: return m13;
                    case 14: return m23;
                    case 15: return m33;
                    default: throw new IndexOutOfRangeException("Invalid matrix index!");
                }
            }
            set
            {
                switch (index)
                {
                    case 0: m00 = value; break;
                    case 1: m10 = value; break;
                    case 2: m20 = value; break;
                    case 3: m30 = value; break;
                    case 4: m01 = value; break;
                    case 5: m11 = value; break;
                    case 6: m21 = value; break;
                    case 7: m31 = value; break;
                    case 8: m02 = value; break;
                    case 9: m12 = value; break;
                    case 10: m22 = value; break;
                    case 11: m32 = value; break;
                    case 12: m03 = value; break;
                    case 13: m13 = value; break;
                    case 14: m23 = value; break;
                    case 15: m33 = value; break;
                    default: throw new IndexOutOfRangeException("Invalid matrix index!");
                }
            }
        }

        public Vector4 GetColumn(int index)
        {
            return new Vector4(this[0, index], this[1, index], this[2, index], this[3, index]);
        }

        public Vector3 GetPosition()
        {
            return new Vector3(m03, m13, m23);
        }

        public float determinant
        {
            get
            {
                float s0 = m00 * m11 - m10 * m01;
                float s1 = m00 * m12 - m10 * m02;
                float s2 = m00 * m13 - m10 * m03;
                float s3 = m01 * m12 - m11 * m02;
                float s4 = m01 * m13 - m11 * m03;
                float s5 = m02 * m13 - m12 * m03;
                float c5 = m22 * m33 - m32 * m23;
                float c4 = m21 * m33 - m31 * m23;
                float c3 = m21 * m32 - m31 * m22;
                float c2 = m20 * m33 - m30 * m23;
                float c1 = m20 * m32 - m30 * m22;
                float c0 = m20 * m31 - m30 * m21;
                return s0 * c5 - s1 * c4 + s2 * c3 + s3 * c2 - s4 * c1 + s5 * c0;
            }
        }

        // Gauss-Jordan elimination with partial pivoting; a singular matrix gives the zero matrix.
        public Matrix4x4 inverse
        {
            get
            {
                double[,] a = new double[4, 8];
                for (int r = 0; r < 4; r++)
                {
                    for (int c = 0; c < 4; c++)
                    {
                        a[r, c] = this[r, c];
                    }
                    a[r, r + 4] = 1.0;
                }
                for (int col = 0; col < 4; col++)
                {
                    int pivot = col;
                    for (int r = col + 1; r < 4; r++)
                    {
                        if (Math.Abs(a[r, col]) > Math.Abs(a[pivot, col]))
                        {
                            pivot = r;
                        }
                    }
                    if (Math.Abs(a[pivot, col]) < 1e-12)
                    {
                        return zero;
                    }
                    if (pivot != col)
                    {
                        for (int c = 0; c < 8; c++)
                        {
                            double tmp = a[col, c];
                            a[col, c] = a[pivot, c];
                            a[pivot, c] = tmp;
                        }
                    }
                    double inv = 1.0 / a[col, col];
                    for (int c = 0; c < 8; c++)
                    {
                        a[col, c] *= inv;
                    }
                    for (int r = 0; r < 4; r++)
                    {
                        if (r == col || a[r, col] == 0.0)
                        {
                            continue;
                        }
                        double f = a[r, col];
                        for (int c = 0; c < 8; c++)
                        {
                            a[r, c] -= f * a[col, c];
                        }
                    }
                }
                Matrix4x4 result = new Matrix4x4();
                for (int r = 0; r < 4; r++)
                {
                    for (int c = 0; c < 4; c++)
                    {
                        result[r, c] = (float)a[r, c + 4];
                    }
                }
                return result;
            }
        }

        public Vector3 lossyScale
        {
            get
            {
                float sx = new Vector3(m00, m10, m20).magnitude;
                float sy = new Vector3(m01, m11, m21).magnitude;
                float sz = new Vector3(m02, m12, m22).magnitude;
                return new Vector3(Det3x3() < 0f ? -sx : sx, sy, sz);
            }
        }

        public Quaternion rotation
        {
            get
            {
                Vector3 xAxis = new Vector3(m00, m10, m20).normalized;
                Vector3 yAxis = new Vector3(m01, m11, m21).normalized;
                Vector3 zAxis = new Vector3(m02, m12, m22).normalized;
                if (Det3x3() < 0f)
                {
                    xAxis = -xAxis;
                }
                return Quaternion.FromAxes(xAxis, yAxis, zAxis);
            }
        }

        private float Det3x3()
        {
            return m00 * (m11 * m22 - m12 * m21) - m01 * (m10 * m22 - m12 * m20) + m02 * (m10 * m21 - m11 * m20);
        }

        public Vector3 MultiplyPoint(Vector3 point)
        {
            float x = m00 * point.x + m01 * point.y + m02 * point.z + m03;
            float y = m10 * point.x + m11 * point.y + m12 * point.z + m13;
            float z = m20 * point.x + m21 * point.y + m22 * point.z + m23;
            float w = m30 * point.x + m31 * point.y + m32 * point.z + m33;
            w = 1f / w;
            return new Vector3(x * w, y * w, z * w);
        }

        public Vector3 MultiplyPoint3x4(Vector3 point)
        {
            return new Vector3(
                m00 * point.x + m01 * point.y + m02 * point.z + m03,
                m10 * point.x + m11 * point.y + m12 * point.z + m13,
                m20 * point.x + m21 * point.y + m22 * point.z + m23);
        }

        public Vector3 MultiplyVector(Vector3 vector)
        {
            return new Vector3(
                m00 * vector.x + m01 * vector.y + m02 * vector.z,
                m10 * vector.x + m11 * vector.y + m12 * vector.z,
                m20 * vector.x + m21 * vector.y + m22 * vector.z);
        }

        public static Matrix4x4 Translate(Vector3 vector)
        {
            Matrix4x4 m = identity;
            m.m03 = vector.x;
            m.m13 = vector.y;
            m.m23 = vector.z;
            return m;
        }

        public static Matrix4x4 Rotate(Quaternion q)
        {
            float xx = q.x * q.x, yy = q.y * q.y, zz = q.z * q.z;
            float xy = q.x * q.y, xz = q.x * q.z, yz = q.y * q.z;
            float wx = q.w * q.x, wy = q.w * q.y, wz = q.w * q.z;
            Matrix4x4 m = identity;
            m.m00 = 1f - 2f * (yy + zz);
            m.m01 = 2f * (xy - wz);
            m.m02 = 2f * (xz + wy);
            m.m10 = 2f * (xy + wz);
            m.m11 = 1f - 2f * (xx + zz);
            m.m12 = 2f * (yz - wx);
            m.m20 = 2f * (xz - wy);
            m.m21 = 2f * (yz + wx);
            m.m22 = 1f - 2f * (xx + yy);
            return m;
        }

        public static Matrix4x4 Scale(Vector3 vector)
        {
            Matrix4x4 m = identity;
            m.m00 = vector.x;
            m.m11 = vector.y;
            m.m22 = vector.z;
            return m;
        }

        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            Matrix4x4 m = Rotate(q);
            m.m00 *= s.x; m.m10 *= s.x; m.m20 *= s.x;
            m.m01 *= s.y; m.m11 *= s.y; m.m21 *= s.y;
            m.m02 *= s.z; m.m12 *= s.z; m.m22 *= s.z;
            m.m03 = pos.x;
            m.m13 = pos.y;
            m.m23 = pos.z;
            return m;
        }

        // Projection to clip space with the camera looking down -z (view space), depth -1..1.
        public static Matrix4x4 Perspective(float fov, float aspect, float zNear, float zFar)
        {
            float cot = 1f / MathF.Tan(fov * Mathf.Deg2Rad / 2f);
            Matrix4x4 m = zero;
            m.m00 = cot / aspect;
            m.m11 = cot;
            m.m22 = (zFar + zNear) / (zNear - zFar);
            m.m23 = 2f * zFar * zNear / (zNear - zFar);
            m.m32 = -1f;
            return m;
        }

        public static Matrix4x4 operator *(Matrix4x4 lhs, Matrix4x4 rhs)
        {
            Matrix4x4 result = new Matrix4x4();
            for (int r = 0; r < 4; r++)
            {
                for (int c = 0; c < 4; c++)
                {
                    result[r, c] = lhs[r, 0] * rhs[0, c] + lhs[r, 1] * rhs[1, c] + lhs[r, 2] * rhs[2, c] + lhs[r, 3] * rhs[3, c];
                }
            }
            return result;
        }

        public static Vector4 operator *(Matrix4x4 lhs, Vector4 vector)
        {
            return new Vector4(
                lhs.m00 * vector.x + lhs.m01 * vector.y + lhs.m02 * vector.z + lhs.m03 * vector.w,
                lhs.m10 * vector.x + lhs.m11 * vector.y + lhs.m12 * vector.z + lhs.m13 * vector.w,
                lhs.m20 * vector.x + lhs.m21 * vector.y + lhs.m22 * vector.z + lhs.m23 * vector.w,
                lhs.m30 * vector.x + lhs.m31 * vector.y + lhs.m32 * vector.z + lhs.m33 * vector.w);
        }

        public bool Equals(Matrix4x4 other)
        {
            for (int i = 0; i < 16; i++)
            {
                if (this[i] != other[i])
                {
                    return false;
                }
            }
            return true;
        }

        public override bool Equals(object other)
        {
            return other is Matrix4x4 m && Equals(m);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(GetColumn(0), GetColumn(1), GetColumn(2), GetColumn(3));
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture,
                "{0:F5}\t{1:F5}\t{2:F5}\t{3:F5}\n{4:F5}\t{5:F5}\t{6:F5}\t{7:F5}\n{8:F5}\t{9:F5}\t{10:F5}\t{11:F5}\n{12:F5}\t{13:F5}\t{14:F5}\t{15:F5}\n",
                m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33);
        }
    }
}
