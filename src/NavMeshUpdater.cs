/*
 * Rebuilds a NavMesh surface and refreshes its links in a loop while enabled, controlled by two
 * public flags that can be toggled at runtime. Disabling stops the loop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class NavMeshUpdater : MonoBehaviour
{
    [Header("Referances")]
    [SerializeField] private NavMeshSurface navMeshSurface;
    [SerializeField] private List<NavMeshLink> navMeshLinks;

    [Header("Settings")]
    public bool refreshSurface;
    public bool refreshLinks;
    [SerializeField] private bool refreshEndOfTheFrame = true;
    [SerializeField, DrawIf("refreshEndOfTheFrame", false, Common.ComparisonType.Equals, Common.DisablingType.DontDraw)] 
    private float refreshRateSec = 1f;

    private void OnEnable()
    {
        StartCoroutine(Refresh());
    }
    private void OnDisable()
    {
        StopAllCoroutines();
    }
    IEnumerator Refresh()
    {
        while (true)
        {
            if (refreshSurface) navMeshSurface.BuildNavMesh();
            if (refreshLinks)
               for (int i = 0; i < navMeshLinks.Count; i++) 
                    navMeshLinks[i].UpdateLink();

            // Refreshes after every frame by default. When end-of-frame is off, it refreshes every
            // refreshRateSec, the only case in which the inspector shows that field.
            if (refreshEndOfTheFrame)
                yield return new WaitForEndOfFrame();
            else
                yield return new WaitForSeconds(refreshRateSec);
        }
    }
}
