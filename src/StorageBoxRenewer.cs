using Common;
using Models;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fills an NPC ship's cargo chest from its item's drop table, at start and again each time the ship
/// comes back after sinking (NpcShipController.Restore).
/// </summary>
public class StorageBoxRenewer : MonoBehaviour
{
    [Header("Referances")]
    [SerializeField] private ItemBase itemBase;

    private InteractionInfo _info;

    private void Start()
    {
        RestoreChest();
    }

    /// <summary>
    /// New loot from the chest item's drop table replaces whatever was left (stored slots keep
    /// their places, emptied), and the chest that the ViewBag hid once emptied is shown and offered
    /// to the pointer again.
    /// </summary>
    public void RestoreChest()
    {
        itemBase.DropItemList = Helper.GetDroppedItemList(itemBase.itemId);
        itemBase.storageItems = new List<Item>();
        for (int i = 0; i < itemBase.storageItemDatas.Count; i++)
        {
            itemBase.storageItemDatas[i] = new ItemData();
        }

        itemBase.hidenForPointer = false;
        _info = itemBase.GetComponent<InteractionInfo>();
        if (_info != null)
        {
            _info.isDisabled = false;
        }
        itemBase.gameObject.SetActive(true);
    }
}
