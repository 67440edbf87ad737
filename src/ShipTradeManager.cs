/*
 * Runs the buy/sell screen inside the ship panels. ShowPanel reads the NPC name and trade list
 * from ShipPanelsManager and fills the trader and player slots. While the panel is visible, Update
 * keeps player controls locked and tracks the hovered slot, which Trade then buys from or sells
 * to. Trade changes trade list entries, inventory and gold one unit at a time, then refills both
 * slot sets.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class ShipTradeManager : MonoBehaviour
{
    public static ShipTradeManager instance;

    [Header("Referances")]
    [SerializeField] GameObject panel;
    [SerializeField] TextMeshProUGUI TraderNameTitle;
    [SerializeField] Image InstructionBg;
    [SerializeField] TextMeshProUGUI InstructionMesege;
    [SerializeField] List<TradeItemManager> TraderItems;
    [SerializeField] List<TradeItemManager> PlayerItems;

    //Properties
    private TradeItemManager activeItem;
    /// <summary>
    /// This is the trade list shared with ShipPanelsManager. Trade changes its entries in place, so
    /// stock counts persist in that list.
    /// </summary>
    private List<NpcTradeManager.NpcTradeItemData> activeTraderItems;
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
            // The locks use short timeouts renewed every visible frame, so they lapse by
            // themselves shortly after the panel closes.
            Player.instance.LockMovement(0.25f);
            Player.instance.LockSlot(0.25f);
            HintManager.instance.LockWorking();
            Inventory.instance.Hide(0.5f);
            SideInfoBox.instance.LockWorking();

            GetCursorInputs();
        }
    }

    private void GetCursorInputs()
    {
        // Cleared each frame so that Trade acts only on a slot the cursor is over now.
        activeItem = null;
        if (CursorController.instance.GetButton() != null)
        {
            activeItem = CursorController.instance.GetButtonComponent<TradeItemManager>();
            if (activeItem != null && activeItem.Id != Common.ItemId.None)
            {
                if (QuestManager.instance.IsQuestItem(activeItem.item.Id))
                {
                    // Quest items get a translated note in their info text.
                    activeItem.item.SpecialInfo = Common.Helper.Translate(Common.Keyword.QuestItem);
                }
                CursorController.instance.ShowItemInfo(
                    Common.Helper.GetItemRichInfoText(activeItem.item, activeItem.GetPrice())
                );

                // The hint line follows the hovered slot: buy for trader slots, sell for player
                // slots.
                LoadInstructions(activeItem.tradeItemType);
            }
        }
    }

    public void HidePanel()
    {
        panel.SetActive(false);
    }

    public bool IsVisible()
    {
        return panel.activeSelf && ShipPanelsManager.instance.IsVisible();
    }

    public void ShowPanel()
    {
        TraderNameTitle.SetText(Common.Helper.Translate(ShipPanelsManager.instance.NpcName));
        activeTraderItems = ShipPanelsManager.instance.TradeItems;

        PreparePanel();
        LoadInstructions(Common.TradeItemType.Player);

        panel.SetActive(true);
        SoundManager.instance.UIAudioPlayer.Play(Common.SoundType.ViewBagOpen, true, false, false, 0, 0, 25);
    }

    private void PreparePanel()
    {
        LoadTraderItemSlots();
        LoadPlayerSlots();
    }

    private void LoadTraderItemSlots()
    {
        //Clear
        foreach (var item in TraderItems)
        {
            item.Reset();
        }
        //Load Items
        for (int a = 0; a < activeTraderItems.Count; a++)
        {
            // Trader slots keep the list's index, so a None entry leaves a reset slot and a gap.
            if (activeTraderItems[a].itemId != Common.ItemId.None)
            {
                TraderItems[a].LoadItem(
                    activeTraderItems[a].itemId,
                    activeTraderItems[a].amount,
                    activeTraderItems[a].itemPriceFactor
                    );
            }
        }
    }

    private void LoadPlayerSlots()
    {
        //Clear
        foreach (var item in PlayerItems)
        {
            item.Reset();
        }

        //Load Items
        _inventoryItems = Inventory.instance.GetInventoryItems();
        _subSlotIndex = 0;
        // Player slots are packed: empty and priceless inventory slots are skipped. Each shown
        // item keeps its real slot index so a sale can remove it from the right slot. Items the
        // trader does not list get price factor 0.
        for (int a = 0; a < PlayerData.instance.TotalSlotCapacity; a++)
        {
            if (_inventoryItems[a].Id != Common.ItemId.None)
            {
                _item = _inventoryItems[a];
                _traderItem = activeTraderItems.Where(x => x.itemId == _item.Id).FirstOrDefault();

                if (_inventoryItems[a].Price <= 0)
                {
                    continue;
                }

                PlayerItems[_subSlotIndex].LoadItem(
                    _item.Id,
                    _item.Amount,
                    _item.CurrentLifeTime,
                    _traderItem != null ? _traderItem.itemPriceFactor : 0,
                    a);

                _subSlotIndex++;
            }
        }
    }

    private void LoadInstructions(Common.TradeItemType _type)
    {
        // Four button hints joined by three spaces: buy or sell, quick action, scroll and close.
        Common.Helper.SetTextMeshProUGUI(string.Format("{0}   {1}   {2}   {3}",
            Common.Helper.GetInteractionText(Common.Keyword.OnlyButtonAndAction, _type == Common.TradeItemType.Trader ? Common.Keyword.BuyInteraction : Common.Keyword.SellInteraction, Common.Buttons.UIMainAction),
            Common.Helper.GetInteractionText(Common.Keyword.OnlyButtonAndAction, Common.Keyword.QuickActionInteraction, Common.Buttons.UISideAction),
            Common.Helper.GetInteractionText(Common.Keyword.OnlyButtonAndAction, Common.Keyword.ScrollInteraction, Common.Buttons.VerticalScroll),
            Common.Helper.GetInteractionText(Common.Keyword.OnlyButtonAndAction, Common.Keyword.CloseInteraction, Common.Buttons.UIBack)
                ), ref InstructionBg, ref InstructionMesege);
    }

    public void Trade(bool isAll)
    {
        // Nothing happens without a hovered, non-empty, priced slot.
        if (activeItem == null || activeItem.Id == Common.ItemId.None || activeItem.item.Amount <= 0 || activeItem.tradePrice <= 0)
        {
            return;
        }

        _traderItem = activeTraderItems.Where(x => x.itemId == activeItem.Id).FirstOrDefault();

        // Trading all repeats the single-unit step once per unit the slot holds, so a refusal
        // message is shown once for each unit that fails.
        _loopInt = isAll ? activeItem.item.Amount : 1;

        _takenAmount = 0;
        for (int a = 0; a < _loopInt; a++)
        {
            //Trade
            if (activeItem.tradeItemType == Common.TradeItemType.Trader)
            {
                if (PlayerData.instance.Gold >= activeItem.tradePrice)
                {
                    if (Inventory.instance.IsThereEnoughSpaceFor(activeItem.Id, 1))
                    {
                        _traderItem.amount--;
                        Inventory.instance.AddItem(activeItem.Id, 1);

                        SoundManager.instance.GameAudioPlayer.Play(Common.SoundType.GrabItem, true, false, false, 0, 0, 25);

                        PlayerData.instance.Gold -= activeItem.tradePrice;
                        QuestManager.instance.Buy(activeItem.Id);
                        _takenAmount++;
                    }
                    else
                    {
                        SubTitleManager.instance.Show(Common.Keyword.INeedFreeSpaceInTheInventory);
                    }
                }
                else
                {
                    SubTitleManager.instance.Show(Common.Keyword.IDontHaveEnoughGold);
                }
            }
            //Sell
            else
            {
                // Selling needs the item among the trader slots and room under its maximum. For
                // example, with a maximum of 10 and 9 held, one unit sells and the next is
                // refused.
                if (TraderItems.Where(x => x.Id == activeItem.Id).Count() > 0)
                {
                    if (activeItem.tradeMaxAmount >= _traderItem.amount + 1)
                    {
                        _traderItem.amount++;
                        Inventory.instance.UseSlot(activeItem.slotIndex);

                        SoundManager.instance.GameAudioPlayer.Play(Common.SoundType.DropItem, true, false, false, 0, 0, 25);

                        PlayerData.instance.Gold += activeItem.tradePrice;
                    }
                    else
                    {
                        SubTitleManager.instance.Show(Common.Keyword.ThisMerchantDoesNotWantMore);
                    }
                }
                else
                {
                    SubTitleManager.instance.Show(Common.Keyword.ThisMerchantDoesNotBuySuchProducts);
                }
            }
        }

        // Both slot sets are rebuilt from the changed list and inventory. Bought units, never sold
        // ones, are then shown as one pickup.
        LoadTraderItemSlots();
        LoadPlayerSlots();

        if (_takenAmount > 0)
        {
            PickupManager.instance.PickupItem(new Item(activeItem.Id, _takenAmount));
        }
    }
}
