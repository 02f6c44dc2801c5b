// Part of the stand-in for the Unity engine: Debug, Time, Input, Random, PlayerPrefs, Application, Screen, Resources, Handheld.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Engine.Log(message);
        /// <summary>
        /// Warnings and errors print with the same "log: " prefix as Log here, whereas Unity tags
        /// each with its own log type.
        /// </summary>
        public static void LogWarning(object message) => Engine.Log(message);
        public static void LogError(object message) => Engine.Log(message);
        public static void LogException(Exception exception) => Engine.LogException(exception);
    }

    public static class Time
    {
        public static float deltaTime => Engine.s_deltaTime;
    }

    public enum KeyCode { Mouse0 = 323 }

    public static class Input
    {
        public static Vector3 mousePosition => Engine.s_mousePosition;
        public static bool GetKeyDown(KeyCode key) => key == KeyCode.Mouse0 && Engine.s_mouseDown;
        public static bool GetKeyUp(KeyCode key) => key == KeyCode.Mouse0 && Engine.s_mouseUp;
    }

    public static class Random
    {
        static System.Random s_rng = new System.Random();
        internal static void ResetState() => s_rng = new System.Random();
        public static int Range(int minInclusive, int maxExclusive) =>
            maxExclusive <= minInclusive ? minInclusive : s_rng.Next(minInclusive, maxExclusive);
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in this dictionary and are lost at exit, unlike Unity, which saves
        /// PlayerPrefs to disk.
        /// </summary>
        static readonly Dictionary<string, object> s_values = new Dictionary<string, object>();
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => s_values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static void SetInt(string key, int value) => s_values[key] = value;
        public static void DeleteAll() => s_values.Clear();
    }

    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        internal static NetworkReachability? s_reachability;
        public static string version => "1.0";
        public static int targetFrameRate { get; set; } = -1;
        public static NetworkReachability internetReachability
        {
            get => s_reachability ?? NetworkReachability.ReachableViaLocalAreaNetwork;
            set => s_reachability = value;
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object => Engine.LoadResource(path) as T;
    }

    public static class Handheld
    {
        public static void Vibrate() => Engine.WriteLine("vibrate");
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TextAreaAttribute : Attribute { public TextAreaAttribute() { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        /// <summary>
        /// The type is ignored here, whereas Unity adds the required component when this one is
        /// added.
        /// </summary>
        public RequireComponent(Type type) { }
    }
}
