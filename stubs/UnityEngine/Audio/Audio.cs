// Stand-in for the engine's sound: AudioClip (a name and a length), AudioSource (its settings, and whether
// it is playing: from Play for the clip's length at its pitch, unless it loops, on the audio clock, which
// runs in real time) and AudioListener. Nothing is heard.
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        float clipLength;

        public float length => clipLength;
    }

    public class AudioListener : Behaviour
    {
        static bool paused;
        static float pausedAt, pausedTotal;

        /// <summary>Seconds of sound played so far: real time less the time the listener was paused.</summary>
        internal static float Clock => (paused ? pausedAt : Time.unscaledTime) - pausedTotal;
    }

    public class AudioSource : Behaviour
    {
        AudioClip sourceClip;
        bool playing, paused;
        float startedAt;      // audio clock time at which the clip's start plays
        float pausedPosition; // seconds into the clip, while paused
        float oneShotsUntil = float.NegativeInfinity;
        float sourceVolume = 1f, sourcePitch = 1f;

        public AudioClip clip { get => sourceClip; set => sourceClip = value; }

        public float volume { get => sourceVolume; set => sourceVolume = Mathf.Clamp01(value); }

        public bool loop { get; set; }

        public bool playOnAwake { get; set; } = true;

        public float spatialBlend { get; set; }

        public float maxDistance { get; set; } = 500f;

        float Rate => Math.Max(sourcePitch, 0f);

        /// <summary>Seconds into the clip (negative while a delayed play waits).</summary>
        float Position => paused ? pausedPosition : (AudioListener.Clock - startedAt) * Rate;

        float Length => sourceClip != null ? sourceClip.length : 0f;

        public bool isPlaying
        {
            get
            {
                if (!isActiveAndEnabled || paused) return false;
                if (AudioListener.Clock < oneShotsUntil) return true;
                if (!playing || sourceClip == null) return false;
                return loop ? Length > 0f : Position < Length;
            }
        }

        internal override void OnAwakeInternal()
        {
            if (playOnAwake && sourceClip != null && enabled) Play();
        }

        bool CanPlay()
        {
            if (gameObject.activeInHierarchy && enabled) return true;
            Debug.LogWarning("Can not play a disabled audio source");
            return false;
        }

        public void Play() => PlayDelayed(0f);

        public void PlayDelayed(float delay)
        {
            if (!CanPlay()) return;
            playing = true;
            paused = false;
            startedAt = AudioListener.Clock + Math.Max(0f, delay);
        }

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null || !CanPlay()) return;
            float end = AudioListener.Clock + (Rate > 0f ? clip.length / Rate : 0f);
            if (end > oneShotsUntil) oneShotsUntil = end;
        }

        public void Stop()
        {
            playing = false;
            paused = false;
            oneShotsUntil = float.NegativeInfinity;
        }
    }
}
