/*
 * Each frame, shows the object for every listed item the inventory holds but the player does not
 * have selected, and hides it otherwise.
 */
using Common;
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayerItemPlacer : MonoBehaviour
{
    public List<InterfaceItem> InterfaceItemList;

    [Serializable]
    public class InterfaceItem
    {
        public ItemId itemId;
        public GameObject gameObject;
    }

    private void Update()
    {
        UpdateItems();
    }

    void UpdateItems()
    {
        foreach (var item in InterfaceItemList)
        {
            // A count of zero, or the item being selected, hides it.
            if (Inventory.instance.GetTotalAmountOf(item.itemId) > 0 && Player.instance.selectedItem.Id != item.itemId)
            {
                item.gameObject.SetActive(true);
            }
            else
            {
                item.gameObject.SetActive(false);
            }
        }
    }
}
