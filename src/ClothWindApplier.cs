/*
 * Pushes a cloth with the current wind each frame, taking the direction from WindManager or, when
 * debugging, from a reference transform.
 */
using UnityEngine;

public class ClothWindApplier : MonoBehaviour
{
    [Header("Referances")]
    [SerializeField] Cloth cloth;

    [Header("Settings")]
    [SerializeField] Vector3 forceFactor;


    [Header("Debug")]
    [SerializeField] bool useWindReferance;
    [DrawIf(nameof(useWindReferance), true)]
    [SerializeField] Transform windReferance;

    Vector3 _localWind;
    void Update()
    {
        if (gameObject.activeSelf && enabled)
        {
            _localWind = GetWindDirection();
            // The wind is scaled per axis, so wind (0,0,1) with forceFactor (2,2,3) gives (0,0,3).
            cloth.externalAcceleration = new Vector3(_localWind.x * forceFactor.x, _localWind.y * forceFactor.y, _localWind.z * forceFactor.z);
        }
    }
    Vector3 GetWindDirection() => (useWindReferance) ? windReferance.forward : WindManager.instance.GetWindDirection();
}
