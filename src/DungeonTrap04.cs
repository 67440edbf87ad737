/*
 * Raises and lowers a spike transform between two anchors forever, playing a sound at the start of
 * each rise. After waiting startDelay plus delaySec, the routine chains a move to the end anchor,
 * a holdSec pause, a move back and another pause. Each move eases with SmoothDamp and snaps to the
 * exact destination at the end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DungeonTrap04 : MonoBehaviour
{
    [Header("Referances")]
    [SerializeField] private Transform spikes;
    [SerializeField] private Transform startPosition, endPosition;
    [SerializeField] private AudioSource audioSource;
    [Header("Settings")]
    [SerializeField] private float startDelay;
    [SerializeField] private float upSpeed = 1f;
    [SerializeField] private float downSpeedSpeed = 1f;
    [SerializeField] private float delaySec = 1f;
    [SerializeField] private float holdSec = 1f;
    private Vector3 velocity = Vector3.zero;

    private void Start()
    {
        // Places the spikes at the start anchor so the first move covers the whole path.
        spikes.position = startPosition.position;
        
        StartCoroutine(MoveSpikeRoutine());
    }

    private IEnumerator MoveSpikeRoutine()
    {
        yield return new WaitForSeconds(startDelay);

        yield return new WaitForSeconds(delaySec);

        while (true)
        {
            audioSource.Play();
            yield return StartCoroutine(MoveToPosition(spikes, endPosition.position, upSpeed));
            yield return new WaitForSeconds(holdSec);

            yield return StartCoroutine(MoveToPosition(spikes, startPosition.position, downSpeedSpeed));
            yield return new WaitForSeconds(holdSec);
        }
    }

    private IEnumerator MoveToPosition(Transform target, Vector3 destination, float speed)
    {
        float distance = Vector3.Distance(target.position, destination);
        // The ease time scales with distance over speed, so 2 units at speed 1 give a smoothTime
        // of 2 seconds.
        float smoothTime = distance / speed;

        // Clearing the shared velocity stops leftover speed from the previous move from pushing
        // this one.
        velocity = Vector3.zero; // sýfýrla

        while (Vector3.Distance(target.position, destination) > 0.01f)
        {
            target.position = Vector3.SmoothDamp(target.position, destination, ref velocity, smoothTime);
            yield return null;
        }

        target.position = destination;
    }

}
