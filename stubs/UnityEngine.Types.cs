// Stand-in for the Unity engine (UnityEngine): vectors, rects and colours, the camera, 2D
// colliders and point queries, PlayerPrefs (in memory), Application, Debug (prints), audio (prints
// what plays), textures, random numbers and the attributes the scripts use.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static Vector2 zero { get { return new Vector2(0, 0); } }

        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }

        public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }

        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }

        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }

        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", x, y); }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }

        public static Vector3 one { get { return new Vector3(1, 1, 1); } }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }

        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }

        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }

        public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).magnitude < 1e-5f; }

        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return a + (b - a) * Math.Clamp(t, 0f, 1f); }

        public override bool Equals(object other) { return other is Vector3 v && this == v; }

        public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode() ^ z.GetHashCode(); }

        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z); }
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

        public Vector2 size { get { return new Vector2(width, height); } }

        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height); }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color white { get { return new Color(1, 1, 1); } }

        public static Color yellow { get { return new Color(1, 0.92f, 0.016f); } }

        public static Color red { get { return new Color(1, 0, 0); } }
    }

    public static class ColorUtility
    {
        public static string ToHtmlStringRGB(Color color)
        {
            return string.Concat(new[] { color.r, color.g, color.b }.Select(c => ((int)Math.Round(Math.Clamp(c, 0f, 1f) * 255)).ToString("X2")));
        }
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        /// <summary>From min up to, not including, max.</summary>
        public static int Range(int min, int max) { return max <= min ? min : random.Next(min, max); }

        /// <summary>
        /// Unity's float Range includes max. Here NextDouble stays below 1, so max itself never
        /// comes back.
        /// </summary>
        public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }

        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }

        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    /// <summary>Kept in memory for the run.</summary>
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }

        public static void SetString(string key, string value) { values[key] = value; }

        public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }

        public static void SetInt(string key, int value) { values[key] = value; }

        public static bool HasKey(string key) { return values.ContainsKey(key); }

        public static void DeleteKey(string key) { values.Remove(key); }

        public static void DeleteAll() { values.Clear(); }
    }

    public enum NetworkReachability { NotReachable }

    public static class Application
    {
        /// <summary>
        /// This is fixed at "1.0" here, where Unity returns the version set in the player settings.
        /// </summary>
        public static string version { get { return "1.0"; } }

        /// <summary>This machine has no network.</summary>
        public static NetworkReachability internetReachability { get { return NetworkReachability.NotReachable; } }

        public static bool isQuitting { get; private set; }

        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }

        /// <summary>
        /// This only prints and sets isQuitting, and the process keeps running, where a Unity
        /// player would close.
        /// </summary>
        public static void Quit()
        {
            Console.WriteLine("Application.Quit");
            isQuitting = true;
        }
    }

    /// <summary>A screen of pixelWidth x pixelHeight; one world unit is one pixel from its centre.</summary>
    public class Camera : Behaviour
    {
        public int pixelWidth = 1920;
        public int pixelHeight = 1080;
        public Rect rect = new Rect(0, 0, 1, 1);

        public static Camera main
        {
            get
            {
                GameObject go = GameObject.FindGameObjectWithTag("MainCamera");
                return go == null ? null : go.GetComponent<Camera>();
            }
        }

        public float aspect { get { return pixelWidth * rect.width / (pixelHeight * rect.height); } }

        /// <summary>
        /// Unlike Unity, no projection is used and the input z is ignored. One pixel is one world
        /// unit from the screen centre, shifted by the camera position: (960, 540) on the default
        /// 1920x1080 screen gives the camera's own x and y.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return new Vector3(position.x - pixelWidth / 2f, position.y - pixelHeight / 2f, 0) + transform.position;
        }

        /// <summary>
        /// The returned z is 0, not the depth from the camera that Unity returns.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = position - transform.position;
            return new Vector3(p.x + pixelWidth / 2f, p.y + pixelHeight / 2f, 0);
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset;

        internal abstract bool Contains(Vector2 local);

        /// <summary>
        /// Only the position and the offset are taken away from the point. Unity's OverlapPoint,
        /// which is public there, also applies the transform's rotation and scale.
        /// </summary>
        internal bool OverlapPoint(Vector2 point)
        {
            return Contains(point - (Vector2)transform.position - offset);
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        internal override bool Contains(Vector2 p)
        {
            return Math.Abs(p.x) <= size.x / 2 && Math.Abs(p.y) <= size.y / 2;
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        private readonly List<Vector2[]> paths = new List<Vector2[]>();

        public int pathCount { get { return paths.Count; } }

        public Vector2[] GetPath(int index) { return (Vector2[])paths[index].Clone(); }

        public void SetPath(int index, Vector2[] points)
        {
            while (paths.Count <= index)
            {
                paths.Add(new Vector2[0]);
            }
            paths[index] = (Vector2[])points.Clone();
        }

        /// <summary>Even-odd rule over every path.</summary>
        internal override bool Contains(Vector2 p)
        {
            bool inside = false;
            foreach (Vector2[] path in paths)
            {
                for (int i = 0, j = path.Length - 1; i < path.Length; j = i++)
                {
                    if ((path[i].y > p.y) != (path[j].y > p.y) && p.x < (path[j].x - path[i].x) * (p.y - path[i].y) / (path[j].y - path[i].y) + path[i].x)
                    {
                        inside = !inside;
                    }
                }
            }
            return inside;
        }
    }

    public static class Physics2D
    {
        /// <summary>The topmost (last in the hierarchy) enabled collider of an active object at the point.</summary>
        public static Collider2D OverlapPoint(Vector2 point)
        {
            return GameObject.AllActive().SelectMany(go => go.GetComponents<Collider2D>()).LastOrDefault(c => c.enabled && c.OverlapPoint(point));
        }
    }

    public class Texture : Object { }

    public class AudioClip : Object { }

    /// <summary>No sound device here: it prints what it plays.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            Console.WriteLine("Sound: " + clip?.name + (loop ? " (looping)" : ""));
        }

        public void Stop()
        {
            if (isPlaying)
            {
                Console.WriteLine("Sound stopped: " + clip?.name);
            }
            isPlaying = false;
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            Console.WriteLine("Sound: " + oneShot?.name);
        }
    }

    public class PropertyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public sealed class SpaceAttribute : PropertyAttribute
    {
        /// <summary>
        /// The height is dropped here, like min and max below and the ContextMenu name. Unity keeps
        /// them in the attribute's fields.
        /// </summary>
        public SpaceAttribute(float height = 8f) { }
    }

    public sealed class RangeAttribute : PropertyAttribute
    {
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName) { }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }

        public void RemoveListener(UnityAction call) { listeners.Remove(call); }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
            {
                call();
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Button : Behaviour
    {
        [Serializable]
        public class ButtonClickedEvent : Events.UnityEvent { }
    }
}

namespace UnityEngine.Assertions
{
}
