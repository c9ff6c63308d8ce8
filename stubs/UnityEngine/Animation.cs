// Stand-in for the Unity engine: Animator playing named states (clips with a length and events) on the frame clock.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public string stringParameter;
        public int intParameter;
        public float floatParameter;
    }

    // A state of an Animator: name, length in seconds, events, and the state that follows it
    // (next; the default state when unset or unknown).
    public class AnimationClip : Object
    {
        public float length;
        public AnimationEvent[] events = new AnimationEvent[0];
        public string next;

        public AnimationClip() { }
        public AnimationClip(string name, float length, params AnimationEvent[] events)
        {
            this.name = name;
            this.length = length;
            this.events = events;
        }
    }

    // The states of an Animator; the first clip is the default state.
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = new AnimationClip[0];

        public RuntimeAnimatorController(params AnimationClip[] clips) { animationClips = clips; }
    }

    public struct AnimatorStateInfo
    {
        internal string _name;
        public bool IsName(string name) { return _name != null && _name == name; }
    }

    public class Animator : Behaviour
    {
        public float speed = 1f;
        RuntimeAnimatorController _controller;
        [NonSerialized] AnimationClip _state;
        [NonSerialized] float _time;
        [NonSerialized] int _entries;
        [NonSerialized] Dictionary<string, bool> _bools;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return _controller; }
            set { _controller = value; _state = null; _time = 0f; }
        }

        AnimationClip Default { get { return _controller != null && _controller.animationClips.Length > 0 ? _controller.animationClips[0] : null; } }
        AnimationClip State { get { return _state ?? (_state = Default); } }
        AnimationClip Find(string name)
        {
            if (_controller != null) foreach (AnimationClip c in _controller.animationClips) if (c.name == name) return c;
            return null;
        }
        void Enter(AnimationClip clip, float normalizedTime)
        {
            _state = clip;
            _time = normalizedTime * clip.length;
            _entries++;
        }

        public void SetTrigger(string name) { AnimationClip c = Find(name); if (c != null) Enter(c, 0f); }
        public void ResetTrigger(string name) { }
        public void Play(string stateName, int layer = -1, float normalizedTime = 0f) { AnimationClip c = Find(stateName); if (c != null) Enter(c, normalizedTime); }
        public bool GetBool(string name) { bool v; return _bools != null && _bools.TryGetValue(name, out v) && v; }
        // A state named as the bool is entered when it turns true, repeats while it stays true and is left when it turns false.
        public void SetBool(string name, bool value)
        {
            (_bools ?? (_bools = new Dictionary<string, bool>()))[name] = value;
            AnimationClip c = Find(name);
            if (c == null) return;
            if (value && State != c) Enter(c, 0f);
            else if (!value && State == c) Enter(Default, 0f);
        }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimationClip s = State;
            return new AnimatorStateInfo { _name = s != null ? s.name : null };
        }

        AnimationClip Next(AnimationClip clip)
        {
            if (GetBool(clip.name)) return clip;
            return (clip.next != null ? Find(clip.next) : null) ?? Default;
        }

        // Called by the engine once a frame: advances the state, sends the events passed (as Unity's animation
        // events, by method name to the object's scripts) and moves on when the state's length is passed.
        void Tick()
        {
            AnimationClip s = State;
            if (s == null || speed == 0f) return;
            float now = _time + Time.deltaTime * speed;
            while (true)
            {
                bool end = now >= s.length;
                int entries = _entries;
                foreach (AnimationEvent e in s.events)
                {
                    if (e.time < _time || e.time >= now && !end) continue;
                    object arg = e.stringParameter ?? (e.floatParameter != 0f ? e.floatParameter : e.intParameter != 0 ? (object)e.intParameter : null);
                    gameObject.SendMessage(e.functionName, arg);
                    if (entries != _entries || !this) return;
                }
                AnimationClip next = end ? Next(s) : s;
                if (!end || next == s && s.length <= 0f) { _time = now; return; }
                now -= s.length;
                Enter(next, 0f);
                s = next;
            }
        }
    }
}
