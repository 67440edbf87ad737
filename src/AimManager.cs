/*
 * Keeps a world-space aim marker on whatever the screen centre points at while the player aims a
 * gun, and sizes a reticle background from aimForcePercent. Each LateUpdate casts a ray from the
 * main camera through the middle of the screen. On a hit within aimDistance on aimHitLayers the
 * marker eases toward the hit point; otherwise it eases toward a point five units along the ray.
 * The static instance is set in Awake and OnEnable, so other code can read the marker through
 * GetTargetPosition or GetTargetTransform.
 */
using UnityEngine;

public class AimManager : MonoBehaviour
{
    public static AimManager instance;

    #region Referances
    [Header("Referances")]
        [SerializeField] CanvasGroup canvas;
        [SerializeField] RectTransform mainAimUIBg;
        [SerializeField] Transform aimTarget;
        [SerializeField] LayerMask aimHitLayers;
    #endregion

    #region UI Settings
    [Header("UI Settings")]
    [SerializeField] float MinUIValue = 100;
    [SerializeField] float MaxUIValue = 250;
    #endregion

    #region Settings & Variables
        [SerializeField] float aimDistance = 25f;
        [SerializeField] float aimSpeed = 5f;

    [Header("Info")]
    [SerializeField] public float aimForcePercent;
    
    Ray _ray;
    RaycastHit _hit;
    #endregion

    #region  MonoBehaviour & Unity Events
    void Awake()
    {
        instance = this;
    }

    void OnEnable()
    {
        instance = this;
    }

    void LateUpdate()
    {
        if (Player.instance.isGunAiming)
        {
            _ray = Camera.main.ScreenPointToRay(new Vector3(Screen.width / 2f, Screen.height / 2f));

            // Alpha zero means the marker was hidden last frame, so it snaps to the fallback point
            // before showing instead of sliding in from a stale position.
            if (canvas.alpha == 0)
            {
                aimTarget.position = _ray.GetPoint(5);
                canvas.alpha = 1;
            }

            if (Physics.Raycast(_ray, out _hit, aimDistance, aimHitLayers))
            {
                // Lerping by deltaTime times aimSpeed closes a fraction of the gap each frame: at
                // 60 fps and aimSpeed 5, about 8%.
                aimTarget.position = Vector3.Lerp(aimTarget.position, _hit.point, Time.deltaTime * aimSpeed);
            }
            else
            {
                aimTarget.position = Vector3.Lerp(aimTarget.position, _ray.GetPoint(5), Time.deltaTime * aimSpeed);
            }

            Debug.DrawLine(_ray.origin, aimTarget.position);
        }
        else
        {
            canvas.alpha = 0;
        }

        if (mainAimUIBg.gameObject.activeSelf)
        {
            // An aimForcePercent of 0 gives the 250 maximum size, 1 gives the 100 minimum, and 0.5
            // gives 175.
            mainAimUIBg.sizeDelta = new Vector2(Mathf.Lerp(MaxUIValue, MinUIValue, aimForcePercent), Mathf.Lerp(MaxUIValue, MinUIValue, aimForcePercent));
        }
    }
    #endregion    

    #region Events
    public Vector3 GetTargetPosition()
    {
        return aimTarget.position;
    }

    public Transform GetTargetTransform()
    {
        return aimTarget;
    }
    #endregion
}
