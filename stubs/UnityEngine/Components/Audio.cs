// Stand-in for UnityEngine's AudioSource and UnityEngine.Audio's mixer (headless: nothing sounds; they keep the clip, volume and play time).
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    /// <summary>Plays nothing; isPlaying holds from Play until the clip's length of engine time has passed (or forever when looping).</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f;
        public bool loop, mute, playOnAwake = true;
        public AudioMixerGroup outputAudioMixerGroup;
        float startTime, pausedAt = -1f;
        bool started;

        float Length { get { return clip ? clip.length : 0f; } }
        public bool isPlaying { get { return started && pausedAt < 0f && (loop || Time.time - startTime < Length); } }
        public float time
        {
            get { float t = (pausedAt >= 0f ? pausedAt : Time.time) - startTime; return !started ? 0f : loop && Length > 0f ? t % Length : Mathf.Min(t, Length); }
            set { startTime = (pausedAt >= 0f ? pausedAt : Time.time) - value; }
        }

        public void Play() { started = true; pausedAt = -1f; startTime = Time.time; }
        public void Stop() { started = false; pausedAt = -1f; }
        public void Pause() { if (isPlaying) pausedAt = Time.time; }
        public void UnPause() { if (started && pausedAt >= 0f) { startTime += Time.time - pausedAt; pausedAt = -1f; } }
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale) { lastOneShot = clip; }
        /// <summary>The last clip given to PlayOneShot.</summary>
        public AudioClip lastOneShot;
    }
}

namespace UnityEngine.Audio
{
    /// <summary>Keeps exposed parameter values by name.</summary>
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) { values.TryGetValue(name, out value); return true; }
    }

    public class AudioMixerGroup : Object { public AudioMixer audioMixer; }
}
