/*
 * Probes for obstacles on up to four sides of the object and exposes the results as public
 * movement flags. Each physics step it places a box around a raised origin, with the four extents
 * taken from size, and for each enabled side it casts three parallel rays outward, from the two
 * corners and the middle of that side. A side is blocked when any of its rays hits a collider on
 * detectionLayers within distance; disabled sides always report free. The gizmo pass rebuilds the
 * same geometry to draw the rays, in blue or green when free and red when blocked.
 */
using UnityEngine;
using Common;

[ExecuteInEditMode]
public class DistanceCensors : MonoBehaviour
{
    [Header("Settings")]
    [SerializeField] Vector4 size;
    /// <summary>
    /// Raises the ray origin along the object's up axis.
    /// </summary>
    [SerializeField] float height;
    [SerializeField] float distance = 1;
    [SerializeField] LayerMask detectionLayers;
    [SerializeField] bool checkForward;
    [SerializeField] bool checkBackward;
    [SerializeField] bool checkRight;
    [SerializeField] bool checkLeft;

    [Header("Info")]
    public bool canForward;
    public bool canBackward;
    public bool canRight;
    public bool canLeft;

    [Header("Debug")]
    [SerializeField] bool drawGizmos;

    /// <summary>
    /// Last raycast result for each side, used for the log messages.
    /// </summary>
    RaycastHit hitForward;
    RaycastHit hitBackward;
    RaycastHit hitRight;
    RaycastHit hitLeft;

    Vector3 _pos;
    Vector3 _forward;
    Vector3 _back;
    Vector3 _right;
    Vector3 _left;
    Vector3 _centerV;
    Vector3 _centerH;

    void FixedUpdate() => UpdateCensors();

