// Stand-in for the Unity engine (UnityEngine), not Unity itself: only the members that src/ and the
// example call, with an object registry, the component lifecycle, text-file asset bundles and a frame
// loop that the host drives through Host.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The rotation argument is ignored, while Unity applies it. Components are copied with
    /// MemberwiseClone, so list and reference fields stay shared with the original, unlike Unity's
    /// serialized copy.
    /// </summary>
    public class Object
    {
        internal static readonly List<Object> live = new List<Object>();
        static readonly List<(Object obj, float at)> pending = new List<(Object, float)>();
        internal bool destroyed;

        public string name { get; set; } = "";

        public Object() => live.Add(this);

        public static implicit operator bool(Object o) => o != null && !o.destroyed;

        /// <summary>The GameObject this object is or belongs to, if any.</summary>
        internal virtual GameObject owner => null;

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var copy = new GameObject(original.name + "(Clone)");
            copy.transform.position = position;
            foreach (var c in original.components.Where(c => !(c is Transform)))
                copy.Attach(c.Clone());
            return copy;
        }

        /// <summary>Destroys obj at the end of the frame in which t seconds have passed.</summary>
        public static void Destroy(Object obj, float t = 0f) => pending.Add((obj, Host.time + t));

        /// <summary>Live scene objects of type T; prefab assets are left out.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object =>
            live.OfType<T>().Where(o => o.owner?.isAsset != true).ToArray();

        internal static void DestroyDue()
        {
            foreach (var p in pending.Where(p => p.at <= Host.time).ToList())
            {
                pending.Remove(p);
                p.obj.Kill();
            }
        }

        void Kill()
        {
            destroyed = true;
            live.Remove(this);
            if (this is GameObject go) go.components.ForEach(c => c.Kill());
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isAsset;
        internal override GameObject owner => this;

        public Transform transform { get; }

        public GameObject(string name = "")
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public T AddComponent<T>() where T : Component, new() => (T)Attach(new T());

        public T GetComponent<T>() => GetComponents<T>().FirstOrDefault();

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        internal Component Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            if (!isAsset && c is MonoBehaviour b) b.Call("Awake");
            return c;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        internal override GameObject owner => gameObject;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();

        internal Component Clone()
        {
            var c = (Component)MemberwiseClone();
            live.Add(c);
            if (c is MonoBehaviour b) b.started = false;
            return c;
        }
    }

    public class Transform : Component
    {
        public Vector3 position { get; set; }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        internal void Call(string method) =>
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Returns the first Camera of any tag, while Unity returns the first enabled camera tagged
        /// MainCamera, or null.
        /// </summary>
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault();
    }

    public class Collider : Behaviour { }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; }
    }

    public class Renderer : Behaviour { }

    public class Rigidbody : Component
    {
        public float mass { get; set; } = 1f;
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// No Awake or OnEnable runs on the new instance, unlike Unity's CreateInstance.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    /// <summary>A bundle file is text: the line "UnityFS", then one asset path a line.</summary>
    public class AssetBundle : Object
    {
        string[] assetNames;
        readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path)) return null;
            var lines = File.ReadAllLines(path);
            if (lines.FirstOrDefault() != "UnityFS") return null;
            return new AssetBundle { assetNames = lines.Skip(1).Where(l => l.Length > 0).ToArray() };
        }

        public string[] GetAllAssetNames() => assetNames.ToArray();

        public T LoadAsset<T>(string name) where T : Object
        {
            // Only GameObjects at an exact listed path ending in .prefab load, and each is a new
            // empty object named after the file with only a Transform. Unity returns the stored
            // asset, matches names without regard to case and loads other asset types.
            if (typeof(T) != typeof(GameObject) || !assetNames.Contains(name) || !name.EndsWith(".prefab")) return null;
            if (!prefabs.TryGetValue(name, out var prefab))
                prefabs[name] = prefab = new GameObject(Path.GetFileNameWithoutExtension(name)) { isAsset = true };
            return prefab as T;
        }
    }

    public static class Resources
    {
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.live.OfType<T>().ToArray();
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 up => new Vector3(0f, 1f, 0f);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public static float Distance(Vector3 a, Vector3 b) =>
            (float)System.Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));

        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
    }

    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
    }

    public static class Random
    {
        static System.Random rng = new System.Random();

        public static void InitState(int seed) => rng = new System.Random(seed);

        public static float value => (float)rng.NextDouble();

        public static int Range(int minInclusive, int maxExclusive) => rng.Next(minInclusive, maxExclusive);

        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 p;
                do p = new Vector3(value * 2f - 1f, value * 2f - 1f, value * 2f - 1f);
                while (Vector3.Distance(p, new Vector3()) > 1f);
                return p;
            }
        }
    }

    public enum KeyCode { E }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    }

    /// <summary>The host's part of the engine: pressing a key and running frames.</summary>
    public static class Host
    {
        internal static float time;

        /// <summary>The key counts as gone down in the next frame.</summary>
        public static void Press(KeyCode key) => Input.down.Add(key);

        /// <summary>Runs one frame of the given length: Start once, then Update, on enabled behaviours
        /// of live scene objects; then the destroys that are due.</summary>
        public static void RunFrame(float seconds)
        {
            time += seconds;
            foreach (var b in Object.FindObjectsOfType<MonoBehaviour>())
            {
                if (!b.enabled) continue;
                if (!b.started) { b.started = true; b.Call("Start"); }
                b.Call("Update");
            }
            Object.DestroyDue();
            Input.down.Clear();
        }
    }
}
