// Stand-in for the Unity engine: Animation with a state per clip (time, speed, weight, wrap mode),
// cross-fades and blends, time advancing each frame and clip events sent as messages. Nothing is
// skinned or moved.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public enum AnimationBlendMode { Blend = 0, Additive = 1 }

    public sealed class AnimationEvent
    {
        public float time;
        public string functionName = "";
        public string stringParameter = "";
        public float floatParameter;
        public int intParameter;
        public SendMessageOptions messageOptions = SendMessageOptions.RequireReceiver;
    }

    public sealed class AnimationClip : Object
    {
        public float length = 1;
        public float frameRate = 30;
        public WrapMode wrapMode;
        internal readonly List<AnimationEvent> events = new List<AnimationEvent>();
        public AnimationClip() { }
        public AnimationClip(string name, float length) { this.name = name; this.length = length; }
        public void AddEvent(AnimationEvent e) { events.Add(e); }
    }

    public class TrackedReference
    {
        public static implicit operator bool(TrackedReference r) { return r != null; }
    }

    public sealed class AnimationState : TrackedReference
    {
        public string name;
        public AnimationClip clip;
        public float time;
        public float speed = 1;
        public float weight;
        public bool enabled;
        public int layer;
        public WrapMode wrapMode;
        public AnimationBlendMode blendMode;
        internal float targetWeight, fadeSpeed;
        internal bool stopWhenFaded;
        public float length { get { return clip.length; } }
        public float normalizedTime { get { return length > 0 ? time / length : 0; } set { time = value * length; } }
        internal object Clone() { return MemberwiseClone(); }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        List<AnimationState> states = new List<AnimationState>();
        public AnimationClip clip;
        public bool playAutomatically = true;
        public WrapMode wrapMode;
        public bool animatePhysics;

        // A clone gets states of its own, at the original's settings.
        internal override void AfterClone(Component source)
        {
            states = ((Animation)source).states.Select(s => (AnimationState)s.Clone()).ToList();
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            RemoveClip(newName);
            states.Add(new AnimationState { name = newName, clip = clip, wrapMode = clip.wrapMode });
            if (this.clip == null) this.clip = clip;
        }
        public void RemoveClip(string name) { states.RemoveAll(s => s.name == name); }
        public int GetClipCount() { return states.Count; }
        public AnimationState this[string name] { get { return states.FirstOrDefault(s => s.name == name); } }
        public IEnumerator GetEnumerator() { return states.ToArray().GetEnumerator(); }
        public bool isPlaying { get { return states.Any(s => s.enabled); } }
        public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled; }

        AnimationState State(string name)
        {
            AnimationState s = this[name];
            if (s == null) Debug.LogWarning("The animation state " + name + " could not be played because it couldn't be found!");
            return s;
        }
        void Start(AnimationState s)
        {
            if (!s.enabled) s.time = 0;
            s.enabled = true;
        }

        public bool Play() { return clip != null && Play(clip.name); }
        public bool Play(string name) { return Play(name, PlayMode.StopSameLayer); }
        public bool Play(string name, PlayMode mode)
        {
            AnimationState s = State(name);
            if (s == null) return false;
            foreach (AnimationState o in states) if (o != s && (mode == PlayMode.StopAll || o.layer == s.layer)) Stop(o);
            Start(s);
            s.weight = s.targetWeight = 1;
            s.fadeSpeed = 0;
            return true;
        }
        public void CrossFade(string name) { CrossFade(name, 0.3f, PlayMode.StopSameLayer); }
        public void CrossFade(string name, float fadeLength) { CrossFade(name, fadeLength, PlayMode.StopSameLayer); }
        public void CrossFade(string name, float fadeLength, PlayMode mode)
        {
            AnimationState s = State(name);
            if (s == null) return;
            foreach (AnimationState o in states)
                if (o != s && o.enabled && (mode == PlayMode.StopAll || o.layer == s.layer)) FadeTo(o, 0, fadeLength, true);
            Start(s);
            FadeTo(s, 1, fadeLength, false);
        }
        public void Blend(string name) { Blend(name, 1, 0.3f); }
        public void Blend(string name, float targetWeight) { Blend(name, targetWeight, 0.3f); }
        public void Blend(string name, float targetWeight, float fadeLength)
        {
            AnimationState s = State(name);
            if (s == null) return;
            Start(s);
            FadeTo(s, targetWeight, fadeLength, false);
        }
        static void FadeTo(AnimationState s, float target, float fade, bool stop)
        {
            s.targetWeight = target;
            s.stopWhenFaded = stop;
            if (fade <= 0) { s.weight = target; s.fadeSpeed = 0; if (stop && target <= 0) { s.enabled = false; s.time = 0; } }
            else s.fadeSpeed = 1 / fade;
        }
        static void Stop(AnimationState s) { s.enabled = false; s.time = 0; s.weight = 0; s.fadeSpeed = 0; }
        public void Stop() { foreach (AnimationState s in states) Stop(s); }
        public void Stop(string name) { AnimationState s = this[name]; if (s != null) Stop(s); }
        public void Rewind() { foreach (AnimationState s in states) s.time = 0; }
        public void Rewind(string name) { AnimationState s = this[name]; if (s != null) s.time = 0; }
        /// <summary>
        /// Does nothing in this stub, unlike Unity, where Sample applies the states' current times
        /// and weights to the animated object at once.
        /// </summary>
        public void Sample() { }

        internal void Advance(float dt)
        {
            if (!enabled) return;
            foreach (AnimationState s in states.ToArray())
            {
                if (!s.enabled) continue;
                if (s.fadeSpeed > 0)
                {
                    s.weight = s.weight < s.targetWeight
                        ? Mathf.Min(s.targetWeight, s.weight + s.fadeSpeed * dt)
                        : Mathf.Max(s.targetWeight, s.weight - s.fadeSpeed * dt);
                    if (s.weight == s.targetWeight) s.fadeSpeed = 0;
                }
                if (s.stopWhenFaded && s.weight <= 0) { Stop(s); continue; }
                float before = s.time;
                s.time += dt * s.speed;
                WrapMode mode = s.wrapMode != WrapMode.Default ? s.wrapMode : wrapMode;
                float len = s.length;
                if (len <= 0) len = 0.0001f;
                // As in Unity, the time of a looping or clamped state runs on past the clip's length;
                // the clip is sampled at the wrapped time, and its events fire on every pass.
                if (mode == WrapMode.Loop || mode == WrapMode.PingPong)
                {
                    float from = Mathf.Repeat(before, len), passed = s.time - before;
                    for (; passed > 0; passed -= len - from, from = 0)
                        FireEvents(s, from == 0 ? -0.0001f : from, Mathf.Min(len, from + passed));
                }
                else
                {
                    FireEvents(s, before, s.time);
                    if (mode != WrapMode.ClampForever && (s.time >= len && s.speed > 0 || s.time < 0 && s.speed < 0)) Stop(s);
                }
            }
        }

        void FireEvents(AnimationState s, float from, float to)
        {
            foreach (AnimationEvent e in s.clip.events.ToArray())
                if (e.time > from && e.time <= to || from == 0 && e.time == 0 && to > 0)
                    gameObject.SendMessage(e.functionName, e.messageOptions);
        }
    }
}
