/*
 * Switches a character between its normal setup and a physics ragdoll. Change flips the ragdoll
 * rigidbodies, colliders and objects one way, and the normal animator, agent, scripts, objects and
 * collider the other way. Activate also starts FreezeAll. Five seconds later, FreezeAll makes the
 * ragdoll kinematic with trigger colliders, moves the NPC root to the hips and disables crew NPCs.
 * Deactivate cancels a pending freeze before switching back.
 */
using Common;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class RagdollManager : MonoBehaviour
{
    [Header("Normal Mode")]
    public Animator NormalAnimator;
    [SerializeField] private NpcBehaviour behaviour;
    [SerializeField] private NavMeshAgent NormalNavMeshAgent;
    [SerializeField] private Rigidbody NormalRigidbody;
    [SerializeField] private Collider NormalCollider;

    public MonoBehaviour[] NormalMonoBehaviours;
    [SerializeField] private GameObject[] NormalGameObjects;

    [Header("Ragdoll Mode")]
    public List<Rigidbody> RagdollBodies;
    public List<Collider> RagdollColliders;
    [SerializeField] private GameObject[] RagdollGameObjects;

    public void Activate()
    {
        Change(true);
        if (freezeRoutine != null)
        {
            StopCoroutine(freezeRoutine);
        }
        // A freeze already pending is stopped first, so the five second count starts over from
        // this call.
        freezeRoutine = StartCoroutine(FreezeAll(5));
    }

    private Coroutine freezeRoutine;

    public void Deactivate()
    {
        if (freezeRoutine != null)
        {
            StopCoroutine(freezeRoutine);
            freezeRoutine = null;
        }
        Change(false);
    }

    private void Change(bool isActivating)
    {
        for (int i = 0; i < RagdollBodies.Count; i++)
        {
            RagdollBodies[i].isKinematic = !isActivating;
        }

        for (int i = 0; i < RagdollColliders.Count; i++)
        {
            // Ragdoll colliders stay enabled in both modes. As triggers, they stop blocking while
            // the normal setup is active.
            RagdollColliders[i].enabled = true;
            RagdollColliders[i].isTrigger = !isActivating;
        }

        for (int i = 0; i < RagdollGameObjects.Length; i++)
        {
            RagdollGameObjects[i].SetActive(isActivating);
        }

        if (NormalCollider != null)
        {
            NormalCollider.isTrigger = isActivating;
        }

        if (NormalRigidbody != null)
        {
            // The normal rigidbody is made kinematic in both modes.
            NormalRigidbody.isKinematic = true;
        }

        if (NormalNavMeshAgent != null)
        {
            NormalNavMeshAgent.enabled = !isActivating;
        }

        if (NormalAnimator != null)
        {
            NormalAnimator.enabled = !isActivating;
        }

        for (int i = 0; i < NormalMonoBehaviours.Length; i++)
        {
            NormalMonoBehaviours[i].enabled = !isActivating;
        }

        for (int i = 0; i < NormalGameObjects.Length; i++)
        {
            NormalGameObjects[i].SetActive(!isActivating);
        }
    }

    private IEnumerator FreezeAll(int waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        for (int i = 0; i < RagdollBodies.Count; i++)
        {
            RagdollBodies[i].isKinematic = true;
        }

        NormalAnimator.enabled = false;

        for (int i = 0; i < RagdollColliders.Count; i++)
        {
            RagdollColliders[i].isTrigger = true;
        }

        if (behaviour != null)
        {
            behaviour.MoveRootToHipsPos();

            // Crew NPCs are hidden once frozen, while other NPC types stay in place.
            if (behaviour.NpcItem.Type.Equals(NpcType.Crew))
            {
                gameObject.SetActive(false);
            }
        }
    }
}
