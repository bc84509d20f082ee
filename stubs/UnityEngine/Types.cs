// Stand-in for the Unity engine, not Unity itself: the values, assets and services the game's
// scripts use. Sound, particles and animation only record that they played.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public record struct Vector2(float x, float y)
    {
        public static Vector2 zero => default;
        public static Vector2 right => new Vector2(1, 0);
        public static Vector2 left => new Vector2(-1, 0);
        public static Vector2 up => new Vector2(0, 1);
        public static Vector2 down => new Vector2(0, -1);
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
    }
    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    }
    /// <summary>
    /// identity is only the all-default value here; Unity's identity is the rotation (0, 0, 0, 1).
    /// </summary>
    public struct Quaternion { public static Quaternion identity => default; }

    public static class Time { public static float timeScale = 1, deltaTime, time; }

    /// <summary>Kept as key=value lines in PlayerPrefs.txt in the working folder.</summary>
    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.txt";
        static Dictionary<string, string> prefs;
        static Dictionary<string, string> Prefs => prefs ??= File.Exists(FileName)
            ? File.ReadAllLines(FileName).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();
        public static int GetInt(string key) => Prefs.TryGetValue(key, out var v) ? int.Parse(v) : 0;
        public static string GetString(string key) => Prefs.GetValueOrDefault(key, "");
        /// <summary>
        /// The stub writes the file on every change; Unity writes its preferences on Save or on
        /// quit.
        /// </summary>
        public static void SetInt(string key, int value) { Prefs[key] = value.ToString(); Save(); }
        public static void DeleteKey(string key) { Prefs.Remove(key); Save(); }
        static void Save() => File.WriteAllLines(FileName, Prefs.Select(p => p.Key + "=" + p.Value));
    }

    /// <summary>Text assets are the files of the game's Assets/Resources; any other asset is a blank placeholder prefab, one per name.</summary>
    public static class Resources
    {
        static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T) == typeof(TextAsset))
                return new TextAsset { text = File.ReadAllText(Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources"), path + ".*")[0]) } as T;
            // Any path yields a blank prefab here, while Unity returns null for a path with no
            // asset.
            if (!prefabs.TryGetValue(path, out var prefab)) prefabs[path] = prefab = new GameObject(path, null, false);
            return prefab as T;
        }
    }
    public class TextAsset : Object { public string text; }

    public static class Application
    {
        public static int loadedLevel;
        public static event Action quitting;
        /// <summary>
        /// Only raises quitting here; Unity also ends the player outside the editor.
        /// </summary>
        public static void Quit() => quitting?.Invoke();
        public static void LoadLevel(int index) => PlayerLoop.Load(index);
        public static void LoadLevel(string name) => LoadLevel(SceneManagement.SceneManager.Scenes.FindIndex(s => s.name == name));
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public int pixelWidth = 1280, pixelHeight = 720;
        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();
    }
    public class Renderer : Behaviour { public Material material; }
    public class SpriteRenderer : Renderer { }
    public class Material : Object
    {
        Vector2 offset;
        public Vector2 GetTextureOffset(string name) => offset;
        public void SetTextureOffset(string name, Vector2 value) => offset = value;
    }
    public class AudioClip : Object { }
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool isPlaying;
        public void Play() => isPlaying = true;
    }
    public class ParticleSystem : Component
    {
        public bool isPlaying;
        public void Play() => isPlaying = true;
    }
    public class Animator : Behaviour { }
    public class Collider2D : Behaviour { }
    public class CircleCollider2D : Collider2D { public float radius = 0.5f; }

    public static class LayerMask
    {
        static List<string> names = new List<string> { "Default" };
        public static int NameToLayer(string layerName)
        {
            if (!names.Contains(layerName)) names.Add(layerName);
            return names.IndexOf(layerName);
        }
    }
    public static class Physics2D
    {
        internal static HashSet<(int, int)> ignored = new HashSet<(int, int)>();
        public static void IgnoreLayerCollision(int layer1, int layer2) => ignored.UnionWith(new[] { (layer1, layer2), (layer2, layer1) });
    }

    public class MissingComponentException : Exception { public MissingComponentException(string message) : base(message) { } }
    public static class Debug { public static void Log(object message) => Console.WriteLine(message); }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour { public string text = ""; }
    public class Image : Behaviour { }
    public class InputField : Behaviour { public string text = ""; }
}
