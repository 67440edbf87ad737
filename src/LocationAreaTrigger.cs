/*
 * Reports this trigger's location to the quest manager each time a Player-tagged collider enters
 * it.
 */
using UnityEngine;

public class LocationAreaTrigger : MonoBehaviour
{
    public Common.LocationId location;

    private void OnTriggerEnter(Collider collider)
    {
        if (collider.CompareTag("Player"))
        {
            QuestManager.instance.Go(location);
        }
    }
}
