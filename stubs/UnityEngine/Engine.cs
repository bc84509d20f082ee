// Stand-in for the Unity engine, not Unity itself: scene objects and components, the frame
// loop, 2D trigger overlaps and scene loading, written from what the game's scripts call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        public static T Instantiate<T>(T original) where T : Object
        {
            var from = original as GameObject ?? (original as Component).gameObject;
            var copy = new GameObject(from.name, from, true);
            // This stub copies only the object's own components, each as a shallow member copy,
            // and not its children; Unity clones the whole hierarchy.
            return (original is Component c ? copy.components[from.components.IndexOf(c)] : (Object)copy) as T;
        }
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var copy = Instantiate(original);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }
        /// <summary>
        /// The cast means destroying a component throws here, where Unity removes just that
        /// component.
        /// </summary>
        public static void Destroy(Object obj, float t = 0) => PlayerLoop.doomed.Add(((GameObject)obj, Time.time + t));
        public static void DontDestroyOnLoad(Object target) => ((GameObject)target).kept = true;
        public static T[] FindObjectsOfType<T>() where T : Object => GameObject.Active.SelectMany(g => g.components.OfType<T>()).ToArray();
    }

    public class GameObject : Object
    {
        internal static List<GameObject> Scene = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        internal bool inScene, kept;
        public Transform transform;
        public string tag = "Untagged";
        public int layer;
        public bool activeSelf = true;

        public GameObject(string name = "GameObject") : this(name, null, true) { }
        internal GameObject(string name, GameObject from, bool inScene)
        {
            this.name = name;
            if (from == null) transform = AddComponent<Transform>();
            else
            {
                (tag, layer, activeSelf) = (from.tag, from.layer, from.activeSelf);
                foreach (var c in from.components) Attach(c.Clone());
                transform = GetComponent<Transform>();
            }
            if (!inScene) return;
            this.inScene = true;
            Scene.Add(this);
            foreach (var c in components.ToList()) PlayerLoop.Awake(c);
        }
        public GameObject gameObject => this;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal static List<GameObject> Active => Scene.Where(g => g.activeInHierarchy).ToList();
        public static GameObject Find(string name) => Active.FirstOrDefault(g => g.name == name);
        public static GameObject FindGameObjectWithTag(string tag) => Active.FirstOrDefault(g => g.tag == tag);
        public static GameObject[] FindGameObjectsWithTag(string tag) => Active.Where(g => g.tag == tag).ToArray();
        public void SetActive(bool value) => activeSelf = value;
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T();
            Attach(c);
            if (inScene) PlayerLoop.Awake(c);
            return c;
        }
        void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }
        public void SendMessage(string methodName, object value = null)
        {
            foreach (var c in components.OfType<MonoBehaviour>().ToList()) PlayerLoop.Send(c, methodName, value);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        internal Component Clone() => (Component)MemberwiseClone();
    }
    public class Behaviour : Component { public bool enabled = true; }
    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        /// <summary>
        /// Does nothing in this stub; Unity stops the behaviour's running coroutines.
        /// </summary>
        public void StopAllCoroutines() { }
    }

    public class Transform : Component
    {
        public Vector3 position, localScale = new Vector3(1, 1, 1);
        public Quaternion rotation;
        public Transform parent;
        public void SetParent(Transform p) => parent = p;
        public void Translate(float x, float y, float z) => position += new Vector3(x, y, z);
    }
    public class RectTransform : Transform { public Vector3 localPosition; }

    /// <summary>What the host calls: one frame of the game, and the scene loads.</summary>
    public static class PlayerLoop
    {
        internal static List<MonoBehaviour> loading;
        internal static List<(GameObject go, float at)> doomed = new List<(GameObject, float)>();
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        public static void Frame(float seconds)
        {
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;
            List<MonoBehaviour> fresh;
            while ((fresh = Behaviours().Where(b => !b.started).ToList()).Count > 0)
                foreach (var b in fresh.Where(b => Live(b) && !b.started))
                {
                    b.started = true;
                    Send(b, "Start");
                }
            foreach (var b in Behaviours().Where(Live)) Send(b, "Update");
            var colliders = GameObject.Active.SelectMany(g => g.components.OfType<CircleCollider2D>()).Where(c => c.enabled).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    CircleCollider2D a = colliders[i], b = colliders[j];
                    Vector3 p = a.transform.position, q = b.transform.position;
                    float dx = p.x - q.x, dy = p.y - q.y, r = a.radius + b.radius;
                    if (a.gameObject == b.gameObject || Physics2D.ignored.Contains((a.gameObject.layer, b.gameObject.layer)) || dx * dx + dy * dy > r * r)
                        continue;
                    now.Add((a, b));
                    if (!touching.Contains((a, b)))
                    {
                        // Overlapping enabled circles get the message here with no Rigidbody2D or
                        // isTrigger check, which Unity needs for trigger messages.
                        a.gameObject.SendMessage("OnTriggerEnter2D", b);
                        b.gameObject.SendMessage("OnTriggerEnter2D", a);
                    }
                }
            touching = now;
            foreach (var d in doomed.Where(d => d.at <= Time.time).ToList())
            {
                doomed.Remove(d);
                Kill(d.go);
            }
        }

        internal static void Load(int index)
        {
            foreach (var g in GameObject.Scene.Where(g => !g.kept).ToList()) Kill(g);
            Application.loadedLevel = index;
            loading = new List<MonoBehaviour>();
            SceneManager.Scenes[index].build();
            var awake = loading;
            loading = null;
            foreach (var b in awake) Send(b, "Awake");
        }

        static List<MonoBehaviour> Behaviours() => GameObject.Active.SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => b.enabled).ToList();
        static bool Live(Behaviour b) => b.enabled && b.gameObject.inScene && b.gameObject.activeInHierarchy;

        internal static void Awake(Component c)
        {
            if (c is not MonoBehaviour b) return;
            if (loading != null) loading.Add(b);
            else Send(b, "Awake");
        }

        internal static void Send(Component c, string message, object arg = null)
        {
            var m = c.GetType().GetMethod(message, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            m?.Invoke(c, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { arg }, null);
        }

        static void Kill(GameObject g)
        {
            if (!g.inScene) return;
            g.inScene = false;
            GameObject.Scene.Remove(g);
            g.SendMessage("OnDestroy");
            foreach (var child in GameObject.Scene.Where(c => c.transform.parent == g.transform).ToList()) Kill(child);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>The scenes of the build, in order: each name with the host's code that builds it.</summary>
    public static class SceneManager
    {
        public static readonly List<(string name, Action build)> Scenes = new List<(string, Action)>();
    }
}
