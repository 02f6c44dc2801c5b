// Part of the stand-in for the Unity engine: Debug, Time, Input, Random, PlayerPrefs, Application, Screen, Resources, Handheld.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Engine.Log(message);
        public static void LogWarning(object message) => Engine.Log(message);
        public static void LogError(object message) => Engine.Log(message);
        public static void LogException(Exception exception) => Engine.LogException(exception);
    }

    public static class Time
    {
        public static float time => (float)Engine.s_time;
        public static float deltaTime => Engine.s_deltaTime;
        public static float fixedDeltaTime => Engine.FixedStep;
        public static int frameCount => Engine.s_frame;
    }

    public enum KeyCode { None = 0, Mouse0 = 323 }

    public static class Input
    {
        public static Vector3 mousePosition => Engine.s_mousePosition;
        public static bool GetKeyDown(KeyCode key) => key == KeyCode.Mouse0 && Engine.s_mouseDown;
        public static bool GetKeyUp(KeyCode key) => key == KeyCode.Mouse0 && Engine.s_mouseUp;
        public static bool GetKey(KeyCode key) => key == KeyCode.Mouse0 && Engine.s_mouseHeld;
    }

    public static class Random
    {
        static System.Random s_rng = new System.Random();
        internal static void ResetState() => s_rng = new System.Random();
        public static void InitState(int seed) => s_rng = new System.Random(seed);
        public static float value => (float)s_rng.NextDouble();
        public static int Range(int minInclusive, int maxExclusive) =>
            maxExclusive <= minInclusive ? minInclusive : s_rng.Next(minInclusive, maxExclusive);
        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + (float)s_rng.NextDouble() * (maxInclusive - minInclusive);
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> s_values = new Dictionary<string, object>();
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => s_values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static void SetInt(string key, int value) => s_values[key] = value;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => s_values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static void SetFloat(string key, float value) => s_values[key] = value;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => s_values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetString(string key, string value) => s_values[key] = value ?? "";
        public static bool HasKey(string key) => s_values.ContainsKey(key);
        public static void DeleteKey(string key) => s_values.Remove(key);
        public static void DeleteAll() => s_values.Clear();
        public static void Save() { }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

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
    public sealed class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type type) { }
        public RequireComponent(Type type, Type type2) { }
    }
}
