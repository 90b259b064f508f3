// Stand-in for the engine's plain services (UnityEngine): Debug, Time, Screen, Mathf, Random,
// Application, PlayerPrefs (kept in a file), Resources (files under Resources/ beside the program),
// WWW (local files only) and the value types the scripts use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>Where log lines go; standard error unless the host or a test points it elsewhere.</summary>
        public static Action<string> logHandler = line => Console.Error.WriteLine(line);
        public static void Log(object message) => logHandler("[log] " + message);
        public static void LogWarning(object message) => logHandler("[warning] " + message);
        public static void LogError(object message) => logHandler("[error] " + message);
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        /// <summary>
        /// Follows the simulated clock that Advance moves, not real elapsed time as in Unity, so it
        /// and time always read the same value.
        /// </summary>
        public static float realtimeSinceStartup => time;
        public static int frameCount { get; private set; }
        internal static void Advance(float dt)
        {
            time += dt;
            deltaTime = dt;
            frameCount++;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// These are fixed, writable numbers here, whereas Unity reports the real screen size
        /// through read-only properties.
        /// </summary>
        public static int width = 960;
        public static int height = 640;
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public static float Abs(float f) => Math.Abs(f);
        public static int Abs(int i) => Math.Abs(i);
        public static float Min(float a, float b) => Math.Min(a, b);
        public static int Min(int a, int b) => Math.Min(a, b);
        public static float Max(float a, float b) => Math.Max(a, b);
        public static int Max(int a, int b) => Math.Max(a, b);
        public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
        public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
        public static float Clamp01(float v) => Clamp(v, 0f, 1f);
        public static int CeilToInt(float f) => (int)Math.Ceiling(f);
        public static int FloorToInt(float f) => (int)Math.Floor(f);
        public static int RoundToInt(float f) => (int)Math.Round(f);
        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
    }

    public static class Random
    {
        static System.Random _random = new System.Random();
        public static int seed { set => _random = new System.Random(value); }
        /// <summary>The upper bound is excluded for ints, included for floats, as in the engine.</summary>
        public static int Range(int min, int max) => max <= min ? min : _random.Next(min, max);
        /// <summary>
        /// NextDouble stays below 1, so max itself is never returned here, nor is 1 returned by
        /// value, while Unity can return both.
        /// </summary>
        public static float Range(float min, float max) => min + (float)_random.NextDouble() * (max - min);
        public static float value => (float)_random.NextDouble();
    }

    public static class Application
    {
        public static string loadedLevelName { get; internal set; } = string.Empty;
        /// <summary>Set by Quit; the host ends when it sees it.</summary>
        public static bool quitRequested;
        /// <summary>Where saved data and the stand-ins' files live: GAME_DATA_DIR, or gamedata/ in the working folder.</summary>
        public static string persistentDataPath =>
            Path.GetFullPath(Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? "gamedata");

        public static void LoadLevel(string name) => EngineLoop._levelToLoad = name;
        /// <summary>
        /// This only logs here; Unity loads the scene on top of the current one, and Unity's
        /// OpenURL opens the address.
        /// </summary>
        public static void LoadLevelAdditive(string name) => Debug.Log("level added: " + name);
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
        public static void Quit() => quitRequested = true;
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> _prefs;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        static Dictionary<string, string> Prefs
        {
            get
            {
                if (_prefs != null) return _prefs;
                _prefs = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0) _prefs[line.Substring(0, tab)] = line.Substring(tab + 1).Replace("\\n", "\n").Replace("\\\\", "\\");
                    }
                return _prefs;
            }
        }

        /// <summary>Forgets what was read, so the file is read again (a new run).</summary>
        public static void Reload() => _prefs = null;

        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static string GetString(string key, string defaultValue = "") => Prefs.TryGetValue(key, out string v) ? v : defaultValue;
        public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue;
        /// <summary>
        /// Each change is written to the file at once, whereas Unity keeps changes in memory until
        /// Save or quitting.
        /// </summary>
        public static void SetString(string key, string value) { Prefs[key] = value; Save(); }
        public static void SetInt(string key, int value) => SetString(key, value.ToString());
        public static void DeleteKey(string key) { Prefs.Remove(key); Save(); }

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllLines(FilePath, Prefs.Select(p => p.Key + "\t" + p.Value.Replace("\\", "\\\\").Replace("\n", "\\n")));
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public static class Resources
    {
        /// <summary>The Resources folder copied beside the program.</summary>
        public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>A text file under Resources (any extension) as a TextAsset; null when there is none.</summary>
        public static Object Load(string path)
        {
            string dir = Path.Combine(root, Path.GetDirectoryName(path) ?? string.Empty);
            if (!Directory.Exists(dir)) return null;
            string file = Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault();
            return file == null ? null : new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
        }
        /// <summary>
        /// Only TextAsset ever comes back, so asking for another type, such as Texture2D, gives
        /// null even when a file exists; Unity loads the asset of the asked type.
        /// </summary>
        public static T Load<T>(string path) where T : Object => Load(path) as T;

        /// <summary>Every text file in a folder under Resources.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(root, path);
            if (!Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir).OrderBy(f => f)
                .Select(f => new TextAsset { name = Path.GetFileNameWithoutExtension(f), text = File.ReadAllText(f) }).OfType<T>().ToArray();
        }
    }

    public class WWW : IWaitable
    {
        public string url { get; }
        public string error { get; }
        public byte[] bytes { get; }
        public WWW(string url)
        {
            this.url = url;
            string path = url != null && url.StartsWith("file://") ? url.Substring(7) : url;
            try { bytes = File.ReadAllBytes(path); }
            catch (Exception e) { error = "only local files can be had here: " + e.Message; }
        }
        /// <summary>
        /// The file is read in the constructor, so the request is always finished; Unity fetches
        /// over the network, and its isDone stays false until the fetch ends.
        /// </summary>
        public bool isDone => true;
        public string text => bytes == null ? string.Empty : System.Text.Encoding.UTF8.GetString(bytes);
        /// <summary>
        /// This is a blank 64x64 texture named after the URL, whereas Unity decodes the downloaded
        /// image.
        /// </summary>
        public Texture2D texture => new Texture2D(64, 64) { name = Path.GetFileName(url) };
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    /// <summary>A blank placeholder texture: a name and a size, no pixels.</summary>
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0, 0);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
    }

    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public float xMin => x;
        public float yMin => y;
        public float xMax => x + width;
        public float yMax => y + height;
        public bool Contains(Vector2 p) => p.x >= x && p.x < x + width && p.y >= y && p.y < y + height;
        public override string ToString() => $"({x:0.#},{y:0.#} {width:0.#}x{height:0.#})";
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1);
        public static Color black => new Color(0, 0, 0);
        public static Color red => new Color(1, 0, 0);
        public static Color green => new Color(0, 1, 0);
        public static Color yellow => new Color(1, 0.92f, 0.016f);
        public static Color gray => new Color(0.5f, 0.5f, 0.5f);
        public static Color clear => new Color(0, 0, 0, 0);
    }

    /// <summary>Scale and translation are all the GUI needs of a matrix here.</summary>
    public struct Matrix4x4
    {
        public float m00, m11, m22, m03, m13, m23;
        public static Matrix4x4 identity => new Matrix4x4 { m00 = 1, m11 = 1, m22 = 1 };
        /// <summary>
        /// The rotation is ignored here, whereas Unity's TRS applies it.
        /// </summary>
        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s) =>
            new Matrix4x4 { m00 = s.x, m11 = s.y, m22 = s.z, m03 = pos.x, m13 = pos.y, m23 = pos.z };
        public Vector3 MultiplyPoint3x4(Vector3 p) => new Vector3(m00 * p.x + m03, m11 * p.y + m13, m22 * p.z + m23);
    }

    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) : this(time, value, 0, 0) { }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
        }
    }

    /// <summary>Hermite interpolation between keys, clamped outside them, as the engine's curves.</summary>
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys.OrderBy(k => k.time).ToArray(); }

        public float Evaluate(float t)
        {
            if (keys.Length == 0) return 0;
            if (t <= keys[0].time) return keys[0].value;
            if (t >= keys[keys.Length - 1].time) return keys[keys.Length - 1].value;
            int i = 0;
            while (keys[i + 1].time < t) i++;
            Keyframe k0 = keys[i], k1 = keys[i + 1];
            float dt = k1.time - k0.time, u = (t - k0.time) / dt, u2 = u * u, u3 = u2 * u;
            return (2 * u3 - 3 * u2 + 1) * k0.value + (u3 - 2 * u2 + u) * dt * k0.outTangent
                 + (-2 * u3 + 3 * u2) * k1.value + (u3 - u2) * dt * k1.inTangent;
        }
    }
}
