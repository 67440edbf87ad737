/*
 * Runs a storage chest panel that shows one page of a storage list next to the player's inventory
 * and moves items between them one unit at a time. ShowPanel keeps the caller's list, settings and
 * object, fills both slot grids and opens the panel. While the panel is visible, each frame renews
 * the player and UI locks and takes the hovered slot as the active item. Transfer moves units for
 * that active item, writing straight into the caller's list, then reloads both grids. HidePanel
 * closes the panel and asks a storage chest object to save.
 */
using Common;
using Models;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StorageBoxManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in OnEnable, so it points at the most recently enabled component.
    /// </summary>
    public static StorageBoxManager instance;

    [Header("Referances")]
    [SerializeField] private GameObject panel;
    [SerializeField] private TextMeshProUGUI TraderNameTitle;
    [SerializeField] private Image InstructionBg;
    [SerializeField] private TextMeshProUGUI InstructionMesege;
    [SerializeField] private List<TradeItemManager> StorageItems;
    [SerializeField] private List<TradeItemManager> PlayerItems;

    /// <summary>
    /// PartIndex picks which page of storage the grid shows, and type decides which index range
    /// AddToStorage may fill.
    /// </summary>
    private StorageBoxSettings settings;
    private TradeItemManager activeItem;
    /// <summary>
    /// This is the same list object passed to ShowPanel, so every change made here also changes the
    /// caller's data.
    /// </summary>
    private List<ItemData> storageItems;
    private ItemBase itemBase;

    /// <summary>
    /// Scratch values are kept as fields and reused by the loading and transfer methods. Each
    /// method sets the ones it reads before it uses them.
    /// </summary>
    private List<ItemData> _playerItems;
    private int _loopInt;
    private int _takenAmount;
    private int _subSlotIndex;
    private int _startIndex, _endIndex;
    private ItemData _tempItemData;

    private void OnEnable()
    {
        instance = this;
    }

    private void Update()
    {
        if (IsVisible())
        {
            UpdateManager();
        }
    }

    private void UpdateManager()
    {
        // These calls repeat every frame while the panel is visible, so the short values passed
        // here keep being renewed for as long as it stays open.
        Player.instance.LockSlot(0.25f);
        HintManager.instance.LockWorking();
        Inventory.instance.Hide(0.5f);
        SideInfoBox.instance.LockWorking();
        GetCursorInputs();
    }

    private void PreparePanel()
    {
        // SetSlots must run first, because LoadStorageSlots fills only the slots that are active.
        SetSlots();
        LoadStorageSlots();
        LoadPlayerSlots();
    }

    private void SetSlots()
    {
        for (int i = 0; i < StorageItems.Count; i++)
        {
            // Slot i on page p stands for storage index i + Count*p and is shown only when that
            // index is below the ship's limit. For example, with 10 slots, page 1 and a limit of
            // 15, slots 0-4 are shown and slots 5-9 are hidden.
            StorageItems[i].gameObject.SetActive(i + StorageItems.Count * settings.PartIndex < PlayerData.instance.Ship.Stats.ShipMaxStorage);
        }
    }

    private void LoadStorageSlots()
    {
        foreach (var item in StorageItems)
        {
            item.Reset();
        }

        _subSlotIndex = 0;
        // Non-empty entries of the current page are packed into consecutive UI slots, and each
        // slot remembers its real storage index so Transfer can remove from the right entry. The
        // Count check covers pages that run past the end of the list.
        for (int i = StorageItems.Count * settings.PartIndex; i < StorageItems.Count * (settings.PartIndex+1); i++)
        {
            if (storageItems.Count > i && storageItems[i].Id != ItemId.None)
            {
                if (StorageItems[_subSlotIndex].gameObject.activeSelf)
                {
                    StorageItems[_subSlotIndex].LoadItem(storageItems[i],i);
                }
                _subSlotIndex++;
            }
        }
    }

    private void LoadPlayerSlots()
    {
        foreach (var item in PlayerItems)
        {
            item.Reset();
        }

        _playerItems = Inventory.instance.GetItemDataList();
        _subSlotIndex = 0;
        // This assumes the inventory list has at least TotalSlotCapacity entries and that
        // PlayerItems has a slot for every non-empty one. Each loaded slot keeps its inventory
        // index for UseSlot.
        for (int i = 0; i < PlayerData.instance.TotalSlotCapacity; i++)
        {
            if (_playerItems[i].Id != ItemId.None)
            {
                PlayerItems[_subSlotIndex].LoadItem(_playerItems[i],i);
                _subSlotIndex++;
            }
        }
    }

    private void Refresh()
    {
        LoadStorageSlots();
        LoadPlayerSlots();
    }

    /// <summary>
    /// Takes one unit from a storage entry. When it takes the last unit, the entry is replaced with
    /// a new ItemData instead of being left at an amount of zero.
    /// </summary>
    private void RemoveFromStorage(int _slotIndex)
    {
        if (storageItems[_slotIndex].Amount > 1)
        {
            storageItems[_slotIndex].Amount--;
        }
        else
        {
            storageItems[_slotIndex] = new ItemData();
        }
    }

    /// <summary>
    /// Puts one unit into the first index in range that is either empty or holds the same id below
    /// MaxPerSlot, and lowers the source amount by one. For a player ship the range is the current
    /// page, clipped to ShipMaxStorage: with 10 slots, page 1 and a limit of 15, it scans indices
    /// 10-14. Other types scan from 0 up to the slot count. If no index fits, it shows a message
    /// and returns false.
    /// </summary>
    private bool AddToStorage(ref TradeItemManager _itemToStorage)
    {
        if (settings.type .Equals(StorageBoxType.PlayerShip))
        {
            _startIndex = StorageItems.Count * settings.PartIndex;
            _endIndex = StorageItems.Count * (settings.PartIndex + 1);
            if (_endIndex > PlayerData.instance.Ship.Stats.ShipMaxStorage)
            {
                _endIndex = PlayerData.instance.Ship.Stats.ShipMaxStorage;
            }
        }
        else
        {
            _startIndex = 0;
            _endIndex = StorageItems.Count;
        }
        for (int i = _startIndex; i < _endIndex; i++)
        {
            if (storageItems[i].Id == ItemId.None)
            {
                _tempItemData = _itemToStorage.ToItemData();
                // ToItemData copies the whole stack amount, so the amount is overwritten here to
                // store exactly one unit.
                _tempItemData.Amount = 1;
                storageItems[i] = _tempItemData;

                _itemToStorage.item.Amount--;
                return true;
            }
            else
            {
                if (storageItems[i].Id == _itemToStorage.Id && _itemToStorage.item.MaxPerSlot > storageItems[i].Amount)
                {
                    _itemToStorage.item.Amount--;
                    storageItems[i].Amount++;

                    return true;
                }
            }
        }

        SubTitleManager.instance.Show(Keyword.ThereIsNotFreeSpaceStorage, true);
        return false;
    }

    private void GetCursorInputs()
    {
        // Cleared every frame, so Transfer acts only on the slot under the cursor in the current
        // frame.
        activeItem = null;
        if (CursorController.instance.GetButton() != null)
        {
            activeItem = CursorController.instance.GetButtonComponent<TradeItemManager>();
            if (activeItem != null && activeItem.Id != ItemId.None)
            {
                if (QuestManager.instance.IsQuestItem(activeItem.item.Id))
                {
                    activeItem.item.SpecialInfo = Common.Helper.Translate(Common.Keyword.QuestItem);
                }
                // A price of 0 is passed because storage moves have no cost.
                CursorController.instance.ShowItemInfo(Helper.GetItemRichInfoText(activeItem.item, 0, false));
            }
        }
    }
    
    public void HidePanel()
    {
        panel.SetActive(false);
        InteractionPointer.instace?.StartPointer();
        SoundManager.instance.UIAudioPlayer.Play(SoundType.ViewBagOpen);
        CursorController.instance.SetVisible(false);

        // Only storage chest objects write their contents back when the panel closes.
        if(itemBase.itemId == ItemId.StorageChest)
        {
            itemBase.UpdateSaveDataObject(ItemDataType.Update, null);
        }
    }

    public bool IsVisible()
    {
        return panel.activeSelf;
    }

    public void ShowPanel(ref List<ItemData> storageItemList, ref ItemBase _itemBase ,StorageBoxSettings _settings)
    {
        TraderNameTitle.SetText(Helper.Translate(Keyword.StorageChest));

        storageItems = storageItemList;
        settings = _settings;
        itemBase = _itemBase;

        PreparePanel();
        LoadInstructions();

        panel.SetActive(true);

        SoundManager.instance.UIAudioPlayer.Play(SoundType.ViewBagOpen);
        CursorController.instance.SetVisible(true);
        InteractionPointer.instace?.StopPointer();
    }

    private void LoadInstructions()
    {
        Helper.SetTextMeshProUGUI($"{Helper.GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.SelectInteraction, Buttons.UIMainAction)}   " +
            $"{Helper.GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.QuickActionInteraction, Buttons.UISideAction)}   " +
            $"{Helper.GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.ScrollInteraction, Buttons.VerticalScroll)}   " +
            $"{Helper.GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.CloseInteraction, Buttons.UIBack)}",
             ref InstructionBg, ref InstructionMesege);
    }

    public void Transfer(bool isAll)
    {
        if (activeItem == null || activeItem.Id == ItemId.None || activeItem.item.Amount <= 0)
        {
            return;
        }

        // With isAll the loop runs once per unit of the stack as it was at the start; otherwise it
        // moves a single unit.
        _loopInt = isAll ? activeItem.item.Amount : 1;
        _takenAmount = 0;

        for (int i = 0; i < _loopInt; i++)
        {
            // A Trader-typed slot is treated as the storage side and its unit goes into the
            // inventory. Any other slot is treated as an inventory slot and its unit goes into
            // storage.
            if (activeItem.tradeItemType == TradeItemType.Trader)
            {
                if (Inventory.instance.IsThereEnoughSpaceFor(activeItem.Id, 1))
                {
                    // slotIndex is the real storage index that LoadStorageSlots saved, not the
                    // position of the slot in the grid.
                    RemoveFromStorage(activeItem.slotIndex);
                    Inventory.instance.AddItem(new Item(activeItem.item.Id, 1, activeItem.item.CurrentLifeTime));

                    SoundManager.instance.GameAudioPlayer.Play(SoundType.GrabItem);

                    _takenAmount++;
                }
                else
                {
                    SubTitleManager.instance.Show(Keyword.INeedFreeSpaceInTheInventory, true);
                }
            }
            else
            {
                if (AddToStorage(ref activeItem))
                {
                    // Here slotIndex is the inventory index that LoadPlayerSlots saved. UseSlot is
                    // called only after AddToStorage has succeeded.
                    Inventory.instance.UseSlot(activeItem.slotIndex);
                    SoundManager.instance.GameAudioPlayer.Play(SoundType.DropItem);
                }
            }
        }

        if (_takenAmount > 0)
        {
            // Units taken from storage are reported as one pickup carrying their total count.
            PickupManager.instance.PickupItem(new Item(activeItem.Id, _takenAmount));
        }  
        Refresh();
    }
}
