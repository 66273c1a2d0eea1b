// Stand-in for the game engine (UnityEngine): the value types, rendering and physics components,
// yield instructions, the device info and the log that the game's scripts use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 operator *(Vector2 v, float d) { return new Vector2(v.x * d, v.y * d); }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 v, float d) { return new Vector3(v.x * d, v.y * d, v.z * d); }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white { get { return new Color(1, 1, 1); } }
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color color, float time) { this.color = color; this.time = time; }
    }

    public struct GradientAlphaKey
    {
        public float alpha, time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    public class Gradient
    {
        public GradientColorKey[] colorKeys;
        public GradientAlphaKey[] alphaKeys;
        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();
        public void SetColor(string name, Color value) { properties[name] = value; }
        public Color GetColor(string name) { return properties.TryGetValue(name, out var v) ? (Color)v : default; }
        public void SetFloat(string name, float value) { properties[name] = value; }
        public float GetFloat(string name) { return properties.TryGetValue(name, out var v) ? (float)v : 0; }
    }

    // A blank placeholder for the art: only its size in pixels.
    public class Sprite : Object
    {
        public readonly Vector2 size;
        public Sprite(float width, float height) { size = new Vector2(width, height); }
    }

    public class RectTransform
    {
        public Vector2 sizeDelta;
    }

    public class SpriteRenderer : Component
    {
        public Material material = new Material();
    }

    public class TrailRenderer : Component
    {
        public Color startColor, endColor;
    }

    public class ParticleSystem : Component
    {
        public readonly ColorOverLifetimeModule colorOverLifetime = new ColorOverLifetimeModule();

        public class ColorOverLifetimeModule
        {
            public bool enabled;
            public Gradient color;
        }
    }

    public class Rigidbody2D : Component
    {
        /// <summary>
        /// False by default in this stub; Unity's default is true.
        /// </summary>
        public bool simulated;
    }

    public class Collider2D : Component { }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        /// <summary>
        /// Never returns max here, while Unity's float Range can return it.
        /// </summary>
        public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// The machine name here, so every run on one host shares it; Unity gives a per-device id.
        /// </summary>
        public static string deviceUniqueIdentifier { get { return Environment.MachineName; } }
        /// <summary>
        /// An architecture and core count here, not the device's model name.
        /// </summary>
        public static string deviceModel { get { return RuntimeInformation.OSArchitecture + " " + Environment.ProcessorCount + " cores"; } }
        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
    }

    public static class Debug
    {
        /// <summary>
        /// Prints to the console, so Log's color tags show as raw text instead of being rendered as
        /// in Unity's console.
        /// </summary>
        public static void Log(object message) { Console.WriteLine(message); }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitUntil
    {
        internal readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
    }

    // Reads a file:// or http:// URL; done when the text has come or the read has failed.
    public class WWW : IDisposable
    {
        readonly Task<string> request;

        public WWW(string url)
        {
            var uri = new Uri(url);
            try
            {
                // A file is read whole in the constructor, so isDone is true at once; Unity's WWW
                // loads in the background.
                request = uri.IsFile ? Task.FromResult(File.ReadAllText(uri.LocalPath)) : new HttpClient().GetStringAsync(uri);
            }
            catch (IOException e)
            {
                request = Task.FromException<string>(e);
            }
        }

        public bool isDone { get { return request.IsCompleted; } }
        public string text { get { return request.IsCompletedSuccessfully ? request.Result : ""; } }
        public string error { get { return request.IsFaulted ? request.Exception.InnerException.Message : null; } }
        public void Dispose() { }
    }

    public class SerializeField : Attribute { }
    public class HideInInspector : Attribute { }
    public class Header : Attribute { public Header(string header) { } }
    public class Space : Attribute { public Space(float height) { } }
    public class CreateAssetMenu : Attribute { public string menuName; }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
        public Material material = new Material();
        public readonly RectTransform rectTransform = new RectTransform();
        public void SetNativeSize() { rectTransform.sizeDelta = sprite.size; }
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent { }
}
