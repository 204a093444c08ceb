// Stand-in for the Unity engine: PlayerPrefs (in memory), Debug, Application, LayerMask and SceneManager.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        internal static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value;
        public static void SetString(string key, string value) => values[key] = value;
        public static void DeleteAll() => values.Clear();
    }

    public static class Debug
    {
        public static void Log(object message) => StandIn.Driver.Output(message?.ToString() ?? "Null");
        public static void LogWarning(object message) => StandIn.Driver.Output("Warning: " + (message ?? "Null"));
        public static void LogError(object message) => StandIn.Driver.Output("Error: " + (message ?? "Null"));
        public static void LogException(Exception exception) => StandIn.Driver.Output("Exception: " + exception);
    }

    public enum RuntimePlatform { IPhonePlayer }

    public static class Application
    {
        /// <summary>
        /// Always reports IPhonePlayer, whatever the host, while Unity gives the platform that the
        /// player actually runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.IPhonePlayer;

        /// <summary>
        /// Only writes the address to the driver's output, while Unity opens it in the system's
        /// browser.
        /// </summary>
        public static void OpenURL(string url) => StandIn.Driver.Output("OpenURL: " + url);
    }

    public struct LayerMask
    {
        internal static readonly string[] names = new string[32];

        public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);

        // The engine's built-in layers.
        internal static void Reset()
        {
            Array.Clear(names, 0, names.Length);
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
        }

        static LayerMask()
        {
            Reset();
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    public abstract class PropertyAttribute : Attribute { }
    public sealed class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    public sealed class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Loaded at the end of the frame.
        public static void LoadScene(string sceneName) => Runtime.pendingScene = sceneName;
    }
}
