/*
 * Scales and moves a flag between two set poses according to a 0-to-1 value.
 */
using UnityEngine;

public class SpeedFlagManager : MonoBehaviour {

    [Header("Referances")]
    [SerializeField] private Transform flag;
    [Header("Settings")]
    [SerializeField] private Vector3 minScale;
    [SerializeField] private Vector3 maxScale;
    [SerializeField] private Vector3 minPos;
    [SerializeField] private Vector3 maxPos;
	
    /// <summary>
    /// Vector3.Lerp clamps the value, so 0 gives the min pose, 1 the max pose and 0.5 the midpoint,
    /// and values outside 0 to 1 stay at the ends.
    /// </summary>
    public void SetPerctenge(float newValue)
    {
        flag.localScale = Vector3.Lerp(minScale, maxScale, newValue);
        flag.localPosition = Vector3.Lerp(minPos, maxPos, newValue);
    }
}
