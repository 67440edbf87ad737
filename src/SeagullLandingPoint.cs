/*
 * Perch a seagull claims through isLocked, exposing its world position.
 */
using UnityEngine;

public class SeagullLandingPoint : MonoBehaviour
{
    [Header("Info")]
    public bool isLocked;

    [HideInInspector] public Vector3 position { get { return transform.position; } }
}
