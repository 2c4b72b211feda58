// Stand-in for UnityEngine's Animator and legacy Animation (headless: they keep the asked state and trigger; a played state ends after its clip length of engine time;
// an Animator whose controller has a table moves on its triggers and raises its clips' events).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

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

    /// <summary>What an animator controller holds, as the Player's tables state it: the entry state, the state each trigger leads to,
    /// each state's clip length and the state after it, the clips' events, and the states in which the object doesn't show.</summary>
    public class AnimatorControllerTable
    {
        public string entry = "";
        public readonly Dictionary<string, string> triggers = new Dictionary<string, string>();
        public readonly Dictionary<string, (float length, string next)> states = new Dictionary<string, (float, string)>();
        public readonly List<(string state, float time, string method, object arg)> events = new List<(string, float, string, object)>();
        public readonly HashSet<string> hidden = new HashSet<string>();
    }

    /// <summary>Keeps the last state played and the last trigger set, and the parameters. With a table for its controller
    /// (Controllers, by the controller's name) a trigger moves it to the trigger's state, a played state goes on to the next,
    /// and the events of the state's clip call their methods on the object's components when their time is reached.</summary>
    public class Animator : Behaviour
    {
        public static readonly Dictionary<string, AnimatorControllerTable> Controllers = new Dictionary<string, AnimatorControllerTable>();

        public RuntimeAnimatorController runtimeAnimatorController;
        public string state = "";
        public string lastTrigger;
        float stateStart, evaluated = -1f;
        RuntimeAnimatorController entered;
        Dictionary<string, object> parameters = new Dictionary<string, object>();

        internal override Component CloneComponent()
        {
            var c = (Animator)base.CloneComponent();
            c.parameters = new Dictionary<string, object>(parameters);
            return c;
        }

        AnimatorControllerTable Table
        {
            get { return runtimeAnimatorController && Controllers.TryGetValue(runtimeAnimatorController.name, out AnimatorControllerTable t) ? t : null; }
        }

        /// <summary>Whether the current state is one in which the object doesn't show and takes no tap.</summary>
        public bool Hidden { get { AnimatorControllerTable t = Table; return t != null && isActiveAndEnabled && t.hidden.Contains(state); } }

        /// <summary>The length of the state in the table, else of the clip named after the state in the controller, else 1 s.</summary>
        float StateLength
        {
            get
            {
                AnimatorControllerTable t = Table;
                if (t != null && t.states.TryGetValue(state, out var s)) return s.length;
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
            evaluated = normalizedTime > 0f ? Time.time - stateStart : -1f;
        }
        public void SetTrigger(string name) { lastTrigger = name; parameters[name] = true; }
        public void SetBool(string name, bool value) { parameters[name] = value; }

        /// <summary>As a re-enabled Animator in Unity, starts again from the entry state.</summary>
        void OnEnable() { entered = null; }

        /// <summary>The controller's evaluation: the entry state for a new controller, a set trigger's transition, the events whose time
        /// has come, then the next state once the clip has played.</summary>
        void Update()
        {
            AnimatorControllerTable t = Table;
            if (t == null) return;
            if (entered != runtimeAnimatorController) { entered = runtimeAnimatorController; Play(t.entry); }
            foreach (var trigger in t.triggers)
                if (parameters.TryGetValue(trigger.Key, out object set) && set is true) { parameters[trigger.Key] = false; Play(trigger.Value); break; }
            for (int guard = 0; guard < 8; guard++)
            {
                float now = Time.time - stateStart;
                string current = state;
                foreach (var e in t.events.Where(e => e.state == current && e.time > evaluated && e.time <= now).ToArray())
                {
                    Raise(e.method, e.arg);
                    if (state != current) break;
                }
                if (state != current) continue;
                evaluated = now;
                if (!t.states.TryGetValue(state, out var s) || s.next == null || now < s.length) break;
                state = s.next;
                stateStart += s.length;
                evaluated = -1f;
            }
        }

        /// <summary>An animation event: the method of that name on each component of the object, with the event's argument where it takes one.</summary>
        void Raise(string method, object arg)
        {
            bool received = false;
            foreach (MonoBehaviour c in gameObject.GetComponents<MonoBehaviour>())
            {
                MethodInfo m = c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(x => x.Name == method && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length == (arg == null ? 0 : 1) ? 0 : 1).FirstOrDefault();
                if (m == null) continue;
                received = true;
                try
                {
                    object result = m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg == null ? null : Convert.ChangeType(arg, m.GetParameters()[0].ParameterType) });
                    if (result is System.Collections.IEnumerator routine) c.StartCoroutine(routine);
                }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
            if (!received) Debug.LogError("AnimationEvent '" + method + "' on animation '" + state + "' has no receiver!");
        }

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
