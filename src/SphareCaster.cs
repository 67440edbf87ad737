/*
 * Sphere-casts ahead of an NPC at a fixed interval and raises one of two events, depending on
 * whether anything in the chosen layers is hit. OnEnable allocates one-element native arrays for
 * the command and the result and schedules Control every sleepTime seconds; OnDisable cancels the
 * schedule and disposes the arrays, so the two stay paired over each enable cycle. Control casts
 * only while the NPC behaviour and its animator are enabled and its speed exceeds 0.1. It
 * schedules the batch, completes it at once, then invokes positiveEvent on a hit and negativeEvent
 * otherwise.
 */
using UnityEngine;
using UnityEngine.Events;
using Unity.Collections;
using Unity.Jobs;
using Common;

public class SphareCaster : MonoBehaviour
{
    [Header("Referances")]
    [SerializeField] NpcBehaviour npcBehaviour;
    [SerializeField] LayerMask layers;
    [SerializeField] UnityEvent positiveEvent, negativeEvent;
    
    [Header("Settings")]
    [SerializeField, Range(0.1f, 10f)] float distance = 2f;
    [SerializeField, Range(0.1f, 10f)] float radius = 0.5f;
    [SerializeField, Range(0.1f, 10f)] float height = 0.5f;
    [SerializeField, Range(0.1f, 10f)] float sleepTime = 0.5f;

    [Header("Debug")]
    [SerializeField] bool showGizmo;
    [SerializeField] bool showLogs;

    private NativeArray<SpherecastCommand> castCommand;
    private NativeArray<RaycastHit> castCommandResult;
    private JobHandle jobHandle;
    private RaycastHit hitInfo;
    
    private void OnEnable()
    {
        // Persistent allocation lives across frames until the Dispose calls in OnDisable.
        castCommand = new NativeArray<SpherecastCommand>(1, Allocator.Persistent);
        castCommandResult = new NativeArray<RaycastHit>(1, Allocator.Persistent);
        
        // Cancelling first keeps a re-enable from stacking a second repeating call.
        CancelInvoke("Control");
        // sleepTime is read only here, so changing it takes effect on the next enable.
        InvokeRepeating("Control", 0f, sleepTime);
    }
    
    private void OnDisable()
    {
        CancelInvoke("Control");

        castCommandResult.Dispose();
        castCommand.Dispose();
    }

    private void Control()
    {
        // Neither event fires while the NPC is disabled, not animating or nearly still, so
        // listeners keep the state from the last cast.
        if (npcBehaviour != null && npcBehaviour.enabled && npcBehaviour.referances.animator.enabled && npcBehaviour.speed > 0.1f)
        {
            // The sphere starts height units up the object's up axis and travels distance units
            // along its forward axis.
            castCommand[0] = new SpherecastCommand(transform.position + transform.up * height,
                radius, transform.forward, distance, layers);

            jobHandle = SpherecastCommand.ScheduleBatch(castCommand, castCommandResult,
                1, default(JobHandle));

            // Completing immediately makes the cast synchronous, so the result can be read on the
            // next line.
            jobHandle.Complete();

            hitInfo = castCommandResult[0];

            // A result with no transform means the cast hit nothing.
            if (hitInfo.transform != null)
            {
                positiveEvent.Invoke();
                if (showLogs)
                {
                    Helper.Log("Found!");
                }
            }
            else
            {
                negativeEvent.Invoke();
            }
        }
    }
    
    /// <summary>
    /// Draws the cast path and a wire sphere at its far end, using the same height, distance and
    /// radius as the real cast.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        if (showGizmo)
        {
            var upPos = transform.position + transform.up * height;
            var target = upPos + transform.forward * distance;

            Gizmos.DrawLine(upPos, target);
            Gizmos.DrawWireSphere(target, radius);
        }
    }
}
