// Stand-in for the engine's sound: AudioClip (a name and a length), AudioSource (its settings, and whether
// it is playing: from Play for the clip's length at its pitch, unless it loops, on the audio clock, which
// runs in real time and stops while AudioListener.pause is set), AudioListener and AudioLowPassFilter.
// Nothing is heard.
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        float clipLength;

        public float length => clipLength;

        /// <summary>A clip of lengthSamples samples at frequency samples a second (its sound is silence).</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, clipLength = frequency > 0 ? (float)lengthSamples / frequency : 0f };
    }

    public class AudioListener : Behaviour
    {
        static bool paused;
        static float pausedAt, pausedTotal;

        public static float volume { get; set; } = 1f;

        public static bool pause
        {
            get => paused;
            set
            {
                if (paused == value) return;
                paused = value;
                if (value) pausedAt = Time.unscaledTime;
                else pausedTotal += Time.unscaledTime - pausedAt;
            }
        }

        /// <summary>Seconds of sound played so far: real time less the time the listener was paused.</summary>
        internal static float Clock => (paused ? pausedAt : Time.unscaledTime) - pausedTotal;
    }

    public class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency { get; set; } = 5000f;

        public float lowpassResonanceQ { get; set; } = 1f;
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

        public float pitch { get => sourcePitch; set => sourcePitch = value; }

        public bool loop { get; set; }

        public bool mute { get; set; }

        public bool playOnAwake { get; set; } = true;

        public float spatialBlend { get; set; }

        public float minDistance { get; set; } = 1f;

        public float maxDistance { get; set; } = 500f;

        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }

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

        /// <summary>The playing position in seconds.</summary>
        public float time
        {
            get
            {
                if (!playing || Length <= 0f) return 0f;
                float p = Math.Max(0f, Position);
                return loop ? p % Length : Math.Min(p, Length);
            }
            set
            {
                float p = Mathf.Clamp(value, 0f, Length);
                if (paused) pausedPosition = p;
                else startedAt = AudioListener.Clock - (Rate > 0f ? p / Rate : 0f);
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

        public void Pause()
        {
            if (!playing || paused) return;
            pausedPosition = Position;
            paused = true;
        }

        public void UnPause()
        {
            if (!paused) return;
            paused = false;
            startedAt = AudioListener.Clock - (Rate > 0f ? pausedPosition / Rate : 0f);
        }
    }
}
