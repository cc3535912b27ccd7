// Stand-in for the Unity engine (UnityEngine): not Unity. It holds only the members that the game's
// scripts, HelloBmob, the example host and the tests call, doing their work in plain .NET: a scene
// of GameObjects, components, frames with Start/Update, coroutines, invokes, input, PlayerPrefs,
// JsonUtility and Resources read from the Resources folder beside the program.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            // Only a GameObject can be copied: any other Object gives null here and CloneTree then
            // throws, where Unity copies a component's object and returns the copy's component.
            GameObject copy = CloneTree(original as GameObject);
            copy.name = original.name + "(Clone)";
            copy.transform.parent = parent;
            return copy as T;
        }

        private static GameObject CloneTree(GameObject original)
        {
            GameObject copy = new GameObject(original.name);
            copy.activeSelf = original.activeSelf;
            foreach (Component c in original.components)
            {
                copy.components.Add(c.CloneFor(copy));
            }
            foreach (Transform child in original.transform.children)
            {
                CloneTree(child.gameObject).transform.parent = copy.transform;
            }
            return copy;
        }

        public static void Destroy(Object obj)
        {
            // The object leaves the hierarchy and is marked destroyed at once, while Unity
            // destroys it after the current Update loop; a component passed here throws instead of
            // being removed.
            GameObject go = obj as GameObject;
            go.transform.parent = null;
            foreach (GameObject g in go.Tree())
            {
                g.destroyed = true;
            }
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; }
        public bool activeSelf { get; internal set; } = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            SceneManager.roots.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public Component AddComponent(Type componentType)
        {
            Component c = (Component)Activator.CreateInstance(componentType);
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() where T : class
        {
            return transform as T ?? components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>() where T : class
        {
            List<T> found = new List<T>();
            Collect(found);
            return found.ToArray();
        }

        private void Collect<T>(List<T> found) where T : class
        {
            if (!activeSelf) return;
            found.AddRange(components.OfType<T>());
            foreach (Transform child in transform.children)
            {
                child.gameObject.Collect(found);
            }
        }

        public static GameObject Find(string name)
        {
            // The name is matched whole, so a name with / is not read as a path here, as it is in
            // Unity.
            return SceneManager.roots.SelectMany(r => r.Tree()).FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        internal IEnumerable<GameObject> Tree()
        {
            return new[] { this }.Concat(transform.children.SelectMany(c => c.gameObject.Tree()));
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : class
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInParent<T>() where T : class
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.GetComponent<T>();
                if (c != null) return c;
            }
            return null;
        }

        internal Component CloneFor(GameObject owner)
        {
            Component c = (Component)MemberwiseClone();
            c.gameObject = owner;
            c.Cloned();
            return c;
        }

        /// <summary>Gives a copy made by Instantiate its own events.</summary>
        protected virtual void Cloned()
        {
        }
    }

    public sealed class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;
        public Vector2 localPosition;

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                if (parentTransform != null) parentTransform.children.Remove(this);
                else SceneManager.roots.Remove(gameObject);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t?.children.FirstOrDefault(c => c.gameObject.name == part);
            }
            return t;
        }

        public void SetAsFirstSibling()
        {
            List<Transform> siblings = parent.children;
            siblings.Remove(this);
            siblings.Insert(0, this);
        }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public void StartCoroutine(IEnumerator routine)
        {
            Engine.Resume(new Engine.Routine { owner = this, steps = routine });
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            Engine.invokes.Add(new Engine.Repeat { owner = this, method = method, next = Time.time + time, rate = repeatRate });
        }
    }

    /// <summary>
    /// The host's frame loop, which Unity runs by itself: Start once and Update every frame on
    /// active behaviours, coroutines, repeating invokes, Time and the keys of the frame.
    /// </summary>
    public static class Engine
    {
        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator steps;
            public double resumeAt;
        }

        internal class Repeat
        {
            public MonoBehaviour owner;
            public MethodInfo method;
            public double next;
            public float rate;
        }

        internal static readonly List<Routine> routines = new List<Routine>();
        internal static readonly List<Repeat> invokes = new List<Repeat>();
        internal static double time;
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        /// <summary>Presses a key, which Input.GetKeyDown reports during the next frame.</summary>
        public static void PressKey(KeyCode key)
        {
            keysDown.Add(key);
        }

        public static void Frame(float seconds)
        {
            time += seconds;
            // Only Start and Update are called, with no Awake, OnEnable or LateUpdate, and every
            // behaviour on an active object runs because there is no enabled flag.
            List<MonoBehaviour> active = SceneManager.roots.ToList().SelectMany(r => r.Tree())
                .Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour b in active.Where(b => !b.started).ToList())
            {
                b.started = true;
                Call(b, "Start");
            }
            foreach (MonoBehaviour b in active)
            {
                Call(b, "Update");
            }
            foreach (Routine r in routines.ToList())
            {
                // A coroutine ends only when its object is destroyed; Unity also stops it when the
                // object is deactivated.
                if (r.owner.gameObject.destroyed) routines.Remove(r);
                else if (time >= r.resumeAt)
                {
                    routines.Remove(r);
                    Run(() => Resume(r));
                }
            }
            foreach (Repeat r in invokes.ToList())
            {
                if (r.owner.gameObject.destroyed) invokes.Remove(r);
                else if (time >= r.next)
                {
                    r.next += r.rate;
                    Run(() => r.method.Invoke(r.owner, null));
                }
            }
            keysDown.Clear();
        }

        internal static void Resume(Routine r)
        {
            if (!r.steps.MoveNext()) return;
            // Only WaitForSeconds delays; any other yielded value resumes the routine on the next
            // frame.
            r.resumeAt = time + (r.steps.Current is WaitForSeconds w ? w.seconds : 0);
            routines.Add(r);
        }

        private static void Call(MonoBehaviour b, string method)
        {
            MethodInfo m = b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            if (m != null) Run(() => m.Invoke(b, null));
        }

        /// <summary>As in Unity, an exception is printed and the frame goes on.</summary>
        private static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e is TargetInvocationException ? e.InnerException : e);
            }
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    public struct Vector2
    {
        public float x;
        public float y;
        public static Vector2 zero => new Vector2();
    }

    public static class Mathf
    {
        public static float Floor(float f)
        {
            return (float)Math.Floor(f);
        }
    }

    public static class Time
    {
        public static float time => (float)Engine.time;
    }

    public enum KeyCode
    {
        Space,
        Q,
        Escape
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key)
        {
            return Engine.keysDown.Contains(key);
        }
    }

    public static class Random
    {
        private static System.Random generator = new System.Random();

        /// <summary>
        /// A seed gives a different sequence here than in Unity, since System.Random draws the
        /// numbers.
        /// </summary>
        public static void InitState(int seed)
        {
            generator = new System.Random(seed);
        }

        public static int Range(int min, int max)
        {
            return generator.Next(min, max);
        }

        public static float Range(float min, float max)
        {
            // The result never reaches max, while Unity's float Range can return max.
            return min + (float)generator.NextDouble() * (max - min);
        }
    }

    public static class Application
    {
        public static string version = string.Empty;
        /// <summary>Set by Quit: the host ends the program when it sees it.</summary>
        public static bool quit;

        public static void Quit()
        {
            quit = true;
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier => Convert.ToHexString(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant();
    }

    /// <summary>Kept in memory; the host names a file that keeps them across runs.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> prefs = new Dictionary<string, string>();
        private static string file;

        public static void UseFile(string path)
        {
            file = path;
            prefs = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
        }

        public static string GetString(string key)
        {
            return prefs.TryGetValue(key, out string value) ? value : string.Empty;
        }

        public static void SetString(string key, string value)
        {
            prefs[key] = value;
        }

        /// <summary>Writes them to the host's file.</summary>
        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, JsonSerializer.Serialize(prefs));
        }

        public static void DeleteAll()
        {
            prefs.Clear();
        }
    }

    /// <summary>Public fields only, leaving out those that hold engine objects.</summary>
    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver
            {
                Modifiers =
                {
                    info =>
                    {
                        foreach (JsonPropertyInfo p in info.Properties.ToList())
                        {
                            if (!(p.AttributeProvider is FieldInfo) || typeof(Object).IsAssignableFrom(p.PropertyType)) info.Properties.Remove(p);
                        }
                    }
                }
            }
        };

        public static string ToJson(object obj)
        {
            return JsonSerializer.Serialize(obj, obj.GetType(), options);
        }

        public static object FromJson(string json, Type type)
        {
            return string.IsNullOrEmpty(json) ? null : JsonSerializer.Deserialize(json, type, options);
        }
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool mute;
        /// <summary>The clip last started, for the host to tell what plays.</summary>
        public AudioClip playing;

        public void Play()
        {
            // No sound plays; playing keeps the clip until Play is called again, even after the
            // clip would have ended.
            playing = clip;
        }
    }

    public class Animator : Behaviour
    {
        /// <summary>Nothing is animated.</summary>
        public void Play(string stateName)
        {
        }
    }

    /// <summary>Reads the Resources folder copied beside the program; prefabs are the host's.</summary>
    public static class Resources
    {
        private static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        private static string Folder(string path)
        {
            return Path.Combine(AppContext.BaseDirectory, "Resources", path);
        }

        public static void AddPrefab(string path, GameObject prefab)
        {
            SceneManager.roots.Remove(prefab);
            prefabs[path] = prefab;
        }

        public static T Load<T>(string path) where T : Object
        {
            string file = Folder(path);
            if (typeof(T) == typeof(GameObject))
            {
                return prefabs.GetValueOrDefault(path) as T;
            }
            if (typeof(T) == typeof(TextAsset))
            {
                return File.Exists(file + ".txt") ? new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file + ".txt") } as T : null;
            }
            // Any type other than GameObject or TextAsset gets a Sprite when a .png exists, so the
            // result is null unless T is Sprite; Unity loads by the type asked.
            return File.Exists(file + ".png") ? new Sprite { name = Path.GetFileName(path) } as T : null;
        }

        /// <summary>Audio clips: one a WAV file, its length read from the header.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            // Gives AudioClips for the folder's .wav files whatever T is. It reads the byte rate
            // at offset 28 and the data size at offset 40 of a 44-byte header, so 352800 bytes at
            // 176400 a second make 2 seconds.
            return Directory.GetFiles(Folder(path), "*.wav").OrderBy(f => f).Select(f =>
            {
                byte[] wav = File.ReadAllBytes(f);
                int byteRate = BitConverter.ToInt32(wav, 28);
                int dataSize = BitConverter.ToInt32(wav, 40);
                return new AudioClip { name = Path.GetFileNameWithoutExtension(f), length = (float)dataSize / byteRate } as T;
            }).ToArray();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        /// <summary>The host's builders, one a scene name, in place of Unity's scene files.</summary>
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();

        public static void LoadScene(string sceneName)
        {
            foreach (GameObject root in roots.ToList())
            {
                Object.Destroy(root);
            }
            // The old roots are gone and the builder runs before this returns; Unity finishes
            // loading the scene in the next frame.
            scenes[sceneName]();
        }
    }
}

namespace UnityEngine.EventSystems
{
}

namespace DG.Tweening
{
}
