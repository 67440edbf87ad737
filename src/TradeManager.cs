/*
 * Runs a trader panel. ShowPanel keeps the caller's stock list, fills the trader slots in list
 * order and the player slots with priced inventory items, and opens the panel. While visible, each
 * frame renews the player locks, takes the hovered slot as the active item, prices it through
 * GetPrice and switches the instruction text between buy and sell. Trade moves units one at a
 * time, changing stock amounts in the shared list, inventory, gold and quest progress. It stops at
 * the first refusal and then reloads both grids.
 */
using Common;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TradeManager : MonoBehaviour
{
    public static TradeManager instance;

    [Header("Referances")]
    [SerializeField] private GameObject panel;
    [SerializeField] private TextMeshProUGUI TraderNameTitle;
    [SerializeField] private Image InstructionBg;
    [SerializeField] private TextMeshProUGUI InstructionMesege;
    [SerializeField] private List<TradeItemManager> TraderItems;
    [SerializeField] private List<TradeItemManager> PlayerItems;

    private TradeItemManager activeItem;
    /// <summary>
    /// This is the same list object passed to ShowPanel, so stock changes made by Trade stay in the
    /// caller's data.
    /// </summary>
    private List<NpcTradeManager.NpcTradeItemData> activeTraderItems;

    /// <summary>
    /// Scratch fields are reused by the loaders and by Trade instead of locals.
    /// </summary>
    private NpcTradeManager.NpcTradeItemData _traderItem;
    private Item _item;
    private List<Item> _inventoryItems;
    private int _subSlotIndex;
    private int _loopInt;
    private int _takenAmount;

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
        // Unlike the storage panel, movement is locked here too, and the lock is renewed every
        // frame while the panel is open.
        Player.instance.LockMovement(0.25f);
        Player.instance.LockSlot(0.25f);
        HintManager.instance.LockWorking();
        Inventory.instance.Hide(0.5f);
        SideInfoBox.instance.LockWorking();
        GetCursorInputs();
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
                    activeItem.item.SpecialInfo = Common.Helper.Translate(Common.Keyword.QuestItem);
                }
                // GetPrice is what sets tradePrice and tradeMaxAmount, so Trade only works on a
                // slot that has been hovered and priced.
                CursorController.instance.ShowItemInfo(Helper.GetItemRichInfoText(activeItem.item, activeItem.GetPrice(), false));
                LoadInstructions(activeItem.tradeItemType);
            }
        }
    }

    public void HidePanel()
    {
        panel.SetActive(false);
        InteractionPointer.instace?.StartPointer();
        SoundManager.instance.UIAudioPlayer.Play(SoundType.ViewBagOpen);
        CursorController.instance.SetVisible(false);
    }

    public bool IsVisible()
    {
        return panel.activeSelf;
    }

    public void ShowPanel(string NpcName, ref List<NpcTradeManager.NpcTradeItemData> tradeItems)
    {
        TraderNameTitle.SetText(NpcName);

        activeTraderItems = tradeItems;
        PreparePanel();
        LoadInstructions(TradeItemType.Player);

        panel.SetActive(true);

        SoundManager.instance.UIAudioPlayer.Play(SoundType.ViewBagOpen);
        CursorController.instance.SetVisible(true);
        InteractionPointer.instace?.StopPointer();
    }

    private void PreparePanel()
    {
        LoadTraderItemSlots();
        LoadPlayerSlots();
    }

    private void LoadTraderItemSlots()
    {
        foreach (var item in TraderItems)
        {
            item.Reset();
        }

        // Trader slots match list indices one to one, so empty entries leave gaps, and the list
        // must not be longer than TraderItems.
        for (int i = 0; i < activeTraderItems.Count; i++)
        {
            if (activeTraderItems[i].itemId != ItemId.None)
            {
                TraderItems[i].LoadItem(activeTraderItems[i].itemId, activeTraderItems[i].amount, activeTraderItems[i].itemPriceFactor);
            }
        }
    }

    private void LoadPlayerSlots()
    {
        foreach (var item in PlayerItems)
        {
            item.Reset();
        }

        _inventoryItems = Inventory.instance.GetInventoryItems();
        _subSlotIndex = 0;
        for (int i = 0; i < PlayerData.instance.TotalSlotCapacity; i++)
        {
            if (_inventoryItems[i].Id != ItemId.None)
            {
                _item = _inventoryItems[i];
                // The trader's factor for the same id is used, or 0 when the trader does not stock
                // that id. Inventory items with no price are left out of the grid.
                _traderItem = activeTraderItems.Where(x => x.itemId == _item.Id).FirstOrDefault();
                if (_inventoryItems[i].Price > 0)
                {
                        PlayerItems[_subSlotIndex].LoadItem(_item.Id, _item.Amount, _item.CurrentLifeTime, _traderItem != null ? _traderItem.itemPriceFactor : 0 , i);
                        _subSlotIndex++;
                }
            }
        }
    }

    private void LoadInstructions(TradeItemType _type)
    {
        // The main action label reads as buy for trader slots and as sell for player slots.
        Helper.SetTextMeshProUGUI($"{Helper.GetInteractionText(Keyword.OnlyButtonAndAction, _type == TradeItemType.Trader ? Keyword.BuyInteraction : Keyword.SellInteraction, Buttons.UIMainAction)}   " +
            $"{Helper.GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.QuickActionInteraction, Buttons.UISideAction)}   " +
            $"{Helper.GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.ScrollInteraction, Buttons.VerticalScroll)}   " +
            $"{Helper.GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.CloseInteraction, Buttons.UIBack)}",
             ref InstructionBg, ref InstructionMesege);
    }

    public void Trade(bool isAll)
    {
        // A price of 0 or less means the item cannot be traded, or that GetPrice has not run for
        // this slot.
        if (activeItem == null || activeItem.Id == ItemId.None || activeItem.item.Amount <= 0 || activeItem.tradePrice <=0)
        {
            return;
        }

        _traderItem = activeTraderItems.Where(x => x.itemId == activeItem.Id).FirstOrDefault();
        if(activeItem == null)
        {
            return;
        }

        // For isAll the count is the stack size at the start; each unit is checked again on its
        // own.
        _loopInt = isAll ? activeItem.item.Amount : 1;
        _takenAmount = 0;

        for (int i = 0; i < _loopInt; i++)
        {
            if(activeItem.tradeItemType == TradeItemType.Trader)
            {
                // Gold and space are checked for every unit. For example, with 50 gold and a price
                // of 20, buying all takes two units and then shows the gold message.
                if(PlayerData.instance.Gold >= activeItem.tradePrice)
                {
                    if(Inventory.instance.IsThereEnoughSpaceFor(activeItem.Id,1))
                    {
                        // This lowers the stock entry inside the shared list.
                        _traderItem.amount--;

                        Inventory.instance.AddItem(activeItem.Id, 1);
                        SoundManager.instance.GameAudioPlayer.Play(SoundType.GrabItem);

                        PlayerData.instance.Gold -= activeItem.tradePrice;

                        QuestManager.instance.Buy(activeItem.Id);

                        _takenAmount++;
                    }
                    else
                    {
                        SubTitleManager.instance.Show(Keyword.INeedFreeSpaceInTheInventory, true);
                        break;
                    }
                }
                else
                {
                    SubTitleManager.instance.Show(Keyword.IDontHaveEnoughGold, true);
                    break;
                }
            }
            else
            {
                // The trader buys only an id that appears in one of its slots.
                if (TraderItems.Count(x => x.Id == activeItem.Id) > 0)
                {
                    // The trader accepts a unit while its stock after the sale stays within
                    // tradeMaxAmount. With a max of 5, a stock of 4 accepts one more and a stock
                    // of 5 refuses.
                    if (activeItem.tradeMaxAmount >=_traderItem.amount+1)
                    {
                        // A quest item can be sold only while the inventory holds more than one,
                        // so the last one is always kept.
                        if (!QuestManager.instance.IsQuestItem(activeItem.Id) || Inventory.instance.GetTotalAmountOf(activeItem.Id) > 1)
                        {
                            _traderItem.amount++;
                            Inventory.instance.UseSlot(activeItem.slotIndex);
                            SoundManager.instance.GameAudioPlayer.Play(SoundType.DropItem);
                            PlayerData.instance.Gold += activeItem.tradePrice;
                        }
                        else
                        {
                            SubTitleManager.instance.Show(Keyword.ICantDoThatRightNow, true);
                            break;
                        }
                    }
                    else
                    {
                        SubTitleManager.instance.Show(Keyword.ThisMerchantDoesNotWantMore, true);
                        break;
                    }
                }
                else
                {
                    SubTitleManager.instance.Show(Keyword.ThisMerchantDoesNotBuySuchProducts, true);
                    break;
                }
            }
        }

        // Both grids are reloaded so that changed stock and inventory amounts are shown.
        LoadTraderItemSlots();
        LoadPlayerSlots();
        // Bought units are reported as one pickup carrying their total count.
        if(_takenAmount > 0)
            PickupManager.instance.PickupItem(new Item(activeItem.Id, _takenAmount));
    }
}
