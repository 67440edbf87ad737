using UnityEngine;

public class JailAreaTrigger : MonoBehaviour
{
    /// <summary>
    /// This repeats every physics step while the player's collider is inside. The slot lock and
    /// inventory hide are refreshed, so they lapse shortly after exit.
    /// </summary>
    private void OnTriggerStay(Collider other)
    {
        if (!other.CompareTag("Player")) return;
        Player.instance.isInTheJail = true;
        Player.instance.EmptyHand(true, true, true);
        Player.instance.LockSlot(0.25f);
        Inventory.instance.Hide(0.5f);
    }

    private void OnTriggerExit(Collider other)
    {
        if (!other.CompareTag("Player")) return;
        Player.instance.isInTheJail = false;
        Player.instance.GetLastSelectedSlot();
    }
}
