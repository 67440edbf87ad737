using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// The scene's shared audio players, one for each kind of sound, and the mixer controls the game
/// changes while it runs: the ambiance low-pass and pitch, and the game sounds' mute while the
/// in-game menu is open. The mixer parameters are the ones Keys.AudioMixer.Parameters names.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public static SoundManager instance;

    [Header("Referances")]
    [SerializeField] private AudioMixer audioMixer;

    [Header("Audio Players")]
    public RandomAudioPlayer GameAudioPlayer;
    public RandomAudioPlayer UIAudioPlayer;
    public RandomAudioPlayer ItemAudioPlayer;
    public RandomAudioPlayer HumanAudioPlayer;
    public RandomAudioPlayer HumanCondintionAudioPlayer;
    public RandomAudioPlayer MovementAudioPlayer;
    public RandomAudioPlayer EnvorimentAudioPlayer;
    public RandomAudioPlayer GameMusicalsAudioPlayer;
    public RandomAudioPlayer AnimalAudioPlayer;
    public RandomAudioPlayer PlayerSpeechFemalePlayer;
    public RandomAudioPlayer PlayerSpeechMalePlayer;

    [Header("Settings")]
    [SerializeField] private float mutedVolume = -80f;
    [SerializeField] private float unmutedVolume = 0f;

    private void Awake()
    {
        instance = this;
    }

    private void OnEnable()
    {
        instance = this;
    }

    /// <summary>
    /// Mutes the game sounds' mixer group while the in-game menu is open, and gives them back their
    /// volume when it closes. Music, ambiance and UI sounds keep playing.
    /// </summary>
    public void SetMuteForMenu(bool isMuted)
    {
        audioMixer.SetFloat(Keys.AudioMixer.Parameters.Game_Volume, isMuted ? mutedVolume : unmutedVolume);
    }

    /// <summary>
    /// The ambiance's low-pass cutoff in Hz: 22000 leaves it unfiltered, 500 muffles it as under
    /// water.
    /// </summary>
    public void SetAmbianceLowPass(float cutoffFrequency)
    {
        audioMixer.SetFloat(Keys.AudioMixer.Parameters.AmbianceLowpassCutoffFreq, cutoffFrequency);
    }

    /// <summary>
    /// The cutoff last set on the mixer; 0 before any was set.
    /// </summary>
    public float GetAmbianceLowPass()
    {
        audioMixer.GetFloat(Keys.AudioMixer.Parameters.AmbianceLowpassCutoffFreq, out float _cutoffFrequency);
        return _cutoffFrequency;
    }

    /// <summary>
    /// The ambiance's pitch; 1 is unchanged.
    /// </summary>
    public void SetAmbiancePitch(float pitch)
    {
        audioMixer.SetFloat(Keys.AudioMixer.Parameters.AmbiancePitchShifterPitch, pitch);
    }
}
