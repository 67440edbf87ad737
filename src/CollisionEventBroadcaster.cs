/*
 * Relays the collision and particle-collision callbacks Unity raises on this object to the target
 * object, with the same message name and argument, so scripts there can react.
 */
using UnityEngine;

public class CollisionEventBroadcaster : MonoBehaviour
{
    /// <summary>
    /// Left null, every event is dropped silently.
    /// </summary>
    public GameObject target;

    private void OnParticleCollision(GameObject gameObject)
    {
        if (target != null)
            target.SendMessage("OnParticleCollision", gameObject, SendMessageOptions.DontRequireReceiver);
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (target != null)
            target.SendMessage("OnCollisionEnter", collision, SendMessageOptions.DontRequireReceiver);
    }

    private void OnCollisionStay(Collision collision)
    {
        if (target != null)
            target.SendMessage("OnCollisionStay", collision, SendMessageOptions.DontRequireReceiver);
    }

    private void OnCollisionExit(Collision collision)
    {
        if (target != null)
            target.SendMessage("OnCollisionExit", collision, SendMessageOptions.DontRequireReceiver);
    }
}
