// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.SceneManagement and
// UnityEngine.Rendering): only what the game's scripts call, plus Engine, by which the host and the
// tests drive it. It runs the scripts as the engine does (scenes, frames, Awake/Start/Update,
// coroutines, Invoke, time scale); nothing is drawn or heard, and what a phone or its OS would do is
// printed as one line.
using System.Collections;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// The engine's loop. Scenes are built by the host's builders; a load destroys every object not
    /// kept with DontDestroyOnLoad, then wakes the new ones.
    /// </summary>
    public static class Engine
    {
        public static readonly List<GameObject> objects = new List<GameObject>();
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        public static KeyCode? key;
        public static bool quit;

        internal static string activeScene, pendingScene;
        internal static bool loading;
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
        static int frame;

        /// <summary>Starts the game afresh at its first scene.</summary>
        public static void Start(string scene)
        {
            foreach (var g in objects.ToList()) Object.Destroy(g);
            invokes.Clear();
            coroutines.Clear();
            loads.Clear();
            pendingScene = null;
            key = null;
            quit = false;
            Time.timeScale = 1;
            Time.time = Time.unscaledTime = Time.deltaTime = 0;
            Load(scene);
        }

        public static void Frame(float seconds)
        {
            frame++;
            Time.unscaledTime += seconds;
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;
            var behaviours = objects.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<MonoBehaviour>()).Where(b => b.awoken).ToList();
            foreach (var b in behaviours.Where(b => !b.started && Live(b)))
            {
                b.started = true;
                Send(b, "Start");
            }
            foreach (var b in behaviours.Where(b => b.started && Live(b))) Send(b, "Update");
            foreach (var i in invokes.ToList().Where(i => i.due <= Time.time))
            {
                if (i.rate > 0) i.due += i.rate;
                else invokes.Remove(i);
                if (!i.owner.dead) Send(i.owner, i.method);
            }
            foreach (var c in coroutines.ToList().Where(c => c.frame < frame && c.wakeAt <= Time.time)) Step(c);
            foreach (var op in loads.ToList())
            {
                // Loading takes about a second of frames, whatever the time scale.
                op.progress = Math.Min(op.progress + seconds * 0.9f, 0.9f);
                if (op.progress < 0.9f) continue;
                loads.Remove(op);
                op.progress = 1;
                op.isDone = true;
                Load(op.scene);
            }
            if (pendingScene != null)
            {
                var scene = pendingScene;
                pendingScene = null;
                Load(scene);
            }
        }

        internal static AsyncOperation LoadAsync(string scene)
        {
            var op = new AsyncOperation { scene = scene };
            loads.Add(op);
            return op;
        }

        static void Load(string scene)
        {
            foreach (var g in objects.ToList().Where(g => !g.transform.root.gameObject.kept)) Object.Destroy(g);
            activeScene = scene;
            Console.WriteLine($"scene {scene} loaded");
            loading = true;
            scenes[scene]();
            loading = false;
            foreach (var g in objects.ToList()) Wake(g);
        }

        /// <summary>Awake for each script of an active object that has not had it yet.</summary>
        internal static void Wake(GameObject g)
        {
            if (loading || !g.activeInHierarchy) return;
            foreach (var b in g.GetComponents<MonoBehaviour>().Where(b => !b.awoken && !b.dead))
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            foreach (Transform child in g.transform) Wake(child.gameObject);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            c.frame = frame;
            try
            {
                if (Live(c.owner) && c.routine.MoveNext())
                {
                    c.wakeAt = c.routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
                    return;
                }
            }
            catch (Exception e)
            {
                Report(c.owner, "coroutine", e);
            }
            coroutines.Remove(c);
        }

        static bool Live(MonoBehaviour b) => !b.dead && b.gameObject.activeInHierarchy;

        internal static void Send(MonoBehaviour b, string method)
        {
            try
            {
                b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(b, null);
            }
            catch (TargetInvocationException e)
            {
                Report(b, method, e.InnerException);
            }
        }

        // As in the engine, an exception in a script is printed and the frame goes on.
        static void Report(MonoBehaviour b, string where, Exception e) => Console.WriteLine($"{e.GetType().Name} in {b.GetType().Name}.{where}: {e.Message}");
    }

    internal class Invocation
    {
        public MonoBehaviour owner;
        public string method;
        public float due, rate;
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal float wakeAt;
        internal int frame;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class AsyncOperation
    {
        internal string scene;
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
    }

    public class Object
    {
        internal bool destroyed;
        internal virtual bool dead => destroyed;
        public virtual string name { get; set; }

        /// <summary>
        /// Unity destroys at the end of the frame; this stub marks the object destroyed and removes
        /// it from Engine.objects at once, so it equals null right after the call.
        /// </summary>
        public static void Destroy(Object obj)
        {
            obj.destroyed = true;
            if (obj is GameObject g)
            {
                Engine.objects.Remove(g);
                foreach (Transform child in g.transform) Destroy(child.gameObject);
            }
        }

        /// <summary>
        /// Unity's call works only on a root object or its components; this stub marks the root of
        /// the target's hierarchy instead, so a child keeps its whole tree.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) => (target as GameObject ?? ((Component)target).gameObject).transform.root.gameObject.kept = true;

        // A destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (a is null || a.dead) && (b is null || b.dead);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => base.Equals(other);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => $"{name} ({GetType().FullName})";
    }

    public class GameObject : Object
    {
        readonly List<Component> components = new List<Component>();
        internal bool kept;
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
            if (value) Engine.Wake(this);
        }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            Engine.Wake(this);
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        public T GetComponent<T>() => GetComponents<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
        /// <summary>
        /// Gives null for a tag no active object has, even one never defined; Unity throws for an
        /// undefined tag.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Engine.objects.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        internal override bool dead => destroyed || gameObject.dead;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component, IEnumerable
    {
        readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public Transform root => parent == null ? this : parent.root;
        public Vector3 position { get; set; }
        public Vector3 eulerAngles { get; set; }

        public void SetParent(Transform p)
        {
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
        }

        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// Matches only a direct child by exact name; Unity's Transform.Find also follows a
        /// slash-separated path, which this stub does not split.
        /// </summary>
        public Transform Find(string n) => children.FirstOrDefault(c => c.name == n);
        public void Rotate(Vector3 eulers) => eulerAngles += eulers;
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopAllCoroutines() => Engine.coroutines.RemoveAll(c => ReferenceEquals(c.owner, this));
        public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, 0);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.invokes.Add(new Invocation { owner = this, method = methodName, due = Time.time + time, rate = repeatRate });
        public void CancelInvoke(string methodName) => Engine.invokes.RemoveAll(i => ReferenceEquals(i.owner, this) && i.method == methodName);
        public static void print(object message) => Console.WriteLine(message);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3();
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public override string ToString() => $"({x}, {y}, {z})";
    }

    public static class Time
    {
        public static float timeScale = 1;
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
    }

    public enum KeyCode { U }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Engine.key == key;
    }

    public static class Mathf
    {
        public static float Clamp01(float value) => Math.Clamp(value, 0, 1);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        public static int Range(int min, int max) => random.Next(min, max);
    }

    /// <summary>Kept in a file, so a save outlives the run as on a phone.</summary>
    public static class PlayerPrefs
    {
        static string file = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json");
        static Dictionary<string, string> prefs;

        public static string path
        {
            get => file;
            set { file = value; prefs = null; }
        }

        static Dictionary<string, string> Prefs => prefs ??= File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();

        public static void SetString(string key, string value)
        {
            Prefs[key] = value;
            Write();
        }

        public static string GetString(string key) => Prefs.GetValueOrDefault(key, "");
        public static bool HasKey(string key) => Prefs.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            Prefs.Remove(key);
            Write();
        }

        public static void DeleteAll()
        {
            Prefs.Clear();
            Write();
        }

        /// <summary>
        /// The file is written on every set, delete and DeleteAll; Unity writes on PlayerPrefs.Save
        /// or on quit, and this stub has no Save.
        /// </summary>
        static void Write() => File.WriteAllText(file, JsonSerializer.Serialize(prefs));
    }

    public static class Application
    {
        /// <summary>
        /// A fixed value, where Unity gives the build's own application identifier.
        /// </summary>
        public static string identifier => "com.example.game";

        public static void OpenURL(string url) => Console.WriteLine("open URL " + url);

        /// <summary>
        /// Unity quits the player; this stub prints and sets Engine.quit, which ends the host's
        /// command loop and its wait command.
        /// </summary>
        public static void Quit()
        {
            Console.WriteLine("application quits");
            Engine.quit = true;
        }
    }

    public static class QualitySettings
    {
        public static void SetQualityLevel(int index) => Console.WriteLine($"quality level {index}");
    }

    public enum AndroidActivityIndicatorStyle { DontShow, InversedLarge }

    public static class Handheld
    {
        static AndroidActivityIndicatorStyle style;

        public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle s) => style = s;
        public static void StartActivityIndicator() => Console.WriteLine($"activity indicator starts ({style})");
        public static void StopActivityIndicator() => Console.WriteLine("activity indicator stops");
    }

    /// <summary>The Java plugins are not there: a call prints the class, the method and its arguments.</summary>
    public class AndroidJavaObject
    {
        protected readonly string className;

        public AndroidJavaObject(string className)
        {
            this.className = className;
        }

        public void Call(string methodName, params object[] args) => Console.WriteLine($"android: {className}.{methodName}({string.Join(", ", args).Replace("\n", "\\n")})");
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }

        public T CallStatic<T>(string methodName, params object[] args) => (T)(object)new AndroidJavaObject($"{className}.{methodName}()");
    }

    public class AudioClip : Object { }

    public class AudioSource : Component
    {
        public float volume = 1;
        public bool loop, mute;

        public void Play() => Console.WriteLine($"sound: {name} plays");
        public void PlayOneShot(AudioClip clip) => Console.WriteLine($"sound: {clip.name}");
    }

    public class Animator : Component
    {
        public void SetBool(string parameter, bool value) => Console.WriteLine($"animator {name}: {parameter} {value}");
        /// <summary>
        /// An empty body, unlike Unity, which stops the animator's playback mode.
        /// </summary>
        public void StopPlayback() { }
    }

    public class Sprite : Object { }
    public class Mesh : Object { }
    public class SpriteRenderer : Component { }

    public class MeshRenderer : Component
    {
        public Mesh additionalVertexStreams;
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class SpaceAttribute : Attribute
    {
        public SpaceAttribute(float height) { }
    }

    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    public class HideInInspector : Attribute { }
    public class ExecuteInEditMode : Attribute { }
}

namespace UnityEngine.UI
{
    public class Button : Component
    {
        public class ButtonClickedEvent
        {
            readonly List<Action> listeners = new List<Action>();

            public void AddListener(Action call) => listeners.Add(call);

            public void Invoke()
            {
                foreach (var listener in listeners) listener();
            }
        }

        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
        public bool interactable = true;
        /// <summary>
        /// Adds an Image when the button has none; Unity's Button.image gives the target graphic as
        /// an Image, or null, and adds nothing.
        /// </summary>
        public Image image => GetComponent<Image>() ?? gameObject.AddComponent<Image>();
    }

    public class Slider : Component
    {
        public float value;
    }

    public class Text : Component
    {
        public string text = "";
    }

    public class Image : Component
    {
        public Sprite sprite, overrideSprite;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };

        // Takes effect at the end of the frame.
        public static void LoadScene(string sceneName) => Engine.pendingScene = sceneName;
        public static AsyncOperation LoadSceneAsync(string sceneName) => Engine.LoadAsync(sceneName);
    }
}

namespace UnityEngine.Rendering
{
    // Only so that the scripts' using of this namespace resolves; nothing calls it.
    public enum ShadowCastingMode { Off, On }
}
