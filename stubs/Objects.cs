// Stand-in for the Unity engine (UnityEngine): game objects, components and the frame loop, with
// only what src/ calls and what a host needs to drive it. It is not the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public class Object {
        internal bool destroyed;
        public string name;

        // False for null and for destroyed objects, as the engine's objects are.
        public static implicit operator bool(Object o) => o != null && !o.destroyed;

        public static T[] FindObjectsOfType<T>() where T : Component =>
            GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
    }

    public class GameObject : Object {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        public string tag = "Untagged";
        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name) {
            this.name = name;
            transform = Attach(new Transform());
            all.Add(this);
        }

        internal bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Only the flag changes: no OnEnable or OnDisable is sent, as Unity would send to the
        /// object's enabled scripts.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T GetComponent<T>() where T : class => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new() => (T)AddComponent(typeof(T));

        Component AddComponent(Type type) {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true)) {
                if (!components.Any(r.type.IsInstanceOfType)) AddComponent(r.type);
            }
            var component = Attach((Component)Activator.CreateInstance(type));
            // As the serializer does: inspector classes get an instance that values can be set on.
            foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
                if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && f.FieldType.IsDefined(typeof(SerializableAttribute), false)
                    && f.FieldType.IsClass && f.FieldType.GetConstructor(Type.EmptyTypes) != null && f.GetValue(component) == null) {
                    f.SetValue(component, Activator.CreateInstance(f.FieldType));
                }
            }
            Engine.Added(component);
            return component;
        }

        T Attach<T>(T component) where T : Component {
            component.gameObject = this;
            component.name = name;
            components.Add(component);
            return component;
        }

        public void SendMessage(string methodName, object value) {
            // A message no script answers is dropped silently, where Unity's SendMessage by
            // default logs an error when no receiver has the method.
            foreach (var b in components.OfType<MonoBehaviour>().ToArray()) Engine.Send(b, methodName, value);
        }

        /// <summary>
        /// An unknown tag simply finds nothing and gives null here, where Unity throws for a tag
        /// that is not defined.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => all.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour {
        internal bool started;
        internal readonly List<(IEnumerator routine, float until, int frame)> routines = new List<(IEnumerator, float, int)>();

        // Runs to the first yield at once; the engine resumes it after Update.
        public void StartCoroutine(IEnumerator routine) => Resume(routine);

        internal void Resume(IEnumerator routine) {
            if (routine.MoveNext()) {
                routines.Add((routine, Time.time + (routine.Current is WaitForSeconds w ? w.seconds : 0), Time.frameCount));
            }
        }
    }

    public class Transform : Component {
        Vector3 local;
        Transform parentTransform;
        readonly List<Transform> children = new List<Transform>();
        public Vector3 localScale = new Vector3(1, 1, 1);

        // World position: a child moves with its parent.
        public Vector3 position {
            // Only the parent's position is added; the parent's rotation and localScale are
            // ignored, where Unity transforms the local position through both.
            get => parentTransform == null ? local : parentTransform.position + local;
            set => local = parentTransform == null ? value : value - parentTransform.position;
        }

        // Setting the parent keeps the world position.
        public Transform parent {
            get => parentTransform;
            set {
                var world = position;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = world;
            }
        }

        public Transform GetChild(int index) => children[index];
    }

    /// <summary>
    /// Here a RectTransform is an extra component beside the plain Transform, so an Image's
    /// rectTransform and its transform are different objects; in Unity a RectTransform replaces the
    /// Transform.
    /// </summary>
    public class RectTransform : Transform { }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute {
        internal readonly Type type;
        public RequireComponent(Type type) => this.type = type;
    }

    public class WaitForSeconds {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    /// <summary>
    /// The host's side of the stand-in: the build list of scenes, loading, and one frame at a time.
    /// </summary>
    public static class Engine {
        static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        static List<Component> building;
        static bool inFrame;
        static int? pendingLoad;
        static float fixedTime;
        internal static int activeScene;

        public static void AddScene(string name, Action build) => scenes.Add((name, build));

        internal static string SceneName(int index) => scenes[index].name;

        internal static int SceneIndex(string name) => scenes.FindIndex(s => s.name == name);

        // Awake when added, or once the whole scene is built while a scene loads.
        internal static void Added(Component component) {
            if (building != null) building.Add(component);
            else Send(component, "Awake");
        }

        // Inside a frame the load happens at its end; between frames, at once.
        internal static void Load(int index) {
            if (inFrame) {
                pendingLoad = index;
                return;
            }
            DestroyAll();
            activeScene = index;
            building = new List<Component>();
            scenes[index].build();
            var built = building;
            building = null;
            foreach (var c in built) Send(c, "Awake");
            RunStarts();
        }

        static void DestroyAll() {
            foreach (var g in GameObject.all) {
                g.destroyed = true;
                foreach (var c in g.components) c.destroyed = true;
            }
            GameObject.all.Clear();
        }

        public static void Frame(float seconds) {
            inFrame = true;
            Time.frameCount++;
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;
            RunStarts();
            float frameDelta = Time.deltaTime;
            for (fixedTime += frameDelta; fixedTime >= Time.fixedDeltaTime; fixedTime -= Time.fixedDeltaTime) {
                Time.deltaTime = Time.fixedDeltaTime;
                Each("FixedUpdate");
                foreach (var body in Object.FindObjectsOfType<Rigidbody2D>()) body.Step(Time.fixedDeltaTime);
            }
            Time.deltaTime = frameDelta;
            Each("Update");
            foreach (var b in Live()) {
                foreach (var r in b.routines.ToArray()) {
                    if (r.frame < Time.frameCount && r.until <= Time.time) {
                        b.routines.Remove(r);
                        b.Resume(r.routine);
                    }
                }
            }
            Each("LateUpdate");
            inFrame = false;
            if (pendingLoad is int index) {
                pendingLoad = null;
                Load(index);
            }
        }

        // Clears every object, scene, setting and input, for a new run in the same process.
        public static void Reset() {
            DestroyAll();
            scenes.Clear();
            pendingLoad = null;
            fixedTime = Time.time = Time.deltaTime = 0;
            Time.frameCount = 0;
            Time.timeScale = 1;
            Time.fixedDeltaTime = 0.02f;
            Application.quitRequested = false;
            PlayerPrefs.DeleteAll();
            SimpleInput.Reset();
        }

        static MonoBehaviour[] Live() => Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.enabled).ToArray();

        static void RunStarts() {
            foreach (var b in Live().Where(b => !b.started)) {
                b.started = true;
                Send(b, "Start");
            }
        }

        static void Each(string message) {
            foreach (var b in Live().Where(b => b.started)) Send(b, message);
        }

        // Messages are found by name, private methods included, as the engine does.
        internal static void Send(Component component, string message, object value = null) {
            var method = component is MonoBehaviour
                ? component.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                : null;
            var args = method?.GetParameters().Length == 1 ? new[] { value } : null;
            method?.Invoke(component, BindingFlags.DoNotWrapExceptions, null, args, null);
        }
    }
}
