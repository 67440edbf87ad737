using System;
using System.Collections.Generic;
using Common;
using UnityEngine;

/// <summary>
/// An area around an NPC, kept inline on NpcCombatAI: radius is its size, and GetComponents lists
/// each T found on the colliders of the mask within radius of a position, as Helper.GetComponents
/// does for any radius.
/// </summary>
[Serializable]
public class AreaScanner
{
    public float radius = 10f;

    public List<T> GetComponents<T>(Vector3 position, int mask) where T : Component
    {
        return Helper.GetComponents<T>(position, radius, mask);
    }
}
