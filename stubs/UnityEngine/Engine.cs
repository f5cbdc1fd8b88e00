// Part of the plain Unity stand-in: engine services (Debug, Application, PlayerPrefs, Input,
// QualitySettings), inspector attributes, and the components and assets src/ uses. Nothing renders
// or plays: components keep their values.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>To standard error.</summary>
    public static class Debug
    {
        static string Text(object message) => message == null ? "Null" : message.ToString();

        public static void Log(object message) => Console.Error.WriteLine(Text(message));
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + Text(message));
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + Text(message));
        public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
    }

    public class UnassignedReferenceException : SystemException
    {
        public UnassignedReferenceException(string message) : base(message) { }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static string version => Host.Version;
        public static string persistentDataPath => Host.PersistentDataPath;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        /// <summary>
        /// Always ReachableViaLocalAreaNetwork here, unlike Unity, which reports the device's
        /// actual connection, so code that waits for NotReachable never sees it.
        /// </summary>
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>
        /// Only prints the URL to standard output, unlike Unity, which hands it to the system's
        /// browser or handler.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
        /// <summary>
        /// Only sets Host.QuitRequested for the host to read, unlike a Unity player, which exits
        /// and first sends OnApplicationQuit; nothing here sends that message.
        /// </summary>
        public static void Quit() => Host.QuitRequested = true;
    }

    /// <summary>Kept in PlayerPrefs.json under persistentDataPath: read at first use, written on
    /// every change.</summary>
    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, float> floats = new Dictionary<string, float>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }

        static Store s_Store;

        static string FilePath => Path.Combine(Host.PersistentDataPath, "PlayerPrefs.json");

        static Store Data => s_Store ?? (s_Store = (File.Exists(FilePath) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(FilePath)) : null) ?? new Store());

        internal static void Forget() => s_Store = null;

        static void Set<T>(Dictionary<string, T> map, string key, T value)
        {
            Remove(key);
            map[key] = value;
            Save();
        }

        static void Remove(string key)
        {
            Data.ints.Remove(key);
            Data.floats.Remove(key);
            Data.strings.Remove(key);
        }

        public static void SetInt(string key, int value) => Set(Data.ints, key, value);
        public static void SetFloat(string key, float value) => Set(Data.floats, key, value);
        public static void SetString(string key, string value) => Set(Data.strings, key, value);
        public static int GetInt(string key, int defaultValue = 0) => Data.ints.TryGetValue(key, out int v) ? v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Data.floats.TryGetValue(key, out float v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.strings.TryGetValue(key, out string v) ? v : defaultValue;
        public static bool HasKey(string key) => Data.ints.ContainsKey(key) || Data.floats.ContainsKey(key) || Data.strings.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            Remove(key);
            Save();
        }

        public static void DeleteAll()
        {
            s_Store = new Store();
            Save();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Host.PersistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Data, Formatting.Indented));
        }
    }

    public enum KeyCode { Tab = 9, KeypadEnter = 271 }

    /// <summary>No key is ever down.</summary>
    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => false;
    }

    public static class QualitySettings
    {
        internal static int s_Level;
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) => s_Level = index;
        public static int GetQualityLevel() => s_Level;
    }

    // ---- attributes ----

    public abstract class PropertyAttribute : Attribute { }

    /// <summary>
    /// Header, Space, Range, Tooltip and AddComponentMenu drop their constructor arguments here,
    /// unlike Unity's attributes, which keep them in public fields such as header, min, max and
    /// tooltip.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : PropertyAttribute { public SpaceAttribute(float height = 8) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    /// <summary>AddComponent adds the required component first when it is missing.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        /// <summary>
        /// Only the one-type constructor exists here; Unity's RequireComponent also takes two or
        /// three types and keeps them in m_Type1 and m_Type2.
        /// </summary>
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
        public string fileName { get; set; }
        public int order { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

    // ---- components ----

    public sealed class Camera : Behaviour
    {
        [field: SerializeField] public bool orthographic { get; set; }
        [field: SerializeField] public float orthographicSize { get; set; } = 5;

        /// <summary>The first enabled camera on an active object (there are no tags here).</summary>
        public static Camera main => Array.Find(FindObjectsOfType<Camera>(), c => c.enabled);
    }

    public class Renderer : Component
    {
        [field: SerializeField] public bool enabled { get; set; } = true;
    }

    public sealed class SpriteRenderer : Renderer
    {
        [field: SerializeField] public Color color { get; set; } = Color.white;
        [field: SerializeField] public Sprite sprite { get; set; }
    }

    public sealed class LineRenderer : Renderer
    {
        [SerializeField] Vector3[] m_Positions = new Vector3[2];

        public int positionCount { get => m_Positions.Length; set => Array.Resize(ref m_Positions, value); }
        public void SetPosition(int index, Vector3 position) => m_Positions[index] = position;
        public Vector3 GetPosition(int index) => m_Positions[index];

        public int GetPositions(Vector3[] positions)
        {
            int n = Math.Min(positions.Length, m_Positions.Length);
            Array.Copy(m_Positions, positions, n);
            return n;
        }

        [field: SerializeField] public Color startColor { get; set; } = Color.white;
        [field: SerializeField] public Color endColor { get; set; } = Color.white;
        [field: SerializeField] public float startWidth { get; set; } = 1;
        [field: SerializeField] public float endWidth { get; set; } = 1;
    }

    public sealed class AudioSource : Behaviour
    {
        [field: SerializeField] public AudioClip clip { get; set; }
        [field: SerializeField] public float volume { get; set; } = 1;
        [field: SerializeField] public bool mute { get; set; }
        public void Play() { }
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { }
    }

    public sealed class Animator : Behaviour { }

    // ---- assets ----

    public sealed class AudioClip : Object { }

    public class Font : Object { }

    public class Material : Object
    {
        public Color color { get; set; } = Color.white;
        /// <summary>
        /// SetFloat and SetColor ignore their values here, unlike Unity, where SetColor on the main
        /// color property also changes color; here color stays as it was.
        /// </summary>
        public void SetFloat(string name, float value) { }
        public void SetColor(string name, Color value) { }
    }

    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

    public enum TextureFormat { RGBA32 = 4, ETC2_RGBA8 = 47 }

    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public int anisoLevel { get; set; } = 1;
    }

    /// <summary>Keeps the image's bytes; a PNG gives its size.</summary>
    public sealed class Texture2D : Texture
    {
        byte[] m_Bytes = new byte[0];

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }

        /// <summary>False (size unchanged) unless the data is a PNG.</summary>
        public bool LoadImage(byte[] data)
        {
            // Any bytes are kept, so EncodeToPNG hands back a JPG or other file unchanged, unlike
            // Unity, which also decodes JPG data and re-encodes the pixels as PNG.
            m_Bytes = data ?? new byte[0];
            if (m_Bytes.Length < 24 || m_Bytes[0] != 0x89 || m_Bytes[1] != 'P' || m_Bytes[2] != 'N' || m_Bytes[3] != 'G')
                return false;
            width = BigEndian(16);
            height = BigEndian(20);
            return true;
        }

        int BigEndian(int i) => m_Bytes[i] << 24 | m_Bytes[i + 1] << 16 | m_Bytes[i + 2] << 8 | m_Bytes[i + 3];

        /// <summary>The bytes last loaded.</summary>
        public byte[] EncodeToPNG() => m_Bytes;
    }

    public sealed class Sprite : Object
    {
        Sprite() { }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        /// <summary>
        /// The pivot argument is dropped and Sprite has no pivot property here, unlike Unity, which
        /// stores it on the sprite.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect };
    }
}
