// A plain stand-in for Unity's engine API, written for these scripts: the frame loop, coroutines,
// time, input, screen, random numbers, the log, the application and its resources. Not Unity's
// code. The host (the example, a test) builds the scene, feeds input and calls Engine.Step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly Dictionary<string, MethodInfo[]> methods = new Dictionary<string, MethodInfo[]>();
        internal static int frame;

        // Steps one frame of the given length through the engine's phases.
        public static void Step(float deltaTime)
        {
            // One FixedUpdate and one physics step run per Step, with both deltas set to the
            // frame's length, while Unity runs FixedUpdate zero or more times per frame on its own
            // fixed timestep.
            Time.deltaTime = Time.fixedDeltaTime = deltaTime;
            for (int i = 0; i < behaviours.Count; i++)
            {
                MonoBehaviour b = behaviours[i];
                // Awake and OnEnable wait for the next Step here, whereas Unity calls them inside
                // AddComponent on an active object.
                if (b.awoken || !b || !b.gameObject.active) continue;
                b.awoken = true;
                Send(b, "Awake");
                if (b.enabled && b) Send(b, "OnEnable");
            }
            behaviours.RemoveAll(b => !b);
            foreach (MonoBehaviour b in behaviours.ToList())
                if (b && b.awoken && !b.started && b.enabled && b.gameObject.active) { b.started = true; Send(b, "Start"); }
            Broadcast("FixedUpdate");
            foreach (Rigidbody r in Object.FindObjectsOfType(typeof(Rigidbody))) r.Step(deltaTime);
            Resume(true);
            Broadcast("Update");
            Resume(false);
            Broadcast("LateUpdate");
            GUI.drawnTextures.Clear();
            GUI.drawnRects.Clear();
            // OnGUI runs once per frame here, while Unity calls it once for each GUI event, at
            // least layout and repaint.
            Broadcast("OnGUI");
            Object.DestroyDue();
            Input.EndFrame();
            Time.time += deltaTime;
            frame++;
        }

        private static void Broadcast(string message)
        {
            foreach (MonoBehaviour b in behaviours.ToList())
                if (b && b.started && b.enabled && b.gameObject.active) Send(b, message);
        }

        // The method of that name, looked up from the most derived class up, that takes no
        // parameter or one the value fits.
        internal static MethodInfo Find(Type type, string name, object value)
        {
            string key = type.FullName + "." + name;
            MethodInfo[] found;
            if (!methods.TryGetValue(key, out found))
            {
                var list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == name && m.GetParameters().Length <= 1));
                methods[key] = found = list.ToArray();
            }
            return found.FirstOrDefault(m => m.GetParameters().Length == 0 || Fits(m.GetParameters()[0].ParameterType, value));
        }

        private static bool Fits(Type type, object value)
        {
            return value == null ? !type.IsValueType || Nullable.GetUnderlyingType(type) != null : type.IsInstanceOfType(value);
        }

        internal static object Invoke(MonoBehaviour b, MethodInfo m, object value)
        {
            return m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { value }, null);
        }

        // Sends an engine message; a script's exception is logged, as the engine does, unless the
        // message came from a script or the host, to whom it goes back.
        internal static bool Send(MonoBehaviour b, string name, object value = null, bool rethrow = false)
        {
            MethodInfo m = Find(b.GetType(), name, value);
            if (m == null) return false;
            try
            {
                object result = Invoke(b, m, value);
                if (result is IEnumerator) Start(b, (IEnumerator)result, null);
            }
            catch (Exception e)
            {
                if (rethrow) throw;
                Debug.LogError(e);
            }
            return true;
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name)
        {
            var c = new Coroutine { owner = owner, routine = routine, name = name };
            coroutines.Add(c);
            c.Advance();
            return c;
        }

        private static void Resume(bool fixedStep)
        {
            foreach (Coroutine c in coroutines.ToList())
            {
                if (!coroutines.Contains(c)) continue;
                if (!c.owner || !c.owner.gameObject.active) { coroutines.Remove(c); continue; }
                if (c.yieldFrame >= frame || (c.wait is WaitForFixedUpdate) != fixedStep) continue;
                if (c.wait is WaitForSeconds && Time.time < c.resumeAt) continue;
                c.Advance();
            }
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string name;
        internal object wait;
        internal int yieldFrame;
        internal float resumeAt;

        internal void Advance()
        {
            bool more;
            try { more = routine.MoveNext(); }
            catch (Exception e) { Debug.LogError(e); more = false; }
            if (!more) { Engine.coroutines.Remove(this); return; }
            wait = routine.Current;
            yieldFrame = Engine.frame;
            if (wait is WaitForSeconds) resumeAt = Time.time + ((WaitForSeconds)wait).seconds;
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForFixedUpdate { }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; } = 0.02f;
        public static float fixedDeltaTime { get; internal set; } = 0.02f;
    }

    public static class Input
    {
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private static readonly HashSet<string> held = new HashSet<string>(), down = new HashSet<string>();

        /// <summary>
        /// Returns the value the host set, as is, and 0 for an axis never set, whereas Unity
        /// smooths key axes and raises an error for an axis its input settings don't define.
        /// </summary>
        public static float GetAxis(string name) { float v; return axes.TryGetValue(name, out v) ? v : 0; }
        public static bool GetButton(string name) { return held.Contains(name); }
        public static bool GetButtonDown(string name) { return down.Contains(name); }

        // The host feeds the axes and buttons.
        public static void SetAxis(string name, float value) { axes[name] = value; }
        public static void SetButton(string name, bool pressed)
        {
            if (pressed && held.Add(name)) down.Add(name);
            if (!pressed) held.Remove(name);
        }

        internal static void EndFrame() { down.Clear(); }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed 1024 by 768 screen, where Unity reports the real window size.
        /// </summary>
        public static int width { get; set; } = 1024;
        public static int height { get; set; } = 768;
        public static bool lockCursor { get; set; }
        public static bool showCursor { get; set; } = true;
    }

    public static class Random
    {
        /// <summary>
        /// Seeded with 0, so every run draws the same numbers, while Unity seeds its generator
        /// differently each run.
        /// </summary>
        private static System.Random generator = new System.Random(0);

        // The host may start the sequence over.
        public static int seed { set { generator = new System.Random(value); } }

        public static float value { get { return (float)generator.NextDouble(); } }
        /// <summary>
        /// Max is never returned here, as NextDouble stays below 1, while Unity's float Range can
        /// return max.
        /// </summary>
        public static float Range(float min, float max) { return min + (max - min) * value; }
        public static int Range(int min, int max) { return max <= min ? min : generator.Next(min, max); }

        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 v;
                do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1);
                return v;
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        /// <summary>
        /// Draws nothing, where Unity draws the line in the scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public static class Application
    {
        // The host may point it at its own data folder.
        public static string dataPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "Assets");
        public static string loadedLevelName { get; private set; } = "";

        /// <summary>
        /// Destroys every root object at once and builds no new scene, while Unity loads the named
        /// scene at the end of the frame.
        /// </summary>
        public static void LoadLevel(string name)
        {
            foreach (GameObject g in Object.live.OfType<GameObject>().Where(g => g.transform.parent == null).ToList()) Object.DestroyImmediate(g);
            loadedLevelName = name;
        }
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public static class Resources
    {
        // Reads files under Application.dataPath/Resources: text as TextAsset, WAV as AudioClip.
        public static Object Load(string path, Type type)
        {
            string file = Files(Path.GetDirectoryName(path), type).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path));
            return file == null ? null : Read(file, type);
        }

        public static Object[] LoadAll(string path, Type type)
        {
            return Files(path, type).Select(f => Read(f, type)).ToArray();
        }

        private static IEnumerable<string> Files(string folder, Type type)
        {
            string dir = Path.Combine(Application.dataPath, "Resources", folder ?? "");
            if (!Directory.Exists(dir)) return new string[0];
            return Directory.GetFiles(dir).Where(f => type != typeof(AudioClip) || f.EndsWith(".wav", StringComparison.OrdinalIgnoreCase)).OrderBy(f => f);
        }

        private static Object Read(string file, Type type)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            if (type == typeof(AudioClip))
            {
                byte[] wav = File.ReadAllBytes(file);
                // The header's byte rate gives the length of the data chunk in seconds.
                int byteRate = BitConverter.ToInt32(wav, 28), dataSize = BitConverter.ToInt32(wav, 40);
                return new AudioClip { name = name, length = (float)dataSize / byteRate };
            }
            return new TextAsset { name = name, text = File.ReadAllText(file) };
        }
    }
}
