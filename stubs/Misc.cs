// Stand-in for UnityEngine's small services: Color, Debug, Application, Screen, Input, KeyCode and Random.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1f, 1f, 1f);
        public static Color yellow => new Color(1f, 0.92156863f, 0.015686275f);
        public static Color red => new Color(1f, 0f, 0f);
        public static Color green => new Color(0f, 1f, 0f);
        public static Color black => new Color(0f, 0f, 0f);
        public static Color clear => new Color(0f, 0f, 0f, 0f);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class Application
    {
        /// <summary>
        /// Settable and set to the working directory here; in Unity it is read-only and chosen by
        /// the platform.
        /// </summary>
        public static string persistentDataPath { get; set; } = Directory.GetCurrentDirectory();
        public static string bundleIdentifier { get; set; } = "com.example.projectchopper2";
        public static bool runInBackground { get; set; }
        public static bool HasQuit { get; set; }
        /// <summary>
        /// Prints the address instead of opening it as Unity does.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
        /// <summary>
        /// Only records the request here, while Unity closes the player.
        /// </summary>
        public static void Quit() { Console.WriteLine("Application.Quit"); HasQuit = true; }
    }

    public static class Screen
    {
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1, SystemSetting = -2;
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
    }

    public static class Input
    {
        static HashSet<KeyCode> pressed = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        public static Vector3 acceleration { get; set; }
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static void PressKey(KeyCode key) => pressed.Add(key);

        internal static void NextFrame()
        {
            (down, pressed) = (pressed, down);
            pressed.Clear();
        }

        internal static void Reset()
        {
            pressed.Clear();
            down.Clear();
            acceleration = Vector3.zero;
        }
    }

    public static class Random
    {
        /// <summary>
        /// The fixed seed 1 makes every run and every Engine.Reset give the same sequence, while
        /// Unity seeds its generator differently on each run.
        /// </summary>
        static System.Random rng = new System.Random(1);
        public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
        public static int Range(int min, int max) => min < max ? rng.Next(min, max) : min;
        internal static void Reset() => rng = new System.Random(1);
    }
}
