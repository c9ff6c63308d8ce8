using UnityEngine;

/// <summary>
/// Plays the sounds (Resources "sounds/&lt;AudioSound&gt;") and the looping music themes
/// ("sounds/themes/&lt;Theme&gt;") through two AudioSources on an object made when first needed.
/// </summary>
public static class AudioManager
{
    public enum Theme { Menu }

    private static AudioSource _sounds;
    private static AudioSource _music;

    private static AudioSource GetSource(ref AudioSource source, string name)
    {
        // A scene change destroys the object, so it is made again.
        if (!source) source = new GameObject(name).AddComponent<AudioSource>();
        return source;
    }

    /// <summary>
    /// With a source object the sound is played at its place.
    /// </summary>
    public static void Play(AudioSound sound, GameObject source = null)
    {
        if (sound == AudioSound.None) return;
        AudioSource audio = GetSource(ref _sounds, "audioSounds");
        audio.transform.position = source ? source.transform.position : Vector3.zero;
        audio.PlayOneShot(Resources.Load<AudioClip>("sounds/" + sound));
    }

    public static void PlayTheme(Theme theme)
    {
        AudioSource music = GetSource(ref _music, "audioMusic");
        music.clip = Resources.Load<AudioClip>("sounds/themes/" + theme);
        music.loop = true;
        music.Play();
    }
}
