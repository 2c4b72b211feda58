// Stand-in for UnityEngine's AudioSource and UnityEngine.Audio's mixer (headless: nothing sounds; they keep the clip and volume, and whether a clip is still playing).
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    /// <summary>Plays nothing; isPlaying holds from Play until the clip's length of engine time has passed (or forever when looping).</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop, playOnAwake = true;
        public AudioMixerGroup outputAudioMixerGroup;
        /// <summary>The last clip given to PlayOneShot.</summary>
        public AudioClip lastOneShot;
        float startTime;
        bool started;

        public bool isPlaying { get { return started && (loop || Time.time - startTime < (clip ? clip.length : 0f)); } }
        public void Play() { started = true; startTime = Time.time; }
        public void Stop() { started = false; }
        public void PlayOneShot(AudioClip clip) { lastOneShot = clip; }
    }
}

namespace UnityEngine.Audio
{
    /// <summary>Keeps exposed parameter values by name (0 dB until set).</summary>
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) { values.TryGetValue(name, out value); return true; }
    }

    public class AudioMixerGroup : Object { }
}
