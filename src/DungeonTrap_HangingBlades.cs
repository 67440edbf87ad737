/*
 * Swings the object about its local Z axis between minus and plus maxAngle along a sine wave. A
 * swingSpeed of 1.5 gives one full swing about every 4.2 seconds.
 */
using UnityEngine;

public class DungeonTrap_HangingBlades : MonoBehaviour
{
    [Header("Settings")]
    [SerializeField] private float maxAngle = 45f;
    [SerializeField] private float swingSpeed = 1.5f;

    private float angle;
    private float timeCounter = 0f;

    private void Update()
    {
        timeCounter += Time.deltaTime * swingSpeed;
        angle = Mathf.Sin(timeCounter) * maxAngle;

        transform.localEulerAngles = new Vector3(0f, 0f, angle);
    }
}
