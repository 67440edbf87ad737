/*
 * Finds dock points beside the player's ship and moves the ship into a docking pose next to the
 * nearest one. While the player drives a ship, a coroutine started in OnEnable runs a box sensor
 * on the left side and then the right side, once every sensorRefreshIntervalSec. Each scan stores
 * the nearest tagged collider and a target pose. After StartDocking, Update eases the ship toward
 * that pose until it is within 0.5 units or the player leaves the vehicle. The scan keeps running
 * during docking, so a later hit can replace the target that Update is steering toward.
 */
using Common;
using Models;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerShipDockManager : MonoBehaviour
{
    [Header("Settings")]
    [SerializeField] private float sensorRefreshIntervalSec;
    /// <summary>
    /// Used in two places: as the sensor box offset along the ship's right axis, and as the target
    /// offset along the dock's forward axis.
    /// </summary>
    [SerializeField] private float dockHorizontalDistance;
    /// <summary>
    /// Per-side offset used along the ship's forward axis for the sensor box and along the dock's
    /// right axis for the target.
    /// </summary>
    [SerializeField] private float dockVerticalDistanceLeft;
    [SerializeField] private float dockVerticalDistanceRight;
    /// <summary>
    /// Passed to OverlapBox as half extents. Its x value also pushes the box outward in
    /// GetBoxPosition.
    /// </summary>
    [SerializeField] private Vector3 sensorSize;
    [SerializeField] private Vector3 sensorOffset;
    /// <summary>
    /// Used as the SmoothDamp smoothTime, so a larger value gives a slower approach.
    /// </summary>
    [SerializeField] private float dockingSpeed = 3f;

    [Header("Info")]
    [SerializeField] private bool showInfos = false;
    /// <summary>
    /// Set by StartDocking and cleared by StopDocking, or by Update when the ship arrives or the
    /// player leaves the vehicle.
    /// </summary>
    [SerializeField, DrawIf(nameof(showInfos), true)] private bool isDocking;
    [SerializeField, DrawIf(nameof(showInfos), true)] private bool isRightDockFound;
    [SerializeField, DrawIf(nameof(showInfos), true)] private bool isLeftDockFound;
    [SerializeField, DrawIf(nameof(showInfos), true)] private bool isShipDockPoint;
    [SerializeField, DrawIf(nameof(showInfos), true)] private Vector3 targetPosition;
    [SerializeField, DrawIf(nameof(showInfos), true)] private Quaternion targetRotation;
    [SerializeField, DrawIf(nameof(showInfos), true)] private Collider foundCollider;
    [Header("Debug")]
    [SerializeField] private bool testDocking;

    [Header("Gizmos")]
    [SerializeField] private bool drawSensors;
    [SerializeField] private float dockPointGizmoRadius = 0.5f;

    /// <summary>
    /// Scratch fields reused on every scan.
    /// </summary>
    Collider[] _foundColliders;
    Vector3 _dockSpeedVelocity;
    float _foundDistance;
    float _tempDistance;

    private void OnEnable()
    {
        // Stops any running loop first, so each enable runs exactly one scanning coroutine.
        StopAllCoroutines();
        StartCoroutine(SearchForDocks());
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    private void Update()
    {
        if (isDocking)
        {
            // Docking continues while the ship is more than 0.5 units away and the player is in
            // any vehicle type other than None.
            if (Helper.GetDistance(transform.position, targetPosition) > 0.5f && Player.instance.drivingVehicleType != VehicleType.None)
            {
                // Pins the target height to the current height, so SmoothDamp only moves the ship
                // horizontally.
                targetPosition.y = transform.position.y;
                // Keeps the ship's current pitch and roll and takes only the yaw from the dock
                // pose.
                targetRotation = Quaternion.Euler(transform.eulerAngles.x, targetRotation.eulerAngles.y, transform.eulerAngles.z);
                transform.position = Vector3.SmoothDamp(transform.position, targetPosition, ref _dockSpeedVelocity, dockingSpeed);
                // With Time.deltaTime as t, each frame closes that fraction of the remaining
                // angle. At 60 fps that is about 1.7 percent per frame.
                transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, Time.deltaTime);
            }
            else
            {
                // Resetting the velocity lets the next docking start from rest instead of carrying
                // leftover SmoothDamp velocity.
                isDocking = false;
                _dockSpeedVelocity = Vector3.zero;
            }
        }
    }

    private IEnumerator SearchForDocks()
    {
        while (true)
        {
            if (Player.instance.drivingVehicleType.Equals(VehicleType.Ship))
            {
                // Both sides write the same target fields, so the right side is scanned only when
                // the left finds no dock, and the left pose is kept.
                isLeftDockFound = FindColliders(false);
                isRightDockFound = !isLeftDockFound && FindColliders(true);
            }
            else
            {
                // Clearing both flags makes IsDockFound false. targetPosition and foundCollider
                // keep their old values.
                isRightDockFound = isLeftDockFound = false;
            }

            yield return new WaitForSeconds(sensorRefreshIntervalSec);
        }
    }

    private bool FindColliders(bool isRight)
    {
        // MaxValue is the sentinel for "no tagged collider yet", and it is checked again after the
        // loop.
        _foundDistance = float.MaxValue;
        // The box is centred at the offset side point and rotated with the ship.
        _foundColliders = Physics.OverlapBox(GetBoxPosition(isRight, true), sensorSize, transform.rotation);

        for (int i = 0; i < _foundColliders.Length; i++)
        {
            if (_foundColliders[i].CompareTag("DockPoint") || _foundColliders[i].CompareTag("NpcShipDockPoint"))
            {
                isShipDockPoint = _foundColliders[i].CompareTag("NpcShipDockPoint");
                _tempDistance = Helper.GetDistance(_foundColliders[i].transform.position, transform.position);
                // Keeps only the collider nearest to the ship's position.
                if (_foundDistance > _tempDistance)
                {
                    _foundDistance = _tempDistance;
                    foundCollider = _foundColliders[i];
                }
            }
        }

        if (_foundDistance < float.MaxValue)
        {
            // The target is pushed out from the dock along its forward axis, then sideways along
            // its right axis. Example: a dock at the origin facing +z, with horizontal distance 2
            // and vertical distance 1, gives (1,0,2) for the left side and (-1,0,2) for the right
            // side.
            targetPosition = foundCollider.transform.position + (foundCollider.transform.forward.normalized * GetSensorDistance(true, isRight));
            if (isRight)
            {
                targetPosition -= foundCollider.transform.right.normalized * GetSensorDistance(false, isRight);
            }
            else
            {
                targetPosition += foundCollider.transform.right.normalized * GetSensorDistance(false, isRight);
            }

            targetPosition.y = transform.position.y;
            // Turns the dock rotation a quarter turn, +90 degrees for the right side and -90 for
            // the left.
            targetRotation = foundCollider.transform.rotation * Quaternion.Euler(0f, isRight ? 90 : -90, 0f);
            // The scan reports a dock only if Helper.CheckDistance passes for the ship and target
            // with 10f. The target fields are overwritten even when it fails.
            return Helper.CheckDistance(transform.position, targetPosition, 10f);
        }

        return false;
    }

    private float GetSensorDistance(bool isHorizontal, bool isRight)
    {
        // The horizontal distance is shared by both sides, while the vertical distance is chosen
        // per side.
        return isHorizontal ? dockHorizontalDistance : (isRight ? dockVerticalDistanceRight : dockVerticalDistanceLeft);
    }

    /// <summary>
    /// The base point lies beside and ahead of the ship. withOffset shifts it outward by
    /// sensorSize.x, the box's half width, which puts the box's inner face at the base point. It
    /// then adds sensorOffset: y upward, x forward and z outward on both sides. The version without
    /// the offset is only drawn as a gizmo.
    /// </summary>
    private Vector3 GetBoxPosition(bool isRight, bool withOffset)
    {
        if (isRight)
        {
            if (withOffset) { return transform.position + transform.right * GetSensorDistance(true, true) + transform.forward * GetSensorDistance(false, true) + transform.right * sensorSize.x + transform.up * sensorOffset.y + transform.forward * sensorOffset.x + transform.right * sensorOffset.z; }
            return transform.position + transform.right * GetSensorDistance(true, true) + transform.forward * GetSensorDistance(false, true);
        }
        else
        {
            if (withOffset) { return transform.position + -transform.right * GetSensorDistance(true, false) + transform.forward * GetSensorDistance(false, false) + -transform.right * sensorSize.x + transform.up * sensorOffset.y + transform.forward * sensorOffset.x + transform.right * -sensorOffset.z; }
            return transform.position + -transform.right * GetSensorDistance(true, false) + transform.forward * GetSensorDistance(false, false);
        }
    }

    public bool IsDocking()
    {
        return isDocking;
    }
    public bool IsDockFound()
    {
        return isLeftDockFound || isRightDockFound;
    }

    /// <summary>
    /// The NPC ship flag is only meaningful while a dock is currently found.
    /// </summary>
    public bool IsShipDock()
    {
        return IsDockFound() && isShipDockPoint;
    }

    public Collider GetFoundCollider()
    {
        return foundCollider;
    }

    /// <summary>
    /// Does not check IsDockFound; Update then heads for whatever target the last scan computed.
    /// </summary>
    public void StartDocking()
    {
        isDocking = true;
    }

    public void StopDocking()
    {
        isDocking = false;
    }

    /// <summary>
    /// White spheres mark each side's base sensor point. A red line is drawn while docking and a
    /// yellow line when a dock is found.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (drawSensors)
        {
            Gizmos.color = Color.white;
            Gizmos.DrawSphere(GetBoxPosition(true, false), dockPointGizmoRadius);
            Gizmos.DrawSphere(GetBoxPosition(false, false), dockPointGizmoRadius);
        }

        if (isDocking)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawLine(transform.position, targetPosition);
            Gizmos.DrawSphere(targetPosition, 0.2f);
        }
        else if (isRightDockFound || isLeftDockFound)
        {
            Gizmos.color = Color.yellow;
            Gizmos.DrawLine(transform.position, targetPosition);
            Gizmos.DrawSphere(targetPosition, 0.2f);
        }
    }
}
