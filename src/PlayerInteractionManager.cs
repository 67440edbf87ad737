/*
 * Every half second while enabled, finds the nearest interactable item around the player and
 * passes it to InteractionPointer, or passes null when nothing qualifies. While the player is
 * aiming a gun or spear, or is in combat, the scan is skipped and the last result is kept. Two
 * sphere searches, one at the offset position and one at the player's position, share the running
 * nearest distance and found collider, so the result is the closest match across both. The static
 * instance is set on enable.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerInteractionManager : MonoBehaviour
{
    public static PlayerInteractionManager instance;

    [Header("Settings")]
    [SerializeField] float nearbyDistance = 0.9f;
    [SerializeField] LayerMask nearbyFinderLayers;
    [SerializeField] Vector3 positionOffset;

    [Header("Debug")]
    [SerializeField] bool drawFoundPoints;

    ItemBase _itemBase;
    /// <summary>
    /// Replaced by the array each OverlapSphere call returns.
    /// </summary>
    Collider[] nearbyColliders = new Collider[10];
    float colliderDistance;
    float nearestColliderDistance;
    Collider foundCollider;
    Collider _col;
    List<Vector3> debugFoundPoints;
    Vector3 _target;

    public float range { get => nearbyDistance; }
    /// <summary>
    /// Null when the last completed scan found nothing.
    /// </summary>
    public GameObject activeObject { get => foundCollider?.gameObject; }

    void OnEnable()
    {
        instance = this;
        // Cancelling first keeps repeated enables from stacking several schedules.
        CancelInvoke("SpotNearbyObjects");
        InvokeRepeating("SpotNearbyObjects", 0f, 0.5f);
    }

    private void OnDisable()
    {
        CancelInvoke("SpotNearbyObjects");
    }

    void SpotNearbyObjects()
    {
        if (!Player.instance.isGunAiming && !Player.instance.isSpearAiming && !Player.instance.isCombating)
        {
            if (nearbyDistance > 0 && InteractionPointer.instace != null)
            {
                foundCollider = null;
                // Reset before both searches so they compete against a fresh nearest value.
                nearestColliderDistance = float.MaxValue;

                if (drawFoundPoints)
                    debugFoundPoints = new List<Vector3>();

                Search(Player.instance.position + positionOffset);
                // Comparisons are strict, so on a tie the offset search, which runs first, keeps
                // its result.
                Search(Player.instance.position);

                // MaxValue still here means no candidate was accepted by either search.
                if (nearestColliderDistance != float.MaxValue)
                {
                    InteractionPointer.instace.Set(foundCollider.gameObject);
                }
                else
                {
                    InteractionPointer.instace.Set(null);
                }

                if (drawFoundPoints && Application.isEditor)
                    for (int i = 0; i < debugFoundPoints.Count; i++)
                        Debug.DrawLine(transform.position, debugFoundPoints[i], Color.yellow, 0.5f);

            }
        }
    }

    /// <summary>
    /// Accepts only colliders with an ItemBase on the same object that is not hidden and not tagged
    /// Player. Distance runs from this search's centre to either the item's referenced interaction
    /// point or the collider's transform.
    /// </summary>
    void Search(Vector3 position)
    {
        nearbyColliders = Physics.OverlapSphere(position, nearbyDistance, nearbyFinderLayers);
        for (int i = 0; i < nearbyColliders.Length; i++)
        {
            _col = nearbyColliders[i];
            if (_col != null)
            {
                _itemBase = _col.GetComponent<ItemBase>();
                if (_itemBase != null)
                {
                    if (!_itemBase.IsHiddenForPointer() && !_col.CompareTag("Player"))
                    {
                        if (_itemBase.IsUsingDifferentTransForInteractionPoint())
                            _target = _itemBase.GetReferancedTransformForInteractionPoint();
                        else
                            _target = _col.transform.position;

                        if (drawFoundPoints)
                            debugFoundPoints.Add(_target);

                        colliderDistance = Common.Helper.GetDistance(position, _target);

                        if (colliderDistance < nearestColliderDistance)
                        {
                            // Ladders are never picked while the player is climbing.
                            if (!_col.CompareTag("Ladder") || !Player.instance.isClimbing)
                            {
                                nearestColliderDistance = colliderDistance;
                                foundCollider = _col;
                            }
                        }
                    }
                }
            }
        }
    }
}
