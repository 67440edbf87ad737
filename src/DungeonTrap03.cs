/*
 * Switches a fire effect and its damage trigger object on and off together on a fixed timer.
 * FireCycle waits startDelay once, then alternates fireDuration seconds on and waitDuration
 * seconds off. Disabling the component stops the cycle and forces the off state, and enabling it
 * starts a fresh cycle from the delay.
 */
using System.Collections;
using UnityEngine;

public class DungeonTrap03 : MonoBehaviour
{
    [Header("Referances")]
    [SerializeField] private ParticleSystem fireParticle;
    [SerializeField] private GameObject damageTrigger;
    [Header("Settings")]
    [SerializeField] private float fireDuration = 10f; // Ateþin açýk kaldýðý süre
    [SerializeField] private float waitDuration = 10f; // Ateþ kapalý kaldýðý süre
    /// <summary>
    /// Only delays the first on phase. Every later cycle is fireDuration plus waitDuration long,
    /// which is 20 seconds with the defaults.
    /// </summary>
    [SerializeField] private float startDelay;
    private Coroutine fireRoutine;

    private void OnEnable()
    {
        fireRoutine = StartCoroutine(FireCycle());
    }

    private void OnDisable()
    {
        if (fireRoutine != null)
        {
            StopCoroutine(fireRoutine);
            fireRoutine = null;
        }

        SetState(false);
    }

    private IEnumerator FireCycle()
    {
        yield return new WaitForSeconds(startDelay);

        while (true)
        {
            SetState(true);
            yield return new WaitForSeconds(fireDuration);

            SetState(false);
            yield return new WaitForSeconds(waitDuration);
        }
    }

    private void SetState(bool newState)
    {
        if (newState)
        {
            fireParticle.Play();
            damageTrigger.SetActive(true);
        }
        else
        {
            fireParticle.Stop();
            damageTrigger.SetActive(false);
        }
    }
}
