/*
 * While the player stays inside, it keeps them temporarily parented to parentObj on every physics
 * step and resets their up rotation when they are neither climbing nor driving.
 */
using Common;
using UnityEngine;

public class ParentTriggerArea : MonoBehaviour 
{
    [Header("Referances")]
    [SerializeField] private Transform parentObj;
    [SerializeField] private ParentAreaType parentAreaType;

    public Transform GetParent()
    {
        return parentObj;
    }

    private void OnTriggerStay(Collider collider)
    {
        // The enabled check is needed because Unity still sends trigger callbacks to disabled
        // components.
        if(enabled && collider.CompareTag("Player"))
        {
            if (Player.instance.isClimbing.Equals(false) && Player.instance.drivingVehicleType.Equals(VehicleType.None))
                Player.instance.ResetRotationUp();

            Player.instance.SetParentTemp(parentObj, 0.5f, parentAreaType);
        }
    }
}
