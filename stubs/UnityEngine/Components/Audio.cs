// Stand-in for UnityEngine.AudioClip, AudioSource and AudioListener: silent, but a source plays for its clip's length as the loop advances.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        // A blank clip (a placeholder for missing sound) lasts half a second.
        int m_Samples = 22050, m_Frequency = 44100, m_Channels = 1;
        public float length { get { return m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0f; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, m_Samples = Math.Max(0, lengthSamples), m_Channels = Math.Max(1, channels), m_Frequency = Math.Max(1, frequency) };
        }
    }

    public class AudioSource : Behaviour
    {
        readonly List<float> m_OneShots = new List<float>();
        bool m_Playing, m_Paused;
        float m_Time, m_Delay;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool ignoreListenerPause { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;

        public bool isPlaying { get { return (m_Playing || m_OneShots.Count > 0) && !m_Paused; } }
        public float time
        {
            get { return m_Time; }
            set { m_Time = clip != null ? Mathf.Clamp(value, 0f, clip.length) : 0f; }
        }

        public void Play() { PlayDelayed(0f); }
        public void PlayDelayed(float delay)
        {
            m_Paused = false;
            if (clip == null) { m_Playing = false; return; }
            m_Playing = true; m_Time = 0f; m_Delay = Math.Max(0f, delay);
        }
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) return;
            m_OneShots.Add(clip.length);
        }
        public void Stop() { m_Playing = false; m_Paused = false; m_Time = 0f; m_Delay = 0f; m_OneShots.Clear(); }
        public void Pause() { if (m_Playing || m_OneShots.Count > 0) m_Paused = true; }
        public void UnPause() { m_Paused = false; }

        internal override void OnBecameLive() { if (enabled && playOnAwake && clip != null) Play(); }
        internal override void OnBecameDead() { Stop(); }
        internal override void OnEnabledChanged(bool value) { if (!value) Stop(); else if (playOnAwake && clip != null) Play(); }

        // Sound runs on unscaled time and halts while the listener is paused.
        internal override void EngineUpdate(float deltaTime)
        {
            if (m_Paused || (AudioListener.pause && !ignoreListenerPause)) return;
            float dt = Time.unscaledDeltaTime * Math.Abs(pitch);
            for (int i = m_OneShots.Count - 1; i >= 0; i--)
                if ((m_OneShots[i] -= dt) <= 0f) m_OneShots.RemoveAt(i);
            if (!m_Playing) return;
            if (m_Delay > 0f) { m_Delay -= dt; if (m_Delay > 0f) return; dt = -m_Delay; m_Delay = 0f; }
            if (clip == null) { m_Playing = false; return; }
            m_Time += dt;
            if (m_Time >= clip.length)
            {
                if (loop && clip.length > 0f) m_Time %= clip.length;
                else { m_Playing = false; m_Time = 0f; }
            }
        }
    }

    public class AudioListener : Behaviour
    {
        public static bool pause { get; set; }
    }

    public static class AudioSettings
    {
        public static double dspTime { get { return Time.unscaledTime; } }
    }
}
