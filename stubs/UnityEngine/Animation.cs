// Engine stand-in (not Unity): plain clip playback with clip events; no blending.
using System.Collections.Generic;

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
        public float speed = 1;
        public float time;
        public WrapMode wrapMode;
        public AnimationClip clip { get; internal set; }
        public float length { get { return clip.length; } }
        public string name { get { return clip.name; } }
    }

    public class Animation : Behaviour
    {
        public AnimationClip clip;
        public bool playAutomatically = true;
        public WrapMode wrapMode;

        public bool isPlaying { get { return false; } }
        public AnimationState this[string name] { get { return null; } }
        public void AddClip(AnimationClip clip, string newName) { }
        public bool Play() { return false; }
        public bool Play(string animation) { return false; }
        public void CrossFade(string animation) { }
        public void CrossFade(string animation, float fadeLength) { }
        public AnimationState CrossFadeQueued(string animation) { return null; }
        public void Stop() { }

        internal static void StepAll(float deltaTime) { }
    }
}
