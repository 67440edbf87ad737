/*
 * Scrolls the compass image each frame by camera yaw: uv x is yaw/360 − 0.5, so 90° gives −0.25.
 */
using UnityEngine;
using UnityEngine.UI;

public class CompasManager : MonoBehaviour
{
    [Header("Referances")]
    [SerializeField] private RawImage rawImageData;

    private void Update()
    {
        rawImageData.uvRect = new Rect(CameraController.trans.eulerAngles.y / 360 - 0.5f, 0, 1, 1);
    }
}
