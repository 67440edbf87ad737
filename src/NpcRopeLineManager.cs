/*
 * Empty MonoBehaviour whose Start and Update contain no logic.
 */
using Crest;
using UnityEngine;

public class NpcRopeLineManager : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
