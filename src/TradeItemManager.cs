/*
 * Represents one slot of a trade or storage grid. It builds an Item from either an id and count or
 * stored ItemData, shows the icon, and shows a count label only when the amount is above one. It
 * also records the item's source index so callers can remove it from the right place. GetPrice
 * computes the price, stores it in tradePrice and refreshes tradeMaxAmount; Reset empties the
 * slot; ToItemData turns the held item back into stored form.
 */
using Common;
using Models;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TradeItemManager : MonoBehaviour
{
    [Header("Settings")]
    public TradeItemType tradeItemType;

    [Header("Referances")]
    [SerializeField] private Image icon;
    [SerializeField] private Image iconBg;
    [SerializeField] private Image imageBackground;
    [SerializeField] private TextMeshProUGUI countText;

    public ItemId Id { get; private set; }
    public int tradePrice { get; private set; }
    public int tradeMaxAmount { get; private set; }

    /// <summary>
    /// The index of the item in its source list, which is the storage list or the inventory. It is
    /// not the slot's position in the grid.
    /// </summary>
    public int slotIndex { get; private set; }
     
    public Item item { get; private set; }
    public bool isHovered { get; private set; }

    private float priceFactor;
    private float _statePerc = 0;

    /// <summary>
    /// This is the overload TradeManager uses for trader stock. An entry with amount 0 still shows
    /// its icon, drawn at half alpha.
    /// </summary>
    public void LoadItem(Common.ItemId itemId, int count,float factor)
    {
        Id = itemId;
        item = new Item(itemId, count);
        icon.sprite = item.Icon;
        icon.enabled = true;
        icon.color = new Color(1f, 1f, 1f, item.Amount > 0 ? 1f : 0.5f);
        iconBg.color = new Color(255f, 255f, 255f, item.Amount > 0 ? 1f : 0.5f);
        priceFactor = factor;

        countText.SetText(item.Amount > 1 ? item.Amount.ToString() : "");
    }

    /// <summary>
    /// Player items offered for sale use this overload, which keeps their remaining life and their
    /// inventory index.
    /// </summary>
    public void LoadItem(Common.ItemId itemId, int count, float currentLife, float factor, int _slotIndex)
    {
        Id = itemId;
        item = new Item(itemId, count,currentLife);
        icon.sprite = item.Icon;
        icon.enabled = true;
        priceFactor = factor;
        slotIndex = _slotIndex;

        countText.SetText(item.Amount > 1 ? item.Amount.ToString() : "");
    }

    /// <summary>
    /// The storage overload sets price and factor to zero. Null or empty data resets the slot
    /// instead.
    /// </summary>
    public void LoadItem(ItemData data, int _slotIndex)
    {
        if (data != null && data.Id != ItemId.None)
        {
            Id = data.Id;
            item = new Item(data);
            icon.sprite = item.Icon;
            icon.enabled = true;

            countText.SetText(item.Amount > 1 ? item.Amount.ToString() : "");

            tradePrice = 0;
            priceFactor = 0;
            slotIndex = _slotIndex;
        }
        else
        {
            Reset();
        }
    }

    /// <summary>
    /// Price is ceil((base + base*factor) * condition). Trader slots use
    /// CurrentLifeTime/TotalLifeTime as the condition and player slots use 1. For example, base 10,
    /// factor 0.5 and condition 0.8 gives 12, and base 10 with factor 0.25 on a player slot gives
    /// ceil(12.5) = 13. A base of 0 or less yields 0, which Trade refuses.
    /// </summary>
    internal float GetPrice()
    {
        if (item.Price > 0)
        {
            if (tradeItemType == TradeItemType.Trader)
            {
                _statePerc = item.CurrentLifeTime / item.TotalLifeTime;
            }
            else
            {
                _statePerc = 1;
            }

            tradeMaxAmount = item.TradeMaxAmount;
            return tradePrice = Mathf.CeilToInt((item.Price + (item.Price * priceFactor)) * _statePerc);
        }
        else
        {
            return tradePrice = 0;
        }
    }

    internal void Reset()
    {
        Id = ItemId.None;
        isHovered = false;
        item = null;
        priceFactor = 0;
        tradeMaxAmount = 0;
        tradePrice = 0;
        icon.enabled = false;
        countText.SetText("");
        _statePerc = 0;
        // After a reset slotIndex is 0, so an empty slot still points at the first source index.
        slotIndex = 0;
    }

    /// <summary>
    /// The whole current amount is copied; AddToStorage replaces it with 1 before storing.
    /// </summary>
    internal ItemData ToItemData()
    {
        return new ItemData()
        {
            Id = item.Id,
            Life = item.CurrentLifeTime,
            Amount = item.Amount
        };
    }
}
