using System;
using System.Collections.Generic;
using Common;
using UnityEngine;

/// <summary>
/// Plays sounds by type through its AudioSource. Each type has a set of clips in the scene's sound
/// list, and every play picks one of them at random.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class RandomAudioPlayer : MonoBehaviour
{
    /// <summary>
    /// One sound type and the clips that can play for it.
    /// </summary>
    [Serializable]
    public class Sound
    {
        public SoundType soundType;
        public List<AudioClip> clips = new List<AudioClip>();
        [Range(0f, 1f)] public float volume = 1f;
    }

    /// <summary>
    /// What GetPlayingSoundType returns while nothing plays: no member of SoundType.
    /// </summary>
    private const SoundType NoSound = (SoundType)(-1);

    [Header("Referances")]
    [SerializeField] private List<Sound> sounds = new List<Sound>();

    [Header("Settings")]
    [SerializeField] private float closeFallOffDistance = 10f;

    [Header("Info")]
    [SerializeField] private SoundType playingSoundType;

    private AudioSource _audioSource;

    /// <summary>
    /// The AudioSource on this object. Read on first use, so a player can be played from another
    /// script's Awake before its own.
    /// </summary>
    public AudioSource audioSource
    {
        get
        {
            if (_audioSource == null)
            {
                _audioSource = GetComponent<AudioSource>();
            }
            return _audioSource;
        }
    }

    /// <summary>
    /// Plays a random clip of the sound type.
    /// isDefault: the source takes the given spatial settings (spatialBlend 0 is 2D, 1 is 3D, and
    /// maxDistance); otherwise it keeps its own. isSingle: the sound plays only when the source is
    /// free; while anything plays the request is dropped. loop: the clip repeats until Stop. A delay
    /// in seconds starts the clip later. closeDistanceFallOff: the sound is 3D and fades out within
    /// closeFallOffDistance. A looping, single or delayed sound is the source's clip; any other
    /// sound is played over what already plays.
    /// </summary>
    public void Play(SoundType soundType, bool isDefault = false, bool isSingle = false, bool loop = false,
        float delay = 0f, float spatialBlend = 0f, float maxDistance = 25f, bool closeDistanceFallOff = false)
    {
        if (isSingle && audioSource.isPlaying)
        {
            return;
        }

        Sound _sound = sounds.Find(x => x.soundType == soundType);
        if (_sound == null || _sound.clips.Count == 0)
        {
            return;
        }

        AudioClip _clip = _sound.clips[UnityEngine.Random.Range(0, _sound.clips.Count)];

        if (isDefault)
        {
            audioSource.spatialBlend = spatialBlend;
            audioSource.maxDistance = maxDistance;
        }

        if (closeDistanceFallOff)
        {
            audioSource.spatialBlend = 1f;
            audioSource.maxDistance = closeFallOffDistance;
        }

        audioSource.volume = _sound.volume;
        playingSoundType = soundType;

        if (loop || isSingle || delay > 0f)
        {
            audioSource.clip = _clip;
            audioSource.loop = loop;
            audioSource.PlayDelayed(delay);
        }
        else
        {
            audioSource.PlayOneShot(_clip);
        }
    }

    /// <summary>
    /// Stops whatever this player plays.
    /// </summary>
    public void Stop()
    {
        audioSource.Stop();
    }

    /// <summary>
    /// Stops the player only if the given sound type is the one playing.
    /// </summary>
    public void Stop(SoundType soundType)
    {
        if (GetPlayingSoundType() == soundType)
        {
            audioSource.Stop();
        }
    }

    public bool IsPlaying()
    {
        return audioSource.isPlaying;
    }

    /// <summary>
    /// The type of the last sound started, while the source still plays; no SoundType member when
    /// it is silent.
    /// </summary>
    public SoundType GetPlayingSoundType()
    {
        return audioSource.isPlaying ? playingSoundType : NoSound;
    }
}
