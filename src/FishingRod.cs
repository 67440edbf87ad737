using Common;
using Crest;
using UnityEngine;

/// <summary>
/// Added by Player.CarryItem to every rod taken in hand, so instace is the rod being held. The
/// attack button fishes when CanFishNow finds water castDistance ahead of the player: the sea
/// (below OceanRenderer's sea level with no ground above it) or a collider tagged Water.
/// StartFishing sets the Fishing action, which ActionAbility plays. The throw's animation event
/// puts the float on that water, and the end of fishing hides it.
/// </summary>
public class FishingRod : MonoBehaviour
{
    public static FishingRod instace;

    [Header("Settings")]
    [SerializeField] private float castDistance = 4f;
    [SerializeField] private float castHeight = 2f;
    [SerializeField] private float castDepth = 10f;

    [Header("Info")]
    [SerializeField] private Vector3 floatPoint;

    /// <summary>
    /// The float is a world object of its own, so it stays on the water while the rod moves.
    /// </summary>
    private GameObject fishingFloat;

    private Vector3 _origin;
    private RaycastHit[] _hits;

    private void OnEnable()
    {
        instace = this;
    }

    private void OnDestroy()
    {
        if (fishingFloat != null)
        {
            Destroy(fishingFloat);
        }
    }

    /// <summary>
    /// Only an idle player, out of the water and not driving, can fish, and only toward water.
    /// The water point found here is where the float lands.
    /// </summary>
    public bool CanFishNow()
    {
        if (Player.instance.isFishing || Player.instance.isSwimming || Player.instance.actionType != ActionType.None || Player.instance.drivingVehicleType != VehicleType.None)
        {
            return false;
        }

        return TryGetWaterPoint(out floatPoint);
    }

    public void StartFishing()
    {
        Player.instance.SetActionType(ActionType.Fishing);
    }

    public void AddFishingFloat()
    {
        if (fishingFloat == null)
        {
            fishingFloat = new GameObject("FishingFloat");
        }

        fishingFloat.transform.position = floatPoint;
        fishingFloat.SetActive(true);
    }

    public void HideFishingFloat()
    {
        if (fishingFloat != null)
        {
            fishingFloat.SetActive(false);
        }
    }

    /// <summary>
    /// Looks straight down at the point castDistance ahead, from castHeight above the player to
    /// castDepth below. The nearest Water-tagged collider is water. Otherwise the first solid
    /// collider is the ground, and the sea is water there when its level lies within the ray and
    /// above that ground (or there is no ground). Triggers other than water are looked through.
    /// </summary>
    private bool TryGetWaterPoint(out Vector3 point)
    {
        point = Player.instance.position + Player.instance.forward * castDistance;
        _origin = point + Vector3.up * castHeight;
        _hits = Physics.RaycastAll(new Ray(_origin, Vector3.down), castHeight + castDepth, LayerMaskManager.IgnoreOnlyPlayer, QueryTriggerInteraction.Collide);
        System.Array.Sort(_hits, (a, b) => a.distance.CompareTo(b.distance));

        bool isGroundFound = false;
        float groundHeight = 0f;
        foreach (RaycastHit hit in _hits)
        {
            if (hit.collider.CompareTag(Keys.Tags.Water))
            {
                point = hit.point;
                return true;
            }

            if (hit.collider.isTrigger.Equals(false))
            {
                isGroundFound = true;
                groundHeight = hit.point.y;
                break;
            }
        }

        if (OceanRenderer.Instance == null)
        {
            return false;
        }

        float seaLevel = OceanRenderer.Instance.SeaLevel;
        if (seaLevel > _origin.y || seaLevel < _origin.y - castHeight - castDepth)
        {
            return false;
        }

        if (isGroundFound && groundHeight >= seaLevel)
        {
            return false;
        }

        point.y = seaLevel;
        return true;
    }
}
