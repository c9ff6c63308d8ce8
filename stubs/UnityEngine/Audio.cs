// Stand-in for the Unity engine: sound clips as data, loaded from a file by WWW, and an AudioSource that only keeps time.
using System;
using System.IO;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; set; }
        // The stand-in's own: the file a clip loaded at run time came from (null for an asset); the player shows it.
        public string file { get; set; }

        public AudioClip() { }
        public AudioClip(string name, float length) { this.name = name; this.length = length; }
    }

    // A download; the stand-in reads local files (file:// URLs) only.
    public class WWW
    {
        readonly string _path;

        public WWW(string url) { _path = url.Substring(url.IndexOf("://") + 3); }

        // A clip named after the file; a missing file gives a blank clip, as a missing asset does.
        public AudioClip GetAudioClip(bool threeD)
        {
            return new AudioClip(Path.GetFileName(_path), 0f) { file = File.Exists(_path) ? _path : null };
        }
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
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object { }
}
