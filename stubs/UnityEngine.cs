// Stand-in for UnityEngine, not Unity itself: objects, components, the life cycle that Unity calls
// by reflection (Awake, Start, Update, OnMouseDown, OnDestroy, coroutines) and a frame loop that
// the start drives. It draws nothing and has no physics, input, audio or asset loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text.Json;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }
        internal bool destroyed;

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        /// <summary>
        /// Gives just the name, where Unity appends the type in parentheses.
        /// </summary>
        public override string ToString() => name;

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Component
        {
            GameObject c = Engine.clone(original.gameObject, null, position);
            return (T)c.components[original.gameObject.components.IndexOf(original)];
        }
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent) => Engine.clone(original, parent, position);
        public static GameObject Instantiate(GameObject original, Transform parent) => Engine.clone(original, parent, null);
        /// <summary>
        /// Destroys at once, so the object compares equal to null right away; Unity defers
        /// destruction to the end of the frame.
        /// </summary>
        public static void Destroy(Object o) => Engine.destroy(o);
    }

    public class GameObject : Object
    {
        public Transform transform;
        public bool activeSelf = true;
        internal bool inScene;
        internal List<Component> components = new List<Component>();

        public GameObject(string name = "GameObject", Transform parent = null) : this(name, parent, parent == null || parent.gameObject.inScene) { }
        internal GameObject(string name, Transform parent, bool inScene)
        {
            this.name = name;
            this.inScene = inScene;
            // Every object gets a RectTransform here, where Unity gives a plain Transform to
            // objects outside a UI.
            transform = new RectTransform();
            attach(transform);
            transform.parent = parent;
            if (inScene) Engine.objects.Add(this);
        }
        /// <summary>A prefab: an object kept outside the scene, as an asset is; its children too.</summary>
        public static GameObject Prefab(string name) => new GameObject(name, null, false);

        public GameObject gameObject => this;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// Matches the whole name only; Unity's Find also accepts a path with slashes.
        /// </summary>
        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy) return default;
            T c = GetComponent<T>();
            foreach (Transform t in transform.children)
                if (c == null) c = t.gameObject.GetComponentInChildren<T>();
            return c;
        }
        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            // Unity's serializer leaves no public list or array empty-handed.
            foreach (FieldInfo f in typeof(T).GetFields())
                if (f.GetValue(c) == null && (f.FieldType.IsArray && f.FieldType.GetArrayRank() == 1 || f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)))
                    f.SetValue(c, f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0) : Activator.CreateInstance(f.FieldType));
            attach(c);
            Engine.awake(this);
            return c;
        }
        internal void attach(Component c) { c.gameObject = this; components.Add(c); }
        /// <summary>
        /// Calls no OnEnable or OnDisable, unlike Unity.
        /// </summary>
        public void SetActive(bool value) { activeSelf = value; if (value) Engine.awake(this); }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
    }

    public class Transform : Component
    {
        Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Transform parent
        {
            get => parentTransform;
            // Keeps localPosition, so world position moves with the new parent; Unity's parent
            // setter keeps world position instead.
            set { parentTransform?.children.Remove(this); parentTransform = value; value?.children.Add(this); }
        }
        public Vector3 position
        {
            // Adds parent positions only, ignoring parent rotation and scale, which Unity applies.
            get => (parent == null ? new Vector3(0, 0, 0) : parent.position) + localPosition;
            set => localPosition = value - (parent == null ? new Vector3(0, 0, 0) : parent.position);
        }
        /// <summary>A direct child by name, active or not.</summary>
        public Transform Find(string n) => children.FirstOrDefault(c => c.gameObject.name == n);
    }

    public class RectTransform : Transform
    {
        public Rect rect = new Rect(0, 0, 100, 100);
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;
        public void StartCoroutine(IEnumerator routine) => Engine.run(this, routine);
        public static void print(object message) => Debug.Log(message);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => (T)CreateInstance(typeof(T).Name);
        public static ScriptableObject CreateInstance(string className)
        {
            Type t = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(className)).First(x => x != null);
            ScriptableObject o = (ScriptableObject)Activator.CreateInstance(t);
            Engine.call(o, "Awake");
            return o;
        }
    }

    public class WaitForSeconds
    {
        public float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>The part of the Unity player that runs the scene: the start and the tests drive it.</summary>
    public static class Engine
    {
        public static List<GameObject> objects = new List<GameObject>();
        static List<(MonoBehaviour owner, IEnumerator routine, float wake)> routines = new List<(MonoBehaviour, IEnumerator, float)>();
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static bool loading;

        public static void reset() { objects.Clear(); routines.Clear(); Time.time = 0; }

        /// <summary>Builds a scene: as in a scene load, Awake runs once every object is in place.</summary>
        public static void load(Action build)
        {
            loading = true;
            build();
            loading = false;
            foreach (GameObject g in objects.ToList()) awake(g);
        }

        /// <summary>One frame: time moves on, then pending Starts, Updates and due coroutines run.</summary>
        public static void step(float dt)
        {
            Time.deltaTime = dt;
            Time.time += dt;
            List<MonoBehaviour> live = objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour b in live)
                if (b.awoken && !b.started && !b.destroyed) { b.started = true; call(b, "Start"); }
            foreach (MonoBehaviour b in live)
                if (b.started && !b.destroyed && b.gameObject.activeInHierarchy) call(b, "Update");
            foreach (var r in routines.ToList())
                if (r.wake <= Time.time + 0.0001f) { routines.Remove(r); run(r.owner, r.routine); }
        }

        /// <summary>A player's click: a button's onClick, a toggle's flip, then OnMouseDown.</summary>
        public static void click(GameObject g)
        {
            if (!g.activeInHierarchy) return;
            foreach (Component c in g.components.ToList())
            {
                if (c is UI.Button b && b.interactable) b.onClick.Invoke();
                if (c is UI.Toggle t) t.isOn = !t.isOn;
                if (c is MonoBehaviour m) call(m, "OnMouseDown");
            }
        }

        internal static void run(MonoBehaviour owner, IEnumerator routine)
        {
            if (owner.destroyed || !routine.MoveNext()) return;
            // Anything other than WaitForSeconds, including a nested coroutine, waits one frame
            // here; Unity waits for a nested coroutine to finish.
            float wait = routine.Current is WaitForSeconds w ? w.seconds : 0.000001f;
            routines.Add((owner, routine, Time.time + wait));
        }

        public static void call(object o, string name)
        {
            Type type = o.GetType();
            if (!methods.TryGetValue((type, name), out MethodInfo m))
            {
                for (Type t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[(type, name)] = m;
            }
            try { m?.Invoke(o, null); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }

        internal static void awake(GameObject g)
        {
            if (loading || !g.inScene || !g.activeInHierarchy) return;
            foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList())
                if (!b.awoken) { b.awoken = true; call(b, "Awake"); }
            foreach (Transform t in g.transform.children.ToList()) awake(t.gameObject);
        }

        internal static void destroy(Object o)
        {
            if (o is null || o.destroyed) return;
            if (o is MonoBehaviour b && b.awoken) call(b, "OnDestroy");
            if (o is GameObject g)
            {
                foreach (Component c in g.components.ToList()) destroy(c);
                foreach (Transform t in g.transform.children.ToList()) destroy(t.gameObject);
                g.transform.parent = null;
                objects.Remove(g);
            }
            else if (o is Component c) c.gameObject.components.Remove(c);
            o.destroyed = true;
        }

        internal static GameObject clone(GameObject original, Transform parent, Vector3? position)
        {
            var map = new Dictionary<object, object>();
            GameObject c = copyTree(original, parent, parent == null || parent.gameObject.inScene, map);
            c.name = original.name + "(Clone)";
            if (position != null) c.transform.position = position.Value;
            // Public fields are copied as Unity's serializer does; references into the copied
            // hierarchy point at the copies.
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
                foreach (FieldInfo f in pair.Key.GetType().GetFields().Where(f => f.Name != "gameObject" && !typeof(Events.UnityEventBase).IsAssignableFrom(f.FieldType)))
                    f.SetValue(pair.Value, remap(f.GetValue(pair.Key), map));
            awake(c);
            return c;
        }

        static GameObject copyTree(GameObject src, Transform parent, bool inScene, Dictionary<object, object> map)
        {
            var c = new GameObject(src.name, parent, inScene) { activeSelf = src.activeSelf };
            map[src] = c;
            map[src.transform] = c.transform;
            c.transform.localPosition = src.transform.localPosition;
            c.transform.localScale = src.transform.localScale;
            ((RectTransform)c.transform).rect = ((RectTransform)src.transform).rect;
            foreach (Component comp in src.components.Skip(1))
            {
                var n = (Component)Activator.CreateInstance(comp.GetType());
                c.attach(n);
                map[comp] = n;
            }
            foreach (Transform t in src.transform.children.ToList()) copyTree(t.gameObject, c.transform, inScene, map);
            return c;
        }

        static object remap(object v, Dictionary<object, object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out object n) ? n : o;
            if (v is Array a)
            {
                Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(remap(a.GetValue(i), map), i);
                return copy;
            }
            if (v is IList l && v.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (object e in l) copy.Add(remap(e, map));
                return copy;
            }
            return v;
        }
    }

    public static class Time
    {
        public static float time;
        public static float deltaTime;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
    }

    public static class Application
    {
        /// <summary>The StreamingAssets folder beside the program; tests point it elsewhere.</summary>
        public static string streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
    }

    public static class JsonUtility
    {
        static JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        public static string ToJson(object o) => JsonSerializer.Serialize(o, o.GetType(), options);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
        /// <summary>Fills the public fields that the text names; the others keep their values.</summary>
        public static void FromJsonOverwrite(string json, object target)
        {
            foreach (JsonProperty p in JsonDocument.Parse(json).RootElement.EnumerateObject())
            {
                FieldInfo f = target.GetType().GetField(p.Name);
                f?.SetValue(target, p.Value.Deserialize(f.FieldType, options));
            }
        }
    }

    public static class Mathf
    {
        public static float Min(float a, float b) => Math.Min(a, b);
        public static int Min(int a, int b) => Math.Min(a, b);
        public static float Max(float a, float b) => Math.Max(a, b);
        public static float Pow(float f, float p) => (float)Math.Pow(f, p);
    }

    public static class Random
    {
        static System.Random generator = new System.Random();
        public static int Range(int minInclusive, int maxExclusive) => generator.Next(minInclusive, maxExclusive);
        /// <summary>
        /// Never returns max, whereas Unity's float Range includes max.
        /// </summary>
        public static float Range(float min, float max) => min + (float)generator.NextDouble() * (max - min);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    }

    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color red => new Color(1, 0, 0);
        public static Color green => new Color(0, 1, 0);
        public static Color black => new Color(0, 0, 0);
        public static Color yellow => new Color(1, 0.92f, 0.016f);
        public static Color white => new Color(1, 1, 1);
        public override string ToString() => $"({r}, {g}, {b})";
    }
}
