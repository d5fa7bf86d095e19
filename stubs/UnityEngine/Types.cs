// Stand-in for the Unity engine: value types, time, logging, PlayerPrefs (kept in a file in the
// working folder), and blank placeholders for art (sprites, materials, textures).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public partial struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 one => new Vector2(1, 1);
        public static Vector2 negativeInfinity => new Vector2(float.NegativeInfinity, float.NegativeInfinity);
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        /// <summary>
        /// Each component is compared exactly; Unity's Vector2 == also counts vectors that are
        /// merely very close as equal.
        /// </summary>
        public static bool operator ==(Vector2 a, Vector2 b) => a.x == b.x && a.y == b.y;
        public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public override bool Equals(object o) => o is Vector2 v && v == this;
        public override int GetHashCode() => HashCode.Combine(x, y);
        public override string ToString() => $"({x:F1}, {y:F1})";
    }

    public partial struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
        public Vector3 normalized => magnitude == 0 ? zero : this / magnitude;
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
        /// <summary>
        /// The comparison is exact here as well, where Unity's Vector3 == is approximate.
        /// </summary>
        public static bool operator ==(Vector3 a, Vector3 b) => a.x == b.x && a.y == b.y && a.z == b.z;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public override bool Equals(object o) => o is Vector3 v && v == this;
        public override int GetHashCode() => HashCode.Combine(x, y, z);
        public override string ToString() => $"({x:F1}, {y:F1}, {z:F1})";
    }

    public partial struct Vector4
    {
        public float x, y, z, w;

        public Vector4(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }
    }

    public partial struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0, 0, 0, 1);
        public Vector3 eulerAngles { get; set; }
        /// <summary>
        /// This only records the angles and sets w to 1, leaving x, y and z at 0, while Unity works
        /// out the rotation's components from the angles.
        /// </summary>
        public static Quaternion Euler(float x, float y, float z) => new Quaternion { w = 1, eulerAngles = new Vector3(x, y, z) };
        public static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);
    }

    public partial struct Rect
    {
        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public float x { get; set; }
        public float y { get; set; }
        public float width { get; set; }
        public float height { get; set; }
    }

    public partial struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white => new Color(1, 1, 1);
        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
        public static bool operator ==(Color x, Color y) => x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a;
        public static bool operator !=(Color x, Color y) => !(x == y);
        public override bool Equals(object o) => o is Color c && c == this;
        public override int GetHashCode() => HashCode.Combine(r, g, b, a);
    }

    public partial struct Color32
    {
        public byte r, g, b, a;

        public Color32(byte r, byte g, byte b, byte a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public static partial class Mathf
    {
        public static float Clamp01(float v) => Math.Clamp(v, 0f, 1f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static float Abs(float v) => Math.Abs(v);
        public static int Max(int a, int b) => Math.Max(a, b);
        public static int CeilToInt(float v) => (int)MathF.Ceiling(v);
        public static int FloorToInt(float v) => (int)MathF.Floor(v);
        public static int RoundToInt(float v) => (int)MathF.Round(v);
        public static float Ceil(float v) => MathF.Ceiling(v);
        public static float Floor(float v) => MathF.Floor(v);
        public static float Sin(float v) => MathF.Sin(v);
    }

    public static partial class Random
    {
        static readonly System.Random rng = new System.Random();
        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
    }

    public static partial class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static partial class Debug
    {
        /// <summary>Where the log goes; the host prints it to standard error.</summary>
        public static Action<string> Sink = _ => { };

        /// <summary>
        /// Unless the host sets Sink, every message is dropped; Unity writes it to the console and
        /// the log file.
        /// </summary>
        public static void Log(object message) => Sink(message?.ToString());
        public static void LogError(object message) => Sink("Error: " + message);
        public static void LogException(Exception e) => Sink("Exception: " + e);
    }

    /// <summary>Saved settings, kept as JSON in a file in the working folder.</summary>
    public static partial class PlayerPrefs
    {
        static Dictionary<string, object> values;

        static string FilePath => Path.Combine(Engine.DataFolder, "PlayerPrefs.json");

        static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(FilePath)
                        ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, object>();
                }
                return values;
            }
        }

        /// <summary>Forgets what was read, so the file is read again.</summary>
        public static void Reload() => values = null;

        static void Set(string key, object v)
        {
            Values[key] = v;
            // Every setting is written to the file at once, whereas Unity keeps changes in memory
            // until Save or quit.
            Save();
        }

        public static void Save() => File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values));

        public static void SetString(string key, string v) => Set(key, v);
        public static void SetInt(string key, int v) => Set(key, v);
        public static string GetString(string key, string def = "") => Values.TryGetValue(key, out var v) ? v?.ToString() : def;
        public static int GetInt(string key, int def = 0) => Values.TryGetValue(key, out var v) ? Convert.ToInt32(v) : def;
    }

    public static partial class Application
    {
        public static string persistentDataPath => Engine.DataFolder;
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "Assets");

        /// <summary>Set by the host when the game asks to quit.</summary>
        public static bool quitRequested { get; private set; }

        /// <summary>
        /// This only raises the flag; Unity ends the player itself.
        /// </summary>
        public static void Quit() => quitRequested = true;

        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
    }

    public static partial class Screen
    {
        /// <summary>
        /// The size is always 1920 by 1080, unlike Unity, which reports the real window.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    /// <summary>Blank placeholder art, named as asked.</summary>
    public partial class Texture : Object
    {
        public int width { get; } = 1;
        public int height { get; } = 1;
    }

    public partial class Texture2D : Texture
    {
        public Texture2D(int width, int height) : base(width, height)
        {
        }
    }

    public enum SpriteMeshType
    {
        Tight
    }

    public partial class Sprite : Object
    {
        public Texture2D texture { get; internal set; }
        /// <summary>
        /// The rect is always (0, 0, 1, 1), and Create ignores the rect, pivot and other settings
        /// passed in; in Unity a sprite's rect is the one given to Create.
        /// </summary>
        public Rect rect => new Rect(0, 0, 1, 1);

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100, uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight, Vector4 border = default)
        {
            return new Sprite { texture = texture, name = texture?.name };
        }
    }

    public partial class Shader : Object
    {
        /// <summary>
        /// Any name yields a new shader; Unity returns null when no shader of that name exists.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public partial class Material : Object
    {
        public Material(Shader shader)
        {
            this.shader = shader;
        }

        /// <summary>
        /// Only the shader and the name are copied; Unity's copy constructor also copies the
        /// source's properties.
        /// </summary>
        public Material(Material source)
        {
            shader = source?.shader;
            name = source?.name;
        }

        public Shader shader { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public partial class SerializeField : Attribute
    {
    }
}
