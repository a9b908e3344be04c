// Stand-in for Unity (Unity.Mathematics): the vector, quaternion, math and noise functions the game calls.
using System;
using UnityEngine;

namespace Unity.Mathematics
{
    /// <summary>
    /// Gives the game the Unity.Mathematics value types and functions it uses, as plain fields with
    /// single-precision System.MathF arithmetic. Quaternions are built and applied through math.mul
    /// and math.rotate, and noise.cnoise hashes lattice cells into gradient noise.
    /// </summary>
    public struct float2
    {
        public float x, y;
        public float2(float x, float y) { this.x = x; this.y = y; }
        public static float2 operator +(float2 a, float2 b) => new float2(a.x + b.x, a.y + b.y);
        public static float2 operator *(float2 a, float b) => new float2(a.x * b, a.y * b);
        public override string ToString() => $"({x}, {y})";
    }

    public struct float3 : IEquatable<float3>
    {
        public float x, y, z;
        public static readonly float3 zero = default;
        public float3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public float3(float v) : this(v, v, v) { }
        public static implicit operator float3(float v) => new float3(v);
        public static implicit operator float3(Vector3 v) => new float3(v.x, v.y, v.z);
        public static implicit operator Vector3(float3 v) => new Vector3(v.x, v.y, v.z);
        public static float3 operator +(float3 a, float3 b) => new float3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static float3 operator -(float3 a, float3 b) => new float3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static float3 operator -(float3 a) => new float3(-a.x, -a.y, -a.z);
        public static float3 operator *(float3 a, float3 b) => new float3(a.x * b.x, a.y * b.y, a.z * b.z);
        public static float3 operator /(float3 a, float3 b) => new float3(a.x / b.x, a.y / b.y, a.z / b.z);
        public bool Equals(float3 o) => x == o.x && y == o.y && z == o.z;
        public override bool Equals(object o) => o is float3 f && Equals(f);
        public override int GetHashCode() => HashCode.Combine(x, y, z);
        /// <summary>
        /// Prints (x, y, z). Unity's float3 prints in the form float3(xf, yf, zf).
        /// </summary>
        public override string ToString() => $"({x}, {y}, {z})";
    }

    public struct float4
    {
        public float x, y, z, w;
        public float4(float3 xyz, float w) { x = xyz.x; y = xyz.y; z = xyz.z; this.w = w; }
        public float3 xyz => new float3(x, y, z);
    }

    public struct int3
    {
        public int x, y, z;
        public int3(int x, int y, int z) { this.x = x; this.y = y; this.z = z; }
    }

    public struct quaternion
    {
        public float4 value;
        public static readonly quaternion identity = new quaternion(0, 0, 0, 1);
        public quaternion(float x, float y, float z, float w) { value = new float4(new float3(x, y, z), w); }
        public static implicit operator quaternion(Quaternion q) => new quaternion(q.x, q.y, q.z, q.w);
        public static implicit operator Quaternion(quaternion q) => new Quaternion(q.value.x, q.value.y, q.value.z, q.value.w);

        public static quaternion AxisAngle(float3 axis, float angle)
        {
            math.sincos(angle * 0.5f, out float s, out float c);
            var a = axis * s;
            return new quaternion(a.x, a.y, a.z, c);
        }

        /// <summary>Euler angles in radians, applied in Unity's default order: z, then x, then y.</summary>
        public static quaternion Euler(float3 xyz) =>
            math.mul(AxisAngle(math.up(), xyz.y), math.mul(AxisAngle(new float3(1, 0, 0), xyz.x), AxisAngle(new float3(0, 0, 1), xyz.z)));

        public static quaternion LookRotation(float3 forward, float3 up)
        {
            float3 z = math.normalize(forward), x = math.normalize(math.cross(up, z)), y = math.cross(z, x);
            float t = x.x + y.y + z.z;
            if (t > 0)
            {
                float s = MathF.Sqrt(t + 1) * 2;
                return new quaternion((y.z - z.y) / s, (z.x - x.z) / s, (x.y - y.x) / s, s / 4);
            }
            if (x.x > y.y && x.x > z.z)
            {
                float s = MathF.Sqrt(1 + x.x - y.y - z.z) * 2;
                return new quaternion(s / 4, (y.x + x.y) / s, (z.x + x.z) / s, (y.z - z.y) / s);
            }
            if (y.y > z.z)
            {
                float s = MathF.Sqrt(1 + y.y - x.x - z.z) * 2;
                return new quaternion((y.x + x.y) / s, s / 4, (z.y + y.z) / s, (z.x - x.z) / s);
            }
            float r = MathF.Sqrt(1 + z.z - x.x - y.y) * 2;
            return new quaternion((z.x + x.z) / r, (z.y + y.z) / r, r / 4, (x.y - y.x) / r);
        }

