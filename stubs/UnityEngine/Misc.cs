// Stand-in for the Unity engine's services around the game: Application, Debug, PlayerPrefs, Screen,
// Display, QualitySettings, Cursor, SystemInfo, Resources, TextAsset, the inspector attributes and
// UnityEngine.Assertions. Settings hold the values set on them; PlayerPrefs live in a text file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Static settings classes keep plain values with fixed defaults, and PlayerPrefs caches its
    /// file per data path, reloading it whenever persistentDataPath changes. OpenURL only logs the
    /// address, where Unity opens it, and version is always 1.0 rather than the project's version.
    /// </summary>
    public static class Application
    {
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "unity-stand-in");
        public static string dataPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Data").Replace('\\', '/');
        public static string version => "1.0";
        public static int targetFrameRate { get; set; } = -1;
        public static void Quit() => Engine.Quit();
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
    }

    public static class Debug
    {
        public static bool Quiet { get; set; }
        public static void Log(object message) { if (!Quiet) Console.WriteLine(message); }
        public static void LogWarning(object message) => Console.Error.WriteLine("WARNING: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("ERROR: " + message);
        public static void LogException(Exception exception) => Console.Error.WriteLine("EXCEPTION: " + exception);
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string file;
        static Dictionary<string, string> Values
        {
            get
            {
                var f = Path.Combine(Application.persistentDataPath, "playerprefs.txt");
                if (f != file)
                {
                    file = f;
                    values = File.Exists(f) ? File.ReadAllLines(f).Select(l => l.Split('=', 2)).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();
                }
                return values;
            }
        }
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && int.TryParse(v, out var i) ? i : defaultValue;
        /// <summary>
        /// The whole file is rewritten on every SetInt, where Unity keeps changes in memory until
        /// Save or quit.
        /// </summary>
        public static void SetInt(string key, int value) { Values[key] = value.ToString(); Save(); }
        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllLines(file, Values.Select(kv => kv.Key + "=" + kv.Value));
        }
    }

    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public RefreshRate refreshRateRatio => new RefreshRate { numerator = (uint)refreshRate, denominator = 1 };
        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    public struct RefreshRate
    {
        public uint numerator, denominator;
        public override string ToString() => (denominator == 0 ? 0 : (double)numerator / denominator).ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    public class Display
    {
        public static Display[] displays { get; } = { new Display() };
        public int systemWidth => 1920;
        public int systemHeight => 1080;
        public bool active => true;
    }

    public static class Screen
    {
        static Resolution current = new Resolution { width = 1920, height = 1080, refreshRate = 60 };
        public static int width => current.width;
        public static int height => current.height;
        public static Resolution currentResolution => current;
        public static Resolution[] resolutions => new[] { R(1280, 720), R(1600, 900), R(1920, 1080) };
        static Resolution R(int w, int h) => new Resolution { width = w, height = h, refreshRate = 60 };
        public static bool fullScreen { get; set; } = true;
        public static float dpi => 96f;
        public static float brightness { get; set; } = 1f;
        /// <summary>
        /// The new resolution takes effect at once, where Unity applies it at the end of the frame;
        /// the refresh rate stays 60.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen) { current = R(width, height); fullScreen = fullscreen; }
        /// <summary>
        /// The preferred refresh rate is ignored here, unlike Unity.
        /// </summary>
        public static void SetResolution(int width, int height, FullScreenMode mode, int preferredRefreshRate = 0) =>
            SetResolution(width, height, mode != FullScreenMode.Windowed);
    }

    public enum ShadowResolution { Low, Medium, High, VeryHigh }
    public enum SkinWeights { None = 0, OneBone = 1, TwoBones = 2, FourBones = 4, Unlimited = 255 }
    public enum AnisotropicFiltering { Disable, Enable, ForceEnable }

    public static class QualitySettings
    {
        static int level = 3;
        public static string[] names => new[] { "Low", "Normal", "High", "Ultra" };
        public static int count => names.Length;
        public static int GetQualityLevel() => level;
        /// <summary>
        /// The applyExpensiveChanges argument is ignored, and the other settings below keep their
        /// values, where Unity applies the chosen level's settings.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) => level = Math.Clamp(index, 0, count - 1);
        public static int vSyncCount { get; set; } = 1;
        public static float shadowDistance { get; set; } = 150f;
        public static int globalTextureMipmapLimit { get; set; }
        public static float streamingMipmapsMemoryBudget { get; set; } = 512f;
        public static SkinWeights skinWeights { get; set; } = SkinWeights.FourBones;
        public static ShadowResolution shadowResolution { get; set; } = ShadowResolution.High;
        public static bool realtimeReflectionProbes { get; set; } = true;
        public static int pixelLightCount { get; set; } = 4;
        public static int maximumLODLevel { get; set; }
        public static float lodBias { get; set; } = 1f;
        public static AnisotropicFiltering anisotropicFiltering { get; set; } = AnisotropicFiltering.Enable;
    }

    public enum CursorMode { Auto, ForceSoftware }
    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
        /// <summary>
        /// The body is empty, so the cursor image never changes, unlike Unity.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
    }

    public static class SystemInfo
    {
        public static int graphicsMemorySize => 4096;
        public static int systemMemorySize => 16384;
        public static string graphicsDeviceName => "Stand-in GPU";
        public static string graphicsDeviceVersion => "Stand-in 1.0";
        public static string processorType => "Stand-in CPU";
        public static int processorFrequency => 3000;
        public static int processorCount => Environment.ProcessorCount;
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static string deviceName => Environment.MachineName;
        public static string deviceModel => "PC";
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> registry = new Dictionary<string, Object>();
        public static void Register(string path, Object asset) => registry[path] = asset;
        public static Object Load(string path) => registry.TryGetValue(path, out var o) ? o : null;
        public static T GetBuiltinResource<T>(string path) where T : Object => Load(path) as T;
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteAlways : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
}

namespace UnityEngine.Assertions
{
    public static class Assert { }
}
