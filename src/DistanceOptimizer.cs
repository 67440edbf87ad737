using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps a far object cheap: while enabled, the listed behaviours and objects are on only while
/// the main camera is within distance, switched when that changes and once on every enable. The
/// owner turns the optimizer off when it takes those parts over itself (death, sinking, a setting
/// hiding the object), so they are not switched back on behind it.
/// </summary>
public class DistanceOptimizer : MonoBehaviour
{
    [Header("Referances")]
    [SerializeField] private List<Behaviour> behaviours = new List<Behaviour>();
    [SerializeField] private List<GameObject> objects = new List<GameObject>();

    [Header("Settings")]
    [SerializeField] private float distance = 150f;

    [Header("Info")]
    [SerializeField] private bool isNear;

    private bool isApplied;
    private Camera _camera;
    private bool _isNear;

    private void OnEnable()
    {
        isApplied = false;
    }

    private void Update()
    {
        _camera = Camera.main;
        if (_camera == null)
        {
            return;
        }

        _isNear = (_camera.transform.position - transform.position).sqrMagnitude <= distance * distance;
        if (isApplied && _isNear == isNear)
        {
            return;
        }

        isNear = _isNear;
        isApplied = true;
        foreach (Behaviour item in behaviours)
        {
            item.enabled = isNear;
        }
        foreach (GameObject item in objects)
        {
            item.SetActive(isNear);
        }
    }
}
