/*
 * Plays a splash sound and particles when the sea surface rises above this object, and scales two
 * side fog emitters with ship speed. A coroutine samples the Crest water height every
 * checkInterval. isLocked latches so the effect fires once per submersion and re-arms only after
 * the point is above water again. Update sets both fog rates every frame from the controller's
 * speed percentage.
 */
using Common;
using Models;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Crest;

public class PlayerShipWaterEffectsManager : MonoBehaviour
{
    [Header("Referances")]
    [SerializeField] private PlayerShipController shipController;
    [SerializeField] private RandomAudioPlayer audioPlayer;
    [SerializeField] private ParticleSystem particles;
    [SerializeField] private ParticleSystem waterFogRight;
    [SerializeField] private ParticleSystem waterFogLeft;
    [SerializeField] private SoundType soundType;

    [Header("Info")]
    [SerializeField] private bool isLocked = false;
    [SerializeField] private float _seaHeight;
    [SerializeField] private float _pointHeight;

    [Header("Debug")]
    [SerializeField] private bool drawGizmos = false;
    /// <summary>
    /// Inspector switch, consumed on the next height check.
    /// </summary>
    [SerializeField] private bool testEffect;

    [Header("Settings")]
    [SerializeField] private float checkInterval = 0.5f;
    [SerializeField] private float maxRateOverTime = 20;
    [SerializeField] private float gizmoSphereRadius = 0.15f;

    /// <summary>
    /// A single sampler reused for every check.
    /// </summary>
    SampleHeightHelper _sample = new SampleHeightHelper();

    Vector3 _position;
    ParticleSystem.EmissionModule _leftFogEmission;
    ParticleSystem.EmissionModule _rightFogEmission;

    private void OnEnable()
    {
        StartCoroutine(CheckForHeight());

        // Emission modules write through to their particle systems, so caching them once is enough
        // for Update.
        _leftFogEmission = waterFogLeft.emission;
        _rightFogEmission = waterFogRight.emission;
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    private void Update()
    {
        // For example, a GetSpeedPerc of 0.5 with the default maximum of 20 gives 10 particles per
        // second on each side.
        _leftFogEmission.rateOverTimeMultiplier = maxRateOverTime * shipController.GetSpeedPerc();
        _rightFogEmission.rateOverTimeMultiplier = maxRateOverTime * shipController.GetSpeedPerc();
    }

    IEnumerator CheckForHeight()
    {
        while (true)
        {
            if (testEffect)
            {
                testEffect = false;
                PlayEffects();
            }

            _position = transform.position;
            _pointHeight = _position.y;
            _sample.Init(_position, 0f, true, null);
            _seaHeight = _sample.GetSampleHeight();
            // The water is higher than the sampled point, so the point is submerged.
            if (_seaHeight > _pointHeight)
            {
                if (isLocked == false)
                {
                    isLocked = true;
                    PlayEffects();
                }
            }
            else
            {
                // Re-arms the trigger once the point is out of the water.
                isLocked = false;
            }

            yield return new WaitForSeconds(checkInterval);
        }
    }

    private void PlayEffects()
    {
        // If the sound is still playing, neither the sound nor the particles restart.
        if (!audioPlayer.audioSource.isPlaying)
        {
            audioPlayer.Play(soundType, true, false, false, 0f, 1f, 30f);
            particles.Play();
        }
    }
}
