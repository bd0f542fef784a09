// Engine stand-in (not Unity): plain clip playback with clip events; no blending.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

    public sealed class AnimationEvent
    {
        public float time;
        public string functionName;
        public int intParameter;
        public float floatParameter;
        public string stringParameter;
        public Object objectReferenceParameter;
    }

    /// The host sets a clip's name, length and frame rate.
    public class AnimationClip : Object
    {
        internal readonly List<AnimationEvent> events = new List<AnimationEvent>();
        public float length { get; set; }
        public float frameRate { get; set; } = 30;
        public WrapMode wrapMode;
        public void AddEvent(AnimationEvent evt) { events.Add(evt); }
    }

    public sealed class AnimationState
    {
        WrapMode mode;
        internal Animation owner;
        internal string stateName;
        internal bool fresh;   // just started: its events at the start time fire too
        public float speed = 1;
        public float time;
        public AnimationClip clip { get; internal set; }
        public float length { get { return clip.length; } }
        public string name { get { return stateName; } }
        /// Unless set, the clip's wrap mode, else the component's, else Once.
        public WrapMode wrapMode
        {
            get
            {
                if (mode != WrapMode.Default) return mode;
                if (clip.wrapMode != WrapMode.Default) return clip.wrapMode;
                return owner.wrapMode != WrapMode.Default ? owner.wrapMode : WrapMode.Once;
            }
            set { mode = value; }
        }
    }

    /// One clip plays at a time; a cross-fade switches at once. Each frame its time advances and the
    /// clip's events it passes are sent to the object, with the parameter the receiver takes.
    public class Animation : Behaviour
    {
        Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        List<AnimationState> queue = new List<AnimationState>();
        AnimationState current;
        bool autoPlayed;

        public AnimationClip clip;
        public bool playAutomatically = true;
        public WrapMode wrapMode;

        /// The default clip starts on startup when playAutomatically is set, before anything else is asked of it.
        void AutoPlay()
        {
            if (autoPlayed || !awoken || !enabled) return;
            autoPlayed = true;
            if (playAutomatically && clip) Play();
        }

        public bool isPlaying { get { AutoPlay(); return current != null; } }
        public bool IsPlaying(string name) { AutoPlay(); return current != null && current.name == name; }

        /// The named state; the default clip has one under its name even when it was never added.
        public AnimationState this[string name]
        {
            get
            {
                AutoPlay();
                AnimationState s;
                if (states.TryGetValue(name, out s)) return s;
                return clip && clip.name == name ? AddState(clip, name) : null;
            }
        }

        public void AddClip(AnimationClip clip, string newName) { AddState(clip, newName); }

        AnimationState AddState(AnimationClip clip, string name)
        {
            AnimationState s = new AnimationState { clip = clip, stateName = name, owner = this };
            states[name] = s;
            return s;
        }

        public bool Play()
        {
            if (!clip) return false;
            foreach (AnimationState s in states.Values) if (s.clip == clip) return Play(s.name);
            AddState(clip, clip.name);
            return Play(clip.name);
        }

        /// Switches to the clip; one already playing goes on without a rewind.
        public bool Play(string animation)
        {
            AnimationState s = this[animation];
            if (s == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            if (current != s) Begin(s);
            return true;
        }

        public void CrossFade(string animation) { Play(animation); }
        public void CrossFade(string animation, float fadeLength) { Play(animation); }

        /// Starts once the current clip has ended (at once when none plays).
        public AnimationState CrossFadeQueued(string animation)
        {
            AnimationState s = this[animation];
            if (s == null || current == null) Play(animation);
            else queue.Add(s);
            return s;
        }

        /// Stops and rewinds the playing clip; nothing queued starts.
        public void Stop()
        {
            AutoPlay();
            queue.Clear();
            if (current != null) current.time = 0;
            current = null;
        }

        void Begin(AnimationState s)
        {
            autoPlayed = true;
            current = s;
            s.time = 0;
            s.fresh = true;
        }

        internal static void StepAll(float deltaTime)
        {
            foreach (Component c in Engine.components.ToArray())
            {
                Animation a = c as Animation;
                if (a != null && a.awoken && !a.destroyed && a.enabled && a.gameObject.activeInHierarchy) a.Advance(deltaTime);
            }
        }

        void Advance(float deltaTime)
        {
            AutoPlay();
            AnimationState s = current;
            if (s == null) return;
            float from = s.time, to = from + deltaTime * s.speed, length = s.length;
            bool withStart = s.fresh;
            s.fresh = false;
            WrapMode mode = s.wrapMode;
            bool loops = mode == WrapMode.Loop || mode == WrapMode.PingPong;
            while (loops && length > 0 && to >= length)
            {
                s.time = to - length;
                if (!Fire(s, from, length, withStart)) return;
                from = 0;
                to -= length;
                withStart = true;
            }
            s.time = Math.Min(to, length);
            if (!Fire(s, from, s.time, withStart) || to < length || loops || mode == WrapMode.ClampForever) return;
            // Past the end: the clip stops and rewinds, and a queued one starts.
            s.time = 0;
            current = null;
            if (queue.Count > 0)
            {
                AnimationState next = queue[0];
                queue.RemoveAt(0);
                Begin(next);
            }
        }

        /// Sends the clip's events in (from, to] ([from, to] at a start) in time order; false once
        /// one of them has switched or stopped the clip.
        bool Fire(AnimationState s, float from, float to, bool withStart)
        {
            foreach (AnimationEvent e in s.clip.events.OrderBy(x => x.time).ToArray())
            {
                if (current != s) return false;
                if ((e.time > from || withStart && e.time == from) && e.time <= to) Send(e);
            }
            return current == s;
        }

        void Send(AnimationEvent e)
        {
            bool received = false;
            foreach (Component c in gameObject.GetComponents<MonoBehaviour>())
                if (!c.destroyed && Engine.Send((MonoBehaviour)c, e.functionName, Argument(c.GetType(), e))) received = true;
            if (!received) Debug.LogError("AnimationEvent '" + e.functionName + "' has no receiver!");
        }

        /// The event's parameter of the type the receiver's method takes (none: null).
        static object Argument(Type type, AnimationEvent e)
        {
            MethodInfo m = Array.Find(Engine.Declared(type, e.functionName), x => x.GetParameters().Length == 1);
            if (m == null) return null;
            Type p = m.GetParameters()[0].ParameterType;
            if (p == typeof(int)) return e.intParameter;
            if (p == typeof(float)) return e.floatParameter;
            if (p == typeof(string)) return e.stringParameter;
            return e.objectReferenceParameter;
        }

        internal override void CopyFrom(Component other)
        {
            states = new Dictionary<string, AnimationState>();
            foreach (AnimationState s in ((Animation)other).states.Values) AddState(s.clip, s.name);
            queue = new List<AnimationState>();
            current = null;
            autoPlayed = false;
        }
    }
}
