/*
 * Fades a seagull ambience AudioSource by hour: inside DayTimeGap it eases toward VolumeGap.Max,
 * otherwise toward VolumeGap.Min, taking the hour from TimeManager when useGlobalGameTime is set.
 */
using UnityEngine;

public class SeagullAreaController : MonoBehaviour
{
    [Header("Referances")]
    [SerializeField] private                AudioSource     birdsAudioSource;

    [Header("Settings")]
    [SerializeField] [MinMaxSlider(0f,24f)] private MinMax  DayTimeGap;
    [SerializeField]                        private float   soundChangeSpeedSec;
    [SerializeField]                        private int     nightBirdCount;
    [SerializeField]                        private bool    useGlobalGameTime;
    [SerializeField] [MinMaxSlider(0f,1f)]  private MinMax  VolumeGap;

    [Header("Info")]
    [SerializeField]                        private float   dayTime;
    [SerializeField]                        private float   targetSoundVolume;

    private void Update()
    {
        UpdateAudioSourceVolume();
    }

    private void UpdateAudioSourceVolume()
    {
        if (useGlobalGameTime)
            dayTime = TimeManager.instance.HourOfDay;

        // Bounds are exclusive, so with a gap of 6 to 20, hour 6 gets the minimum volume.
        if (dayTime > DayTimeGap.Min && dayTime < DayTimeGap.Max)
            targetSoundVolume = VolumeGap.Max;
        else
            targetSoundVolume = VolumeGap.Min;

        // Each frame closes the fraction Time.deltaTime / soundChangeSpeedSec of the gap, e.g.
        // 1/120 at 60 fps with 2 s.
        if (birdsAudioSource.volume != targetSoundVolume)
            birdsAudioSource.volume = Mathf.Lerp(birdsAudioSource.volume, targetSoundVolume, Time.deltaTime / soundChangeSpeedSec);
    }
}
