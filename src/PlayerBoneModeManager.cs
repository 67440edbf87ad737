using UnityEngine;

/// <summary>
/// The player's bone (skeleton) mode, the form the curse gives. StartNow and StopNow swap the
/// normal model for the bone model, set Player.isBoneModeActive and raise
/// OnPlayerSkelotonModeChanged. Once the player has been cursed, the hour sets the default form:
/// normal inside DefaultNormalModeTimeGap (bounds included), bones outside it. The form changes
/// only when the hour crosses a bound, so a manual change holds until the next bound.
/// </summary>
public class PlayerBoneModeManager : MonoBehaviour
{
    [Header("Referances")]
    [SerializeField] private GameObject NormalModeModelObj;
    [SerializeField] private GameObject BoneModeModelObj;
    [SerializeField] private ParticleSystem transformationEffect;
    [SerializeField] private AudioSource transformationAudioSource;

    [Header("Settings")]
    [MinMaxSlider(0, 24)]
    public MinMax DefaultNormalModeTimeGap = new MinMax(6f, 18f);

    /// <summary>
    /// The last hour check's result; null until the first check after loading, which sets the form
    /// without the effect.
    /// </summary>
    private bool? isNormalModeTime;
    private bool _isNormalModeTime;

    private void Start()
    {
        SetModels(Player.instance.isBoneModeActive);
    }

    private void Update()
    {
        if (GameManager.instance.isLoaded.Equals(false) || PlayerData.instance.HasBeenCursed.Equals(false))
        {
            return;
        }

        _isNormalModeTime = TimeManager.instance.HourOfDay >= DefaultNormalModeTimeGap.Min && TimeManager.instance.HourOfDay <= DefaultNormalModeTimeGap.Max;
        if (isNormalModeTime.HasValue && isNormalModeTime.Value == _isNormalModeTime)
        {
            return;
        }

        bool isFirstCheck = isNormalModeTime.HasValue.Equals(false);
        isNormalModeTime = _isNormalModeTime;
        if (_isNormalModeTime)
        {
            StopNow();
        }
        else
        {
            StartNow(!isFirstCheck);
        }
    }

    /// <summary>
    /// Turns the player into bones. The effect and sound play only when withEffect is set. Does
    /// nothing while bone mode is already active.
    /// </summary>
    public void StartNow(bool withEffect)
    {
        if (Player.instance.isBoneModeActive)
        {
            return;
        }

        SetBoneMode(true);
        if (withEffect)
        {
            PlayEffectAndSound();
        }
    }

    /// <summary>
    /// Turns the player back to normal, with the effect and sound. Does nothing outside bone mode.
    /// </summary>
    public void StopNow()
    {
        if (Player.instance.isBoneModeActive.Equals(false))
        {
            return;
        }

        SetBoneMode(false);
        PlayEffectAndSound();
    }

    public void PlayEffectAndSound()
    {
        transformationEffect.Play();
        transformationAudioSource.Play();
    }

    private void SetBoneMode(bool isActive)
    {
        Player.instance.isBoneModeActive = isActive;
        SetModels(isActive);
        EventsManager.instance.OnPlayerSkelotonModeChanged.Invoke();
    }

    private void SetModels(bool isBoneMode)
    {
        NormalModeModelObj.SetActive(!isBoneMode);
        BoneModeModelObj.SetActive(isBoneMode);
    }
}
