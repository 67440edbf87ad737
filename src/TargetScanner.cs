using System;
using UnityEngine;

/// <summary>
/// An NPC's sight, kept inline on NpcCombatAI. Detect sees a target no farther than
/// visualDistance and, on the level, within half of viewAngle of the NPC's forward; every call
/// keeps the distance it measured in targetDistance. searchForEnemiesRadius and
/// searchForEnemiesLayers are where NpcCombatAI looks for enemy NPCs.
/// </summary>
[Serializable]
public class TargetScanner
{
    [Header("Visual")]
    [Range(0f, 100f)] public float visualDistance = 15f;
    [Range(0f, 360f)] public float viewAngle = 140f;

    [Header("Enemies")]
    public float searchForEnemiesRadius = 15f;
    public LayerMask searchForEnemiesLayers;

    [Header("Info")]
    public float targetDistance;

    private Vector3 _toTarget;

    public bool Detect(Vector3 target, Vector3 position, Vector3 forward)
    {
        _toTarget = target - position;
        targetDistance = _toTarget.magnitude;

        if (targetDistance > visualDistance)
        {
            return false;
        }

        // A target straight above or below, or at the same spot, has no direction on the level
        // and counts as seen.
        _toTarget.y = 0f;
        forward.y = 0f;
        if (_toTarget.sqrMagnitude < 0.0001f)
        {
            return true;
        }

        return Vector3.Angle(forward, _toTarget) <= viewAngle * 0.5f;
    }
}
