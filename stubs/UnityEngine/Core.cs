// Stand-in for the Unity engine: Time, Application, Input, Debug, Screen, Random, Mathf, UnityException and the
// attributes the scripts carry.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        internal static float frameDelta;
        internal static bool inFixed;

        /// <summary>0 stops scaled time and FixedUpdate; Update and end-of-frame coroutines go on.</summary>
        public static float timeScale = 1f;

        public static float fixedDeltaTime => 0.02f;

        /// <summary>Scaled; inside FixedUpdate it is the fixed step, as in Unity.</summary>
        public static float deltaTime => inFixed ? fixedDeltaTime : frameDelta * timeScale;

        public static float smoothDeltaTime => deltaTime;

        public static float unscaledDeltaTime => frameDelta;

        public static float time { get; internal set; }

        internal static int frameCount;
    }

    public static class Application
    {
        /// <summary>The folder in UNITY_PERSISTENT_DATA_PATH, else one under the user's local application data.</summary>
        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "UnityStandIn");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void LoadLevel(string name) => Host.RequestLoad(name, false);

        public static void LoadLevelAdditive(string name) => Host.RequestLoad(name, true);

        public static void LoadLevelAdditiveAsync(string name) => Host.RequestLoad(name, true);

        public static void OpenURL(string url) => Debug.Log("[OpenURL] " + url);

        public static void Quit()
        {
            Debug.Log("[Application] Quit");
            Host.quit = true;
        }
    }

    public enum KeyCode
    {
        Return, Escape, LeftArrow, RightArrow
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Host.keysDown.Contains(key);

        public static bool GetKeyUp(KeyCode key) => Host.keysUp.Contains(key);
    }

    /// <summary>Writes to standard output.</summary>
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogError(object message)
        {
            Host.Errors.Add(message + "");
            Console.WriteLine("[Error] " + message);
        }

        public static void LogException(Exception e) => LogError(e);
    }

    public static class Screen
    {
        public static int width => 1920;

        public static int height => 1080;
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        public static float value => (float)random.NextDouble();

        /// <summary>min included, max excluded.</summary>
        public static int Range(int min, int max) => max <= min ? min : random.Next(min, max);

        public static float Range(float min, float max) => min + value * (max - min);
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Deg2Rad = PI / 180f;

        public static float Sin(float f) => (float)Math.Sin(f);

        public static float Cos(float f) => (float)Math.Cos(f);

        public static float Sqrt(float f) => (float)Math.Sqrt(f);

        public static float Pow(float f, float p) => (float)Math.Pow(f, p);

        public static float Abs(float f) => Math.Abs(f);

        public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;

        public static float Clamp01(float v) => Clamp(v, 0f, 1f);
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenu : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type type)
        {
        }
    }
}
