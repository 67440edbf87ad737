/*
 * Draws a predicted projectile path on a line renderer for spear or cannon throws.
 * UpdateTrajectory samples positions under gravity from the start velocity and position. When
 * collisions are enabled, it stops early at a collidable sphere hit. It then shows the leading
 * fraction of the points given by showPercantage. The trajectory type, set at the top of each
 * update, picks the renderer, point limit and layer mask the properties return, and the static
 * instance is whichever component was enabled last.
 */
using System.Collections.Generic;
using UnityEngine;
using Common;
public class TrajectoryManager : MonoBehaviour
{
    public static TrajectoryManager instance;

    [Header("Spear Settings")]
    [SerializeField] private LineRenderer spearLineRenderer;
    [SerializeField] private int maxPositionCount_Spear = 80;
    [SerializeField] private LayerMask collidableLayers_Spear;
    [Header("Cannon Settings")]
    [SerializeField] private LineRenderer cannonLineRenderer;
    public int maxPositionCount_Cannon = 80;
    [SerializeField] private LayerMask collidableLayers_Cannon;
    [Header("Info")]
    [SerializeField] private TrajectorType currentTrajectorType;
    [SerializeField] private float flightDuration;
    [SerializeField] private float trajectoryRadius = 1f;
    [SerializeField] private float timeBetweenPoints;
    [SerializeField] private float simulationTime;
    [Header("Debug")]
    [SerializeField] private bool drawGizmos = false;

    private LineRenderer lineRenderer
    {
        get => currentTrajectorType switch
        {
            TrajectorType.Spear => spearLineRenderer,
            TrajectorType.Cannon => cannonLineRenderer,
            _ => spearLineRenderer
        };
    }
    private int maxPositionCount
    {
        get => currentTrajectorType switch
        {
            TrajectorType.Spear => maxPositionCount_Spear,
            TrajectorType.Cannon => maxPositionCount_Cannon,
            _ => maxPositionCount_Spear
        };
    }
    private LayerMask collidableLayers
    {
        get => currentTrajectorType switch
        {
            TrajectorType.Spear => collidableLayers_Spear,
            TrajectorType.Cannon => collidableLayers_Cannon,
            _ => collidableLayers_Spear
        };
    }

    private List<Vector3> _points;
    private float _timeBetweenPointsInc;
    private Vector3 _newPoint;

    private void OnEnable()
    {
        instance = this;
    }

    public void UpdateTrajectory(TrajectorType trajectorType, Vector3 startingVelocity, Vector3 startingPosition, float showPercantage, bool enableCollisions)
    {
        currentTrajectorType = trajectorType;

        _points = new List<Vector3>();

        if (trajectorType.Equals(TrajectorType.Spear))
        {
            // This is the time to fall back to launch height, |2 vy / g|. For example, vy 10 with
            // gravity -9.81 gives about 2.04 seconds.
            flightDuration = Mathf.Abs((2 * startingVelocity.y) / Physics.gravity.y);

            timeBetweenPoints = flightDuration / maxPositionCount;

            // Keeps a very flat throw from packing points closer than 0.01 seconds apart.
            if (timeBetweenPoints < 0.01)
            {
                timeBetweenPoints = 0.01f; //-> To fix cursor shaking issue
            }

            _timeBetweenPointsInc = 0;
            _newPoint = startingPosition;
            // Without collisions, the loop only ends at the point limit. With collisions, each
            // check uses the last added point, so the colliding point is included. The first check
            // uses the launch position, so a launch inside a collidable gives no points.
            while(enableCollisions ? !Physics.CheckSphere(_newPoint, trajectoryRadius, (int)collidableLayers) : true)
            {
                _newPoint = startingPosition + _timeBetweenPointsInc * startingVelocity;
                // Height is recomputed with the gravity term, while x and z keep constant
                // velocity.
                _newPoint.y = startingPosition.y + startingVelocity.y * _timeBetweenPointsInc + (Physics.gravity.y / 2f * _timeBetweenPointsInc * _timeBetweenPointsInc);
                _points.Add(_newPoint);

                _timeBetweenPointsInc += timeBetweenPoints;

                // Stops once maxPositionCount points exist.
                if (_points.Count + 1 > maxPositionCount)
                {
                    break;
                }
            }
        }
        else
        {
            // Cannon points cover exactly one flight time split into maxPositionCount steps, plus
            // the start point, so there can be maxPositionCount + 1 points.
            flightDuration = Mathf.Abs((2 * startingVelocity.y) / Physics.gravity.y);

            _points.Add(startingPosition);
            for (int i = 1; i <= maxPositionCount; i++)
            { 
                simulationTime = (float)i / maxPositionCount * flightDuration;
                _newPoint = startingPosition + 
                                (startingVelocity * simulationTime + Vector3.up * Physics.gravity.y * simulationTime * simulationTime / 2f);
                _points.Add(_newPoint);
                // The colliding point is added before the break, so the line reaches into the hit.
                if (enableCollisions && Physics.CheckSphere(_newPoint, trajectoryRadius, (int)collidableLayers))
                {
                    break;
                }
            }
        }

        // The cast truncates, so 81 points at 0.5 show 40.
        lineRenderer.positionCount = (int)(_points.Count * showPercantage);
        for (int i = 0; i < lineRenderer.positionCount; i++)
        {
            lineRenderer.SetPosition(i, _points[i]);
        }
    }

    public void UpdateTrajectory(TrajectorType trajectorType,Vector3 startingVelocity, Vector3 startingPosition, float showPercantage, bool enableCollisions, float startWidth, float endWidth)
    {
        // The type is set first so lineRenderer resolves to the right renderer before its widths
        // change.
        currentTrajectorType = trajectorType;
        lineRenderer.startWidth = startWidth;
        lineRenderer.endWidth = endWidth;
        UpdateTrajectory(trajectorType,startingVelocity, startingPosition, showPercantage, enableCollisions);
    }

    public void HideLine()
    {
        lineRenderer.positionCount = 0;
    }

    private void OnDrawGizmosSelected()
    {
        if (drawGizmos)
        {
            if (lineRenderer.positionCount > 0)
            {
                Gizmos.color = Color.red;
                Gizmos.DrawSphere(lineRenderer.GetPosition(lineRenderer.positionCount - 1), trajectoryRadius);
            }
        }
    }
}
