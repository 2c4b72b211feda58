// Stand-in for UnityEngine's Animator and legacy Animation (headless: they keep the asked state and trigger; a played state ends after its clip length of engine time).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>The current state of an Animator layer; normalizedTime reaches 1 when the state's clip has played once.</summary>
    public struct AnimatorStateInfo
    {
        internal string state;
        public float normalizedTime;
        public bool IsName(string name) { return state != null && (name == state || name.EndsWith("." + state)); }
    }

    public struct AnimatorTransitionInfo { public float normalizedTime; }

    /// <summary>Keeps the last state played and the last trigger set, and the parameters; there is no state machine, so triggers do not change the state.</summary>
    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public string state = "";
        public string lastTrigger;
        float stateStart;
        Dictionary<string, object> parameters = new Dictionary<string, object>();

        internal override Component CloneComponent()
        {
            var c = (Animator)base.CloneComponent();
            c.parameters = new Dictionary<string, object>(parameters);
            return c;
        }

        /// <summary>The length of the clip named after the state in the controller, else 1 s.</summary>
        float StateLength
        {
            get
            {
                AnimationClip clip = runtimeAnimatorController?.animationClips?.FirstOrDefault(a => a && a.name == state);
                return clip != null ? clip.length : 1f;
            }
        }

        public void Play(string stateName) { Play(stateName, -1, 0f); }
        public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }
        public void Play(string stateName, int layer, float normalizedTime)
        {
            state = stateName;
            stateStart = Time.time - normalizedTime * StateLength;
        }
        public void SetTrigger(string name) { lastTrigger = name; parameters[name] = true; }
        public void SetBool(string name, bool value) { parameters[name] = value; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { state = state, normalizedTime = (Time.time - stateStart) / StateLength };
        }
        public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex) { return new AnimatorTransitionInfo(); }
        public bool IsInTransition(int layerIndex) { return false; }
    }

    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    /// <summary>Legacy Animation: Play starts a clip by name; it plays for that clip's length (1 s when unknown) of engine time.</summary>
    public class Animation : Behaviour
    {
        public AnimationClip clip;
        public string playing;
        Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
        float endTime = -1f;

        internal override Component CloneComponent()
        {
            var c = (Animation)base.CloneComponent();
            c.clips = new Dictionary<string, AnimationClip>(clips);
            return c;
        }

        public void AddClip(AnimationClip clip, string newName) { clips[newName] = clip; }
        public bool Play(string animation)
        {
            AnimationClip c = clips.TryGetValue(animation, out AnimationClip named) ? named : clip && clip.name == animation ? clip : null;
            playing = animation;
            endTime = Time.time + (c ? c.length : 1f);
            return true;
        }
        public void Stop() { endTime = -1f; }
        public bool isPlaying { get { return Time.time < endTime; } }
    }
}
