/*
 * Runs an endless throw cycle for a moving object. Each pass plays a sound, places the object at
 * the start anchor and shows it, then moves it at constant speed toward the end anchor while
 * spinning it. It then hides the object and waits waitDelay seconds. The whole cycle lives in one
 * coroutine started when the component is enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Common;

public class DungeonTrap02 : MonoBehaviour
{
    [Header("Referances")]
    [SerializeField] private Transform movingObject;
    [SerializeField] private Transform startPosition, endPosition;
    [SerializeField] private RandomAudioPlayer audioPlayer;
    [Header("Settings")]
    [SerializeField] private float waitDelay = 2f;
    [SerializeField] private float moveSpeed;
    [SerializeField] private float rotationSpeed;
    [SerializeField] private float ausioMaxDistance = 13f;

    private void OnEnable()
    {
        StartCoroutine(MoveRoutine());
    }

    private IEnumerator MoveRoutine()
    {
        while (true)
        {
            audioPlayer.Play(SoundType.BladeThrow, true,false,false,0,1,ausioMaxDistance);

            movingObject.position = startPosition.position;
            movingObject.gameObject.SetActive(true);

            // MoveTowards never overshoots, so the 0.05 gap is reached exactly. With a moveSpeed
            // of zero the object stays put and this loop keeps running.
            while (Vector3.Distance(movingObject.position, endPosition.position) > 0.05f)
            {
                movingObject.position = Vector3.MoveTowards(movingObject.position, endPosition.position, moveSpeed * Time.deltaTime);
                movingObject.localRotation *= Quaternion.Euler(rotationSpeed * Time.deltaTime, 0, 0);
                yield return null;
            }

            movingObject.gameObject.SetActive(false);

            yield return new WaitForSeconds(waitDelay);
        }
    }
}
