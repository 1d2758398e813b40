// Stand-in for the Unity engine: vectors, rotations, time and random numbers.
using System;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 right => new Vector3(1.0f, 0.0f, 0.0f);
        public static Vector3 up => new Vector3(0.0f, 1.0f, 0.0f);
        public static Vector3 forward => new Vector3(0.0f, 0.0f, 1.0f);

        public float magnitude => (float)Math.Sqrt(Dot(this, this));

        public Vector3 normalized => this.magnitude > 1E-05f ? this * (1.0f / this.magnitude) : new Vector3();

        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;

        public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

        public static Vector3 RotateTowards(Vector3 current, Vector3 target, float maxRadiansDelta, float maxMagnitudeDelta)
        {
            float angle = (float)Math.Acos(Math.Clamp(Dot(current.normalized, target.normalized), -1.0f, 1.0f));
            Vector3 direction = angle <= maxRadiansDelta ? target.normalized
                : Quaternion.AngleAxis(maxRadiansDelta * 180.0f / (float)Math.PI, Cross(current, target)) * current.normalized;
            float length = current.magnitude + Math.Clamp(target.magnitude - current.magnitude, -maxMagnitudeDelta, maxMagnitudeDelta);
            return direction * length;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    }

    public struct Quaternion
    {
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

        public static Quaternion identity => new Quaternion(0.0f, 0.0f, 0.0f, 1.0f);

        /// <summary>
        /// Degrees, in Unity's order: Z, then X, then Y; each within 0..360.
        /// </summary>
        public Vector3 eulerAngles
        {
            get
            {
                double pitch = Math.Asin(Math.Clamp(2.0f * (this.w * this.x - this.y * this.z), -1.0f, 1.0f));
                double yaw = Math.Atan2(2.0f * (this.w * this.y + this.x * this.z), 1.0f - 2.0f * (this.x * this.x + this.y * this.y));
                double roll = Math.Atan2(2.0f * (this.w * this.z + this.x * this.y), 1.0f - 2.0f * (this.x * this.x + this.z * this.z));
                return new Vector3(Degrees(pitch), Degrees(yaw), Degrees(roll));
            }
        }

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            Vector3 n = axis.normalized;
            double half = angle * Math.PI / 360.0;
            float s = (float)Math.Sin(half);
            return new Quaternion(n.x * s, n.y * s, n.z * s, (float)Math.Cos(half));
        }

        public static Quaternion LookRotation(Vector3 forward)
        {
            Vector3 f = forward.normalized;
            float yaw = (float)(Math.Atan2(f.x, f.z) * 180.0 / Math.PI);
            float pitch = (float)(-Math.Asin(f.y) * 180.0 / Math.PI);
            return AngleAxis(yaw, Vector3.up) * AngleAxis(pitch, Vector3.right);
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
            Vector3 t = Vector3.Cross(u, point) * 2.0f;
            return point + t * rotation.w + Vector3.Cross(u, t);
        }

        static float Degrees(double radians)
        {
            float degrees = (float)(radians * 180.0 / Math.PI) % 360.0f;
            return degrees < 0.0f ? degrees + 360.0f : degrees;
        }
    }

    public static class Time
    {
        /// <summary>
        /// Set only by Host.Step, so every frame lasts exactly the dt passed there, whereas Unity
        /// measures real frame time.
        /// </summary>
        public static float deltaTime { get; internal set; }
    }

    public static class Random
    {
        static System.Random generator = new System.Random();

        public static int seed
        {
            // System.Random stands in for Unity's own generator, so a given seed gives a different
            // sequence than in Unity, and there is no seed getter here.
            set { generator = new System.Random(value); }
        }

        /// <summary>
        /// The max is exclusive, as in Unity's int overload.
        /// </summary>
        public static int Range(int min, int max) => generator.Next(min, max);
    }
}
