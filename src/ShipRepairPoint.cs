/*
 * A repair point that a player ship or a raft uses to spend items and restore health. One Activate
 * overload links it to a ship with a health amount and switches it to a transparent material; the
 * other links it to a raft. Interaction then fills requiredItems, hooks OnRepaired to the
 * manager's completion event and opens the panel. OnRepaired applies the repair to the raft or the
 * ship and hides the point five seconds later.
 */
using Models;
using Common;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;

public class ShipRepairPoint : MonoBehaviour
{
    [Header("Referances")]
    [SerializeField] private ItemBase itemBase;
    [SerializeField] private Material TransparentMaterial;
    [SerializeField] private CustomNavIcon customNavIcon;
    [Header("Settings")]
    public List<ItemData> requiredItems;
    public int timeSec = 5;
    public bool isSailPoint;
    [Header("Info")]
    [SerializeField] private int healthIncrement;
    private PlayerShipController playerShip;
    private Raft raft;
    public bool isActive { get; private set; } = false;

    public void Activate(PlayerShipController _playerShip, int _healthIncrement)
    {
        playerShip = _playerShip;
        healthIncrement = _healthIncrement;

        SetActive(true);

        Helper.SetMaterial(gameObject, TransparentMaterial);
        Helper.SetShadowCastingMode(gameObject);
        // Stops any pending HideAfterTime from an earlier repair, which would otherwise turn the
        // reactivated point off.
        StopAllCoroutines();
    }

    private List<ItemData> _raftRequirements;
    private float _raftHealthPerc;
    private int _requiredAmount;
    public void Activate(Raft _raft)
    {
        raft = _raft;
        SetActive(true);
        StopAllCoroutines();
    }

    public void SetActive(bool newState)
    {
        gameObject.SetActive(newState);
        isActive = newState;
        customNavIcon.enabled = newState;
        itemBase.hidenForPointer = !newState;
    }

    public void Interaction()
    {
        if (raft != null)
        {
            // For a raft, the list is rebuilt on every interaction from the raft's full
            // requirements scaled by missing life. For example, 10 items at 0.35 life need
            // floor(10 x 0.65) = 6.
            requiredItems.Clear();
            _raftRequirements = Cache.GetRequiredItemsFor(ItemId.Raft);
            _raftHealthPerc = raft.GetPercOfLifeTime();
            foreach (var reqItem in _raftRequirements)
            {
                _requiredAmount = Mathf.FloorToInt(reqItem.Amount * (1 - _raftHealthPerc));
                requiredItems.Add(new ItemData(reqItem.Id,_requiredAmount));
            }
        }

        // A new event replaces the previous one, so only this point's repair runs when the build
        // completes.
        RepairPointManager.instance.afterCompleteBuildingEvent = new UnityEvent();
        RepairPointManager.instance.afterCompleteBuildingEvent.AddListener(() => OnRepaired());
        RepairPointManager.instance.ShowPanel(this, gameObject, itemBase);
    }

    public void OnRepaired()
    {
        if (raft != null)
        {
            raft.Repaired();
        }
        else
        {
            if (playerShip != null)
            {
                if (isSailPoint)
                {
                    playerShip.RepairBrokenSails();
                }
                playerShip.IncreaseHealth(healthIncrement);
            }
        }

        isActive = false;
        customNavIcon.enabled = false;
        itemBase.hidenForPointer = true;
        StartCoroutine(HideAfterTime(5f));
    }

    private IEnumerator HideAfterTime(float delaySec)
    {
        yield return new WaitForSeconds(delaySec);
        gameObject.SetActive(false);
    }
}
