// Stand-in for the Unity engine, not the engine: vectors, time, input, screen, files and the
// attributes the scripts use.
using System;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => new Vector2(0, 0);
        public static Vector2 up => new Vector2(0, 1);
        public float magnitude => (float)Math.Sqrt(x * x + y * y);

        public void Normalize()
        {
            float m = magnitude;
            this = m > 1E-05f ? new Vector2(x / m, y / m) : zero;
        }

        public static Vector2 MoveTowards(Vector2 current, Vector2 target, float maxDistanceDelta)
        {
            Vector2 toTarget = new Vector2(target.x - current.x, target.y - current.y);
            float distance = toTarget.magnitude;
            return distance <= maxDistanceDelta ? target : current + toTarget * (maxDistanceDelta / distance);
        }

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator *(float d, Vector2 a) => a * d;
        /// <summary>
        /// An exact comparison here, while Unity's Vector2 == treats vectors closer than 1e-5 as
        /// equal.
        /// </summary>
        public static bool operator ==(Vector2 a, Vector2 b) => a.x == b.x && a.y == b.y;
        public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public override bool Equals(object other) => other is Vector2 v && this == v;
        public override int GetHashCode() => (x, y).GetHashCode();
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
    }

    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        /// <summary>The top bound is left out.</summary>
        public static int Range(int min, int max) => min < max ? random.Next(min, max) : min;

        /// <summary>Both bounds can come out.</summary>
        public static float Range(float min, float max) => min + (max - min) * random.Next(0x1000001) / 0x1000000;
    }

    public static class Time
    {
        internal static double now;
        public static float time => (float)now;
        public static float deltaTime { get; internal set; }
        public static float timeScale = 1f;
    }

    public struct Touch
    {
        /// <summary>
        /// Only position here; Unity's Touch also carries phase, fingerId and more.
        /// </summary>
        public Vector2 position;
    }

    public static class Input
    {
        /// <summary>Set by the host: the fingers on the screen.</summary>
        public static Touch[] touches = new Touch[0];
        public static int touchCount => touches.Length;

        public static Touch GetTouch(int index) => touches[index];
    }

    public static class Screen
    {
        public static int width = 1080;
        public static int height = 1920;
    }

    public static class Application
    {
        static string dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Game");
        /// <summary>
        /// Engine steps 1/60 second per frame whatever this holds, where Unity would aim at this
        /// rate.
        /// </summary>
        public static int targetFrameRate;

        /// <summary>A per-user folder, made when asked for; the host may point it elsewhere.</summary>
        public static string persistentDataPath
        {
            get => Directory.CreateDirectory(dataPath).FullName;
            set => dataPath = value;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class ScreenCapture
    {
        /// <summary>No renderer here: writes a blank file of that name.</summary>
        public static void CaptureScreenshot(string filename) => File.WriteAllBytes(filename, new byte[0]);
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Newtonsoft writes public properties as well as public fields and skips private fields
        /// marked with this file's SerializeField. Unity's JsonUtility writes public and
        /// [SerializeField] fields and no properties.
        /// </summary>
        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj);
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json);
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class SerializeField : Attribute { }
}
