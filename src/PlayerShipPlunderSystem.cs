/*
 * Starts a boarding action against an NPC ship. StartPlunderAsync sets the player's plundering
 * flag, waits, records the enemy ship, links the closest pair of own and enemy link points with an
 * OffMeshLink, and assigns able crew to enemy crew in turn. Three seconds later the enemy crew
 * start searching for enemies too. LateUpdate keeps the link refreshed while the enemy is within
 * updateLinkAreaMaxDistance; beyond that it disables the link and clears the flag.
 * IsReadyForAttack is a separate precondition check on the current player ship.
 */
using Common;
using Models;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class PlayerShipPlunderSystem : MonoBehaviour
{
    [Header("Referances")]
    [SerializeField] private OffMeshLink offMeshLink;
    [SerializeField] private List<Transform> playerShipLinkPoints = new List<Transform>();

    [Header("Settings")]
    [SerializeField] private float linkPointSearchRadius = 5;
    /// <summary>
    /// Beyond this distance the link is switched off and plundering ends.
    /// </summary>
    [SerializeField] private float updateLinkAreaMaxDistance = 20;

    [Header("Info")]
    [SerializeField] private Transform foundLinkStartPoint;
    [SerializeField] private Transform foundLinkEndPoint;
    [SerializeField] private NpcShipController enemyShip;
    [SerializeField] private Transform enemyShipTrans;

    [Header("Gizmos")]
    [SerializeField] private bool drawLinkPointSearchArea;

    int _enemyIndex;
    float _foundLinkDist;
    float _newLinkDistance;
    Collider[] _foundLinkColliders;
    List<NpcCombatAI> _crew;

    private void LateUpdate()
    {
        // enemyShip stays null until the first plunder and is never cleared here, so the distance
        // check keeps running after a plunder ends.
        if (enemyShip != null)
        {
            if (Helper.GetDistance(enemyShipTrans.position, transform.position) < updateLinkAreaMaxDistance)
            {
                offMeshLink.enabled = true;
                // Both ships move, so the link endpoints are re-read every frame.
                offMeshLink.UpdatePositions();
            }
            else
            {
                offMeshLink.enabled = false;
                // Clearing the flag lets StartPlunderAsync run again.
                Player.instance.isPlundering = false;
            }
        }
    }

    public IEnumerator StartPlunderAsync(NpcShipController _enemyShip, float delay)
    {
        // The flag is set before the delay, so a second call made during the wait also exits here.
        if (Player.instance.isPlundering)
        {
            yield break;
        }

        Player.instance.isPlundering = true;
        yield return new WaitForSeconds(delay);

        enemyShip = _enemyShip;
        enemyShipTrans = enemyShip.transform;
        SetupLink();
        SendCrewToEnemyShip();
    }

    /// <summary>
    /// Ready only when the masts are closed, the floater reports no positive speed, and the ship is
    /// not docking.
    /// </summary>
    public bool IsReadyForAttack()
    {
        if (PlayerShipsManager.instance.currentShipController.isMastsOpen)
        {
            return false;
        }

        if (PlayerShipsManager.instance.currentShipController.refs.floater.GetSpeed() > 0)
        {
            return false;
        }

        if (PlayerShipsManager.instance.currentShipController.refs.dockManager.IsDocking())
        {
            return false;
        }

        return true;
    }

    private void SetupLink()
    {
        // Every own link point is compared with every LinkPoint-tagged collider near this
        // transform, and the closest pair wins. Example: A to C is 3 and B to D is 2, so B and D
        // are chosen. With no tagged collider the previous endpoints are kept.
        _foundLinkDist = float.MaxValue;
        for (int i = 0; i < playerShipLinkPoints.Count; i++)
        {
            // The sphere is centred on this transform, so the query returns the same set on every
            // iteration.
            _foundLinkColliders = Physics.OverlapSphere(transform.position, linkPointSearchRadius);
            foreach (Collider collider in _foundLinkColliders)
            {
                if (collider.CompareTag("LinkPoint"))
                {
                    _newLinkDistance = Helper.GetDistance(playerShipLinkPoints[i].position, collider.transform.position);
                    if (_newLinkDistance < _foundLinkDist)
                    {
                        _foundLinkDist = _newLinkDistance;
                        foundLinkStartPoint = playerShipLinkPoints[i];
                        foundLinkEndPoint = collider.transform;
                    }
                }
            }
        }

        offMeshLink.enabled = true;
        offMeshLink.startTransform = foundLinkStartPoint;
        offMeshLink.endTransform = foundLinkEndPoint;
    }

    void SendCrewToEnemyShip()
    {
        _enemyIndex = 0;
        _crew = PlayerShipsManager.instance.GetActiveCrewMembers();
        // Assignment stops at once if the enemy ship has no crew left.
        for (int i = 0; i < _crew.Count && enemyShip.crewAndCaptain.Count > 0; i++)
        {
            if(_crew[i].IsCrewAbleToFight())
            {
                // Wraps the enemy index round-robin. Five able crew against two enemies get
                // targets 0, 1, 0, 1, 0.
                if(_enemyIndex == enemyShip.crewAndCaptain.Count)
                {
                    _enemyIndex = 0;
                }

                _crew[i].SetTargetSpotted(enemyShip.crewAndCaptain[_enemyIndex].referances.itemBase);
                _crew[i].SetSearchForEnemies(true);
                _enemyIndex++;
            }
        }

        StartCoroutine(SetEnemiesCanSeeCrewMembersAsync(3));
    }

    IEnumerator SetEnemiesCanSeeCrewMembersAsync(float delay)
    {
        yield return new WaitForSeconds(delay);
        // The enemy crew start searching only after the delay, which gives the player's crew a
        // head start.
        for (int i = 0; i < enemyShip.crewAndCaptain.Count; i++)
        {
            enemyShip.crewAndCaptain[i].referances.combatAI.SetSearchForEnemies(true);
        }
    }

    private void OnDrawGizmosSelected()
    {
        if (drawLinkPointSearchArea)
        {
            Gizmos.DrawWireSphere(transform.position, linkPointSearchRadius);
        }
    }
}