    void UpdateCensors()
    {
        _pos = transform.position + (height * transform.up);
        _forward = transform.forward * size.x;
        _back = -transform.forward * size.w;
        _right = transform.right * size.y;
        _left = -transform.right * size.z;
        // _centerV is the midpoint between the right and left edges: size.y 1 and size.z 3 give
        // right +1 and left -3, so the middle ray starts 1 unit to the left. _centerH does the
        // same from front to back.
        _centerV = (_right + _left) / 2;
        _centerH = (_forward + _back) / 2;

        if (checkForward)
        {
            // Rays go from the right corner, the middle and the left corner; the else-if chain
            // stops at the first hit, so hitForward names that blocker.
            if (Physics.Raycast(_pos + _forward + _right, transform.forward, out hitForward, distance, (int)detectionLayers))//right
                canForward = false;
            else if (Physics.Raycast(_pos + _forward + _centerV, transform.forward, out hitForward, distance, (int)detectionLayers))
                canForward = false;
            else if (Physics.Raycast(_pos + _forward + _left, transform.forward, out hitForward, distance, (int)detectionLayers))
                canForward = false;
            else
                canForward = true;

            // Only the forward side logs its blocker here.
            if (canForward.Equals(false))
                Helper.Log("Forward Blocked by : " + hitForward.transform.name);
        }
        else
        {
            canForward = true;
        }

        if (checkBackward)
        {
            // The same three rays, cast along -forward from the back edge.
            if (Physics.Raycast(_pos + _back + _right, -transform.forward, out hitBackward, distance, (int)detectionLayers))//right
                canBackward = false;
            else if (Physics.Raycast(_pos + _back + _centerV, -transform.forward, out hitBackward, distance, (int)detectionLayers))
                canBackward = false;
            else if (Physics.Raycast(_pos + _back + _left, -transform.forward, out hitBackward, distance, (int)detectionLayers))
                canBackward = false;
            else
                canBackward = true;
        }
        else
        {
            canBackward = true;
        }

        if (checkRight)
        {
            // Side rays start at the front corner, the middle and the back corner of the right
            // edge.
            if (Physics.Raycast(_pos + _right + _forward, transform.right, out hitRight, distance, (int)detectionLayers))//right
                canRight = false;
            else if (Physics.Raycast(_pos + _right + _centerH, transform.right, out hitRight, distance, (int)detectionLayers))//right
                canRight = false;
            else if (Physics.Raycast(_pos + _right + _back, transform.right, out hitRight, distance, (int)detectionLayers))//right
                canRight = false;
            else
                canRight = true;
        }
        else
        {
            canRight = true;
        }

        if (checkLeft)
        {
            // The same layout mirrored to the left edge, cast along -right.
            if (Physics.Raycast(_pos + _left + _forward, -transform.right, out hitLeft, distance, (int)detectionLayers))
                canLeft = false;
            else if (Physics.Raycast(_pos + _left + _centerH, -transform.right, out hitLeft, distance, (int)detectionLayers))
                canLeft = false;
            else if (Physics.Raycast(_pos + _left + _back, -transform.right, out hitLeft, distance, (int)detectionLayers))
                canLeft = false;
            else
                canLeft = true;
        }
        else
        {
            canLeft = true;
        }
    }
    private void OnDrawGizmos()
    {
        if (drawGizmos)
        {
            // Local copies hide the fields, so the gizmos recompute the geometry from the current
            // transform.
            Vector3 _pos = transform.position + (height * transform.up);
            Vector3 _forward = transform.forward * size.x;
            Vector3 _back = -transform.forward * size.w;
            Vector3 _right = transform.right * size.y;
            Vector3 _left = -transform.right * size.z;
            Vector3 _centerV = (_right + _left) / 2;
            Vector3 _centerH = (_forward + _back) / 2;

            if (checkForward)
            {
                // Colours show the flags from the last update, and distance sets the drawn length
                // to match the cast.
                Debug.DrawRay(_pos + _forward + _right, transform.forward * distance, canForward ? Color.blue : Color.red); //right
                Debug.DrawRay(_pos + _forward + _centerV, transform.forward * distance, canForward ? Color.blue : Color.red);//center
                Debug.DrawRay(_pos + _forward + _left, transform.forward * distance, canForward ? Color.blue : Color.red);//left
            }

            if (checkBackward)
            {
                Debug.DrawRay(_pos + _back + _right, -transform.forward * distance, canBackward ? Color.green : Color.red); //right
                Debug.DrawRay(_pos + _back + _centerV, -transform.forward * distance, canBackward ? Color.green : Color.red);//center
                Debug.DrawRay(_pos + _back + _left, -transform.forward * distance, canBackward ? Color.green : Color.red);//left
            }

            if (checkRight)
            {
                Debug.DrawRay(_pos + _right + _forward, transform.right * distance, canRight ? Color.green : Color.red);//forward
                Debug.DrawRay(_pos + _right + _centerH, transform.right * distance, canRight ? Color.green : Color.red);//center
                Debug.DrawRay(_pos + _right + _back, transform.right * distance, canRight ? Color.green : Color.red);//back
            }

            if (checkLeft)
            {
                Debug.DrawRay(_pos + _left + _forward, -transform.right * distance, canLeft ? Color.green : Color.red);//forward
                Debug.DrawRay(_pos + _left + _centerH, -transform.right * distance, canLeft ? Color.green : Color.red);//center
                Debug.DrawRay(_pos + _left + _back, -transform.right * distance, canLeft ? Color.green : Color.red);//back
            }

            // A hit is logged only when its side is blocked and a collider was recorded.
            if (canForward.Equals(false) && hitForward.collider != null)
                Helper.Log("Forward Hit : " + hitForward.collider.name);
            if (canBackward.Equals(false) && hitBackward.collider != null)
                Helper.Log("Backward Hit : " + hitBackward.collider.name);
            if (canRight.Equals(false) && hitRight.collider != null)
                Helper.Log("Rigth Hit : " + hitRight.collider.name);
            if (canLeft.Equals(false) && hitLeft.collider != null)
                Helper.Log("Left Hit : " + hitLeft.collider.name);
        }
    }
}
