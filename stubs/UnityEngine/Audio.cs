// Stand-in for the Unity engine: sound clips as data and an AudioSource that only keeps time.
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; set; }

        public AudioClip() { }
        public AudioClip(string name, float length) { this.name = name; this.length = length; }
    }

    // isPlaying is true from Play until the clip's length has passed (or until Stop, when looping).
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        [NonSerialized] bool _playing;
        [NonSerialized] float _start;

        public bool isPlaying { get { return _playing && clip && (loop || Time.time < _start + clip.length); } }
        public void Play() { _playing = true; _start = Time.time; }
        public void Stop() { _playing = false; }
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object { }
}
