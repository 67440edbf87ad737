/*
 * Stores inspector settings for a gizmo: a shape from GizmoType, whether to draw it always, a
 * sphere radius, a cube size and a colour. The class declares no methods.
 */
using UnityEngine;

public class GizmoPlacer : MonoBehaviour
{
    [Header ("Settings")]
    [SerializeField] private GizmoType gizmoType;
    [SerializeField] private bool drawAlways;

    [SerializeField] private float sphereRadius = .2f;
    [SerializeField] private Vector3 cubeSize = Vector3.one;
    [SerializeField] private Color color = Color.red;

    public enum GizmoType
    {
        Sphare,
        SpareWire,
        Cube,
        CubeWire
    }
}
