// Stand-in for the Unity engine: objects, hierarchy, messages, coroutines and the frame loop that a
// host drives with Engine.Frame. Plain: no editor, drawing, gravity or joints.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = Instantiate(original, null, false);
            copy.transform.position = position;
            copy.transform.localRotation = rotation;
            return copy;
        }

        // A copy of the object, its children and its components' fields (shared, not deep-copied).
        public static GameObject Instantiate(GameObject original, Transform parent, bool worldPositionStays)
        {
            GameObject copy = new GameObject(original.name) { tag = original.tag, layer = original.layer };
            copy.SetActive(original.activeSelf);
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localScale = original.transform.localScale;
            copy.transform.localRotation = original.transform.localRotation;
            foreach (Component component in original.components.Where(c => !(c is Transform)))
            {
                Component clone = (Component)component.MemberwiseClone();
                clone.gameObject = copy;
                if (clone is MonoBehaviour behaviour)
                {
                    // Copies wait for Awake and Start until the next Engine.Frame, unlike Unity,
                    // which calls Awake during Instantiate.
                    behaviour.phase = 0;
                }
                copy.components.Add(clone);
            }
            foreach (Transform child in original.transform.children)
            {
                Instantiate(child.gameObject, copy.transform, false);
            }
            copy.transform.parent = parent;
            return copy;
        }

        public static void Destroy(GameObject obj, float t = 0f)
        {
            // Destroy only detaches the object once a frame's time reaches the delay; references
            // stay non-null and no OnDestroy runs, unlike Unity, where destroyed objects compare
            // equal to null.
            Engine.destroys.Add((obj, Time.time + t));
        }

        public static void DontDestroyOnLoad(GameObject target) => target.keep = true;
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        public Transform transform;
        internal List<Component> components = new List<Component>();
        internal bool keep;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.roots.Add(this);
        }

        public bool activeSelf { get; private set; } = true;

        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// With no method of that name nothing happens, whereas Unity by default logs an error when
        /// a message has no receiver.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToArray())
            {
                Engine.Call(behaviour, methodName, value);
            }
        }

        public static GameObject Find(string name)
        {
            string[] parts = name.Split('/');
            List<GameObject> live = Engine.Live();
            GameObject found = live.FirstOrDefault(g => g.name == parts[0] && (parts.Length == 1 || g.transform.parent == null));
            for (int i = 1; i < parts.Length && found != null; i++)
            {
                found = live.FirstOrDefault(g => g.name == parts[i] && g.transform.parent == found.transform);
            }
            return found;
        }

        public static GameObject FindWithTag(string tag) => Engine.Live().FirstOrDefault(g => g.tag == tag);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T[] GetComponentsInChildren<T>() => Engine.Tree(new[] { gameObject }).SelectMany(g => g.components.OfType<T>()).ToArray();
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);
        public Quaternion localRotation;
        internal List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Vector3 position
        {
            // World position here adds only parent positions, ignoring the rotation and scale that
            // Unity applies.
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        public Transform parent
        {
            get { return parentTransform; }
            // Reparenting keeps localPosition, so the world position jumps, unlike Unity's parent
            // setter, which keeps the world position.
            set
            {
                Detach();
                parentTransform = value;
                if (value == null)
                {
                    Engine.roots.Add(gameObject);
                }
                else
                {
                    value.children.Add(this);
                }
            }
        }

        public Transform GetChild(int index) => children[index];

        internal void Detach()
        {
            if (parentTransform == null)
            {
                Engine.roots.Remove(gameObject);
            }
            else
            {
                parentTransform.children.Remove(this);
            }
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal int phase;

        public void StartCoroutine(IEnumerator routine)
        {
            Engine.Routine started = new Engine.Routine { owner = this, body = routine };
            if (started.Step())
            {
                Engine.routines.Add(started);
            }
        }

        public static void print(object message) => Debug.Log(message);
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime => 0.02f * timeScale;
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);

        public static void LogError(object message) => Console.Error.WriteLine(message);
    }

    // Stand-in only: what the host calls to clear the world and run frames.
    public static class Engine
    {
        public static List<GameObject> roots = new List<GameObject>();
        internal static List<Routine> routines = new List<Routine>();
        internal static List<(GameObject obj, float at)> destroys = new List<(GameObject, float)>();
        static HashSet<(CircleCollider2D, CircleCollider2D)> contacts = new HashSet<(CircleCollider2D, CircleCollider2D)>();

        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            float until;
            int frame;

            public bool Step()
            {
                if (!body.MoveNext())
                {
                    return false;
                }
                // Any yielded value other than WaitForSeconds, a nested coroutine included, waits
                // a single frame, unlike Unity, which waits for a nested coroutine to finish.
                until = Time.time + (body.Current is WaitForSeconds wait ? wait.seconds : 0f);
                frame = Time.frameCount;
                return true;
            }

            public bool Due => frame < Time.frameCount && Time.time >= until;
        }

        public static void Reset()
        {
            roots.Clear();
            routines.Clear();
            destroys.Clear();
            contacts.Clear();
            Input.held.Clear();
            Time.timeScale = 1f;
            Time.time = 0f;
        }

        public static List<GameObject> Live() => Tree(roots);

        internal static List<GameObject> Tree(IEnumerable<GameObject> from)
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject g in from.Where(g => g.activeSelf))
            {
                list.Add(g);
                list.AddRange(Tree(g.transform.children.Select(c => c.gameObject)));
            }
            return list;
        }

        static List<T> All<T>() => Live().SelectMany(g => g.components.OfType<T>()).ToList();

        internal static void Call(MonoBehaviour behaviour, string name, object arg)
        {
            MethodInfo method = behaviour.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == (arg == null ? 0 : 1));
            method?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, arg == null ? null : new[] { arg }, null);
        }

        public static void Frame()
        {
            if (SceneManager.pending >= 0)
            {
                roots.RemoveAll(g => !g.keep);
                SceneManager.active = SceneManager.pending;
                SceneManager.pending = -1;
                SceneManager.scenes[SceneManager.active]();
            }
            Time.frameCount++;
            Time.time += Time.deltaTime;

            // The enabled flag is never checked, so disabled behaviours still get Start, Update
            // and LateUpdate, which Unity skips.
            List<MonoBehaviour> behaviours = All<MonoBehaviour>();
            foreach (MonoBehaviour b in behaviours.Where(b => b.phase == 0).ToList())
            {
                b.phase = 1;
                Call(b, "Awake", null);
            }
            foreach (MonoBehaviour b in behaviours.Where(b => b.phase == 1).ToList())
            {
                b.phase = 2;
                Call(b, "Start", null);
            }
            Each("Update");
            List<GameObject> live = Live();
            foreach (Routine r in routines.ToArray())
            {
                if (!live.Contains(r.owner.gameObject) || (r.Due && !r.Step()))
                {
                    routines.Remove(r);
                }
            }
            Each("LateUpdate");

            foreach (Rigidbody2D body in All<Rigidbody2D>())
            {
                body.transform.position += (Vector3)(body.velocity * Time.deltaTime);
            }

            List<CircleCollider2D> colliders = All<CircleCollider2D>();
            HashSet<(CircleCollider2D, CircleCollider2D)> now = new HashSet<(CircleCollider2D, CircleCollider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    CircleCollider2D a = colliders[i], b = colliders[j];
                    Vector3 d = a.transform.position - b.transform.position;
                    // Contacts arise between any two circle colliders even when neither has a
                    // Rigidbody2D, which Unity requires, and only on entry, with no Stay or Exit
                    // messages.
                    if (d.x * d.x + d.y * d.y >= (a.radius + b.radius) * (a.radius + b.radius))
                    {
                        continue;
                    }
                    now.Add((a, b));
                    if (contacts.Contains((a, b)) || contacts.Contains((b, a)))
                    {
                        continue;
                    }
                    if (a.isTrigger || b.isTrigger)
                    {
                        a.gameObject.SendMessage("OnTriggerEnter2D", b);
                        b.gameObject.SendMessage("OnTriggerEnter2D", a);
                    }
                    else
                    {
                        a.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { collider = b });
                        b.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { collider = a });
                    }
                }
            }
            contacts = now;

            foreach ((GameObject obj, float at) due in destroys.Where(d => d.at <= Time.time).ToList())
            {
                destroys.Remove(due);
                due.obj.transform.Detach();
            }
        }

        static void Each(string message)
        {
            foreach (MonoBehaviour b in All<MonoBehaviour>().Where(b => b.phase == 2))
            {
                Call(b, message, null);
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    public static class SceneManager
    {
        // Stand-in only: the host registers what each scene holds.
        public static Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        internal static int pending = -1;
        internal static int active;

        public static void LoadScene(int sceneBuildIndex) => pending = sceneBuildIndex;

        public static Scene GetActiveScene() => new Scene { buildIndex = active };
    }
}
