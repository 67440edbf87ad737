/*
 * Refreshes the restricted-area warning for 0.5 seconds on every physics step the player stays
 * inside.
 */
using UnityEngine;

public class RestrictedAreaTrigger : MonoBehaviour 
{
    private void OnTriggerStay(Collider collider)
    {
        if (collider.CompareTag("Player"))
        {
            RestrictedAreaManager.instance.Activate(0.5f);
        }
    }
}
