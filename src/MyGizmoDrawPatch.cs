/*
 * Holds serialized references to an NPC, a shark, a ship controller, a distance optimizer and an
 * audio player, with one private availability flag for each; it declares no methods.
 */
using UnityEngine;

public class MyGizmoDrawPatch : MonoBehaviour
{
    [Header("Referances")]
    [SerializeField] private NpcBehaviour npcBehaviour;
    [SerializeField] private SharkBehaviour sharkBehaviour;
    [SerializeField] private NpcShipController npcShipController;
    [SerializeField] private DistanceOptimizer distanceOptimizer;
    [SerializeField] private RandomAudioPlayer randomAudioPlayer;

    private bool isNpcBehaviourAvaible;
    private bool isSharkBehaviourAvaible;
    private bool isNpcShipControllerAvaible;
    private bool isDistanceOptimizerAvaible;
    private bool isRandomAudioPlayerAvaible;
}
