/*
 * Each frame, a sun pitch from 270 to 360 degrees gives zero intensity; other pitches read the
 * curve at x/90, so 45 degrees reads 0.5.
 */
using UnityEngine;
[DisallowMultipleComponent]
[RequireComponent(typeof(Light))]
[RequireComponent(typeof(AnimationCurve))]
public class Sun : MonoBehaviour
{
    public AnimationCurve intensityCurve;
    public Light sunLight;
    private void Update()
    {
        if (transform.rotation.eulerAngles.x >= 270 && transform.rotation.eulerAngles.x <= 360)
            sunLight.intensity = 0;
        else
            sunLight.intensity = intensityCurve.Evaluate(transform.rotation.eulerAngles.x / 90);
    }
}
