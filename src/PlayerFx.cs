/*
 * Plays the player's audio, particle, haptic and hurt-overlay feedback, and blends the left-hand
 * IK in and out. Update fades the hurt overlay, and FixedUpdate detects a fast drop into water by
 * comparing this step's feet-in-water flag with the last one. Digging is split into two calls that
 * must come in order: ShovelFirstTouchEvent looks for a hidden chest near PlayerForGame's digging
 * point and keeps it, then DiggingResultEvent places a sand pile at the ray hit and raises the
 * kept chest. Both IK coroutines share the _time and _factor fields.
 */
using System.Collections;
using UnityEngine;
using Common;

public class PlayerFx : MonoBehaviour
{
    [Header("Settings")]
    [SerializeField] private float WaterSplashVelocityLimit = -3.5f;

    [Header("Water Effects")]
    [SerializeField] private ParticleSystem RightHandSwooshBubles;
    [SerializeField] private ParticleSystem LeftHandSwooshBubles;
    [SerializeField] private ParticleSystem RightFeetSwooshBubles;
    [SerializeField] private ParticleSystem LeftFeetSwooshBubles;
    [SerializeField] private ParticleSystem RightHandWaterSpashSmall;
    [SerializeField] private ParticleSystem LeftHandWaterSpashSmall;
    [SerializeField] private ParticleSystem MouthBubbles;

    [Header("UI Effects")]
    public CanvasGroup hurtImageCanvas;

    bool _isPlayerFeetsInsideWaterPrev;

    /// <summary>
    /// Shared by both IK coroutines, so running a start and a stop at once makes them overwrite
    /// each other's progress.
    /// </summary>
    float _time, _factor;

    GameObject _newSandPile;
    RaycastHit _newHitInfo;
    Collider[] _foundColliders;
    HiddenTreasureChest _foundHiddenChest;

    void Update()
    {
        UpdateHurtImage();
    }
    private void FixedUpdate()
    {
        SplashWater();
    }

    #region UI
    void UpdateHurtImage()
    {
        if (hurtImageCanvas != null && hurtImageCanvas.alpha > 0)
        {
            // Fades 0.2 per second, so a full overlay clears in 5 seconds.
            hurtImageCanvas.alpha -= 0.1f * Time.deltaTime * 2;
        }
    }
    #endregion

    #region Targetting
    /// <summary>
    /// The left hand targets the tagged LeftHandPoint under the right-hand object, and its weight
    /// rises linearly from 0 to 1; with a duration of 0 the loop is skipped and the weight jumps
    /// straight to 1.
    /// </summary>
    IEnumerator StartHoldingLeftHandAsync(float duration)
    {
        SetLeftHandIK(0);
        Player.instance.ik.solver.leftHandEffector.target = Player.instance.RightHandObject.transform.FindObjectWithTag("LeftHandPoint").transform;

        Player.instance.ik.enabled = true;

        _time = _factor = 0;
        while (_time < duration)
        {
            _time = Mathf.Clamp(_time + Time.deltaTime, 0, duration);
            _factor = Mathf.Lerp(0, 1, _time / duration);
            SetLeftHandIK(_factor);
            yield return null;
        }
        SetLeftHandIK(1);
    }
    /// <summary>
    /// Mirrors the start blend from 1 to 0, then turns IK off so the solver no longer runs.
    /// </summary>
    IEnumerator StopHoldingLeftHandAsync(float duration)
    {
        SetLeftHandIK(1);

        _time = _factor = 0;
        while (_time < duration)
        {
            _time = Mathf.Clamp(_time + Time.deltaTime, 0, duration);
            _factor = Mathf.Lerp(1, 0, _time / duration);
            SetLeftHandIK(_factor);
            yield return null;
        }
        SetLeftHandIK(0);

        Player.instance.ik.enabled = false;
    }
    void SetLeftHandIK(float ikWeight)
    {
        // Position and rotation share one weight, so the hand follows the target's pose as a
        // whole.
        Player.instance.ik.solver.leftHandEffector.positionWeight = Player.instance.ik.solver.leftHandEffector.rotationWeight = ikWeight;
    }

    #endregion

    public void Swimming(string param)
    {
        // Ignored while the component is disabled; unknown param strings are also ignored.
        if (!enabled)
        {
            return;
        }

        if (param == "SurfaceLeft" || param == "SurfaceRight")
        {
            SoundManager.instance.MovementAudioPlayer.Play(Common.SoundType.SwimmingSurfaceFast, true);
            if (param == "SurfaceRight")
            {
                RightHandWaterSpashSmall.Play();
            }
            else
            {
                LeftHandWaterSpashSmall.Play();
            }
        }
        else if (param == "Underwater")
        {
            SoundManager.instance.MovementAudioPlayer.Play(Common.SoundType.SwimmingUnderwater, true);
        }
    }

