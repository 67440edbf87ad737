/*
 * Stays disabled from Awake until other code enables it. While enabled it polls every
 * refreshIntervalSec; once the player is farther than playerDistace and respawnTimeSec have passed
 * since enabling, it invokes restoreEvent and disables itself.
 */
using Common;
using UnityEngine;
using UnityEngine.Events;

public class RespawnChecker : MonoBehaviour
{
    #region Settings

    [Header("Settings")]
    [SerializeField]
    float refreshIntervalSec = 2f;

    [SerializeField]
    float playerDistace = 120f;

    [SerializeField]
    float respawnTimeSec = 300f;

    #endregion

    [SerializeField]
	[Space(20)]
    UnityEvent restoreEvent = new UnityEvent();

    #region Info

    [Header("Info")]
    [SerializeField]
    float playerCurrentDistance;

    [SerializeField]
    float spawnTimeLeft;

    #endregion

    #region Debug

    [Header("Debug")]
    [SerializeField]
    bool testRestore;

    #endregion

    float enableTime;

    private void Awake()
    {
        enabled = false;
    }

    private void OnEnable()
    {
        // Cancelling first prevents a second repeating Refresh when the component is enabled
        // again.
        CancelInvoke();
        enableTime = Time.time;
        InvokeRepeating("Refresh", 0, refreshIntervalSec);
    }

    void Refresh()
    {
        if(testRestore || (playerCurrentDistance = Helper.GetDistance(Player.instance.position, transform.position)) > playerDistace)
        {
            // spawnTimeLeft holds the time elapsed since enabling and is updated only while the
            // player is far away; testRestore skips both checks once. Example: enabled at 10s with
            // a 300s respawn, it fires on the first refresh after 310s that finds the player over
            // 120 units away.
            if(testRestore || (spawnTimeLeft = Time.time - enableTime) >= respawnTimeSec)
            {
                testRestore = false;
                restoreEvent.Invoke();
                enabled = false;
                CancelInvoke();
            }
        }
    }
}
