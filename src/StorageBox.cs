using Common;
using Models;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A storage chest, on an island or as a ship's cargo chest. What it holds is kept on its ItemBase: the
/// loot taken through the ViewBag (DropItemList) and the stored items (storageItems, storageItemDatas,
/// which the storage panel fills and empties through Open); aboard an NPC ship, when the ship sinks,
/// whatever is still in it goes into the floating barrel. Aboard the player's ship its Interaction opens
/// the storage panel on the ship's hold.
/// </summary>
public class StorageBox : MonoBehaviour
{
    [Header("Referances")]
    [SerializeField] private ItemBase itemBase;

    [Header("Settings")]
    [SerializeField] private StorageBoxSettings settings = new StorageBoxSettings();

    private List<Item> _sunkItems;

    /// <summary>
    /// The chest's interaction: the storage panel on its stored slots, which the panel edits in
    /// place.
    /// </summary>
    public void Open()
    {
        StorageBoxManager.instance.ShowPanel(ref itemBase.storageItemDatas, ref itemBase, settings);
    }

    /// <summary>
    /// The hold is the ship's inventory itself, handed over by reference, so what is put in or taken
    /// out is in the ship's data, saved with the player.
    /// </summary>
    public void Interaction()
    {
        StorageBoxManager.instance.ShowPanel(ref PlayerData.instance.Ship.Data.Inventory, ref itemBase, settings);
    }

    /// <summary>
    /// Copies of the stacks still in the chest, empty ones left out. The chest itself is emptied,
    /// since its content went down with the ship; StorageBoxRenewer refills it when the ship comes
    /// back. An empty result means no barrel.
    /// </summary>
    public List<Item> GetSunkItems()
    {
        _sunkItems = new List<Item>();

        foreach (Item item in itemBase.DropItemList)
        {
            AddRemaining(item.Id, item.Amount, item.CurrentLifeTime);
        }
        foreach (Item item in itemBase.storageItems)
        {
            AddRemaining(item.Id, item.Amount, item.CurrentLifeTime);
        }
        for (int i = 0; i < itemBase.storageItemDatas.Count; i++)
        {
            if (itemBase.storageItemDatas[i] != null)
            {
                AddRemaining(itemBase.storageItemDatas[i].Id, itemBase.storageItemDatas[i].Amount, itemBase.storageItemDatas[i].Life);
            }
            // Stored slots keep their places, emptied.
            itemBase.storageItemDatas[i] = new ItemData();
        }

        itemBase.DropItemList.Clear();
        itemBase.storageItems.Clear();

        return _sunkItems;
    }

    private void AddRemaining(ItemId itemId, int amount, float life)
    {
        if (itemId != ItemId.None && amount > 0)
        {
            _sunkItems.Add(new Item(itemId, amount, life));
        }
    }
}
