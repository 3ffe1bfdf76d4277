// Stand-in for the Unity engine's runtime services (UnityEngine.dll): clock, input, log, settings,
// resources, rendering, audio and particle state. No screen, no sound device: state is kept and
// what would be seen or heard is printed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using UnityEngine.Audio;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float fixedDeltaTime = 0.02f;
        public static float timeScale = 1f;
        public static float realtimeSinceStartup { get; private set; }
        static float fixedTime, frameDelta;

        internal static void Reset() { time = deltaTime = realtimeSinceStartup = fixedTime = 0; timeScale = 1f; }
        internal static void BeginFrame(float dt)
        {
            // realtimeSinceStartup grows only by the dt the host passes in, not by wall-clock time
            // as in Unity.
            realtimeSinceStartup += dt;
            frameDelta = dt * timeScale;
            time += frameDelta;
        }
        internal static bool TakeFixedStep()
        {
            if (timeScale <= 0 || fixedTime + fixedDeltaTime > time + 1e-5f) return false;
            fixedTime += fixedDeltaTime;
            deltaTime = fixedDeltaTime;
            return true;
        }
        internal static void EndFixedSteps() { deltaTime = frameDelta; }
    }

    public enum KeyCode { None, Space, Escape, LeftArrow, RightArrow, UpArrow, DownArrow, B, R, T }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch { public TouchPhase phase; public Vector2 position; }

    /// <summary>Input of one frame, as the host sets it.</summary>
    public static class Input
    {
        public static HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
        public static HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
        public static HashSet<int> mouseButtonsUp = new HashSet<int>();
        public static Vector3 mousePosition;
        public static Touch[] touches = new Touch[0];
        public static Vector3 acceleration;
        public static int touchCount { get { return touches.Length; } }
        public static bool GetKey(KeyCode key) { return keysHeld.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }
        public static bool GetMouseButtonUp(int button) { return mouseButtonsUp.Contains(button); }
        /// <summary>Ends what lasts one frame: released keys, clicks and touches.</summary>
        public static void Clear() { keysUp.Clear(); mouseButtonsUp.Clear(); touches = new Touch[0]; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogException(Exception e) { Engine.exceptionPrinter(e); }
    }

    public static class Application
    {
        static string dataPath = Path.Combine(Path.GetTempPath(), "player-data");
        /// <summary>The player's data folder, set by the host; it always exists, as on a device.</summary>
        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(dataPath); return dataPath; }
            set { dataPath = value; }
        }
        /// <summary>
        /// Always false here; Unity returns true while running inside the editor.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static int targetFrameRate = -1;
        public static void Quit() { Engine.quitRequested = true; Console.WriteLine("Application.Quit"); }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed, settable sizes; in Unity these are read-only and report the actual screen or
        /// window.
        /// </summary>
        public static int width = 720;
        public static int height = 1280;
    }

    /// <summary>Settings kept in a file in persistentDataPath, written through on every change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = File.Exists(FilePath)
                        ? File.ReadAllLines(FilePath).Select(l => l.Split('\t')).ToDictionary(p => p[0], p => p[1])
                        : new Dictionary<string, string>();
                }
                return values;
            }
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static int GetInt(string key) { string v; return Values.TryGetValue(key, out v) ? (int)float.Parse(v, CultureInfo.InvariantCulture) : 0; }
        public static float GetFloat(string key) { string v; return Values.TryGetValue(key, out v) ? float.Parse(v, CultureInfo.InvariantCulture) : 0f; }
        public static void SetInt(string key, int value) { Values[key] = value.ToString(CultureInfo.InvariantCulture); Save(); }
        public static void SetFloat(string key, float value) { Values[key] = value.ToString("R", CultureInfo.InvariantCulture); Save(); }
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, Values.Select(p => p.Key + "\t" + p.Value));
        }
    }

    /// <summary>Loads the blank placeholder assets of the project's Resources folder.</summary>
    public static class Resources
    {
        public static string folder = Path.Combine(AppContext.BaseDirectory, "Resources");
        static Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            Object asset;
            if (loaded.TryGetValue(path, out asset)) return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
            string dir = Path.Combine(folder, Path.GetDirectoryName(path));
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            if (file == null) return null;
            switch (Path.GetExtension(file))
            {
                case ".mat": asset = new Material(); break;
                case ".physicMaterial": asset = new PhysicMaterial(); break;
                // Any PNG loads as a blank 1×1 texture whatever the file holds, unlike Unity,
                // which loads the image itself.
                case ".png": asset = new Texture2D(1, 1); break;
                case ".mixer": asset = new AudioMixer(File.ReadAllLines(file)); break;
                default: return null;
            }
            asset.name = Path.GetFileName(path);
            loaded[path] = asset;
            return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
        }
    }

    public static class LayerMask
    {
        // Unity's built-in layers, then the project's own layers (project settings)
        public static string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        public static int NameToLayer(string layerName) { return Array.IndexOf(layers, layerName); }
    }

    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public class Material : Object
    {
        public Color color = Color.white;
        public int renderQueue = 2000;
        public Vector2 textureScale, textureOffset;
        public Material() { }
        /// <summary>
        /// The copy takes only name, colour and render queue, so textureScale and textureOffset
        /// start unset, whereas a Unity material copy keeps every property.
        /// </summary>
        public Material(Material source) { name = source.name; color = source.color; renderQueue = source.renderQueue; }
        /// <summary>
        /// The property name is ignored, so one scale and one offset serve all texture properties,
        /// unlike Unity, which keeps them per property.
        /// </summary>
        public void SetTextureScale(string propertyName, Vector2 scale) { textureScale = scale; }
        public void SetTextureOffset(string propertyName, Vector2 offset) { textureOffset = offset; }
    }

    public class PhysicMaterial : Object { }

    public class Texture2D : Object
    {
        public int width, height;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        /// <summary>
        /// Empty: no pixels are read, unlike Unity, which copies from the active render target into
        /// the texture.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        /// <summary>A PNG of the texture's blank (transparent black) pixels.</summary>
        public byte[] EncodeToPNG()
        {
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            MemoryStream header = new MemoryStream();
            header.Write(BigEndian(width), 0, 4);
            header.Write(BigEndian(height), 0, 4);
            header.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5); // 8 bits, RGBA
            Chunk(png, "IHDR", header.ToArray());
            MemoryStream pixels = new MemoryStream();
            using (ZLibStream zlib = new ZLibStream(pixels, CompressionLevel.Optimal, true))
            {
                byte[] row = new byte[1 + width * 4]; // filter byte 0, then blank pixels
                for (int y = 0; y < height; y++) zlib.Write(row, 0, row.Length);
            }
            Chunk(png, "IDAT", pixels.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static byte[] BigEndian(int value) { return new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value }; }

        static void Chunk(Stream png, string type, byte[] data)
        {
            byte[] typeAndData = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            uint crc = 0xFFFFFFFF;
            foreach (byte b in typeAndData)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            png.Write(BigEndian(data.Length), 0, 4);
            png.Write(typeAndData, 0, typeAndData.Length);
            png.Write(BigEndian((int)~crc), 0, 4);
        }
    }

    public class Sprite : Object
    {
        public Rect rect;
        public Vector2 pivot;
        public Texture2D texture;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture == null ? null : texture.name }; }
    }

    public static class RenderSettings { public static Material skybox; }

    public class Renderer : Component
    {
        Material[] shared = { new Material() };
        [NonSerialized] Material[] instances;
        public Material[] sharedMaterials { get { return (Material[])shared.Clone(); } set { shared = (Material[])value.Clone(); instances = null; } }
        public Material sharedMaterial { get { return shared[0]; } set { sharedMaterials = new[] { value }; } }
        public Material material { get { return materials[0]; } set { sharedMaterial = value; } }
        public Material[] materials
        {
            get
            {
                // The copies are kept beside shared, so sharedMaterial still returns the original
                // after material or materials is read; in Unity reading them puts the copies in
                // place of the shared materials.
                if (instances == null) instances = shared.Select(m => m == null ? null : new Material(m)).ToArray();
                return (Material[])instances.Clone();
            }
            set { shared = (Material[])value.Clone(); instances = null; }
        }
    }
    public class Animator : Behaviour
    {
        [NonSerialized] Dictionary<string, int> ints = new Dictionary<string, int>();
        [NonSerialized] public List<string> triggers = new List<string>();
        /// <summary>
        /// Triggers are only appended to this list, with no state machine here to act on them as
        /// Unity's Animator does.
        /// </summary>
        public void SetTrigger(string name) { triggers.Add(name); }
        public void SetInteger(string name, int value) { ints[name] = value; }
        public int GetInteger(string name) { int v; ints.TryGetValue(name, out v); return v; }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1f, volume = 1f;
        public bool loop, playOnAwake = true;
        public AudioMixerGroup outputAudioMixerGroup;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying is set here and never cleared, since nothing stops or ends the clip; in Unity
        /// it turns false when a non-looping clip finishes.
        /// </summary>
        public void Play() { isPlaying = true; Console.WriteLine("[audio] play " + ClipName(clip) + " on " + gameObject.name); }
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        /// <summary>
        /// volumeScale is ignored and only a line is printed, unlike Unity, which scales the
        /// one-shot's volume by it.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale) { Console.WriteLine("[audio] " + ClipName(clip) + " once on " + gameObject.name); }
        static string ClipName(AudioClip c) { return c == null ? "(no clip)" : c.name; }
    }

    public class Gradient
    {
        public GradientColorKey[] colorKeys = new GradientColorKey[0];
        public GradientAlphaKey[] alphaKeys = new GradientAlphaKey[0];
        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys) { this.colorKeys = colorKeys; this.alphaKeys = alphaKeys; }
    }
    public struct GradientColorKey { public Color color; public float time; public GradientColorKey(Color col, float time) { color = col; this.time = time; } }
    public struct GradientAlphaKey { public float alpha, time; public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; } }

    public class ParticleSystem : Component
    {
        public Color startColor = Color.white;
        public bool isPlaying { get; private set; }
        public float time;
        [NonSerialized] ColorOverLifetimeModule module;
        public ColorOverLifetimeModule colorOverLifetime { get { return module ?? (module = new ColorOverLifetimeModule()); } }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Clear() { time = 0; }
        public void Simulate(float t) { Simulate(t, true, true); }
        public void Simulate(float t, bool withChildren, bool restart) { time = restart ? t : time + t; isPlaying = false; }

        public class ColorOverLifetimeModule { public MinMaxGradient color; }
        public struct MinMaxGradient
        {
            public Gradient gradientMin, gradientMax;
            public MinMaxGradient(Gradient min, Gradient max) { gradientMin = min; gradientMax = max; }
        }
    }

    public class Canvas : Behaviour { }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }

    /// <summary>The mixer asset: its groups and exposed parameters come from the placeholder file.</summary>
    public class AudioMixer : Object
    {
        List<AudioMixerGroup> groups = new List<AudioMixerGroup>();
        Dictionary<string, float> exposed = new Dictionary<string, float>();

        internal AudioMixer(string[] lines)
        {
            foreach (string line in lines)
            {
                string[] parts = line.Split(':');
                if (parts.Length < 2) continue;
                foreach (string item in parts[1].Split(',').Select(s => s.Trim()).Where(s => s.Length > 0))
                    if (parts[0].Trim() == "groups") groups.Add(new AudioMixerGroup { name = item });
                    else if (parts[0].Trim() == "exposed") exposed[item] = 0f;
            }
        }

        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            return groups.Where(g => g.name.Split('/').Contains(subPath) || g.name.StartsWith(subPath)).ToArray();
        }

        public bool SetFloat(string name, float value)
        {
            if (!exposed.ContainsKey(name)) return false;
            exposed[name] = value;
            return true;
        }

    }
}
