using Common;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The whole inventory: the main slots (the hotbar) and the sub inventory beyond MainSlotCapacity.
/// Items move by drag and drop between any two slots, or with the side button to the first free
/// place on the other side. Each grid slot stands for one fixed inventory index.
/// </summary>
public class SubInventoryManager : MonoBehaviour
{
    public static SubInventoryManager instance;

    [Header("Referances")]
    [SerializeField] private CanvasGroup canvas;
    [SerializeField] private TextMeshProUGUI titleText;
    [SerializeField] private Image InstructionBg;
    [SerializeField] private TextMeshProUGUI InstructionMesege;
    [SerializeField] private List<TradeItemManager> MainSlots;
    [SerializeField] private List<TradeItemManager> SubSlots;
    [SerializeField] private Image dragIcon;

    private TradeItemManager activeItem;
    private int dragIndex = -1;

    private Item _item;
    private int _from, _to;
    private int _selectedIndex;

    private void Awake()
    {
        canvas.alpha = 0;
        canvas.blocksRaycasts = false;
    }

    private void OnEnable()
    {
        instance = this;
    }

    private void Update()
    {
        if (IsVisible())
        {
            // Renewed every frame while visible; the hotbar is hidden because its slots are shown
            // here.
            Player.instance.LockSlot(0.25f);
            HintManager.instance.LockWorking();
            Inventory.instance.Hide(0.5f);
            SideInfoBox.instance.LockWorking();
            GetCursorInputs();

            if (dragIndex >= 0)
            {
                dragIcon.transform.position = CursorController.instance.GetPosition();
            }
        }
    }

    private void GetCursorInputs()
    {
        activeItem = null;
        if (CursorController.instance.GetButton() != null)
        {
            activeItem = CursorController.instance.GetButtonComponent<TradeItemManager>();
            if (activeItem != null && activeItem.Id != ItemId.None)
            {
                if (QuestManager.instance.IsQuestItem(activeItem.item.Id))
                {
                    activeItem.item.SpecialInfo = Helper.Translate(Keyword.QuestItem);
                }
                CursorController.instance.ShowItemInfo(Helper.GetItemRichInfoText(activeItem.item, 0, false));
            }
        }
    }

    public bool IsVisible()
    {
        return canvas.alpha == 1;
    }

    public void ShowPanel()
    {
        PlayerData.instance.HasBeenOpenedInventory = true;
        titleText.SetText(Helper.Translate(Keyword.SubInventoryTitle));

        SetSlots();
        Refresh();
        LoadInstructions();
        CancelDrag();

        canvas.alpha = 1;
        canvas.blocksRaycasts = true;
        SoundManager.instance.UIAudioPlayer.Play(SoundType.ViewBagOpen);
        CursorController.instance.SetVisible(true);
        InteractionPointer.instace?.StopPointer();
    }

    public void HidePanel()
    {
        CancelDrag();
        canvas.alpha = 0;
        canvas.blocksRaycasts = false;
        InteractionPointer.instace?.StartPointer();
        SoundManager.instance.UIAudioPlayer.Play(SoundType.ViewBagOpen);
        CursorController.instance.SetVisible(false);
    }

    /// <summary>
    /// Pressing (isReleased false) on a filled slot picks its item up; releasing over another slot
    /// puts it there, swapping with or stacking onto what that slot holds. Releasing anywhere else
    /// leaves it where it was.
    /// </summary>
    public void DragAndDrop(bool isReleased)
    {
        if (!isReleased)
        {
            if (activeItem != null && activeItem.Id != ItemId.None)
            {
                dragIndex = GetInventoryIndex(activeItem);
                dragIcon.sprite = activeItem.item.Icon;
                dragIcon.enabled = dragIndex >= 0;
                if (dragIndex < 0)
                {
                    CancelDrag();
                }
            }
        }
        else if (dragIndex >= 0)
        {
            _to = activeItem != null ? GetInventoryIndex(activeItem) : -1;
            if (_to >= 0 && _to != dragIndex)
            {
                MoveSlot(dragIndex, _to);
            }
            CancelDrag();
        }
    }

