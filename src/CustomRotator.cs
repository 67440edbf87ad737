/*
 * Rotates its transform each frame by an inspector vector scaled by a curve sampled at a running
 * time; the result is either added or set as the absolute local rotation.
 */
using UnityEngine;

public class CustomRotator : MonoBehaviour
{
    [SerializeField] private Vector3 rotationSpeed;
    [SerializeField] private AnimationCurve curve;
    [SerializeField] private bool isAdditive;
    private float time = 0;

    void Update ()
    {
        // Grows by fixedDeltaTime per Update rather than real frame time; after passing 60 it
        // restarts at 1, and only an exact 60 sends it to 0.
        time += Time.fixedDeltaTime;
        if (time > 60)
        {
            time = 1;
        }

        if (isAdditive)
        {
            transform.Rotate (rotationSpeed * curve.Evaluate (time));
        }
        else
        {
            transform.localRotation = Quaternion.Euler (rotationSpeed * curve.Evaluate (time));
        }

        if (time == 60)
        {
            time = 0;
        }
    }
}
