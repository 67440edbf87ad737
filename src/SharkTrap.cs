/*
 * Pulls sharks to a trap: calling sharks makes every shark under the active zone's island manager
 * target this trap, and a shark entering the trigger bites the trap object.
 */
using UnityEngine;

public class SharkTrap : MonoBehaviour
{
    [Header("Referances")]
    [SerializeField] private GameObject trapObject;
    private SharkBehaviour shark;

    private SharkBehaviour[] _sharks;

    private void OnTriggerEnter(Collider collider)
    {
        // Colliders without a SharkBehaviour are ignored.
        shark = collider.GetComponent<SharkBehaviour>();
        if (shark != null)
        {
            shark.BiteTheTrap(trapObject);
            shark.SetTrapAsTarget(this);
        }
    }
    public void CallForShark()
    {
        // Nothing happens when there is no active zone or island manager.
        if (Player.instance.ActiveZoneManager != null && Player.instance.ActiveZoneManager.islandManager != null)
        {
            _sharks = Player.instance.ActiveZoneManager.islandManager.GetComponentsInChildren<SharkBehaviour>();
            for (int i = 0; i < _sharks.Length; i++)
            {
                _sharks[i].SetTrapAsTarget(this);
            }
        }
    }
}
