// Stand-in for the Unity engine's animation: Animator records its parameters and triggers; a trigger or Play moves it
// at once to a state that has already ended (normalizedTime 1), so code that waits for an animation goes on.
// Which state a trigger leads to: the Animator's own transitions, else Animator.triggerStates, else the trigger's name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine.Events;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; set; } = 1f;
        public float frameRate { get; set; } = 60f;
        public bool legacy { get; set; }
        public WrapMode wrapMode { get; set; }
    }
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }
    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
    }
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }
    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }
    public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }

    public struct AnimatorStateInfo
    {
        internal string m_Name;
        public int fullPathHash { get; internal set; }
        public int shortNameHash { get; internal set; }
        public int nameHash { get { return fullPathHash; } }
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public float speed { get; internal set; }
        public float speedMultiplier { get { return 1f; } }
        public int tagHash { get; internal set; }
        /// <summary>
        /// Here loop is always false and speedMultiplier always 1, where Unity takes them from the
        /// state's motion and multiplier parameter.
        /// </summary>
        public bool loop { get { return false; } }
        public bool IsName(string name) { int h = Animator.StringToHash(name); return h == fullPathHash || h == shortNameHash; }
        public bool IsTag(string tag) { return Animator.StringToHash(tag) == tagHash; }
    }
    public struct AnimatorTransitionInfo
    {
        public int fullPathHash { get; internal set; }
        public int nameHash { get; internal set; }
        public float normalizedTime { get; internal set; }
        public bool IsName(string name) { return false; }
    }
    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
        public float weight { get; internal set; }
    }

    public class Animator : Behaviour
    {
        static readonly Dictionary<int, string> hashNames = new Dictionary<int, string>();
        // Trigger name -> state name, for every Animator (the host fills it as the controllers would).
        public static readonly Dictionary<string, string> triggerStates = new Dictionary<string, string>();

        // FNV-1a, 32 bits, of the UTF-8 name.
        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? "")) { h ^= b; h *= 16777619; }
            int r = unchecked((int)h);
            lock (hashNames) hashNames[r] = name;
            return r;
        }
        static string NameOf(int hash) { lock (hashNames) return hashNames.TryGetValue(hash, out var n) ? n : "#" + hash; }

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        public bool keepAnimatorControllerStateOnDisable { get; set; }
        public bool isInitialized { get { return gameObject != null && gameObject.activeInHierarchy; } }
        public bool hasBoundPlayables { get { return runtimeAnimatorController != null; } }
        /// <summary>
        /// Always one layer here, whatever the controller holds, where Unity reports the
        /// controller's layer count.
        /// </summary>
        public int layerCount { get { return 1; } }
        // The state it starts in and goes back to on Rebind (none: hash 0).
        public string defaultState;

        // Parameter values by name (bool, int, float). A trigger is used up at once by its transition: see triggerLog.
        public Dictionary<string, object> parameters = new Dictionary<string, object>();
        // This Animator's own trigger name -> state name.
        public Dictionary<string, string> transitions = new Dictionary<string, string>();
        // Every trigger set, in order, and every state entered, in order.
        public List<string> triggerLog = new List<string>();
        public List<string> stateLog = new List<string>();

        string m_State; bool m_StateSet;
        float m_NormalizedTime = 1f;
        public string currentState { get { return m_StateSet ? m_State : defaultState; } }

        void Enter(string state, float normalizedTime)
        {
            const string baseLayer = "Base Layer.";
            if (state != null && state.StartsWith(baseLayer)) state = state.Substring(baseLayer.Length);
            m_State = state; m_StateSet = true;
            // Each state entered reads as already ended: a requested time below 1, such as Play's
            // default of negative infinity, becomes 1, while Play(s, 0, 2.5f) keeps 2.5. In Unity
            // the time starts where asked and then advances.
            m_NormalizedTime = Math.Max(1f, normalizedTime);
            stateLog.Add(state);
        }

        T Get<T>(string name, T def) { return parameters.TryGetValue(name, out var v) && v is T t ? t : def; }
        public void SetTrigger(string name)
        {
            triggerLog.Add(name);
            string state;
            // The state changes at once and no parameter is stored. Without a mapping the stub
            // enters a state named after the trigger, where Unity sets a trigger parameter that a
            // transition uses up, and nothing happens if none matches.
            if (!transitions.TryGetValue(name, out state) && !triggerStates.TryGetValue(name, out state)) state = name;
            Enter(state, 1f);
        }
        public void SetTrigger(int id) { SetTrigger(NameOf(id)); }
        /// <summary>
        /// Triggers are never stored, so this only drops a bool, int or float of the same name,
        /// where Unity clears just the trigger.
        /// </summary>
        public void ResetTrigger(string name) { parameters.Remove(name); }
        public void ResetTrigger(int id) { ResetTrigger(NameOf(id)); }
        /// <summary>
        /// Any name is stored without a check, and a getter asked for the wrong type gets the
        /// default, where Unity warns that the parameter does not exist.
        /// </summary>
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public void SetBool(int id, bool value) { SetBool(NameOf(id), value); }
        public bool GetBool(string name) { return Get(name, false); }
        public bool GetBool(int id) { return GetBool(NameOf(id)); }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public void SetInteger(int id, int value) { SetInteger(NameOf(id), value); }
        public int GetInteger(string name) { return Get(name, 0); }
        public int GetInteger(int id) { return GetInteger(NameOf(id)); }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public void SetFloat(int id, float value) { SetFloat(NameOf(id), value); }
        public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(name, value); }
        public void SetFloat(int id, float value, float dampTime, float deltaTime) { SetFloat(id, value); }
        public float GetFloat(string name) { return Get(name, 0f); }
        public float GetFloat(int id) { return GetFloat(NameOf(id)); }
        public void SetLayerWeight(int layerIndex, float weight) { }
        public float GetLayerWeight(int layerIndex) { return layerIndex == 0 ? 1f : 0f; }
        public string GetLayerName(int layerIndex) { return layerIndex == 0 ? "Base Layer" : "Layer " + layerIndex; }

        public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
        public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }
        public void Play(string stateName, int layer, float normalizedTime) { Enter(stateName, normalizedTime); }
        public void Play(int stateNameHash) { Play(NameOf(stateNameHash)); }
        public void Play(int stateNameHash, int layer) { Play(NameOf(stateNameHash), layer); }
        public void Play(int stateNameHash, int layer, float normalizedTime) { Play(NameOf(stateNameHash), layer, normalizedTime); }
        public void CrossFade(string stateName, float transitionDuration) { Play(stateName); }
        public void CrossFade(string stateName, float transitionDuration, int layer) { Play(stateName, layer); }
        public void CrossFade(int stateNameHash, float transitionDuration) { Play(stateNameHash); }
        public void CrossFade(int stateNameHash, float transitionDuration, int layer) { Play(stateNameHash, layer); }
        public void Rebind() { parameters.Clear(); m_StateSet = false; m_State = null; m_NormalizedTime = 1f; }
        /// <summary>
        /// Unity evaluates the controller over deltaTime here; this stub does nothing.
        /// </summary>
        public void Update(float deltaTime) { }
        public void StopPlayback() { }
        public bool HasState(int layerIndex, int stateID) { return true; }
        /// <summary>
        /// Never in a transition, and every state counts as present, since states switch at once
        /// here.
        /// </summary>
        public bool IsInTransition(int layerIndex) { return false; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var s = currentState;
            if (s == null) return new AnimatorStateInfo { normalizedTime = m_NormalizedTime, speed = speed, length = 0f };
            return new AnimatorStateInfo
            {
                m_Name = s, fullPathHash = StringToHash(GetLayerName(layerIndex) + "." + s), shortNameHash = StringToHash(s),
                normalizedTime = m_NormalizedTime, length = 0f, speed = speed,
            };
        }
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
        public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex) { return new AnimatorTransitionInfo(); }
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) { return new AnimatorClipInfo[0]; }
        public AnimatorClipInfo[] GetNextAnimatorClipInfo(int layerIndex) { return new AnimatorClipInfo[0]; }
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    // Legacy Animation: Play ends at once as well.
    public class AnimationState
    {
        public string name { get; internal set; }
        public AnimationClip clip { get; internal set; }
        public float time { get; set; }
        public float normalizedTime { get; set; }
        public float speed { get; set; } = 1f;
        public float length { get { return clip != null ? clip.length : 0f; } }
        public bool enabled { get; set; }
        public float weight { get; set; }
        public WrapMode wrapMode { get; set; }
    }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public class Animation : Behaviour, System.Collections.IEnumerable
    {
        readonly List<AnimationState> states = new List<AnimationState>();
        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        public List<string> playLog = new List<string>();
        public bool isPlaying { get { return false; } }
        public AnimationState this[string name] { get { return states.FirstOrDefault(s => s.name == name); } }
        public void AddClip(AnimationClip c, string newName) { RemoveClip(newName); states.Add(new AnimationState { name = newName, clip = c }); }
        public void RemoveClip(string clipName) { states.RemoveAll(s => s.name == clipName); }
        public int GetClipCount() { return states.Count; }
        public bool Play() { return Play(clip != null ? clip.name : null); }
        /// <summary>
        /// Any non-null name is logged and reported as played, even with no such clip, where Unity
        /// returns false when the animation can't be played.
        /// </summary>
        public bool Play(string animation) { if (animation == null) return false; playLog.Add(animation); var s = this[animation]; if (s != null) s.normalizedTime = 1f; return true; }
        public bool Play(string animation, PlayMode mode) { return Play(animation); }
        public bool Play(PlayMode mode) { return Play(); }
        public void CrossFade(string animation) { Play(animation); }
        public void CrossFade(string animation, float fadeLength) { Play(animation); }
        public void Stop() { }
        public void Stop(string name) { }
        public void Rewind() { }
        public void Sample() { }
        public bool IsPlaying(string name) { return false; }
        public System.Collections.IEnumerator GetEnumerator() { return states.ToList().GetEnumerator(); }
    }
}
