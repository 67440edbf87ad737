using UnityEngine;

/// <summary>
/// While enabled, keeps its light on only while the main camera is within maxDistance. CampFire
/// enables it while the fire burns and, when the fire ends, turns it off before it turns the light
/// off.
/// </summary>
[RequireComponent(typeof(Light))]
public class LightOptimizerSimple : MonoBehaviour
{
    [Header("Settings")]
    [SerializeField] private float maxDistance = 60f;

    private Light targetLight;
    private Camera _camera;

    private void Awake()
    {
        targetLight = GetComponent<Light>();
    }

    private void Update()
    {
        _camera = Camera.main;
        if (_camera == null)
        {
            return;
        }

        targetLight.enabled = (_camera.transform.position - transform.position).sqrMagnitude <= maxDistance * maxDistance;
    }
}
