/*
 * Each frame, a pitch from 270 to 360 degrees turns the moon light off; other pitches read the
 * curve at x/90, so 45 reads 0.5.
 */
using UnityEngine;
[DisallowMultipleComponent]
[RequireComponent(typeof(Light))]
public class Moon : MonoBehaviour
{
    public AnimationCurve intensityCurve;
    public Light moonLight;
    private void Update()
    {
        if (transform.rotation.eulerAngles.x >= 270 && transform.rotation.eulerAngles.x <= 360)
            moonLight.intensity = 0;
        else
            moonLight.intensity = intensityCurve.Evaluate(transform.rotation.eulerAngles.x / 90);
    }
}
