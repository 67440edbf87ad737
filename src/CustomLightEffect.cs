using UnityEngine;

/// <summary>
/// A flame's flicker: while enabled, its light's intensity moves at changeSpeed a second toward a
/// random target within intensityRange, and picks a new target on reaching it.
/// </summary>
[RequireComponent(typeof(Light))]
public class CustomLightEffect : MonoBehaviour
{
    [Header("Settings")]
    [SerializeField, MinMaxSlider(0f, 8f)] private MinMax intensityRange = new MinMax(0.8f, 1.2f);
    [SerializeField] private float changeSpeed = 3f;

    private Light targetLight;
    private float targetIntensity;

    private void Awake()
    {
        targetLight = GetComponent<Light>();
    }

    private void OnEnable()
    {
        targetIntensity = intensityRange.RandomValue;
    }

    private void Update()
    {
        targetLight.intensity = Mathf.MoveTowards(targetLight.intensity, targetIntensity, changeSpeed * Time.deltaTime);
        if (targetLight.intensity == targetIntensity)
        {
            targetIntensity = intensityRange.RandomValue;
        }
    }
}
