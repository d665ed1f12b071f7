// Stand-in for the Unity engine, not Unity's code: the objects, components, frame loop, coroutines and
// plain 2D physics that the game's scripts call, written from their callers, with no renderer.
// Beyond the game's calls: Engine (load the scene, one frame step), AddComponent, FindObjectsOfType,
// Input.Click / Input.Press (feed a click or a key), Application.quitRequested and PlayerPrefs.path.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();

        // a new world: no objects, no coroutines, time and input at rest
        public static void Reset()
        {
            objects.Clear();
            coroutines.Clear();
            Physics2D.contacts.Clear();
            Input.Release();
            Time.time = Time.deltaTime = Time.frameCount = 0;
            Time.timeScale = 1;
            Application.quitRequested = false;
        }

        // the scene is loaded: Awake on every active behaviour
        public static void Load()
        {
            foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>())
            {
                behaviour.Call("Awake");
            }
        }

        // one frame of 1/60 s: Start once, FixedUpdate and physics, Update, then coroutines
        public static void Step()
        {
            Time.frameCount++;
            Time.deltaTime = Time.timeScale / 60f;
            Time.time += Time.deltaTime;
            if (Time.timeScale > 0)
            {
                // FixedUpdate runs at most once per 1/60 s frame here, unlike Unity, which runs it
                // on its own fixed timestep, zero or more times per frame.
                Each("FixedUpdate");
                Physics2D.Simulate(Time.deltaTime);
            }
            Each("Update");
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (!coroutine.done && coroutine.frame < Time.frameCount && Time.time >= coroutine.resumeTime
                    && (coroutine.waitFor == null || coroutine.waitFor.done))
                {
                    coroutine.MoveNext();
                }
            }
            coroutines.RemoveAll(c => c.done);
            Input.Release();
        }

        static void Each(string method)
        {
            foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>())
            {
                if (!behaviour.gameObject.activeInHierarchy)
                {
                    continue;
                }
                if (!behaviour.started)
                {
                    behaviour.started = true;
                    behaviour.Call("Start");
                }
                behaviour.Call(method);
            }
        }
    }

    public class Object
    {
        public string name;

        /// <summary>
        /// Copies only the object's own components, by a shallow MemberwiseClone, and calls Awake
        /// on each copied behaviour, unlike Unity's Instantiate, which also clones the children.
        /// </summary>
        public static GameObject Instantiate(GameObject original)
        {
            GameObject copy = new GameObject(original.name);
            copy.tag = original.tag;
            copy.layer = original.layer;
            copy.components = original.components.Select(c => c.Copy(copy)).ToList();
            copy.transform = copy.GetComponent<RectTransform>();
            copy.transform.parent = null;
            foreach (MonoBehaviour behaviour in copy.GetComponents<MonoBehaviour>())
            {
                behaviour.Call("Awake");
            }
            return copy;
        }

        /// <summary>
        /// Removes the object at once and takes only a GameObject, unlike Unity's Destroy, which
        /// accepts any Object and delays removal until after the current Update loop.
        /// </summary>
        public static void Destroy(GameObject obj)
        {
            obj.alive = false;
            Engine.objects.Remove(obj);
        }

        /// <summary>
        /// Empty in this stub, unlike Unity, where it keeps the object through a scene load.
        /// </summary>
        public static void DontDestroyOnLoad(GameObject target)
        {
        }

        public static T[] FindObjectsOfType<T>()
        {
            return Engine.objects.ToArray().Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<T>()).ToArray();
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        public RectTransform transform;
        internal List<Component> components = new List<Component>();
        internal bool alive = true;
        private bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<RectTransform>();
            Engine.objects.Add(this);
        }

        public bool activeInHierarchy => alive && active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Only sets the flag, unlike Unity, which also calls OnEnable or OnDisable, and Awake when
        /// an object first becomes active.
        /// </summary>
        public void SetActive(bool value)
        {
            active = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return GetComponents<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>()
        {
            return components.OfType<T>().ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public RectTransform transform => gameObject.transform;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return gameObject.GetComponents<T>();
        }

        internal Component Copy(GameObject owner)
        {
            Component copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            return copy;
        }
    }

    public class Transform : Component
    {
        public Transform parent;
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        public Vector2 sizeDelta;
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { routine = routine };
            coroutine.MoveNext();
            Engine.coroutines.Add(coroutine);
            return coroutine;
        }

        public static void print(object message)
        {
            Console.WriteLine(message);
        }

        internal void Call(string method, params object[] args)
        {
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, args);
        }
    }

    // a running coroutine: resumes no sooner than the frame after it yielded, once what it yielded is over
    public class Coroutine
    {
        internal IEnumerator routine;
        internal bool done;
        internal int frame;
        internal float resumeTime;
        internal Coroutine waitFor;

        internal void MoveNext()
        {
            frame = Time.frameCount;
            done = !routine.MoveNext();
            waitFor = done ? null : routine.Current as Coroutine;
            resumeTime = !done && routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class HideInInspector : Attribute
    {
    }

    public class SpaceAttribute : Attribute
    {
    }

    public static class Time
    {
        public static float deltaTime, time, timeScale = 1;
        internal static int frameCount;
    }

    public static class Screen
    {
        public static int width = 1920, height = 1080;
    }

    public static class Application
    {
        public static int targetFrameRate;
        public static bool quitRequested;

        public static void Quit()
        {
            quitRequested = true;
        }

        public static void OpenURL(string url)
        {
            Console.WriteLine("open URL: " + url);
        }
    }

    public enum KeyCode
    {
        Escape = 27
    }

    public static class Input
    {
        public static Vector3 mousePosition;
        private static bool mouseDown;
        private static KeyCode? key;

        /// <summary>
        /// True only in the frame after Press, unlike Unity's GetKey, which stays true while the
        /// key is held.
        /// </summary>
        public static bool GetKey(KeyCode code)
        {
            return key == code;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && mouseDown;
        }

        // host: the left button goes down at a screen pixel (from the bottom-left), for the next frame
        public static void Click(float x, float y)
        {
            mousePosition = new Vector3(x, y, 0);
            mouseDown = true;
        }

        // host: a key held for the next frame
        public static void Press(KeyCode code)
        {
            key = code;
        }

        internal static void Release()
        {
            mouseDown = false;
            key = null;
        }
    }

    // kept in a file outside the repo, so they survive a restart
    public static class PlayerPrefs
    {
        private static string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify), "findball", "playerprefs.txt");
        private static Dictionary<string, int> values;

        public static string path
        {
            get => file;
            set { file = value; values = null; }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values().TryGetValue(key, out int value) ? value : defaultValue;
        }

        /// <summary>
        /// Writes the file on every SetInt, unlike Unity, which keeps changes until
        /// PlayerPrefs.Save or quitting.
        /// </summary>
        public static void SetInt(string key, int value)
        {
            Values()[key] = value;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
            File.WriteAllLines(file, values.Select(pair => pair.Key + "=" + pair.Value));
        }

        private static Dictionary<string, int> Values()
        {
            values ??= File.Exists(file)
                ? File.ReadAllLines(file).Select(line => line.Split('=')).ToDictionary(pair => pair[0], pair => int.Parse(pair[1]))
                : new Dictionary<string, int>();
            return values;
        }
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class Canvas : Component
    {
    }

    public class AudioSource : Component
    {
        public float volume = 1;

        /// <summary>
        /// Plays nothing and prints the clip name whatever the volume, unlike Unity, which plays
        /// the clip scaled by the source's volume.
        /// </summary>
        public void PlayOneShot(AudioClip clip)
        {
            Console.WriteLine("sound: " + clip.name);
        }
    }

    public class AnimationCurve
    {
        private float timeStart, valueStart, timeEnd, valueEnd;

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve { timeStart = timeStart, valueStart = valueStart, timeEnd = timeEnd, valueEnd = valueEnd };
        }

        public float Evaluate(float time)
        {
            return valueStart + (valueEnd - valueStart) * Math.Clamp((time - timeStart) / (timeEnd - timeStart), 0, 1);
        }
    }

    // a real HTTP GET, done when constructed; the standard http_proxy variable points it elsewhere
    public class WWW
    {
        private static HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        public string error;
        public string text = "";

        /// <summary>
        /// Blocks inside the constructor until the response arrives, unlike Unity's WWW, which
        /// loads in the background and is waited on through isDone or by yielding it.
        /// </summary>
        public WWW(string url)
        {
            try
            {
                HttpResponseMessage response = client.GetAsync(url).Result;
                text = response.Content.ReadAsStringAsync().Result;
                if (!response.IsSuccessStatusCode)
                {
                    error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = e.GetBaseException().Message;
            }
        }

        public static string EscapeURL(string s)
        {
            return WebUtility.UrlEncode(s);
        }
    }
}
