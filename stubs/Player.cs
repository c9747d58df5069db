// Stand-in for Unity 4's player loop (UnityEngine), not Unity itself: the scene, the script
// messages, the fixed-step frame, destroys, input, time and the log. The host builds the level
// with `new GameObject`, then calls Frame until Application.Quit().
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Player
    {
        public const float step = 0.02f;

        // The keys the host holds down.
        public static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        public static bool quit;

        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal static HashSet<KeyCode> down = new HashSet<KeyCode>();
        static HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly Dictionary<Object, float> doomed = new Dictionary<Object, float>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static bool loaded;
        static int frame;

        // An empty scene at time 0, before its first frame.
        public static void NewLevel()
        {
            scene.Clear();
            doomed.Clear();
            keys.Clear();
            held.Clear();
            Physics.Clear();
            loaded = quit = false;
            frame = 0;
            Time.time = 0;
        }

        // Takes a built object out of the scene, to be copied by Instantiate.
        public static void Prefab(GameObject go)
        {
            scene.Remove(go);
            foreach (var child in go.transform.children) Prefab(child.gameObject);
        }

        /// <summary>
        /// Each frame advances time by exactly step and runs FixedUpdate once, unlike Unity, which
        /// runs FixedUpdate zero or more times per frame to keep pace with real time.
        /// </summary>
        public static void Frame()
        {
            Time.time = frame++ * step;
            down = new HashSet<KeyCode>(keys.Except(held));
            held = new HashSet<KeyCode>(keys);
            if (!loaded)
            {
                loaded = true;
                foreach (var go in scene.ToArray())
                    if (go.transform.parent == null) Wake(go);
            }
            Starts();
            Send("FixedUpdate");
            Physics.Step();
            Starts();
            Send("Update");
            Send("OnGUI");
            foreach (var pair in doomed.ToArray())
                if (pair.Value <= Time.time + step / 2) Kill(pair.Key);
        }

        internal static void Print(string line)
        {
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "[{0,7:0.00}] {1}", Time.time, line));
        }

        // Awake, at once, for the scripts of an object and its children that have become active.
        internal static void Wake(GameObject go)
        {
            if (!loaded || !go.activeInHierarchy) return;
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray())
            {
                if (mb.awoken) continue;
                mb.awoken = true;
                Call(mb, "Awake", null);
            }
            foreach (var child in go.transform.children.ToArray()) Wake(child.gameObject);
        }

        static void Starts()
        {
            foreach (var mb in Scripts())
            {
                if (mb.started || !mb.enabled) continue;
                mb.started = true;
                Call(mb, "Start", null);
            }
        }

        static IEnumerable<MonoBehaviour> Scripts()
        {
            foreach (var go in scene.ToArray())
                foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray())
                    if (mb.awoken && mb.alive && go.activeInHierarchy) yield return mb;
        }

        static void Send(string message)
        {
            foreach (var mb in Scripts())
                if (mb.started && mb.enabled) Call(mb, message, null);
        }

        // A physics message to the scripts of an active object.
        internal static void Message(GameObject go, string message, object arg)
        {
            if (!go.activeInHierarchy) return;
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray())
                if (mb.awoken && mb.alive) Call(mb, message, arg);
        }

        static void Call(MonoBehaviour mb, string message, object arg)
        {
            var key = (mb.GetType(), message);
            if (!methods.TryGetValue(key, out var method))
                methods[key] = method = mb.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method == null) return;
            try
            {
                method.Invoke(mb, method.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Print("exception: " + e.InnerException.GetType().Name + ": " + e.InnerException.Message + " in " + mb.GetType().Name + "." + message);
            }
        }

        internal static void Destroy(Object obj, float t)
        {
            float due = Time.time + t;
            if (!doomed.TryGetValue(obj, out var was) || due < was) doomed[obj] = due;
        }

        static void Kill(Object obj)
        {
            doomed.Remove(obj);
            if (!obj) return;
            // A script component destroyed on its own gets no OnDestroy here, unlike Unity, which
            // calls OnDestroy on the destroyed script.
            if (obj is Component c)
            {
                c.gameObject.components.Remove(c);
                c.destroyed = true;
                return;
            }
            var go = (GameObject)obj;
            foreach (var child in go.transform.children.ToArray()) Kill(child.gameObject);
            foreach (var mb in go.components.OfType<MonoBehaviour>())
                if (mb.awoken) Call(mb, "OnDestroy", null);
            go.destroyed = true;
            go.transform.parent = null;
            scene.Remove(go);
        }

        // A copy of an object with its children and components; references inside it point inside the copy.
        internal static GameObject Clone(GameObject original, Vector3? position = null, Quaternion? rotation = null)
        {
            var map = new Dictionary<Object, Object>();
            var copy = Copy(original, null, map);
            copy.name = original.name + "(Clone)";
            if (position.HasValue) copy.transform.position = position.Value;
            if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            foreach (var c in map.Values.OfType<Component>())
                for (var type = c.GetType(); type != typeof(Component); type = type.BaseType)
                    foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (f.GetValue(c) is Object o && map.TryGetValue(o, out var inside)) f.SetValue(c, inside);
            Wake(copy);
            return copy;
        }

        static GameObject Copy(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(original.name) { tag = original.tag, activeSelf = original.activeSelf };
            var from = original.transform;
            go.transform.parent = parent;
            go.transform.localPosition = from.localPosition;
            go.transform.rotation = from.rotation;
            go.transform.localScale = from.localScale;
            map[original] = go;
            map[from] = go.transform;
            foreach (var c in original.components)
                if (c != from) map[c] = go.Attach((Component)c.Copy());
            foreach (var child in from.children) Copy(child.gameObject, go.transform, map);
            return go;
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
    }

    public static class Application
    {
        public static bool isEditor => false;

        public static void Quit() => Player.quit = true;
    }

    public enum KeyCode { Space, Q, LeftArrow, RightArrow, UpArrow, DownArrow }

    public static class Input
    {
        static float Key(KeyCode k) => Player.keys.Contains(k) ? 1 : 0;

        public static float GetAxis(string axisName)
        {
            // Returns the raw key state, -1, 0 or 1, at once, and any name other than "Horizontal"
            // reads the up and down arrows; Unity smooths keyboard axes over time and throws for
            // an axis name that is not set up.
            return axisName == "Horizontal" ? Key(KeyCode.RightArrow) - Key(KeyCode.LeftArrow) : Key(KeyCode.UpArrow) - Key(KeyCode.DownArrow);
        }

        public static bool GetKey(KeyCode key) => Player.keys.Contains(key);

        // Only in the frame the key went down.
        public static bool GetKeyDown(KeyCode key) => Player.down.Contains(key);
    }

    public static class Debug
    {
        public static void Log(object message) => Player.Print(message?.ToString());

        public static void LogWarning(object message) => Player.Print("warning: " + message);

        public static void LogError(object message) => Player.Print("error: " + message);

        /// <summary>
        /// Draws nothing, unlike Unity, which draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        public static int seed { set => random = new System.Random(value); }

        public static float value => (float)random.NextDouble();

        public static float Range(float min, float max) => min + value * (max - min);

        // The max is excluded.
        public static int Range(int min, int max) => max > min ? random.Next(min, max) : min;
    }

    public static class Screen
    {
        /// <summary>
        /// Always 600 in this stub, unlike Unity, which gives the height of the actual window.
        /// </summary>
        public static int height => 600;
    }

    public static class GUI
    {
        // Nothing to draw on.
        public static void Label(Rect position, string text) { }
    }
}
