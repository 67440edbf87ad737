/*
 * Component whose Start and Update are empty, so it adds no behaviour.
 */
using UnityEngine;

public class ShipLinkPoint : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
