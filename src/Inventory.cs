/*
 * Holds the player's inventory as a list of Item entries, one per slot; the first MainSlotCapacity
 * entries are backed by Slot UI objects and the rest form a sub-inventory. Adding goes through
 * AddItem into AddItemCore. That method sends gold, experience, skill points, treasure maps and
 * ammunition straight to PlayerData and other managers. Everything else goes into partial stacks
 * before empty slots, with a recursive call for any remainder. Consuming and trade checks share
 * UseItems, which edits either the live list or a copied one for a dry run.
 * Player.selectedSlotIndex is one-based, so slot i matches index i + 1 throughout.
 * CreateStartUpEmptySlots must run before anything reads Items.
 */
using Common;
using Models;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Inventory : MonoBehaviour
{
    /// <summary>
    /// Points at the latest awakened or enabled inventory.
    /// </summary>
    public static Inventory instance;
    public GameObject SlotObj;
    public CanvasGroup canvas;

    /// <summary>
    /// One entry per slot in slot order; a slot counts as empty when its Id is ItemId.None, and
    /// emptied slots are replaced with new Item().
    /// </summary>
    private List<Item> Items;
    public List<Slot> Slots;
    /// <summary>
    /// Seconds left in the fade-out started by Hide.
    /// </summary>
    private float timeLeft;

    /// <summary>
    /// Scratch fields shared by several methods; each is overwritten by the next call that uses it.
    /// </summary>
    private List<Item> _itemList;
    private List<ItemData> _itemDataList;
    private bool _bool;
    private int _maxSlot;
    private int _slotCapacity;
    private GameObject _gameObject;
    private Item _item;
    private int _totalSpace;
    private int _intResult;
    private Slot _slot;

    private void Awake()
    {
        instance = this;
    }
    private void OnEnable()
    {
        instance = this;
    }
    void Update()
    {
        UpdateCanvasAlpha();
    }

    #region Add Item
    public int AddItem(ItemId id, int amount, bool showNotification = true)
    {
        // Wraps the id and amount in a new Item and takes the path below.
        _intResult = AddItem(new Item(id, amount), showNotification);
        return _intResult;
    }
    public int AddItem(Item newItem, bool showNotification = true)
    {
        // AddItemCore lowers the Amount of the item it is given while splitting stacks, and may
        // store that very object in a slot. So a fresh Item is built rather than passing the
        // caller's.
        _intResult = AddItemRecursive(new Item(newItem.Id, newItem.Amount, newItem.CurrentLifeTime));

        // The result is the one-based slot of the last placement, 1 for values applied to
        // PlayerData, or 0 when nothing fit; only a positive result shows the pickup notice.
        if (_intResult > 0)
        {
            if (showNotification)
            {
                PickupManager.instance.PickupItem(newItem);
            }
        }

        return _intResult;
    }
    /// <summary>
    /// Room left in the stack AddItemCore is currently examining.
    /// </summary>
    private int _avaibleCapacity;
    /// <summary>
    /// Amount handed to the recursive call when a new stack would exceed MaxPerSlot.
    /// </summary>
    private int _tempAmount;

    #endregion   

    #region Switch Slot
    /// <summary>
    /// Merges two stacks of the same item into the source slot when it has room; otherwise swaps
    /// the two entries. Example with MaxPerSlot 10: source 6 and target 8 give a source of 14,
    /// which is cut back to 10 with 4 left in the target. With source 3 and target 5 the target
    /// ends at 0 and is replaced by an empty Item.
    /// </summary>
    public void SwitchSlots(int _idxFrom, int _idxTo)
    {
        if (Items[_idxFrom].Id == Items[_idxTo].Id
            && Items[_idxFrom].Id != ItemId.None
            && Items[_idxTo].Id != ItemId.None
            && (Items[_idxFrom].Amount < Items[_idxFrom].MaxPerSlot))
        {
            Items[_idxFrom].Amount += Items[_idxTo].Amount;
            Items[_idxTo].Amount = 0;

            if (Items[_idxFrom].Amount > Items[_idxFrom].MaxPerSlot)
            {
                Items[_idxTo].Amount = Items[_idxFrom].Amount - Items[_idxFrom].MaxPerSlot;
                Items[_idxFrom].Amount = Items[_idxFrom].MaxPerSlot;
            }

            if (Items[_idxTo].Amount == 0)
            {
                Items[_idxTo] = new Item();
            }
        }
        else
        {
            // Also reached for equal ids when the source stack is already full, so a full stack
            // simply trades places.
            Item _tempItem = Items[_idxFrom];
            Items[_idxFrom] = Items[_idxTo];
            Items[_idxTo] = _tempItem;
        }
    }

    #endregion

    #region Use Item

    public void UseItemType(ItemType itemTypeId)
    {
        UseItem(GetItemByTypeId(itemTypeId));
    }

    public void UseItem(ItemId itemId)
    {
        UseItem(GetItemById(itemId));
    }

    public void UseItem(Item item)
    {
        // A null item, for example from a lookup that found nothing, is ignored.
        if (item == null)
        {
            return;
        }

        // Matches both Id and GuidId, so only that exact item is used; each matching slot loses
        // one unit through UseSlot.
        for (int i = 0; i < Items.Count; i++)
        {
            if (Items[i].Id == item.Id && Items[i].GuidId == item.GuidId)
            {
                UseSlot(i);
            }
        }
    }

    /// <summary>
    /// Consumes from the live inventory and PlayerData; returns whether every requested amount was
    /// covered.
    /// </summary>
    public bool UseItems(List<ItemData> itemDataList)
    {
        return this.UseItems(ref Items, itemDataList, true);
    }

    /// <summary>
    /// Requirements come from ItemData.ToList, and their Amount fields are counted down as they are
    /// met. With applyToPlayer false, PlayerData gold and the player's hand are left alone, which
    /// makes it a dry run on whatever list is passed.
    /// </summary>
    private bool UseItems(ref List<Item> itemList, List<ItemData> useList, bool applyToPlayer)
    {
        var itemDataList = ItemData.ToList(useList);

        foreach (var useItem in itemDataList)
        {
            // Gold is settled from PlayerData.Gold only when the whole amount is available. Ship
            // cannons are only checked against CannonAmount and never deducted.
            if (useItem.Id.Equals(ItemId.Gold))
            {
                if (PlayerData.instance.Gold >= useItem.Amount)
                {
                    if (applyToPlayer)
                    {
                        PlayerData.instance.Gold -= useItem.Amount;
                    }
                    useItem.Amount = 0;
                }
            }
            else if (useItem.Id.Equals(ItemId.ShipCannon))
            {
                if (PlayerData.instance.Ship.Stats.CannonAmount >= useItem.Amount)
                {
                    useItem.Amount = 0;
                }
            }

            // Slots are taken in list order. A slot holding less than needed is emptied and the
            // search goes on; otherwise the slot is reduced and the search stops. Example: needing
            // 7 from slots of 4 and 5 leaves an empty slot and a slot of 2.
            for (int i = 0; i < itemList.Count; i++)
            {
                if (itemList[i].Id == useItem.Id)
                {
                    if (itemList[i].Amount < useItem.Amount)
                    {
                        useItem.Amount -= itemList[i].Amount;

                        itemList[i] = new Item();

                        // Empties the player's hand when the slot just cleared is the one held.
                        if (applyToPlayer && itemList[i].Id == ItemId.None && i + 1 == Player.instance.selectedSlotIndex)
                        {
                            Player.instance.EmptyHand();
                        }
                    }
                    else
                    {
                        itemList[i].Amount -= useItem.Amount;
                        useItem.Amount = 0;

                        if (itemList[i].Amount == 0)
                        {
                            itemList[i] = new Item();
                        }
                        if (applyToPlayer && itemList[i].Id == ItemId.None && i + 1 == Player.instance.selectedSlotIndex)
                        {
                            Player.instance.EmptyHand();
                        }

                        break;
                    }
                }
            }
        }

        // True only when every requirement reached zero.
        return !itemDataList.Any(x => x.Amount > 0);
    }

    public bool IsThereEnoughSpaceFor(ItemId itemId, int amount)
    {
        // The Amount on the item returned by Cache.GetItem is overwritten with the requested
        // amount before the check.
        _item = Cache.GetItem(itemId);
        _item.Amount = amount;

        return IsThereEnoughSpaceFor(_item);
    }
    public bool IsThereEnoughSpaceFor(Item item)
    {
        // Items with MaxPerSlot 0 always report room.
        if (item.MaxPerSlot.Equals(0))
        {
            return true;
        }
        else
        {
            _totalSpace = GetAvaibleCapacityOfItem(item.Id, item.MaxPerSlot);
            return _totalSpace >= item.Amount;
        }
    }

    /// <summary>
    /// Simulates a trade on a copy of the inventory: it removes output with a dry UseItems, then
    /// packs input into the copy slot by slot. Example with MaxPerSlot 20, copy [15 of the item,
    /// empty] and input 25: the first slot takes 5 to reach 20, the empty slot takes the other 20,
    /// and the result is true.
    /// </summary>
    public bool IsThereEnoughSpaceFor(List<ItemData> output, List<ItemData> input)
    {
        //Inventory ->
        _itemList = Items
             .Select(x => new Item() { Id = x.Id, Amount = x.Amount })
             .ToList();

        // Request -> Item
        _itemDataList = input
             .Select(x => new ItemData() { Id = x.Id, Amount = x.Amount })
             .ToList();

        // If the output cannot be paid, the trade fails before any space is considered.
        _bool = UseItems(ref _itemList, output, false);

        if (_bool == false)
        {
            return false;
        }

        foreach (var reqNewItem in _itemDataList)
        {
            // Stack limit for the requested item, read from a one-unit Item; a limit of 0 needs no
            // space.
            _maxSlot = (new Item(reqNewItem.Id, 1)).MaxPerSlot;

            if (_maxSlot.Equals(0))
            {
                reqNewItem.Amount = 0;
                continue;
            }

            foreach (var item in _itemList)
            {
                // An empty slot is claimed for this item and filled up to the limit; the walk goes
                // on while some amount is left.
                if (item.Id == ItemId.None)
                {
                    item.Id = reqNewItem.Id;

                    if (reqNewItem.Amount > _maxSlot)
                    {
                        reqNewItem.Amount -= _maxSlot;
                        item.Amount = _maxSlot;
                    }
                    else
                    {
                        item.Amount = reqNewItem.Amount;
                        reqNewItem.Amount = 0;
                        break;
                    }
                }
                else if (item.Id == reqNewItem.Id)
                {
                    // Partial stacks of the same item are topped up; full ones are passed over.
                    _slotCapacity = _maxSlot - item.Amount;
                    if (_slotCapacity > 0)
                    {
                        if (reqNewItem.Amount > _slotCapacity)
                        {
                            item.Amount += _slotCapacity;
                            reqNewItem.Amount -= _slotCapacity;
                        }
                        else
                        {
                            item.Amount += reqNewItem.Amount;
                            reqNewItem.Amount = 0;
                            break;
                        }
                    }
                }
            }
        }


        if (_itemDataList.Any(x => x.Amount > 0))
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Dry run of UseItems on a copy, so nothing is consumed.
    /// </summary>
    public bool CheckRequiredItems(List<ItemData> _reqItems)
    {
        _itemList = Items
             .Select(x => new Item() { Id = x.Id, Amount = x.Amount })
             .ToList();

        return this.UseItems(ref _itemList, _reqItems, false);
    }

    #endregion

    public Item GetItemById(ItemId itemId)
    {
        // First slot holding that id, or the default when none does.
        return Items.Where(i => i.Id == itemId).FirstOrDefault();
    }
    public Item GetItemByTypeId(ItemType itemTypeId)
    {
        return Items.Where(i => i.ItemType == itemTypeId).FirstOrDefault();
    }


    public Item GetItemByIndex(int indexId)
    {
        return Items[indexId];
    }
    /// <summary>
    /// Returns -1 when no slot holds the item.
    /// </summary>
    public int GetItemIndexById(ItemId itemId)
    {
        for (int i = 0; i < Items.Count; i++)
        {
            if (Items[i].Id == itemId) { return i; }
        }

        return -1;
    }

    /// <summary>
    /// Rebuilds the inventory with every slot empty and replaces the UI children. Only the first
    /// MainSlotCapacity entries get a Slot object; the rest, up to TotalSlotCapacity, exist only in
    /// Items.
    /// </summary>
    public void CreateStartUpEmptySlots()
    {
        Items = new List<Item>();
        Slots = new List<Slot>();


        for (int i = 0; i < gameObject.transform.childCount; i++)
        {
            // Unity's Destroy takes effect at the end of the frame, so the child count stays
            // stable while this loop runs.
            Destroy(gameObject.transform.GetChild(i).gameObject);
        }

        for (int i = 0; i < PlayerData.instance.TotalSlotCapacity; i++)
        {
            if (i < PlayerData.instance.MainSlotCapacity)
            {
                _gameObject = Instantiate(SlotObj);
                _gameObject.transform.SetParent(gameObject.transform);
                // SetParent keeps the world transform by default, so local scale is reset to one
                // afterwards.
                _gameObject.GetComponent<RectTransform>().localScale = new Vector3(1.0f, 1.0f, 1.0f);

                _slot = _gameObject.GetComponent<Slot>();
                _slot.SetIndex(i);

                Slots.Add(_slot);
            }

            Items.Add(new Item());
        }
    }
    private int _outOfAmount;
    /// <summary>
    /// Removes amount from slots with that id, taking the first match first. A slot holding more
    /// than needed is reduced and the call ends. Otherwise the slot is emptied, the rest goes to a
    /// recursive call, and that call's result is returned. Example: with slots of 3 and 5, removing
    /// 4 empties the first, recurses with 1 and leaves 4 in the second. Returns false when no slot
    /// holds the id.
    /// </summary>
    public bool RemoveItem(ItemId id, int amount = 1)
    {
        for (int i = 0; i < Items.Count; i++)
        {
            if (Items[i].Id == id)
            {
                // An exact match takes the else branch, which empties the slot with a remainder of
                // 0.
                if (Items[i].Amount > amount)
                {
                    Items[i].Amount -= amount;
                    QuestManager.instance.RecalculateInventoryObjectives();

                    return true;
                }
                else
                {
                    _outOfAmount = amount - Items[i].Amount;
                    Items[i].Amount = 0;
                    Items[i] = new Item();

                    if (Player.instance.selectedSlotIndex == i + 1)
                    {
                        Player.instance.EmptyHand(false);
                    }

                    if (_outOfAmount > 0)
                    {
                        return RemoveItem(id, _outOfAmount);
                    }

                    QuestManager.instance.RecalculateInventoryObjectives();
                    return true;
                }
            }
        }

        return false;
    }
    public List<Item> GetInventoryItems()
    {
        // Returns the live list, so changes made through it affect the inventory directly.
        return Items;
    }
    /// <summary>
    /// Snapshot with Id, Amount and CurrentLifeTime as Life, the same fields SetSlot reads back.
    /// </summary>
    public List<ItemData> GetItemDataList()
    {
        return Items
            .Select(x => new ItemData() { Id = x.Id, Amount = x.Amount, Life = x.CurrentLifeTime })
            .ToList();
    }
    public void SetSlot(int i, ItemData itemData)
    {
        Items[i] = new Item(itemData.Id, itemData.Amount, itemData.Life);
    }
    /// <summary>
    /// Uses one unit of the slot at a zero-based index. An emptied slot drops the held item if it
    /// was selected. A selected slot that still holds some calls Player.CarryItem again with the
    /// selected item.
    /// </summary>
    public void UseSlot(int slotNumber)
    {
        Items[slotNumber].Amount -= 1;

        if (Items[slotNumber].Amount <= 0)
        {
            Items[slotNumber] = new Item();

            if (Player.instance.selectedSlotIndex == slotNumber + 1)
            {
                Player.instance.EmptyHand(false);
            }
        }
        else
        {
            if (Player.instance.selectedSlotIndex == slotNumber + 1)
            {
                Player.instance.CarryItem(Player.instance.selectedItem, true);
            }
        }

        QuestManager.instance.RecalculateInventoryObjectives();
    }

    public int GetTotalAmountOf(ItemId itemId)
    {
        // Gold and ship cannons are read from PlayerData instead of being summed over slots.
        if (itemId.Equals(ItemId.Gold))
        {
            return PlayerData.instance.Gold;
        }
        else if (itemId.Equals(ItemId.ShipCannon))
        {
            return PlayerData.instance.Ship.Stats.CannonAmount;
        }
        else
        {
            return Items
            .Where(x => x.Id == itemId)
            .Sum(x => x.Amount);
        }

    }


    /// <summary>
    /// True when any slot's Id is in the list; empty slots count too if the list contains
    /// ItemId.None.
    /// </summary>
    public bool ContainsAny(List<ItemId> itemIdList)
    {
        _bool = false;

        foreach (var item in Items)
        {
            _bool = itemIdList.Contains(item.Id);
            if (_bool) { break; }
        }

        return _bool;
    }

    public bool IsVisible()
    {
        return canvas.alpha > 0;
    }

    /// <summary>
    /// Fades the inventory out for _time seconds, after which UpdateCanvasAlpha fades it back in.
    /// </summary>
    public void Hide(float _time = 0.5f)
    {
        timeLeft = _time;
    }

    #region Private Methods

    /// <summary>
    /// Returns 1 for item types applied straight to PlayerData or other managers, or the one-based
    /// slot of the last placement for stackable items. It returns 0 and shows a subtitle when the
    /// whole amount does not fit, and nothing is added in that case.
    /// </summary>
    private int AddItemCore(Item newItem)
    {
        if (newItem.ItemType.Equals(ItemType.Gold))
        {
            PlayerData.instance.Gold += newItem.Amount;
            PlayerData.instance.EarnGoldAmount += newItem.Amount;

            // Only the highest tier reached is requested on a call: earned gold going from 950 to
            // 1050 unlocks IntermediateMerchant but not BeginnerMerchant in this call.
            if (PlayerData.instance.EarnGoldAmount >= 10000)
            {
                AchievementManager.instance.UnlockAchievement(AchievementId.ExpertMerchant);
            }
            else if (PlayerData.instance.EarnGoldAmount >= 1000)
            {
                AchievementManager.instance.UnlockAchievement(AchievementId.IntermediateMerchant);
            }
            else if (PlayerData.instance.EarnGoldAmount >= 100)
            {
                AchievementManager.instance.UnlockAchievement(AchievementId.BeginnerMerchant);
            }

            return 1;
        }
        else if (newItem.ItemType.Equals(ItemType.Experience))
        {
            PlayerData.instance.IncreaseExperience(newItem.Amount);
            return 1;
        }
        else if (newItem.ItemType.Equals(ItemType.SkillPoint))
        {
            PlayerData.instance.AddSkillPoint(newItem.Amount);

            return 1;
        }
        else if (newItem.ItemType.Equals(ItemType.TreasureMap))
        {
            PlayerData.instance.FoundChestNumber = PlayerData.instance.FoundChestNumber + 1;
            // Exact comparison, so the achievement is requested only when the tenth map is found.
            if (PlayerData.instance.FoundChestNumber == 10)
            {
                AchievementManager.instance.UnlockAchievement(AchievementId.GoldTooth);
            }

            var _foundNewMap = TreasureMapManager.instance.GetNextNewMap();
            _foundNewMap.SetState(TreasureMapState.Founded);

            WorldMapManager.instance.ShowPanel(_foundNewMap.treasureMapId);
            return 1;
        }
        else if (newItem.ItemType.Equals(ItemType.Ammunition))
        {
            PlayerData.instance.Ammo += newItem.Amount;
            AmmunitionUI.instance.Refresh();

            return 1;
        }
        else
        {
            // Capacity counts empty slots at this item's MaxPerSlot plus the room left in existing
            // stacks; the whole amount must fit before anything is placed.
            if (GetAvaibleCapacityOfItem(newItem.Id, newItem.MaxPerSlot) >= newItem.Amount)
            {
                // Existing stacks are filled first; i is one-based so it can be returned as the
                // slot number.
                for (int i = 1; i <= Items.Count; i++)
                {
                    if (Items[i - 1] != null && Items[i - 1].Id.Equals(newItem.Id))
                    {
                        _avaibleCapacity = Items[i - 1].MaxPerSlot - Items[i - 1].Amount;
                        if (_avaibleCapacity > 0)
                        {
                            if (_avaibleCapacity >= newItem.Amount)
                            {
                                Items[i - 1].Amount += newItem.Amount;
                                QuestManager.instance.Find(newItem.Id, newItem.Amount);

                                return i;
                            }
                            else
                            {
                                // The whole amount fits (checked above), so the rest has room in
                                // the other stacks or empty slots: this stack is filled first.
                                newItem.Amount -= _avaibleCapacity;
                                Items[i - 1].Amount = Items[i - 1].MaxPerSlot;
                                QuestManager.instance.Find(newItem.Id, _avaibleCapacity);
                                return AddItemRecursive(newItem.Id, newItem.Amount);
                            }
                        }
                    }
                }

                // No stack had room, so a new stack takes up to MaxPerSlot and any excess
                // recurses. Example with MaxPerSlot 10 and 12 left: an empty slot gets 10, and the
                // recursive call places 2 in another empty slot.
                if (newItem.Amount <= newItem.MaxPerSlot)
                {
                    return AddItemToFirstEmptySlot(newItem);
                }
                else
                {
                    _tempAmount = newItem.Amount - newItem.MaxPerSlot;
                    newItem.Amount = newItem.MaxPerSlot;

                    AddItemToFirstEmptySlot(newItem);
                    return AddItemRecursive(newItem.Id, _tempAmount);
                }
            }
            else
            {
                SubTitleManager.instance.Show(Keyword.INeedFreeSpaceInTheInventory, true, 0f);
                return 0;
            }
        }
    }

    private int AddItemRecursive(ItemId id, int amount)
    {
        return AddItemRecursive(new Item(id, amount));
    }

    public bool HasAnyItemInSubInventory()
    {
        // Entries from MainSlotCapacity on have no Slot UI; returns true when any of them holds an
        // item.
        for (int i = PlayerData.instance.MainSlotCapacity; i < Items.Count; i++)
        {
            if (!Items[i].Id.Equals(ItemId.None))
            {
                return true;
            }
        }

        return false;
    }

    private int AddItemRecursive(Item item)
    {
        return AddItemCore(item);
    }

    private int GetEmptySlotNumber()
    {
        _intResult = Items.Count(x => x.Id.Equals(ItemId.None));
        return _intResult;
    }
    /// <summary>
    /// Room for this item is empty slots times maxPerSlot, plus what each existing stack still
    /// holds. Example with a limit of 10: two empty slots and stacks of 7 and 10 give 20 + 3 + 0 =
    /// 23.
    /// </summary>
    private int GetAvaibleCapacityOfItem(ItemId ItemId, int maxPerSlot)
    {
        _intResult = GetEmptySlotNumber() * maxPerSlot;

        for (int i = 0; i < Items.Count; i++)
        {
            if (Items[i] != null && Items[i].Id == ItemId)
            {
                _intResult += Items[i].MaxPerSlot - Items[i].Amount;
            }
        }

        return _intResult;
    }

    /// <summary>
    /// Stores the given object itself in the first empty slot and returns its one-based number, or
    /// 0 when every slot is taken. If that slot is selected, the player carries the new item right
    /// away.
    /// </summary>
    private int AddItemToFirstEmptySlot(Item item)
    {
        for (int i = 1; i <= Items.Count; i++)
        {
            if (Items[i - 1].Id.Equals(ItemId.None))
            {
                Items[i - 1] = item;
                if (Player.instance.selectedSlotIndex == i)
                {
                    Player.instance.CarryItem(Items[i - 1], true, true);
                }

                QuestManager.instance.Find(item.Id, item.Amount);
                return i;
            }
        }

        return 0;
    }

    private void UpdateCanvasAlpha()
    {
        if (timeLeft > 0)
        {
            timeLeft -= Time.deltaTime;
        }

        // Moves alpha by one per second every frame: down while the Hide timer runs, up
        // afterwards.
        canvas.alpha += Time.deltaTime * (timeLeft > 0 ? -1 : 1);
    }

    /// <summary>
    /// Every gun in the inventory gets the same reload progress through CurrentLifeTime, which the
    /// slot life bar draws.
    /// </summary>
    internal void UpdateGunsReload(float reloadPerc)
    {
        for (int i = 0; i < Items.Count; i++)
        {
            if (Items[i].ItemType.Equals(ItemType.Weapon)
                && Items[i].WeaponType.Equals(WeaponType.Gun))
            {
                Items[i].CurrentLifeTime = reloadPerc;
            }
        }
    }

    #endregion
}
