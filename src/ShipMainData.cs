/*
 * Holds one ship's stats, upgrade levels and slot-based inventory, with lookups by ShipUpgradeType
 * and inventory operations. UseItem and AddItem work on a deep copy of the inventory and assign it
 * back only when the whole request succeeds, so a failed call leaves the inventory unchanged.
 * IsThereEnoughSpaceFor runs AddItem in validation mode and discards the copy. Both methods walk
 * slots 0 to Stats.ShipMaxStorage minus one, so the list must already hold that many entries;
 * CreateInventorySlots pads it.
 */
using Common;
using Models;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class ShipMainData
{
    public ItemId ShipId;
    public ShipStats Stats;
    public ShipGameData Data;
    public ShipUpgradeLevel Levels;

    /// <summary>
    /// Working copy filled at the start of UseItem and AddItem.
    /// </summary>
    List<ItemData> _inventoryBackup;

    /// <summary>
    /// Starting ship: no id, health equal to the base durability of 150, no cannons, no crew
    /// capacity and an inventory list with no slots yet.
    /// </summary>
    public ShipMainData()
    {
        ShipId = ItemId.None;
        Stats = new ShipStats
        {
            ShipDurability = 150,
            ShipSpeed = 7,
            ShipMaxStorage = 4,
            CannonDamage = 15,
            CannonRange = 20,
            CannonAmount = 0,
            CrewMeleePower = 18,
            CrewWeaponPower = 15,
            CrewMaxCapacity = 0
        };

        Data = new ShipGameData
        {
            Health = 150,
            Inventory = new List<ItemData>()
        };

        Levels = new ShipUpgradeLevel();
    }

    /// <summary>
    /// Unknown types return 0, as in GetStatOf.
    /// </summary>
    public int GetUpgradeLevelOf(ShipUpgradeType _upgradeType)
    {
        switch (_upgradeType)
        {
            case ShipUpgradeType.ShipDurability: return Levels.ShipDurability;
            case ShipUpgradeType.ShipSpeed: return Levels.ShipSpeed;
            case ShipUpgradeType.ShipMaxStorage: return Levels.ShipMaxStorage;
            case ShipUpgradeType.CannonDamage: return Levels.CannonDamage;
            case ShipUpgradeType.CannonRange: return Levels.CannonRange;
            case ShipUpgradeType.CannonAmount: return Levels.CannonAmount;
            case ShipUpgradeType.CrewMeleePower: return Levels.CrewMeleePower;
            case ShipUpgradeType.CrewWeaponPower: return Levels.CrewWeaponPower;
            case ShipUpgradeType.CrewMaxCapacity: return Levels.CrewMaxCapacity;
            default: return 0;
        }
    }

    public int GetStatOf(ShipUpgradeType _upgradeType)
    {
        switch (_upgradeType)
        {
            case ShipUpgradeType.ShipDurability: return Stats.ShipDurability;
            case ShipUpgradeType.ShipSpeed: return Stats.ShipSpeed;
            case ShipUpgradeType.ShipMaxStorage: return Stats.ShipMaxStorage;
            case ShipUpgradeType.CannonDamage: return Stats.CannonDamage;
            case ShipUpgradeType.CannonRange: return Stats.CannonRange;
            case ShipUpgradeType.CannonAmount: return Stats.CannonAmount;
            case ShipUpgradeType.CrewMeleePower: return Stats.CrewMeleePower;
            case ShipUpgradeType.CrewWeaponPower: return Stats.CrewWeaponPower;
            case ShipUpgradeType.CrewMaxCapacity: return Stats.CrewMaxCapacity;
            default: return 0;
        }
    }

    /// <summary>
    /// Writes to the ship held by PlayerData.instance, not to this instance's fields. Each call
    /// adds the benefit to the stat and raises that level by one; unknown types change nothing.
    /// </summary>
    public void UpgradeTypeOf(ShipUpgradeType _upgradeType, int _benefitValue)
    {
        switch (_upgradeType)
        {
            case ShipUpgradeType.ShipDurability:
                PlayerData.instance.Ship.Stats.ShipDurability += _benefitValue;
                PlayerData.instance.Ship.Levels.ShipDurability++;
                break;

            case ShipUpgradeType.ShipSpeed:
                PlayerData.instance.Ship.Stats.ShipSpeed += _benefitValue;
                PlayerData.instance.Ship.Levels.ShipSpeed++;
                break;

            case ShipUpgradeType.ShipMaxStorage:
                PlayerData.instance.Ship.Stats.ShipMaxStorage += _benefitValue;
                PlayerData.instance.Ship.Levels.ShipMaxStorage++;
                break;

            case ShipUpgradeType.CannonDamage:
                PlayerData.instance.Ship.Stats.CannonDamage += _benefitValue;
                PlayerData.instance.Ship.Levels.CannonDamage++;
                break;

            case ShipUpgradeType.CannonRange:
                PlayerData.instance.Ship.Stats.CannonRange += _benefitValue;
                PlayerData.instance.Ship.Levels.CannonRange++;
                break;

            case ShipUpgradeType.CannonAmount:
                PlayerData.instance.Ship.Stats.CannonAmount += _benefitValue;
                PlayerData.instance.Ship.Levels.CannonAmount++;
                break;

            case ShipUpgradeType.CrewMeleePower:
                PlayerData.instance.Ship.Stats.CrewMeleePower += _benefitValue;
                PlayerData.instance.Ship.Levels.CrewMeleePower++;
                break;

            case ShipUpgradeType.CrewWeaponPower:
                PlayerData.instance.Ship.Stats.CrewWeaponPower += _benefitValue;
                PlayerData.instance.Ship.Levels.CrewWeaponPower++;
                break;

            case ShipUpgradeType.CrewMaxCapacity:
                PlayerData.instance.Ship.Stats.CrewMaxCapacity += _benefitValue;
                PlayerData.instance.Ship.Levels.CrewMaxCapacity++;
                break;
        }
    }

    /// <summary>
    /// Resets only the levels; the stats keep the benefits already added.
    /// </summary>
    public void ClearAllLevels()
    {
        this.Levels.ShipDurability = this.Levels.ShipSpeed = this.Levels.ShipMaxStorage = this.Levels.CannonDamage =
        this.Levels.CannonRange = this.Levels.CannonAmount = this.Levels.CrewMeleePower = this.Levels.CrewWeaponPower =
        this.Levels.CrewMaxCapacity = 0;
    }

    /// <summary>
    /// Takes the amount from matching slots in order and turns each slot it drains back into an
    /// empty entry. Example: slots holding 3 and 5 of the item with 6 requested: the first gives 3
    /// and is cleared, the second drops to 2, and the copy is committed. A request for 9 leaves 1
    /// unmet, returns false and changes nothing.
    /// </summary>
    public bool UseItem(ItemId _itemId, int _amount)
    {
        _inventoryBackup = this.Data.Inventory
            .Select(x => new ItemData { Id = x.Id, Amount = x.Amount, Life = x.Life })
            .ToList();

        _amountBackup = _amount;
        _result = false;

        for (int i = 0; i < this.Stats.ShipMaxStorage; i++)
        {
            if (_inventoryBackup[i].Id.Equals(_itemId) && _inventoryBackup[i].Amount > 0)
            {
                if (_inventoryBackup[i].Amount >= _amountBackup)
                {
                    _inventoryBackup[i].Amount -= _amountBackup;
                    _amountBackup = 0;
                }
                else if (_inventoryBackup[i].Amount > 0)
                {
                    _amountBackup -= _inventoryBackup[i].Amount;
                    _inventoryBackup[i].Amount = 0;
                }

                if (_inventoryBackup[i].Amount == 0)
                {
                    _inventoryBackup[i] = new ItemData();
                }

                if (_amountBackup == 0)
                {
                    _result = true;
                    break;
                }
            }
        }

        if (_result)
        {
            this.Data.Inventory = _inventoryBackup;
            return true;
        }
        else
        {
            return false;
        }
    }

    ItemData _itemData;

    /// <summary>
    /// Sums every entry in the inventory list, not only the first ShipMaxStorage slots.
    /// </summary>
    public int GetAmountOfItem(ItemId _itemId)
    {
        _sum = 0;
        _count = this.Data.Inventory.Count;

        for (_i = 0; _i < _count; _i++)
        {
            _itemData = this.Data.Inventory[_i];

            if (_itemData.Id.Equals(_itemId))
            {
                _sum += _itemData.Amount;
            }
        }
        return _sum;
    }

    /// <summary>
    /// True only for a matching entry with a positive amount.
    /// </summary>
    public bool IsExistsThisInInventory(ItemId _itemId)
    {
        _count = this.Data.Inventory.Count;

        for (_i = 0; _i < _count; _i++)
        {
            _itemData = this.Data.Inventory[_i];

            if (_itemData.Id.Equals(_itemId) && _itemData.Amount > 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Builds new Item objects from all entries, empty slots included.
    /// </summary>
    public List<Item> GetInventoryItems()
    {
        return this.Data.Inventory.Select(x => new Item(x.Id, x.Amount, x.Life)).ToList();
    }

    /// <summary>
    /// Scratch fields shared by the inventory methods and reset at the start of each call.
    /// </summary>
    Item _item;
    bool _result;
    int _count;
    int _sum;
    int _i;
    int _avaibleAmount, _maxPerSlot, _amountBackup;

    public bool IsThereEnoughSpaceFor(ItemId _id, int _amount)
    {
        return AddItem(_id, _amount, true);
    }

    /// <summary>
    /// First tops up matching slots that are below MaxPerSlot, then fills empty slots, each new
    /// slot taking the item's TotalLifeTime as its life. Example with MaxPerSlot 10: a slot holding
    /// 7 takes 3 of an added 8, the remaining 5 go into the first empty slot, and the call
    /// succeeds. If the empty slots run out with some amount left, it returns false and the
    /// inventory is untouched.
    /// </summary>
    public bool AddItem(ItemId _id, int _amount, bool onlyValidation = false, bool showNotification = false)
    {
        _inventoryBackup = this.Data.Inventory
            .Select(x => new ItemData { Id = x.Id, Amount = x.Amount, Life = x.Life })
            .ToList();

        _result = false;
        _amountBackup = _amount;
        _item = Cache.GetItem(_id);
        // The amount is set on the lookup result so that the pickup notification below shows the
        // added quantity.
        _item.Amount = _amount;
        _maxPerSlot = _item.MaxPerSlot;

        for (int i = 0; i < this.Stats.ShipMaxStorage; i++)
        {
            if (_inventoryBackup[i].Id.Equals(_id) && _inventoryBackup[i].Amount < _maxPerSlot)
            {
                _avaibleAmount = _maxPerSlot - _inventoryBackup[i].Amount;

                if (_avaibleAmount >= _amountBackup)
                {
                    _inventoryBackup[i].Amount += _amountBackup;
                    _amountBackup = 0;
                    break;
                }
                else
                {
                    _amountBackup -= _avaibleAmount;
                    _inventoryBackup[i].Amount += _avaibleAmount;
                }
            }
        }

        if (_amountBackup > 0)
        {
            for (int i = 0; i < this.Stats.ShipMaxStorage; i++)
            {
                if (_inventoryBackup[i].Id.Equals(ItemId.None))
                {
                    if (_amountBackup <= _maxPerSlot)
                    {
                        _inventoryBackup[i] = new ItemData { Id = _id, Amount = _amountBackup, Life = _item.TotalLifeTime };
                        _amountBackup = 0;
                        _result = true;
                        break;
                    }
                    else
                    {
                        _inventoryBackup[i] = new ItemData { Id = _id, Amount = _maxPerSlot, Life = _item.TotalLifeTime };
                        _amountBackup -= _maxPerSlot;
                    }
                }
            }
        }
        else
        {
            // Reached when the top-up pass placed everything, so no empty slot was needed.
            _result = true;
        }

        if (_result)
        {
            if (!onlyValidation)
            {
                this.Data.Inventory = _inventoryBackup;

                if (showNotification)
                {
                    PickupManager.instance.PickupItem(_item);
                }
            }
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Appends empty entries until the list reaches PlayerData's MaximumShipSlotCapacity; existing
    /// entries are kept, and a longer list is not trimmed. Example: 3 entries with a capacity of 6
    /// gain 3 more.
    /// </summary>
    public void CreateInventorySlots()
    {
        for (int i = 0; i < PlayerData.instance.MaximumShipSlotCapacity; i++)
        {
            if (this.Data.Inventory.Count < PlayerData.instance.MaximumShipSlotCapacity)
            {
                this.Data.Inventory.Add(new ItemData());
            }
        }
    }

    /// <summary>
    /// Consumes one unit from a slot and turns the slot back into an empty entry when its amount
    /// reaches zero.
    /// </summary>
    public void UseSlot(int _slotIndex)
    {
        this.Data.Inventory[_slotIndex].Amount -= 1;

        if (this.Data.Inventory[_slotIndex].Amount == 0)
        {
            this.Data.Inventory[_slotIndex] = new ItemData();
        }
    }
}