    public void SplashWater()
    {

        // Fires only on the physics step when the feet first enter water, and only if the vertical
        // speed is below the limit.
        if (Player.instance.isFeetsInsideWater && _isPlayerFeetsInsideWaterPrev.Equals(false) && Player.instance.rb.velocity.y < WaterSplashVelocityLimit)
        {
            SoundManager.instance.EnvorimentAudioPlayer.Play(Common.SoundType.SplashWater, true);
            InputListener.instance.VibrateGamePad(1, 1);
        }

        _isPlayerFeetsInsideWaterPrev = Player.instance.isFeetsInsideWater;
    }

    public void EatSoundEffect()
    {
        SoundManager.instance.HumanAudioPlayer.Play(SoundType.Eating, true);
    }

    public void SetMouthBubbles(bool isActive)
    {
        if (isActive)
        {
            if (MouthBubbles.isPlaying == false)
            {
                MouthBubbles.Play();
            }
        }
        else
        {
            MouthBubbles.Stop();
        }
    }

    public void Hurt(bool playAudio, float cameraShakeTime)
    {
        if (Player.instance.isUnderwater)
        {
            SoundManager.instance.HumanAudioPlayer.Play(SettingsManager.instance.gameSetting.IsFemale ? SoundType.HurtF : SoundType.HurtM, true);
        }

        else
        {
            SoundManager.instance.HumanAudioPlayer.Play(SettingsManager.instance.gameSetting.IsFemale ? SoundType.PainF : SoundType.PainM, true);
        }

        if (hurtImageCanvas != null)
        {
            hurtImageCanvas.alpha = 1;
        }

        CameraController.instance.ShakeCamera(2, cameraShakeTime);
    }

    /// <summary>
    /// 1 plays both hand bubble effects; any other value plays both feet.
    /// </summary>
    public void HandAndFootSwoosh(int isHand)
    {
        if (isHand == 1)
        {
            RightHandSwooshBubles.Play();
            LeftHandSwooshBubles.Play();
        }
        else
        {
            LeftFeetSwoosh();
            RightFeetSwoosh();
        }
    }

    public void LeftFeetSwoosh()
    {
        LeftFeetSwooshBubles.Play();
    }

    public void RightFeetSwoosh()
    {
        RightFeetSwooshBubles.Play();
    }

    public void StartHoldingLeftHand(float duration)
    {
        StartCoroutine(StartHoldingLeftHandAsync(duration));
    }
    public void StopHoldingLeftHand(float duration)
    {
        StartCoroutine(StopHoldingLeftHandAsync(duration));
    }

    public void ShovelFirstTouchEvent()
    {
        SoundManager.instance.ItemAudioPlayer.Play(Common.SoundType.Digging, true);

        _foundHiddenChest = null;
        // Searches a radius of 2 around the digging point on all layers and keeps the parent chest
        // of the first HiddenTreasure-tagged collider found.
        _foundColliders = Physics.OverlapSphere(PlayerForGame.instance.GetDiggingPoint(), 2);

        for (int i = 0; i < _foundColliders.Length; i++)
        {
            if (_foundColliders[i].CompareTag("HiddenTreasure"))
            {
                _foundHiddenChest = _foundColliders[i].GetComponentInParent<HiddenTreasureChest>();
                break;
            }
        }
        if (_foundHiddenChest != null)
        {
            SoundManager.instance.GameAudioPlayer.Play(Common.SoundType.ShovelChestHit, true);
        }
    }
    public void DiggingResultEvent() // Shovel Result
    {
        _newHitInfo = PlayerForGame.instance.GetDigPointHitInfo();
        // Uses a fresh ray, so the pile sits where the ground is now, tilted to match the surface
        // normal.
        _newSandPile = CacheManager.instance.GetNextSandPile();

        _newSandPile.transform.SetPositionAndRotation(_newHitInfo.point, Quaternion.FromToRotation(Vector3.up, _newHitInfo.normal) * Quaternion.identity);
        // Switching the pooled pile off and on restarts its enable-time behaviour even when it was
        // already active.
        _newSandPile.SetActive(false);
        _newSandPile.SetActive(true);

        if (_foundHiddenChest != null)
        {
            // Uses the chest found by the last ShovelFirstTouchEvent, moves it to the dig point
            // and marks it completed.
            _foundHiddenChest.transform.SetPositionAndRotation(_newHitInfo.point, Quaternion.FromToRotation(Vector3.up, _newHitInfo.normal) * Quaternion.identity);
            _foundHiddenChest.SetState(TreasureMapState.Completed);

            SoundManager.instance.GameAudioPlayer.Play(Common.SoundType.ChestGoesSurface, true);
        }
    }
}