    /// <summary>
    /// The hovered item goes to the other side (main to sub, sub to main): onto a stack of the same
    /// item with room, else into the first empty slot.
    /// </summary>
    public void MoveSlotToOtherSide()
    {
        if (activeItem == null || activeItem.Id == ItemId.None)
            return;

        _from = GetInventoryIndex(activeItem);
        if (_from < 0)
            return;

        _to = _from < PlayerData.instance.MainSlotCapacity
            ? FindPlaceFor(_from, PlayerData.instance.MainSlotCapacity, PlayerData.instance.TotalSlotCapacity)
            : FindPlaceFor(_from, 0, PlayerData.instance.MainSlotCapacity);

        if (_to < 0)
        {
            SubTitleManager.instance.Show(Keyword.INeedFreeSpaceInTheInventory, true);
            return;
        }

        MoveSlot(_from, _to);
    }

    private int FindPlaceFor(int fromIndex, int startIndex, int endIndex)
    {
        _item = Inventory.instance.GetItemByIndex(fromIndex);
        for (int i = startIndex; i < endIndex; i++)
        {
            if (Inventory.instance.GetItemByIndex(i).Id == _item.Id && Inventory.instance.GetItemByIndex(i).HasAvaibleCapacity())
                return i;
        }
        for (int i = startIndex; i < endIndex; i++)
        {
            if (Inventory.instance.GetItemByIndex(i).Id == ItemId.None)
                return i;
        }
        return -1;
    }

    /// <summary>
    /// SwitchSlots stacks into its first index, so the target goes first. If the selected slot was
    /// involved, the hand is given what the slot now holds.
    /// </summary>
    private void MoveSlot(int fromIndex, int toIndex)
    {
        Inventory.instance.SwitchSlots(toIndex, fromIndex);
        PlayerData.instance.HasBeenUsedSubInventory = true;

        _selectedIndex = Player.instance.selectedSlotIndex - 1;
        if (_selectedIndex >= 0 && (_selectedIndex == fromIndex || _selectedIndex == toIndex))
        {
            Player.instance.selectedItem = Inventory.instance.GetItemByIndex(_selectedIndex);
            Player.instance.CarryItem(Player.instance.selectedItem, true, true);
        }

        SoundManager.instance.UIAudioPlayer.Play(SoundType.ViewBagSwitch);
        Refresh();
    }

    private void CancelDrag()
    {
        dragIndex = -1;
        dragIcon.enabled = false;
    }

    private int GetInventoryIndex(TradeItemManager slot)
    {
        if (MainSlots.IndexOf(slot) >= 0)
            return MainSlots.IndexOf(slot);
        if (SubSlots.IndexOf(slot) >= 0)
            return PlayerData.instance.MainSlotCapacity + SubSlots.IndexOf(slot);
        return -1;
    }

    /// <summary>
    /// Only as many grid slots are shown as the player has inventory slots on each side.
    /// </summary>
    private void SetSlots()
    {
        for (int i = 0; i < MainSlots.Count; i++)
        {
            MainSlots[i].gameObject.SetActive(i < PlayerData.instance.MainSlotCapacity);
        }
        for (int i = 0; i < SubSlots.Count; i++)
        {
            SubSlots[i].gameObject.SetActive(PlayerData.instance.MainSlotCapacity + i < PlayerData.instance.TotalSlotCapacity);
        }
    }

    private void Refresh()
    {
        for (int i = 0; i < MainSlots.Count && i < PlayerData.instance.MainSlotCapacity; i++)
        {
            MainSlots[i].LoadItem(Inventory.instance.GetItemByIndex(i).ToItemData(), i);
        }
        for (int i = 0; i < SubSlots.Count && PlayerData.instance.MainSlotCapacity + i < PlayerData.instance.TotalSlotCapacity; i++)
        {
            SubSlots[i].LoadItem(Inventory.instance.GetItemByIndex(PlayerData.instance.MainSlotCapacity + i).ToItemData(), PlayerData.instance.MainSlotCapacity + i);
        }
    }

    private void LoadInstructions()
    {
        Helper.SetTextMeshProUGUI($"{Helper.GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.DragAndDropInteraction, Buttons.UIMainAction)}   " +
            $"{Helper.GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.QuickActionInteraction, Buttons.UISideAction)}   " +
            $"{Helper.GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.CloseInteraction, Buttons.UIBack)}",
             ref InstructionBg, ref InstructionMesege);
    }
}
