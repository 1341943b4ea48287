// Stand-in for the Unity engine's audio: AudioSource and AudioListener play nothing but keep their state, and every
// clip started is written to AudioSource.played ("source: clip") so that what would be heard can be checked.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }
    public class AudioSource : Behaviour
    {
        public static readonly List<string> played = new List<string>();
        static void Record(AudioSource s, AudioClip c) { if (c != null) lock (played) played.Add(s.gameObject.name + ": " + c.name); }

        AudioClip m_Clip;
        bool m_Playing, m_Paused;
        // Giving a playing source another clip stops it, as the engine does.
        public AudioClip clip { get { return m_Clip; } set { if (!ReferenceEquals(m_Clip, value)) { m_Playing = false; m_Paused = false; } m_Clip = value; } }
        float m_Volume = 1f;
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool ignoreListenerPause { get; set; }
        public bool ignoreListenerVolume { get; set; }
        public bool bypassEffects { get; set; }
        public int priority { get; set; } = 128;
        public float spatialBlend { get; set; }
        public float panStereo { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; }
        public float time { get; set; }
        public int timeSamples { get; set; }
        // Playing from Play until Stop, Pause or a new clip.
        public bool isPlaying { get { return m_Playing && !m_Paused; } }
        public AudioClip lastOneShot { get; private set; }
        bool Live() { if (isActiveAndEnabled) return true; Debug.LogWarning("Can not play a disabled audio source"); return false; }

        public void Play() { if (m_Clip == null || !Live()) return; m_Playing = true; m_Paused = false; time = 0f; Record(this, m_Clip); }
        /// <summary>
        /// These three ignore their delay or start time and play at once, whereas Unity waits
        /// before the sound begins.
        /// </summary>
        public void Play(ulong delay) { Play(); }
        public void PlayDelayed(float delay) { Play(); }
        public void PlayScheduled(double time) { Play(); }
        public void Stop() { m_Playing = false; m_Paused = false; time = 0f; }
        public void Pause() { if (m_Playing) m_Paused = true; }
        public void UnPause() { m_Paused = false; }
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale) { if (clip == null || !Live()) return; lastOneShot = clip; Record(this, clip); }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { PlayClipAtPoint(clip, position, 1f); }
        /// <summary>
        /// Only records the clip; Unity creates a short-lived object with its own audio source to
        /// play it.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { if (clip != null) lock (played) played.Add("(at point): " + clip.name); }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}
