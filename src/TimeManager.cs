/*
 * Runs a day-night cycle. HourOfDay advances in FixedUpdate only during play with UpdateTime on,
 * while LateUpdate, which also runs in edit mode through ExecuteAlways, turns the sun, sets its
 * intensity, toggles the lens flare and samples the profile's gradients into the skybox, clouds,
 * sun light, ambient light and fog. Passing 24 hours wraps the clock to 0, raises the
 * survived-days count, unlocks a survival achievement tier and raises NewDayEvent. SetGameSpeed
 * clamps Time.timeScale to 0..10.
 */
using UnityEngine;
using UnityEngine.Events;
using Unity.Mathematics;
using Common;

[ExecuteAlways]
public class TimeManager : MonoBehaviour
{
    public static TimeManager instance;

    /// <summary>
    /// Night is any hour outside the dayTimeHours band, which includes both ends; with a 6–18 band,
    /// 18.0 is day and 18.01 is night.
    /// </summary>
    public bool isNight =>
        HourOfDay >= dayTimeHours.Min && HourOfDay <= dayTimeHours.Max ? false : true;
    
    [Header("Referances")]
    [SerializeField] Material SkyboxMaterial;
    [SerializeField] Material CloudMaterial;
    [SerializeField] GameObject sun;
    [SerializeField] FlareLayer flareLayer;
    [SerializeField] Light sunLight;
    [SerializeField] TimeColorProfile timeManagerData;

    [Header("Settings")]
    [SerializeField] bool UpdateTime = false;
    [SerializeField] float fogDensity = 0.015f;
    public float SkipDaySpeed = 10f;

    [Header("Day & Night")]
    [MinMaxSlider(0, 24)]
    [SerializeField] MinMax dayTimeHours;
    [SerializeField] float DayTimeSpeed = 1f;
    [SerializeField] float NightTimeSpeed = 3.5f;

    [Header("Info")] 
    [Range(0, 23.99f)]
    public float HourOfDay = 0;
    
    [HideInInspector] public UnityEvent AfterSkipEvent;
    [HideInInspector] public UnityEvent NewDayEvent;

    private float sunAngle;
    private const int SecondsPerMinute = 60;
    private const int MinutesPerHour = 60;
    private const int HoursPerDay = 24;
    private const int MaxAngleOfSun = 360;
    
    private void OnEnable()
    {
        // Each enabled instance overwrites the static reference and resets the game speed to 1.
        instance = this;
        
        SetGameSpeed(1f);
    }
    
    private void LateUpdate()
    {
        UpdateSun();

        UpdateLensFlare();

        // Normalises the hour to 0..1 for gradient sampling; hour 12 gives 0.5.
        CalculateMaterialColors(HourOfDay / (HoursPerDay * 1f));
    }

    private void FixedUpdate()
    {
        if (UpdateTime && Application.isPlaying)
        {
            CalculateTime();
        }
    }
    
    private void UpdateLensFlare()
    {
        // The flare window is fixed at 6:30–18:00 and does not follow dayTimeHours.
        flareLayer.enabled = (HourOfDay >= 6.50f && HourOfDay <= 18f) ? true : false;
    }
    
    private void CalculateMaterialColors(float colorTime)
    {
        SkyboxMaterial.SetColor("_SkyColorTop", timeManagerData.SkyColorTop.Evaluate(colorTime));
        SkyboxMaterial.SetColor("_SkyColorBottom", timeManagerData.HazeFogColor.Evaluate(colorTime));
        SkyboxMaterial.SetColor("_HorizonColor", timeManagerData.HazeFogColor.Evaluate(colorTime));

        CloudMaterial.SetColor("_CloudColor", timeManagerData.CloudColor.Evaluate(colorTime));
        CloudMaterial.SetColor("_TopColor", timeManagerData.CloudColorTop.Evaluate(colorTime));
        CloudMaterial.SetColor("_BottomColor", timeManagerData.CloudColorBottom.Evaluate(colorTime));

        sunLight.color = timeManagerData.SunLightColor.Evaluate(colorTime);
        RenderSettings.ambientLight = timeManagerData.AmbientLightColor.Evaluate(colorTime);

        RenderSettings.fog = true;
        RenderSettings.fogColor = timeManagerData.HazeFogColor.Evaluate(colorTime);
        RenderSettings.fogDensity = fogDensity;
    }
    
    private void UpdateSun()
    {
        // Maps 0..24 hours to -90..270 degrees: hour 6 gives 0, hour 12 gives 90 and hour 18 gives
        // 180.
        sunAngle = HourOfDay * MaxAngleOfSun / HoursPerDay - (MaxAngleOfSun / 4f);
        
        // Only hour 12.0 exactly gives 90, and it is nudged to 90.1 before the rotation is
        // applied.
        if (sunAngle == 90)
        {
            sunAngle = sunAngle + 0.10F;
        }

        sun.transform.localEulerAngles = new Vector3(sunAngle, -90, 0);
        
        // Unlike the colours, intensity is sampled with the raw 0..24 hour, not the 0..1 fraction.
        sunLight.intensity = timeManagerData.SunIntensity.Evaluate(HourOfDay);
    }
    
    private void CalculateTime()
    {
        // With a 0.02 fixed step, timeScale 1 and DayTimeSpeed 1, each step adds about 0.00023
        // hours, so a full day takes about 2074 real seconds; at night the factor becomes
        // NightTimeSpeed.
        HourOfDay += (Time.fixedDeltaTime / 86400f) * 1000f * Time.timeScale * (isNight ? NightTimeSpeed : DayTimeSpeed);

        if (HourOfDay >= HoursPerDay)
        {
            // Resets to 0 instead of subtracting 24, so the overshoot past midnight is dropped.
            HourOfDay = 0;
            if (Application.isPlaying)
            {
                PlayerData.instance.SurvivedDaysNumber++;

                // Only the highest tier reached is unlocked each new day; day 10 unlocks
                // Intermediate, and Beginner comes from earlier days.
                if (PlayerData.instance.SurvivedDaysNumber >= 100)
                {
                    AchievementManager.instance.UnlockAchievement(AchievementId.ExpertSurvivor);
                }
                else if (PlayerData.instance.SurvivedDaysNumber >= 10)
                {
                    AchievementManager.instance.UnlockAchievement(AchievementId.IntermediateSurvivor);
                }
                else if (PlayerData.instance.SurvivedDaysNumber >= 1)
                {
                    AchievementManager.instance.UnlockAchievement(AchievementId.BeginnerSurvivor);
                }
            }

            NewDayEvent.Invoke();
        }
    }

    public void SetGameSpeed(float newValue)
    {
        // Out-of-range values are clamped: -2 becomes 0, which stops FixedUpdate and so the clock,
        // and 15 becomes 10.
        if (newValue < 0)
        {
            newValue = 0;
        }
        else if (newValue > 10)
        {
            newValue = 10;
            
        }

        Time.timeScale = newValue;
    }
    
    public void SetUpdateTime(bool isActive)
    {
        UpdateTime = isActive;
    }

    public void SetSunLight(bool newState)
    {
        sunLight.enabled = newState;
    }
}
