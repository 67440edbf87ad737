using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The cargo chest aboard an NPC ship. What it holds is its ItemBase's loot (DropItemList, taken
/// through the ViewBag) and its stored items; when the ship sinks, whatever is still in it goes into
/// the floating barrel.
/// </summary>
public class StorageBox : MonoBehaviour
{
    [Header("Referances")]
    [SerializeField] private ItemBase itemBase;

    private List<Item> _sunkItems;

    /// <summary>
    /// Copies of the stacks still in the chest, empty stacks left out. The chest itself is emptied,
    /// since its content went down with the ship; StorageBoxRenewer refills it when the ship comes
    /// back. An empty result means no barrel.
    /// </summary>
    public List<Item> GetSunkItems()
    {
        _sunkItems = new List<Item>();

        AddRemaining(itemBase.DropItemList);
        AddRemaining(itemBase.storageItems);

        itemBase.DropItemList.Clear();
        itemBase.storageItems.Clear();

        return _sunkItems;
    }

    private void AddRemaining(List<Item> items)
    {
        foreach (Item item in items)
        {
            if (item.Amount > 0)
            {
                _sunkItems.Add(new Item(item.Id, item.Amount, item.CurrentLifeTime));
            }
        }
    }
}
