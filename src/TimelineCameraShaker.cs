/*
 * While enabled, sets a random camera shake offset within a sphere of radius shakePower on each
 * physics tick, or zero when shakePower is not positive; disabling clears the offset.
 */
using UnityEngine;

public class TimelineCameraShaker : MonoBehaviour
{
    [Header("Bu Method Sürekli Olarak Kamera ShakeOffseti Günceller. İşin Bitince Disable Et")]
    [SerializeField] float shakePower; //0-5 Arasında Makul, 10Üstü Ekranın Sallanmasını Ve Baş Dönmesine Sebep Olur

    void FixedUpdate()
    {
        if (gameObject.activeInHierarchy)
        {
            if (shakePower > 0)
            {
                CameraController.instance.SetShakeOffset(Random.insideUnitSphere * shakePower);
            }
            else
            {
                CameraController.instance.SetShakeOffset(Vector3.zero);
            }
        }
    }

    void OnDisable()
    {
        CameraController.instance.SetShakeOffset(Vector3.zero);
    }
}
