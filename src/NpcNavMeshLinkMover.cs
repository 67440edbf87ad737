/*
 * Describes one off-mesh link an NPC can cross: the traverse animation for each direction, the
 * positions of the link's two ends, and a pool of rope LineRenderers. GetNewRope hands out the
 * first inactive rope by activating it, or returns null when all ropes are in use. DropRope
 * deactivates the rope whose GameObject instance ID matches and resets its first point.
 */
using System.Collections.Generic;
using UnityEngine;

public class NpcNavMeshLinkMover : MonoBehaviour
{
    [Header("Animations")]
    public Common.NpcTraverseAnimType startToEndAnim = Common.NpcTraverseAnimType.TraverseHardLanding;
    public Common.NpcTraverseAnimType endToStartAnim = Common.NpcTraverseAnimType.TraverseHardLanding;

    [Header("Referances")]
    [SerializeField] private UnityEngine.AI.OffMeshLink navMeshLink;

    [Tooltip("Max Mürettebat Sayısı Kadar Pasif Rope Eklenmeli")]
    [SerializeField] private List<LineRenderer> ropes;

    public Vector3 GetStartPointPosition()
    {
        return navMeshLink.startTransform.position;
    }

    public Vector3 GetEndPointPosition()
    {
        return navMeshLink.endTransform.position;
    }

    public bool IsStartPointCloser(Vector3 position)
    {
        // The comparison is strict, so a position exactly between the two ends counts as closer to
        // the end point.
        return Common.Helper.GetDistance(position, GetStartPointPosition()) < Common.Helper.GetDistance(position, GetEndPointPosition());
    }

    public LineRenderer GetNewRope()
    {
        foreach (LineRenderer comp in ropes)
        {
            if (comp.gameObject.activeSelf.Equals(false))
            {
                comp.gameObject.SetActive(true);

                return comp;
            }
        }

        return null;
    }

    public void DropRope(int instanceId)
    {
        foreach (LineRenderer comp in ropes)
        {
            if (comp.gameObject.GetInstanceID().Equals(instanceId))
            {
                comp.gameObject.SetActive(false);

                // Resets point 0 so a reused rope does not start from its previous anchor.
                comp.SetPosition(0, Vector3.zero);

                return;
            }
        }
    }
}
