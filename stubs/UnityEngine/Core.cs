// Stand-in for the Unity engine's services: Time (simulated), Debug (the log), Application, PlayerPrefs
// (a file in the save folder), Resources (data from JSON, blank art and sound), Screen, Input and the
// inspector attributes. Not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        internal static void advance(float step)
        {
            deltaTime = step;
            time += deltaTime;
        }
        internal static void reset() { time = deltaTime = 0f; }
    }

    public static class Debug
    {
        public static void Log(object message) { EngineHost.log(message == null ? "Null" : message.ToString()); }
        public static void LogError(object message) { EngineHost.log("Error: " + message); }
        public static void LogException(Exception e) { EngineHost.log("Exception: " + e); }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor }

    public static class Application
    {
        static string persistentPath;
        /// <summary>The save folder: the host sets it (OSUMOU_SAVE_DIR or its option).</summary>
        public static string persistentDataPath
        {
            get
            {
                if (persistentPath == null) persistentPath = Environment.GetEnvironmentVariable("OSUMOU_SAVE_DIR") ?? Path.Combine(Environment.CurrentDirectory, "save");
                Directory.CreateDirectory(persistentPath);
                return persistentPath;
            }
            set { persistentPath = value; PlayerPrefs.reload(); }
        }
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
        public static NetworkReachability internetReachability
        {
            get { return EngineHost.online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
        }
        /// <summary>
        /// The platform is always LinuxPlayer here, while Unity reports the platform the game
        /// actually runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static int targetFrameRate = 30;
        public static string bundleIdentifier { get { return "com.example.osumousan"; } }
        /// <summary>
        /// The link is only written to the log, while Unity opens it in the system's browser.
        /// </summary>
        public static void OpenURL(string url) { EngineHost.log("OpenURL: " + url); }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> values;
        static string file { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        internal static void reload() { values = null; }
        static Dictionary<string, JsonElement> all
        {
            get
            {
                if (values == null)
                    values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file)) : new Dictionary<string, JsonElement>();
                return values;
            }
        }
        /// <summary>
        /// Each set writes the whole file at once, whereas Unity keeps changes in memory until Save
        /// or quit.
        /// </summary>
        static void set(string key, object v) { all[key] = JsonSerializer.SerializeToElement(v); Save(); }
        public static void Save() { File.WriteAllText(file, JsonSerializer.Serialize(all)); }
        public static bool HasKey(string key) { return all.ContainsKey(key); }
        public static void SetInt(string key, int value) { set(key, value); }
        public static int GetInt(string key, int defaultValue = 0) { return all.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? e.GetInt32() : defaultValue; }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public static class Resources
    {
        /// <summary>The folder the data ships in: Assets/Resources of the game, copied to the output.</summary>
        public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");
        internal static readonly JsonSerializerOptions json = new JsonSerializerOptions { IncludeFields = true };

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type type)
        {
            Object registered = EngineHost.registered(path);
            if (registered != null && type.IsInstanceOfType(registered)) return registered;
            string file = Path.Combine(root, path + ".json");
            if (typeof(ScriptableObject).IsAssignableFrom(type) && File.Exists(file)) return readAsset(file, type, path);
            if (type == typeof(TextAsset) && File.Exists(file)) return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
            // A sprite, sound or texture comes back for any path, even one with no asset, whereas
            // Unity's Load returns null when nothing is found.
            if (type == typeof(Sprite)) return new Sprite { name = Path.GetFileName(path) };
            if (type == typeof(AudioClip)) return new AudioClip { name = Path.GetFileName(path) };
            if (type == typeof(Texture2D)) return new Texture2D(1, 1) { name = Path.GetFileName(path) };
            return null;
        }

        /// <summary>A data asset read from JSON: Unity's field names, public fields.</summary>
        public static Object readAsset(string file, Type type, string name)
        {
            var o = (Object)JsonSerializer.Deserialize(File.ReadAllText(file), type, json);
            Serialization.applyDefaults(o);
            o.name = Path.GetFileName(name);
            return o;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(root, path);
            if (!Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta")).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => (T)Load(Path.Combine(path, Path.GetFileNameWithoutExtension(f)), typeof(T)))
                .Where(o => o != null).ToArray();
        }

        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            // The load finishes before the request is returned, so isDone is already true and
            // progress is 1, while Unity loads over later frames.
            return new ResourceRequest { asset = Load(path, type), isDone = true };
        }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is always 750 by 1334 in this stub, while Unity reports the real display or
        /// window size.
        /// </summary>
        public static int width = 750;
        public static int height = 1334;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    public static class Input
    {
        public static int touchCount { get { return EngineHost.touches.Length; } }
        public static Touch GetTouch(int index) { return EngineHost.touches[index]; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)] public sealed class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)] public sealed class MultilineAttribute : Attribute { public MultilineAttribute() { } public MultilineAttribute(int lines) { } }
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)] public sealed class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { public string menuName; public string fileName; public int order; }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }

    public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad }
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeLoadType loadType { get; }
        public RuntimeInitializeOnLoadMethodAttribute() : this(RuntimeInitializeLoadType.AfterSceneLoad) { }
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { this.loadType = loadType; }
    }
}
