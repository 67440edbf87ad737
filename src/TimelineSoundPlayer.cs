/*
 * Plays a male or female voice clip, each with its own volume and delay, when the object is
 * enabled during play. The game setting picks the clip, except in the editor with isDebuging set,
 * where the isFemale field decides.
 */
using UnityEngine;

[ExecuteAlways]
public class TimelineSoundPlayer : MonoBehaviour
{
    [Header("Referances")]
    [SerializeField] AudioSource audioSource;

    [Header("Male")]
    [SerializeField] AudioClip maleAudioClip;
    [SerializeField, Range(0, 1)] float maleVolume = 1f;
    [SerializeField] float maleDelay;
    [Header("Female")]
    [SerializeField] AudioClip femaleAudioClip;
    [SerializeField, Range(0, 1)] float femaleVolume = 1f;
    [SerializeField] float femaleDelay;

    [Header("Debug")]
    [SerializeField] bool isDebuging;
    [SerializeField] bool isFemale;

    void OnEnable()
    {
        if (Application.isPlaying)
            Play(isDebuging && Application.isEditor ? isFemale : SettingsManager.instance.gameSetting.IsFemale);
    }

    void Play(bool _isFemale)
    {
        // Stopping first cancels any running or pending delayed playback before the clip is
        // swapped.
        audioSource.Stop();

        if (_isFemale)
        {
            audioSource.clip = femaleAudioClip;
            audioSource.volume = femaleVolume;
            audioSource.PlayDelayed(femaleDelay);
        }
        else
        {
            audioSource.clip = maleAudioClip;
            audioSource.volume = maleVolume;
            audioSource.PlayDelayed(maleDelay);
        }
    }
}
