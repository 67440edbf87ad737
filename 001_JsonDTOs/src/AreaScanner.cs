using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An area around an NPC, kept inline on NpcCombatAI: radius is its size, and GetComponents lists
/// the components of type T on the colliders of the mask within radius of a position, each once.
/// </summary>
[Serializable]
public class AreaScanner
{
    public float radius = 10f;

    public List<T> GetComponents<T>(Vector3 position, int mask)
    {
        List<T> found = new List<T>();
        Collider[] colliders = Physics.OverlapSphere(position, radius, mask);
        T component;

        for (int i = 0; i < colliders.Length; i++)
        {
            component = colliders[i].GetComponent<T>();
            if (component != null && found.Contains(component).Equals(false))
            {
                found.Add(component);
            }
        }

        return found;
    }
}
