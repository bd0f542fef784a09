// Engine stand-in (not Unity): the frame loop, messages and coroutines, and the host part that
// drives them (Engine.Reset, Engine.Step, Engine.Run).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Component> components = new List<Component>();
        internal static List<Object> destroyQueue = new List<Object>();
        static List<Component> pendingAwake = new List<Component>();
        static List<Coroutine> coroutines = new List<Coroutine>();
        internal static bool inFrame;

        /// An empty scene, time 0, all input released, no level loaded.
        public static void Reset()
        {
            // The old scene's objects are gone: they equal null from now on.
            foreach (GameObject g in objects) g.destroyed = true;
            foreach (Component c in components) c.destroyed = true;
            objects.Clear();
            components.Clear();
            destroyQueue.Clear();
            pendingAwake.Clear();
            coroutines.Clear();
            inFrame = false;
            Time.time = 0;
            Time.deltaTime = 0;
            Time.frameCount = 0;
            Input.Reset();
            Application.Reset();
            PlayerPrefs.DeleteAll();
            Random.seed = 0;
            Physics.Reset();
            Graphics.Reset();
            Shader.Reset();
            GUI.Reset();
        }

        public static void Run(float seconds, float deltaTime = 1 / 60f)
        {
            int frames = (int)Math.Round(seconds / deltaTime);
            for (int i = 0; i < frames; i++) Step(deltaTime);
        }

        /// One frame: pending Awakes and Starts, FixedUpdate, physics, Update, coroutines,
        /// animations, LateUpdate, rendering, OnGUI, then Destroy takes effect.
        public static void Step(float deltaTime = 1 / 60f)
        {
            inFrame = true;
            try
            {
                Time.frameCount++;
                Time.deltaTime = deltaTime;
                Time.time += deltaTime;
                while (pendingAwake.Count > 0)
                {
                    List<Component> batch = new List<Component>(pendingAwake);
                    pendingAwake.Clear();
                    foreach (Component c in batch) Awake(c);
                }
                StartPending();
                // FixedUpdate and Physics.Simulate run exactly once per Step, with the frame's
                // deltaTime. Unity instead runs them zero or more times per frame at its fixed
                // timestep.
                Broadcast("FixedUpdate");
                Physics.Simulate(deltaTime);
                Broadcast("Update");
                RunCoroutines();
                Animation.StepAll(deltaTime);
                Broadcast("LateUpdate");
                Camera.RenderAll();
                GUI.Reset();
                Broadcast("OnGUI");
                foreach (Object o in destroyQueue.ToArray()) Object.DestroyImmediate(o);
                destroyQueue.Clear();
            }
            finally { inFrame = false; }
        }

        static void StartPending()
        {
            foreach (Component c in components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b != null && b.awoken && !b.started && Runs(b))
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
        }

        static bool Runs(MonoBehaviour b) { return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy; }

        static void Broadcast(string message)
        {
            foreach (Component c in components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b != null && b.started && Runs(b)) Send(b, message);
            }
        }

        // ---- lifecycle ----

        internal static void Added(Component c)
        {
            if (!c.gameObject.activeInHierarchy) return;
            if (inFrame) Awake(c);
            else pendingAwake.Add(c);
        }

        static void Awake(Component c)
        {
            if (c.awoken || c.destroyed || !c.gameObject.activeInHierarchy) return;
            c.awoken = true;
            MonoBehaviour b = c as MonoBehaviour;
            if (b == null) return;
            Send(b, "Awake");
            if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Send(b, "OnEnable");
        }

        /// Wakes (or re-enables) the behaviours of an object that has become active.
        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.GetComponentsInChildren<Component>())
            {
                if (!c.awoken)
                {
                    if (inFrame) Awake(c);
                    else if (!pendingAwake.Contains(c)) pendingAwake.Add(c);
                }
                else if (c is MonoBehaviour && ((MonoBehaviour)c).enabled) Send((MonoBehaviour)c, "OnEnable");
            }
        }

        internal static List<Component> LiveBehaviours(GameObject go)
        {
            List<Component> r = new List<Component>();
            foreach (MonoBehaviour b in go.GetComponentsInChildren<MonoBehaviour>()) r.Add(b);
            return r;
        }

        /// Behaviours that were live and are now on an inactive object get OnDisable and lose their coroutines.
        internal static void Deactivated(List<Component> before)
        {
            foreach (MonoBehaviour b in before)
            {
                if (b.gameObject.activeInHierarchy) continue;
                b.StopAllCoroutines();
                if (b.awoken && b.enabled) Send(b, "OnDisable");
            }
        }

        internal static Component CloneComponent(Component c)
        {
            Component copy = (Component)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, null);
            copy.awoken = false;
            copy.destroyed = false;
            MonoBehaviour mb = copy as MonoBehaviour;
            if (mb != null) { mb.started = false; mb.coroutines = new List<Coroutine>(); }
            Transform t = copy as Transform;
            if (t != null) { t.children = new List<Transform>(); t.parentTransform = null; }
            copy.CopyFrom(c);
            return copy;
        }

        internal static IEnumerable<FieldInfo> AllFields(Type t)
        {
            for (; t != null && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (typeof(Object).IsAssignableFrom(f.FieldType)) yield return f;
        }

        // ---- messages ----

        static readonly Dictionary<string, MethodInfo[]> methodCache = new Dictionary<string, MethodInfo[]>();

        /// The methods of that name declared by the most derived type that declares one, at any visibility.
        internal static MethodInfo[] Declared(Type type, string name)
        {
            string key = type.AssemblyQualifiedName + ":" + name;
            MethodInfo[] found;
            lock (methodCache)
            {
                if (methodCache.TryGetValue(key, out found)) return found;
                found = new MethodInfo[0];
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    List<MethodInfo> ms = new List<MethodInfo>();
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == name) ms.Add(m);
                    if (ms.Count > 0) { found = ms.ToArray(); break; }
                }
                methodCache[key] = found;
            }
            return found;
        }

        internal static MethodInfo FindMethod(Type type, string name, object value)
        {
            MethodInfo none = null;
            foreach (MethodInfo m in Declared(type, name))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0) none = m;
                else if (ps.Length == 1 && Fits(ps[0].ParameterType, value)) return m;
            }
            return none;
        }

        static bool Fits(Type t, object value)
        {
            if (value == null) return !t.IsValueType;
            return t.IsInstanceOfType(value);
        }

        /// Calls a message on one behaviour; an IEnumerator result runs as a coroutine. Exceptions are logged, as Unity does.
        internal static bool Send(MonoBehaviour b, string name, object value = null)
        {
            MethodInfo m = FindMethod(b.GetType(), name, value);
            if (m == null) return false;
            Invoke(b, m, m.GetParameters().Length == 0 ? null : new object[] { value });
            return true;
        }

        /// Calls a message's method with its arguments; an IEnumerator result runs as a coroutine.
        internal static void Invoke(MonoBehaviour b, MethodInfo m, object[] args)
        {
            try
            {
                IEnumerator e = m.Invoke(b, args) as IEnumerator;
                if (e != null) StartCoroutine(b, e, null);
            }
            catch (TargetInvocationException ex)
            {
                Debug.LogError(ex.InnerException.GetType().Name + ": " + ex.InnerException.Message + "\n" + ex.InnerException.StackTrace);
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine c = new Coroutine(owner, routine, methodName);
            owner.coroutines.Add(c);
            coroutines.Add(c);
            c.Advance();
            return c;
        }

        internal static void Finished(Coroutine c)
        {
            coroutines.Remove(c);
            c.owner.coroutines.Remove(c);
        }

        static void RunCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (!c.done && c.Ready()) c.Advance();
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly string methodName;
        readonly IEnumerator routine;
        internal bool done;
        int resumeFrame;
        float resumeTime;
        Coroutine waitingFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            this.routine = routine;
            this.methodName = methodName;
        }

        internal bool Ready()
        {
            if (Time.frameCount < resumeFrame) return false;
            if (waitingFor != null) return waitingFor.done;
            return Time.time >= resumeTime - 1e-4f;
        }

        internal void Advance()
        {
            bool more;
            try { more = routine.MoveNext(); }
            catch (Exception ex)
            {
                Debug.LogError(ex.GetType().Name + ": " + ex.Message + "\n" + ex.StackTrace);
                more = false;
            }
            if (done) return;
            if (!more) { Stop(); return; }
            object y = routine.Current;
            resumeFrame = Time.frameCount + 1;
            waitingFor = y as Coroutine;
            WaitForSeconds w = y as WaitForSeconds;
            resumeTime = w != null ? Time.time + w.seconds : 0;
        }

        internal void Stop()
        {
            done = true;
            Engine.Finished(this);
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public enum KeyCode
    {
        /// <summary>
        /// These members are numbered one after another from 0. Unity's KeyCode gives each key its
        /// own value (Return is 13, A is 97), so casts between ints and keys do not match Unity.
        /// </summary>
        None, Return, Escape, Space, LeftShift, RightShift, LeftControl, RightControl,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Mouse0, Mouse1, Mouse2
    }

    /// Unity's Input; the Set* members are the host's part: what the player holds.
    public static class Input
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly Dictionary<string, int> pressed = new Dictionary<string, int>();
        static readonly Dictionary<string, int> released = new Dictionary<string, int>();
        static int resetFrame = -1;

        internal static void Reset()
        {
            axes.Clear();
            pressed.Clear();
            released.Clear();
            resetFrame = -1;
        }

        static bool Live { get { return resetFrame != Time.frameCount; } }

        public static void SetAxis(string axisName, float value) { axes[axisName] = value; }
        public static void SetButton(string buttonName, bool down) { Set("button:" + buttonName, down); }
        public static void SetKey(KeyCode key, bool down) { Set("key:" + key, down); }
        public static void SetMouseButton(int button, bool down) { Set("mouse:" + button, down); }

        static void Set(string id, bool down)
        {
            if (down == pressed.ContainsKey(id)) return;
            // A press or release made between frames is seen in the next frame.
            int frame = Time.frameCount + (Engine.inFrame ? 0 : 1);
            if (down) pressed[id] = frame;
            else { pressed.Remove(id); released[id] = frame; }
        }

        static bool Held(string id) { return Live && pressed.ContainsKey(id); }
        static bool Down(string id) { int f; return Live && pressed.TryGetValue(id, out f) && f == Time.frameCount; }
        static bool Up(string id) { int f; return Live && released.TryGetValue(id, out f) && f == Time.frameCount; }

        /// <summary>
        /// An axis that was never set reads 0 here, and a set axis comes back exactly as SetAxis
        /// left it. Unity throws for an axis not set up in its input settings and smooths keyboard
        /// axes in GetAxis, so GetAxisRaw below returns the same value as GetAxis here.
        /// </summary>
        public static float GetAxis(string axisName) { float v; return Live && axes.TryGetValue(axisName, out v) ? v : 0; }
        public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }
        /// <summary>
        /// A button name that was never set reads as released here, where Unity throws for a button
        /// not defined in its input settings.
        /// </summary>
        public static bool GetButton(string buttonName) { return Held("button:" + buttonName); }
        public static bool GetButtonDown(string buttonName) { return Down("button:" + buttonName); }
        public static bool GetKey(KeyCode key) { return Held("key:" + key); }
        public static bool GetKeyDown(KeyCode key) { return Down("key:" + key); }
        public static bool GetKeyUp(KeyCode key) { return Up("key:" + key); }
        public static bool GetMouseButton(int button) { return Held("mouse:" + button); }
        public static bool GetMouseButtonDown(int button) { return Down("mouse:" + button); }
        public static bool anyKeyDown
        {
            get
            {
                foreach (KeyValuePair<string, int> p in pressed) if (Live && p.Value == Time.frameCount) return true;
                return false;
            }
        }
        /// All axes and buttons read as released for the rest of this frame.
        public static void ResetInputAxes() { resetFrame = Time.frameCount; }
    }

    public static class Screen
    {
        /// <summary>
        /// These are fixed values that any code may overwrite. Unity's Screen.width and
        /// Screen.height are read-only and report the real resolution.
        /// </summary>
        public static int width = 1920;
        public static int height = 1080;
        public static bool lockCursor;
        public static bool showCursor = true;
    }

    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, LinuxPlayer }

    /// Unity's Application; LoadLevel only records the level asked for (no scene is loaded), and Quit is recorded.
    public static class Application
    {
        public static string loadedLevelName { get; private set; }
        public static int loadedLevel { get; private set; }
        public static bool hasQuit { get; private set; }
        /// <summary>
        /// This is always LinuxPlayer, whatever the host runs on, unlike Unity, which reports the
        /// actual platform.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

        internal static void Reset() { loadedLevelName = null; loadedLevel = -1; hasQuit = false; }
        public static void LoadLevel(string name) { loadedLevelName = name; loadedLevel = -1; }
        public static void LoadLevel(int index) { loadedLevel = index; loadedLevelName = null; }
        public static void Quit() { hasQuit = true; }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in this dictionary until DeleteAll (called by Engine.Reset) or the
        /// process ends, whereas Unity saves PlayerPrefs to disk across runs.
        /// </summary>
        static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        public static int GetInt(string key, int defaultValue) { int v; return ints.TryGetValue(key, out v) ? v : defaultValue; }
        public static void SetInt(string key, int value) { ints[key] = value; }
        public static void DeleteAll() { ints.Clear(); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        /// <summary>
        /// The context is ignored here; in Unity it lets the console point at that object.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        /// <summary>
        /// This does nothing here, whereas in Unity it pauses the editor.
        /// </summary>
        public static void Break() { }
        /// <summary>
        /// This draws nothing here, whereas Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
    }
}
