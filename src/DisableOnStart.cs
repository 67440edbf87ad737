/*
 * Deactivates its own game object on the first frame it starts.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class DisableOnStart : MonoBehaviour
{
    private void Start ()
    {
        gameObject.SetActive (false);
    }
}