        /// <summary>
        /// Prints (x, y, z, w). Unity's quaternion prints in the form quaternion(xf, yf, zf, wf).
        /// </summary>
        public override string ToString() => $"({value.x}, {value.y}, {value.z}, {value.w})";
    }

    public struct AABB
    {
        public float3 Center, Extents;
        public override string ToString() => $"AABB(Center: {Center}, Extents: {Extents})";
    }

    public static class AABBExtensions
    {
        public static AABB ToAABB(this Bounds b) => new AABB { Center = b.center, Extents = b.extents };
    }

    /// <summary>Named by the game's using aliases only.</summary>
    public struct Random { }

    public static partial class math
    {
        public static float3 float3(float x, float y, float z) => new float3(x, y, z);
        public static float3 float3(float v) => new float3(v);
        public static float3 up() => new float3(0, 1, 0);
        public static float radians(float d) => d * (MathF.PI / 180f);
        public static float3 radians(float3 d) => new float3(radians(d.x), radians(d.y), radians(d.z));
        public static float dot(float3 a, float3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static float3 cross(float3 a, float3 b) => new float3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        public static float lengthsq(float3 v) => dot(v, v);
        public static float length(float3 v) => MathF.Sqrt(dot(v, v));
        public static float3 normalize(float3 v) => v * (1f / length(v));
        public static float clamp(float v, float min, float max) => MathF.Max(min, MathF.Min(max, v));
        public static float3 min(float3 a, float3 b) => new float3(MathF.Min(a.x, b.x), MathF.Min(a.y, b.y), MathF.Min(a.z, b.z));
        public static float3 max(float3 a, float3 b) => new float3(MathF.Max(a.x, b.x), MathF.Max(a.y, b.y), MathF.Max(a.z, b.z));
        public static float3 floor(float3 v) => new float3(MathF.Floor(v.x), MathF.Floor(v.y), MathF.Floor(v.z));
        public static void sincos(float a, out float s, out float c) { s = MathF.Sin(a); c = MathF.Cos(a); }

        public static quaternion mul(quaternion a, quaternion b)
        {
            float4 p = a.value, q = b.value;
            return new quaternion(
                p.w * q.x + p.x * q.w + p.y * q.z - p.z * q.y,
                p.w * q.y - p.x * q.z + p.y * q.w + p.z * q.x,
                p.w * q.z + p.x * q.y - p.y * q.x + p.z * q.w,
                p.w * q.w - p.x * q.x - p.y * q.y - p.z * q.z);
        }

        public static float3 rotate(quaternion q, float3 v)
        {
            var u = q.value.xyz;
            var t = cross(u, v) * 2;
            return v + t * q.value.w + cross(u, t);
        }

        public static float3 forward(quaternion q) => rotate(q, new float3(0, 0, 1));
    }

    public static class noise
    {
        /// <summary>Classic Perlin noise: gradients hashed at the eight lattice corners, blended by the quintic fade; 0 at every lattice point.</summary>
        public static float cnoise(float3 p)
        {
            // Values differ from Unity's cnoise at the same point, because Unity builds its
            // gradients another way. The two share only the zeros at lattice points and the
            // quintic fade.
            var cell = math.floor(p);
            var f = p - cell;
            var u = f * f * f * (f * (f * 6 - 15) + 10);
            float Corner(int i, int j, int k) => Grad(Hash(cell.x + i, cell.y + j, cell.z + k), f - new float3(i, j, k));
            float Lerp(float a, float b, float t) => a + (b - a) * t;
            return Lerp(
                Lerp(Lerp(Corner(0, 0, 0), Corner(1, 0, 0), u.x), Lerp(Corner(0, 1, 0), Corner(1, 1, 0), u.x), u.y),
                Lerp(Lerp(Corner(0, 0, 1), Corner(1, 0, 1), u.x), Lerp(Corner(0, 1, 1), Corner(1, 1, 1), u.x), u.y),
                u.z);
        }

        static float Mod289(float x) => x - MathF.Floor(x / 289f) * 289f;
        static float Permute(float x) => Mod289((34f * x + 1f) * x);
        static int Hash(float x, float y, float z) => (int)Permute(Permute(Permute(Mod289(x)) + Mod289(y)) + Mod289(z)) % 12;

        /// <summary>One of the twelve cube-edge gradients, dotted with the offset d.</summary>
        static float Grad(int h, float3 d)
        {
            float a = h < 8 ? d.x : d.y, b = h < 4 ? d.y : d.z;
            return ((h & 1) == 0 ? a : -a) + ((h & 2) == 0 ? b : -b);
        }
    }
}
