/*
 * Drives camera effects each frame from two inputs: whether the camera is below the sampled ocean
 * height, and game state such as the player's alcohol level and a timed black-border request.
 * Update samples the water height first and keeps the previous result, so each
 * underwater-dependent step reacts to either the current flag or its change since last frame.
 * Optional flags gate these steps: swapping post-process profiles and ocean materials, toggling
 * and moving dust, turning off the flare layer, and setting the ambiance low-pass cutoff. The
 * vignette and lens distortion settings are cached from the volume's current profile and must be
 * fetched again whenever the profile is replaced. A static instance lets other code request black
 * borders and read the underwater state.
 */
using Common;
using Crest;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public class CameraEffectHelper : MonoBehaviour
{
    /// <summary>
    /// Set to the last component that ran Init; other code reaches ShowBlackBorder, HideBlackBorder
    /// and GetCamUnderwaterState through it.
    /// </summary>
    public static CameraEffectHelper instance;

    [Header ("PostProcess")]
    [SerializeField] private bool ControlPostProcessProfiles;
    [SerializeField, DrawIf ("ControlPostProcessProfiles", true, ComparisonType.Equals, DisablingType.DontDraw)] private PostProcessVolume postProcessVolume;
    [SerializeField, DrawIf ("ControlPostProcessProfiles", true, ComparisonType.Equals, DisablingType.DontDraw)] private PostProcessProfile surfaceProfile;
    [SerializeField, DrawIf ("ControlPostProcessProfiles", true, ComparisonType.Equals, DisablingType.DontDraw)] private PostProcessProfile underwaterProfile;

    [Header ("Ocean")]
    [SerializeField] private OceanRenderer ocean;
    [SerializeField] private Material oceanSurfaceMat;
    [SerializeField] private Material oceanUnderwaterMat;

    [SerializeField] private bool ControlOceanDust;
    [SerializeField, DrawIf ("ControlOceanDust", true, ComparisonType.Equals, DisablingType.DontDraw)] private GameObject UnderwaterDustObj;
    [SerializeField, DrawIf ("ControlOceanDust", true, ComparisonType.Equals, DisablingType.DontDraw)] private bool MoveOceanDust;

    [Header ("SunFlare")]
    [SerializeField] private bool ControlCameraFlareLayer;
    [SerializeField, DrawIf ("ControlCameraFlareLayer", true, ComparisonType.Equals, DisablingType.DontDraw)] private FlareLayer camFlareLayer;

    [Header ("Lens Distortaion Settings")]
    [SerializeField] private bool ControlDrunkEffect;
    [SerializeField] private AnimationCurve drunkEffectCurve;
    [SerializeField, Range (0, 1)] private float drunkEffectSpeed;

    [Header ("GameAudio")]
    [SerializeField] private bool ControlGameAudioWhenUnderwater;

    [Header ("Vignette Settings")]
    [SerializeField] float vignetteIntensityMin = 0.11f;
    [SerializeField] float vignetteIntensityHalf = 0.3f;
    [SerializeField] float vignetteIntensityMax = 0.5f;
    [SerializeField] float vignetteIntensityStep = 0.15f;

    [Header ("Info")]
    [SerializeField] private bool isCamUnderwater = false;
    SampleHeightHelper _sampleWaterHeight = new SampleHeightHelper ();

    /// <summary>
    /// Direction of the black-border pulse: false while the vignette rises toward
    /// vignetteIntensityMax, true while it falls back toward vignetteIntensityHalf.
    /// </summary>
    bool oneWay;
    bool isCamUnderwaterPrev = false;
    Vignette vignette;
    LensDistortion lensDistortion;
    Vector3 _newPosOfOceanDust;
    Vector3 position;
    float blackBorderTime;
    float drunkEffectCurveTime;
    /// <summary>
    /// Working vignette intensity; the pulse and fade methods change only this value, and Update
    /// copies it into the vignette setting once per frame.
    /// </summary>
    float vignetteValue;
    float _ambianceLowPass;

    void Awake ()
    {
        Init ();
    }

    void Start ()
    {
        Init ();
    }

    void OnEnable ()
    {
        Init ();
    }

    void Init ()
    {
        instance = this;

        // Settings come from whatever profile the volume holds now; UpdatePostProcessProfiles
        // repeats these fetches after a swap, otherwise writes would keep going to the old
        // profile's settings.
        postProcessVolume.profile.TryGetSettings (out vignette);
        postProcessVolume.profile.TryGetSettings (out lensDistortion);
    }

    void Update ()
    {
        position = transform.position;

        // Must run first: it saves last frame's flag before resampling, and the profile, dust,
        // flare and audio steps below read these two values.
        UpdateUnderwaterInfo ();
        UpdateBlackBorder ();
        UpdateLensDistortion ();

        if (ControlPostProcessProfiles)
        {
            UpdatePostProcessProfiles ();
        }

        if (ControlOceanDust)
        {
            UpdateUnderwaterDust ();
        }

        if (MoveOceanDust)
        {
            MoveUnderwaterDustWithPlayer ();
        }

        if (ControlCameraFlareLayer)
        {
            UpdateSunFlareEffect ();
        }

        if (ControlGameAudioWhenUnderwater)
        {
            UpdateGameAudio ();
        }

        // Written every frame, so the vignette shows vignetteValue even when no border has been
        // requested.
        vignette.intensity.value = vignetteValue;
    }

    void OnApplicationQuit ()
    {
        // Fetched again so the reset reaches the current profile's vignette; disabling the
        // component afterwards stops Update from writing vignetteValue back.
        postProcessVolume.profile.TryGetSettings (out vignette);
        vignette.intensity.value = 0;
        enabled = false;
    }

    void UpdateUnderwaterInfo ()
    {
        isCamUnderwaterPrev = isCamUnderwater;
        _sampleWaterHeight.Init (position);
        // Underwater when the camera sits below the sampled water height: at y = 2 with a sample
        // of 3, 2 - 3 = -1 < 0, so true.
        isCamUnderwater = position.y - _sampleWaterHeight.GetSampleHeight () < 0f;
    }

    void UpdatePostProcessProfiles ()
    {
        // Acts only on the frame the flag flips, so profiles and ocean materials are not
        // reassigned every frame.
        if (isCamUnderwater != isCamUnderwaterPrev)
        {
            if (isCamUnderwater)
            {
                postProcessVolume.profile = underwaterProfile;
                ocean.OceanMaterial = oceanUnderwaterMat;
            }
            else
            {
                postProcessVolume.profile = surfaceProfile;
                ocean.OceanMaterial = oceanSurfaceMat;
            }

            postProcessVolume.profile.TryGetSettings (out vignette);
            postProcessVolume.profile.TryGetSettings (out lensDistortion);
        }
    }

    void UpdateUnderwaterDust ()
    {
        if (isCamUnderwater != isCamUnderwaterPrev)
        {
            // Shown on the frame the camera goes under and hidden on the frame it surfaces;
            // between flips the object keeps its state.
            UnderwaterDustObj.SetActive (isCamUnderwater);
        }
    }

    void MoveUnderwaterDustWithPlayer ()
    {
        if (isCamUnderwater)
        {
            _newPosOfOceanDust = new Vector3 (Player.instance.position.x, Player.instance.position.y, Player.instance.position.z);
            // Keeps the dust at least 1.5 units below sea level: with SeaLevel 0 and the player at
            // y = -0.5 the dust goes to y = -1.5, while at y = -4 it follows the player.
            if (Player.instance.position.y > OceanRenderer.Instance.SeaLevel - 1.5f)
            {
                _newPosOfOceanDust.y = OceanRenderer.Instance.SeaLevel - 1.5f;
            }
            UnderwaterDustObj.transform.position = _newPosOfOceanDust;
        }
    }

    void UpdateSunFlareEffect ()
    {
        // Only turns the flare layer off; nothing here turns it back on after surfacing.
        if (isCamUnderwater && camFlareLayer.enabled)
        {
            camFlareLayer.enabled = false;
        }
    }

    void UpdateGameAudio ()
    {
        _ambianceLowPass = SoundManager.instance.GetAmbianceLowPass ();
        // && binds tighter than ||, so this reads as (underwater and cutoff not 500) or (surface
        // and cutoff not 22000); the setter runs only when the cutoff differs from its target.
        if (isCamUnderwater && _ambianceLowPass != 500 || !isCamUnderwater && _ambianceLowPass != 22000)
        {
            SoundManager.instance.SetAmbianceLowPass (isCamUnderwater ? 500 : 22000);
        }
    }

    void RunBlackBorder ()
    {
        vignette.color.value = Color.black;
        // Each frame takes one branch: climb at vignetteIntensityStep per second until Max, flip
        // to falling, drop until below Half, flip to rising. With the defaults, 0.11 to 0.5 takes
        // about 2.6 s and 0.5 to 0.3 about 1.3 s, so the border pulses between Half and Max.
        if (vignetteValue < vignetteIntensityMax && !oneWay)
        {
            vignetteValue += vignetteIntensityStep * Time.deltaTime;
        }
        else if (vignetteValue >= vignetteIntensityMax && !oneWay)
        {
            oneWay = true;
        }
        else if (vignetteValue >= vignetteIntensityHalf && oneWay)
        {
            vignetteValue -= vignetteIntensityStep * Time.deltaTime;
        }
        else if (vignetteValue < vignetteIntensityHalf && oneWay)
        {
            oneWay = false;
        }
    }

    void UpdateBlackBorder ()
    {
        // Counts down from the time given to ShowBlackBorder; once it reaches zero or below, every
        // frame calls HideBlackBorder to fade out.
        blackBorderTime -= Time.deltaTime;
        if (blackBorderTime > 0f)
        {
            RunBlackBorder ();
        }
        else
        {
            HideBlackBorder ();
        }
    }

    void UpdateLensDistortion ()
    {
        if (!ControlDrunkEffect)
        {
            return;
        }

        // Alcohol above 45 drives the distortion, capped at 80: Alcohol 60 gives 15, 30 gives 0,
        // 200 gives 80.
        lensDistortion.intensity.value = Mathf.Clamp (PlayerData.instance.Alcohol - 45, 0, 80);
        if (lensDistortion.intensity.value > 0)
        {
            // Advances by fixedDeltaTime times drunkEffectSpeed on each Update, so the rate
            // follows frame count rather than elapsed time; past 1 it restarts at 0.
            drunkEffectCurveTime += Time.fixedDeltaTime * drunkEffectSpeed;
            if (drunkEffectCurveTime > 1)
            {
                drunkEffectCurveTime = 0;
            }
            lensDistortion.intensityX.value = drunkEffectCurve.Evaluate (drunkEffectCurveTime);
            // Y gets the complement of X, so when the curve is high on one axis it is low on the
            // other.
            lensDistortion.intensityY.value = 1 - drunkEffectCurve.Evaluate (drunkEffectCurveTime);
        }
    }

    public void ShowBlackBorder (float time = 1f)
    {
        // Replaces any remaining time rather than adding to it; the default shows the pulse for
        // one second.
        blackBorderTime = time;
    }

    public bool GetCamUnderwaterState ()
    {
        return isCamUnderwater;
    }

    public void HideBlackBorder (bool immediately = false)
    {
        // Fades at twice the pulse step: with step 0.15 that is 0.3 per second, so 0.5 reaches
        // 0.11 in about 1.3 s; immediately skips the fade and snaps to the minimum.
        if (vignetteValue > vignetteIntensityMin)
        {
            vignetteValue -= vignetteIntensityStep * 2f * Time.deltaTime;
            if (immediately)
            {
                vignetteValue = vignetteIntensityMin;
            }
        }
        else if (vignetteValue <= vignetteIntensityMin)
        {
            // Resets the pulse direction so the next ShowBlackBorder starts by rising.
            oneWay = false;
        }
        // Undoes the overshoot of the last fade step.
        if (vignetteValue < vignetteIntensityMin)
        {
            vignetteValue = vignetteIntensityMin;
        }
    }
}
