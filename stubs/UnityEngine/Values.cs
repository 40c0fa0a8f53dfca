// Stand-in for the Unity engine (Unity is not on this machine): values, random numbers, curves,
// the log, PlayerPrefs and the device id.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color blue => new Color(0, 0, 1, 1);
    }

    public static class Mathf
    {
        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Cos(float f) => (float)Math.Cos(f);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        // max is left out, also when min is above it: Range(300, -300) gives -299 to 300.
        public static int Range(int min, int max) => min <= max ? (min == max ? min : random.Next(min, max)) : random.Next(max + 1, min + 1);

        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }

    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        // Straight lines between the keys, held flat beyond the first and the last.
        public float Evaluate(float time)
        {
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (time <= keys[i].time)
                    return keys[i - 1].value + (keys[i].value - keys[i - 1].value) * (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time);
            return keys[keys.Length - 1].value;
        }
    }

    public struct JointMotor2D
    {
        public float motorSpeed;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    /// <summary>
    /// Kept in memory; Save writes the file named by PLAYER_PREFS (default PlayerPrefs.txt), one
    /// "key TAB int|string TAB value" line a key, which the next run reads.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;

        static string FilePath => Environment.GetEnvironmentVariable("PLAYER_PREFS") ?? "PlayerPrefs.txt";

        static Dictionary<string, object> Values => values ??= !File.Exists(FilePath) ? new Dictionary<string, object>()
            : File.ReadAllLines(FilePath).Select(l => l.Split('\t', 3)).Where(p => p.Length == 3)
                .ToDictionary(p => p[0], p => p[1] == "int" ? int.Parse(p[2]) : (object)p[2]);

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetString(string key, string value) => Values[key] = value;

        public static void Save() =>
            File.WriteAllLines(FilePath, Values.Select(p => p.Key + "\t" + (p.Value is int ? "int" : "string") + "\t" + p.Value));

        public static void DeleteAll() => values = new Dictionary<string, object>();
    }

    public static class SystemInfo
    {
        // DEVICE_ID when set (a second player, the tests), else one id for this machine and user.
        public static string deviceUniqueIdentifier => Environment.GetEnvironmentVariable("DEVICE_ID")
            ?? Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName))).ToLowerInvariant();
    }
}
