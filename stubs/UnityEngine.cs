// Stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement): only the members that the
// game's scripts call, doing their work in plain .NET, and a frame driver (FrameDriver) that runs the
// scripts' messages, coroutines and tweens one frame at a time for the start and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        static bool Dead(Object o) => o is null || o.destroyed;
        // A destroyed object equals null and is false, as in the engine.
        public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Dead(o);

        public static void Destroy(Object o) => FrameDriver.doomed.Add(o);

        public static void DontDestroyOnLoad(Object o) => ((o as Component)?.gameObject ?? (GameObject)o).keep = true;

        public static T Instantiate<T>(T original) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            // Only a GameObject can be cloned here: a Component passed in fails this cast, whereas
            // Unity clones the component's whole object and returns the copied component. The
            // clone also keeps the source's name, where Unity appends (Clone).
            GameObject copy = Copy((GameObject)(Object)original, null, map);
            foreach (Object c in map.Values)
                for (Type t = c.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (f.GetValue(c) is Object inner && map.TryGetValue(inner, out Object moved)) f.SetValue(c, moved);
            FrameDriver.Wake(copy);
            return (T)(Object)copy;
        }

        static GameObject Copy(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { tag = source.tag, activeSelf = source.activeSelf };
            copy.transform.SetParent(parent);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localScale = source.transform.localScale;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components.Where(c => !(c is Transform)))
            {
                // MemberwiseClone leaves reference fields, lists included, shared between original
                // and clone, unlike Unity's copy of serialized fields. Only fields that point into
                // the copied hierarchy are rewired afterwards.
                var clone = (Component)c.MemberwiseClone();
                clone.gameObject = copy;
                if (clone is MonoBehaviour b) { b.awoken = b.started = false; b.routines = new List<Routine>(); }
                copy.components.Add(clone);
                map[c] = clone;
            }
            foreach (Transform child in source.transform.children) Copy(child.gameObject, copy.transform, map);
            return copy;
        }

        public static T[] FindObjectsOfType<T>() => FrameDriver.All().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

        internal virtual void DestroyNow() => destroyed = true;
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool keep;
        public string tag = "Untagged";
        public bool activeSelf { get; internal set; } = true;
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            // Every object gets a RectTransform here, while in Unity only UI objects carry one.
            transform = new RectTransform { gameObject = this, name = name };
            components.Add(transform);
            roots.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            activeSelf = value;
            // No OnEnable or OnDisable is sent when activation changes, as Unity would send.
            if (value) FrameDriver.Wake(this);
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this, name = name };
            // Public lists start empty, as the engine's serializer leaves them on scene objects.
            foreach (FieldInfo f in typeof(T).GetFields().Where(f => f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)))
                f.SetValue(c, Activator.CreateInstance(f.FieldType));
            components.Add(c);
            if (!FrameDriver.loading) FrameDriver.Wake(this);
            return c;
        }

        /// <summary>
        /// A tag that was never defined gives an empty array in this stub, unlike Unity, which
        /// throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => FrameDriver.All().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();

        internal override void DestroyNow()
        {
            base.DestroyNow();
            foreach (Component c in components) c.destroyed = true;
            foreach (Transform child in transform.children.ToList()) child.gameObject.DestroyNow();
            transform.SetParent(null);
            roots.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal override void DestroyNow()
        {
            base.DestroyNow();
            gameObject.components.Remove(this);
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public Vector3 position
        {
            // World position is the plain sum of local positions, so the parents' scale and
            // rotation, which Unity applies, are ignored.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform newParent)
        {
            Vector3 world = position;
            if (parent != null) parent.children.Remove(this);
            else GameObject.roots.Remove(gameObject);
            parent = newParent;
            if (parent != null) parent.children.Add(this);
            else if (!gameObject.destroyed) GameObject.roots.Add(gameObject);
            position = world;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }

    public class Behaviour : Component { }

    public class Coroutine { }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    internal class Routine
    {
        internal IEnumerator body;
        internal string name;
        internal bool done;
        internal int frame;
        internal double time;

        internal void Step()
        {
            if (done || FrameDriver.frame < frame || FrameDriver.clock < time - 1e-6) return;
            if (!body.MoveNext()) { done = true; return; }
            frame = FrameDriver.frame + 1;
            // Anything else that is yielded, a nested IEnumerator or Coroutine included, waits
            // just one frame, whereas Unity waits for the nested routine to finish.
            if (body.Current is WaitForSeconds wait) time = FrameDriver.clock + wait.seconds;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal List<Routine> routines = new List<Routine>();

        public Coroutine StartCoroutine(string methodName) => Run((IEnumerator)Send(methodName), methodName);
        public Coroutine StartCoroutine(IEnumerator routine) => Run(routine, null);

        Coroutine Run(IEnumerator body, string routineName)
        {
            var routine = new Routine { body = body, name = routineName };
            routines.Add(routine);
            routine.Step();
            return new Coroutine();
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Routine r in routines) if (r.name == methodName) r.done = true;
        }

        internal void StepRoutines()
        {
            // Routines keep stepping while their object is inactive, whereas Unity stops a
            // behaviour's coroutines when its object is deactivated.
            foreach (Routine r in routines.ToList()) if (!destroyed) r.Step();
            routines.RemoveAll(r => r.done);
        }

        // The engine's messages (Awake, Start, Update, OnApplicationQuit) and coroutines named by a
        // string are found by name, private ones too.
        internal object Send(string message)
        {
            // A Start or other message declared as IEnumerator is called and its enumerator
            // dropped, so its body never runs, unlike Unity, which runs it as a coroutine.
            MethodInfo m = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            try { return m?.Invoke(this, null); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
        }
    }

    public class HideInInspector : Attribute { }

    // Runs the frames: Start before a behaviour's first Update, Update, coroutines, tweens, then the
    // frame's end destroys what was destroyed and loads the scene that was asked for.
    public static class FrameDriver
    {
        public const float Step = 1 / 30f;
        internal static int frame;
        internal static double clock;
        internal static bool loading;
        internal static readonly List<Object> doomed = new List<Object>();

        internal static IEnumerable<GameObject> All()
        {
            var all = new List<GameObject>();
            void Walk(GameObject g) { all.Add(g); foreach (Transform c in g.transform.children) Walk(c.gameObject); }
            foreach (GameObject root in GameObject.roots.ToList()) Walk(root);
            return all;
        }

        static List<MonoBehaviour> Behaviours() => All().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

        internal static void Wake(GameObject g)
        {
            if (!g.activeInHierarchy || loading) return;
            foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList())
                if (!b.awoken && !b.destroyed) { b.awoken = true; b.Send("Awake"); }
            foreach (Transform child in g.transform.children.ToList()) Wake(child.gameObject);
        }

        public static void Frame(float seconds = Step)
        {
            frame++;
            Time.deltaTime = seconds;
            clock += seconds;
            Input.down = Input.pending;
            Input.pending = false;
            // What this frame creates starts on the next one.
            List<MonoBehaviour> behaviours = Behaviours();
            foreach (MonoBehaviour b in behaviours)
                if (b.awoken && !b.started && !b.destroyed && b.gameObject.activeInHierarchy) { b.started = true; b.Send("Start"); }
            foreach (MonoBehaviour b in behaviours)
                if (b.started && !b.destroyed && b.gameObject.activeInHierarchy) b.Send("Update");
            foreach (MonoBehaviour b in behaviours) b.StepRoutines();
            DG.Tweening.DOTween.Update(seconds);
            Input.down = false;
            // Destroyed objects get no OnDestroy or OnDisable message, unlike in Unity.
            foreach (Object o in doomed.ToList()) o.DestroyNow();
            doomed.Clear();
            SceneManagement.SceneManager.LoadPending();
        }

        // Frames of the standard length until the given game time has passed, without waiting.
        public static void Run(float seconds)
        {
            for (float t = 0; t < seconds - 0.001f; t += Step) Frame();
        }

        public static void Quit()
        {
            foreach (MonoBehaviour b in Behaviours()) b.Send("OnApplicationQuit");
        }
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public static class Input
    {
        internal static bool pending, down;
        public static Vector3 mousePosition;

        /// <summary>
        /// Only the left button is reported, because the stub keeps no state for buttons 1 and 2,
        /// which Unity does report.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && down;

        // A tap at a screen point, seen by the next frame only.
        public static void Tap(Vector2 screenPoint)
        {
            mousePosition = screenPoint;
            pending = true;
        }
    }

    public static class Random
    {
        static readonly System.Random generator = new System.Random();
        public static int Range(int min, int max) => generator.Next(min, max);
    }

    public static class Mathf
    {
        public static float Ceil(float f) => (float)Math.Ceiling(f);
        public static float Abs(float f) => Math.Abs(f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 up => new Vector3(0, 1, 0);
        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public struct Bounds
    {
        public Vector3 size;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public enum SystemLanguage { English, Turkish }

    public static class Application
    {
        /// <summary>
        /// Settable here, while Unity's is a read-only path chosen by the platform.
        /// </summary>
        public static string persistentDataPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "WordDuel");
        public static int targetFrameRate;
        public static SystemLanguage systemLanguage =>
            CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "tr" ? SystemLanguage.Turkish : SystemLanguage.English;
    }

    // Kept as key=value lines in a file under Application.persistentDataPath.
    public static class PlayerPrefs
    {
        static Dictionary<string, int> values;
        static string loadedFrom;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        static Dictionary<string, int> Values
        {
            get
            {
                if (loadedFrom == FilePath) return values;
                loadedFrom = FilePath;
                values = File.Exists(FilePath)
                    ? File.ReadAllLines(FilePath).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
                    : new Dictionary<string, int>();
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out int v) ? v : defaultValue;

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            // Each SetInt rewrites the whole file at once, while Unity keeps changes in memory
            // until PlayerPrefs.Save is called or the application quits.
            File.WriteAllLines(FilePath, values.Select(p => p.Key + "=" + p.Value));
        }
    }

    public class TextAsset : Object { public string text; }
    public class Sprite : Object { }
    public class AudioClip : Object { }

    // Files in the Resources folder beside the program: a TextAsset from path.txt, a Sprite from
    // path.png, null when there is no such file.
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            if (typeof(T) == typeof(TextAsset))
                return File.Exists(file + ".txt") ? new TextAsset { name = path, text = File.ReadAllText(file + ".txt") } as T : null;
            return File.Exists(file + ".png") ? new Sprite { name = path } as T : null;
        }
    }

    public static class Screen
    {
        public static int width = 1080;
        public static int height = 1920;
    }

    // An orthographic camera at the origin that shows 10 world units across the screen's height.
    public class Camera
    {
        public static Camera main = new Camera();
        static float PixelsPerUnit => Screen.height / 10f;

        public Vector3 ScreenToWorldPoint(Vector3 p) =>
            new Vector3((p.x - Screen.width / 2f) / PixelsPerUnit, (p.y - Screen.height / 2f) / PixelsPerUnit, 0);

        public Vector3 WorldToScreenPoint(Vector3 p) =>
            new Vector3(p.x * PixelsPerUnit + Screen.width / 2f, p.y * PixelsPerUnit + Screen.height / 2f, 0);
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public int sortingOrder;
        /// <summary>
        /// Bounds size is just the local scale, while Unity's renderer bounds come from the
        /// sprite's size in world space.
        /// </summary>
        public Bounds bounds => new Bounds { size = transform.localScale };
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public float volume = 1;
        public void Play() => Console.WriteLine("music: " + clip?.name);
        public void PlayOneShot(AudioClip sound) => Console.WriteLine("sound: " + sound.name);
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene { public string name; }

    public static class SceneManager
    {
        // What each scene holds is built in code by the builder that the start registers here.
        public static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static string pending;
        static Scene active;

        public static Scene GetActiveScene() => active;

        // As in the engine, the scene changes at the end of the frame.
        public static void LoadScene(string sceneName) => pending = sceneName;

        internal static void LoadPending()
        {
            if (pending == null) return;
            foreach (GameObject root in GameObject.roots.Where(g => !g.keep).ToList()) root.DestroyNow();
            active = new Scene { name = pending };
            pending = null;
            FrameDriver.loading = true;
            try { builders[active.name](); }
            finally { FrameDriver.loading = false; }
            foreach (GameObject root in GameObject.roots.ToList()) FrameDriver.Wake(root);
        }
    }
}
