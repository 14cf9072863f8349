// A plain stand-in of the Unity engine, which can't be had here: only the members that the game's
// scripts and the example call. Engine.Step runs one frame as Unity would; the host (the example
// program or a test) calls it and queues clicks with Engine.Click.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Its == compares the three fields exactly, unlike Unity's Vector3 ==, which also counts
    /// vectors a tiny distance apart as equal.
    /// </summary>
    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
        public static float Distance(Vector3 a, Vector3 b) => System.MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * System.Math.Clamp(t, 0f, 1f);

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            float distance = Distance(current, target);
            return distance <= maxDistanceDelta ? target : current + (target - current) * (maxDistanceDelta / distance);
        }
    }

    public struct Quaternion { }
    public record struct Ray(Vector3 origin, Vector3 direction);
    public struct RaycastHit { public Transform transform; }
    public class HeaderAttribute : System.Attribute { public HeaderAttribute(string header) { } }
    public class WaitForSeconds { public readonly float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    /// <summary>
    /// The copy keeps the original's name here, while Unity adds "(Clone)" to it.
    /// </summary>
    public class Object { public static GameObject Instantiate(GameObject original, Transform parent) => GameObject.Copy(original, parent); }
    public class AudioClip : Object { }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float timeScale = 1;
    }

    public static class Mathf
    {
        public static float Floor(float f) => System.MathF.Floor(f);
    }

    public static class Random
    {
        static System.Random random = new System.Random();
        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
        public static void InitState(int seed) => random = new System.Random(seed);
    }

    public static class Debug { public static void Log(object message) => System.Console.WriteLine(message); }

    /// <summary>Kept in memory for the run, across scene loads; 0 when unset.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> values = new();
        public static int GetInt(string key) => values.GetValueOrDefault(key);
        public static void SetInt(string key, int value) => values[key] = value;
    }

    public static class Input
    {
        internal static bool clicked;
        public static Vector3 mousePosition;
        public static bool GetMouseButtonDown(int button) => button == 0 && clicked;
    }

    public class GameObject : Object
    {
        public string name, tag = "Untagged";
        public readonly Transform transform;
        internal readonly List<Component> components = new();
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name)
        {
            this.name = name;
            Engine.objects.Add(this);
            transform = Attach(new Transform());
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T AddComponent<T>() where T : Component, new()
        {
            T component = Attach(new T());
            Engine.Wake(new List<Component> { component });
            return component;
        }

        /// <summary>
        /// Only a plain name matches here; Unity's Find also accepts a path with slashes.
        /// </summary>
        public static GameObject Find(string name) => Engine.objects.Find(o => o.activeInHierarchy && o.name == name);
        public static GameObject FindWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.Where(o => o.activeInHierarchy && o.tag == tag).ToArray();

        /// <summary>OnEnable runs on each behaviour that becomes active; coroutines stop on those that stop.</summary>
        public void SetActive(bool value)
        {
            // Turning an object off sends no OnDisable here, unlike Unity.
            bool was = activeInHierarchy;
            activeSelf = value;
            if (was != activeInHierarchy) Changed(activeInHierarchy);
        }

        void Changed(bool active)
        {
            foreach (Component component in components.ToArray())
            {
                if (active && component is Behaviour behaviour && behaviour.enabled) component.Send("OnEnable");
                if (!active) Engine.coroutines.RemoveAll(c => c.owner == component);
            }
            foreach (Transform child in transform.children.ToArray())
            {
                if (child.gameObject.activeSelf) child.gameObject.Changed(active);
            }
        }

        T Attach<T>(T component) where T : Component
        {
            component.gameObject = this;
            components.Add(component);
            Engine.components.Add(component);
            return component;
        }

        internal void Send(string method, params object[] args)
        {
            foreach (Component component in components.ToArray()) component.Send(method, args);
        }

        /// <summary>A copy with its components' field values and its children; Awake and OnEnable run on it.</summary>
        internal static GameObject Copy(GameObject original, Transform parent)
        {
            List<Component> made = new();
            GameObject copy = Clone(original, parent, made);
            Engine.Wake(made);
            return copy;
        }

        static GameObject Clone(GameObject original, Transform parent, List<Component> made)
        {
            GameObject copy = new GameObject(original.name) { tag = original.tag, activeSelf = original.activeSelf };
            copy.transform.position = original.transform.position;
            copy.transform.rotation = original.transform.rotation;
            copy.transform.localScale = original.transform.localScale;
            copy.transform.SetParent(parent);
            foreach (Component component in original.components.Skip(1)) made.Add(copy.Attach(component.Clone()));
            foreach (Transform child in original.transform.children) Clone(child.gameObject, copy.transform, made);
            return copy;
        }
    }

    public class Component : Object
    {
        static readonly Dictionary<(System.Type, string), MethodInfo> methods = new();
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string name => gameObject.name;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        internal Component Clone() => (Component)MemberwiseClone();

        /// <summary>Calls a message method by name, private ones too, as Unity does.</summary>
        internal void Send(string method, params object[] args)
        {
            if (!methods.TryGetValue((GetType(), method), out MethodInfo info))
            {
                methods[(GetType(), method)] = info = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            info?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
        }
    }

    public class Transform : Component
    {
        /// <summary>
        /// position is world space and does not follow the parent: moving a parent leaves its
        /// children where they are, unlike Unity, and there is no localPosition.
        /// </summary>
        public Vector3 position, localScale = new(1, 1, 1);
        public Quaternion rotation;
        internal readonly List<Transform> children = new();
        public Transform parent { get; private set; }
        public Transform Find(string name) => children.Find(c => c.name == name);

        public void SetParent(Transform newParent)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }
    }

    public class Behaviour : Component
    {
        bool on = true;
        internal bool running => on && gameObject.activeInHierarchy;
        public bool enabled
        {
            get => on;
            set
            {
                bool was = running;
                on = value;
                if (!was && running) Send("OnEnable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Engine.time + time));

        /// <summary>Runs to its first yield now; WaitForSeconds counts scaled time.</summary>
        public void StartCoroutine(IEnumerator routine) => Engine.Run(this, routine);
    }

    /// <summary>An axis-aligned box around its object's position.</summary>
    public class Collider : Component
    {
        /// <summary>
        /// The box ignores rotation and localScale, unlike Unity's BoxCollider, whose size scales
        /// with the object.
        /// </summary>
        public Vector3 size = new(1, 1, 1);
        internal bool Contains(float x, float z) => Near(x, transform.position.x, size.x) && Near(z, transform.position.z, size.z);

        internal bool Overlaps(Collider other)
        {
            Vector3 a = transform.position, b = other.transform.position;
            return Near(a.x, b.x, size.x + other.size.x) && Near(a.y, b.y, size.y + other.size.y) && Near(a.z, b.z, size.z + other.size.z);
        }

        static bool Near(float a, float b, float width) => System.Math.Abs(a - b) < width / 2;
    }

    /// <summary>A top-down camera: screen x, y are world x, z.</summary>
    public class Camera : Behaviour
    {
        public static Camera main;
        public Camera() { main = this; }
        /// <summary>
        /// The camera's own transform plays no part here; the mapping is fixed, unlike Unity's
        /// ScreenPointToRay.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position) => new(new Vector3(position.x, 100, position.y), new Vector3(0, -1, 0));
    }

    public static class Physics
    {
        /// <summary>Straight down: the hit is the highest collider under the ray's origin.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            // The ray's direction is not used, and a collider counts at any height, even above the
            // ray's origin.
            Collider hit = Engine.Active<Collider>().Where(c => c.Contains(ray.origin.x, ray.origin.z))
                .OrderByDescending(c => c.transform.position.y + c.size.y / 2).FirstOrDefault();
            hitInfo = new RaycastHit { transform = hit?.transform };
            return hit != null;
        }
    }

    /// <summary>Keeps what was played, so a run can show it.</summary>
    public class AudioSource : Behaviour
    {
        public int plays;
        public void Play() => plays++;
        public void PlayOneShot(AudioClip clip, float volumeScale) => plays++;
    }

    /// <summary>Keeps what was set or played, so a run can show it.</summary>
    public class Animator : Behaviour
    {
        public readonly Dictionary<string, bool> bools = new();
        public string state;
        public void SetBool(string name, bool value) => bools[name] = value;
        public void Play(string stateName) => state = stateName;
    }

    /// <summary>The frame loop and the scene, which Unity itself would run.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new();
        internal static readonly List<Component> components = new();
        internal static readonly List<(MonoBehaviour owner, string method, double due)> invokes = new();
        internal static readonly List<(MonoBehaviour owner, IEnumerator routine, double due)> coroutines = new();
        static readonly HashSet<Component> started = new();
        static HashSet<(Collider, Collider)> touching = new();
        internal static double time;
        internal static string sceneToLoad;

        internal static List<T> Active<T>() where T : Component => components.OfType<T>().Where(c => c.gameObject.activeInHierarchy).ToList();

        internal static void Wake(List<Component> made)
        {
            foreach (Component component in made) component.Send("Awake");
            foreach (Component component in made) if (component is Behaviour behaviour && behaviour.running) component.Send("OnEnable");
        }

        /// <summary>A click at this screen point in the next frame.</summary>
        public static void Click(Vector3 screenPoint)
        {
            Input.mousePosition = screenPoint;
            Input.clicked = true;
        }

        /// <summary>Drops every object of the scene with its pending Invoke calls and coroutines.</summary>
        public static void Unload()
        {
            objects.Clear();
            components.Clear();
            invokes.Clear();
            coroutines.Clear();
            started.Clear();
            touching.Clear();
            sceneToLoad = null;
        }

        /// <summary>Runs one frame; returns the name of the scene loaded at its end, or null.</summary>
        public static string Step(float seconds)
        {
            Time.deltaTime = seconds * Time.timeScale;
            time += Time.deltaTime;
            for (bool any = true; any;)
            {
                any = false;
                foreach (Behaviour behaviour in components.OfType<Behaviour>().ToArray())
                {
                    if (behaviour.running && started.Add(behaviour)) { any = true; behaviour.Send("Start"); }
                }
            }
            if (Input.clicked && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out RaycastHit hit))
            {
                hit.transform.gameObject.Send("OnMouseDown");
            }
            foreach (Behaviour behaviour in components.OfType<Behaviour>().ToArray())
            {
                if (behaviour.running && started.Contains(behaviour)) behaviour.Send("Update");
            }
            Input.clicked = false;
            foreach (var invoke in invokes.Where(i => i.due <= time).OrderBy(i => i.due).ToList())
            {
                invokes.Remove(invoke);
                invoke.owner.Send(invoke.method);
            }
            foreach (var coroutine in coroutines.Where(c => c.due <= time).ToList())
            {
                if (coroutines.Remove(coroutine)) Run(coroutine.owner, coroutine.routine);
            }
            // Any two overlapping colliders raise OnTriggerEnter here; Unity needs one of them to
            // be a trigger and a Rigidbody on at least one.
            Triggers();
            string loaded = sceneToLoad;
            if (loaded != null) Unload();
            return loaded;
        }

        internal static void Run(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine.MoveNext()) coroutines.Add((owner, routine, time + (routine.Current is WaitForSeconds wait ? wait.seconds : 0)));
        }

        /// <summary>OnTriggerEnter on the behaviours of both colliders when they start to overlap.</summary>
        static void Triggers()
        {
            List<Collider> colliders = Active<Collider>();
            HashSet<(Collider, Collider)> now = new();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    if (colliders[i].Overlaps(colliders[j])) now.Add((colliders[i], colliders[j]));
                }
            }
            foreach ((Collider a, Collider b) in now.Where(pair => !touching.Contains(pair)).ToList())
            {
                if (a.gameObject.activeInHierarchy && b.gameObject.activeInHierarchy) a.gameObject.Send("OnTriggerEnter", b);
                if (a.gameObject.activeInHierarchy && b.gameObject.activeInHierarchy) b.gameObject.Send("OnTriggerEnter", a);
            }
            touching = now;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>The scene is dropped at the end of the frame, and Engine.Step returns its name.</summary>
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.sceneToLoad = sceneName;
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        float fill = 1;
        public float fillAmount { get => fill; set => fill = System.Math.Clamp(value, 0f, 1f); }
    }

    public class Text : Behaviour { public string text; }
}

namespace UnityEngine.AI
{
    /// <summary>Walks its object straight toward the destination unless stopped.</summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public bool isStopped;
        Vector3 destination;

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            return true;
        }

        void Update()
        {
            // Moves in a straight line at full speed, with no path, acceleration or stopping
            // distance, unlike Unity's agent on a NavMesh.
            if (!isStopped) transform.position = Vector3.MoveTowards(transform.position, destination, speed * Time.deltaTime);
        }
    }
}
