// Stand-in for the Unity engine: Matrix4x4.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Has only TRS, SetTRS and the matrix-by-Vector4 product; Unity's MultiplyPoint, matrix
    /// products, inverse and identity are absent.
    /// </summary>
    [Serializable]
    public struct Matrix4x4
    {
        public float m00, m01, m02, m03;
        public float m10, m11, m12, m13;
        public float m20, m21, m22, m23;
        public float m30, m31, m32, m33;

        // Translation * rotation * scale.
        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            var r0 = q * Vector3.right;
            var r1 = q * Vector3.up;
            var r2 = q * Vector3.forward;
            var m = new Matrix4x4();
            m.m00 = r0.x * s.x; m.m01 = r1.x * s.y; m.m02 = r2.x * s.z; m.m03 = pos.x;
            m.m10 = r0.y * s.x; m.m11 = r1.y * s.y; m.m12 = r2.y * s.z; m.m13 = pos.y;
            m.m20 = r0.z * s.x; m.m21 = r1.z * s.y; m.m22 = r2.z * s.z; m.m23 = pos.z;
            m.m33 = 1f;
            return m;
        }

        public void SetTRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            this = TRS(pos, q, s);
        }

        public static Vector4 operator *(Matrix4x4 m, Vector4 v) => new Vector4(
            m.m00 * v.x + m.m01 * v.y + m.m02 * v.z + m.m03 * v.w,
            m.m10 * v.x + m.m11 * v.y + m.m12 * v.z + m.m13 * v.w,
            m.m20 * v.x + m.m21 * v.y + m.m22 * v.z + m.m23 * v.w,
            m.m30 * v.x + m.m31 * v.y + m.m32 * v.z + m.m33 * v.w);
    }
}
