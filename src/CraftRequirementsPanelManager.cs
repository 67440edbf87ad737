/*
 * Builds the requirements panel for a chosen craft. It looks up each required child item in the
 * cache, asks the inventory how many the player holds, and loads that into a fixed list of slots,
 * resetting unused ones. It then fills a need line from a required item or an item type, and sizes
 * the panel for one or two rows.
 */
using System.Collections.Generic;
using Common;
using Models;
using UnityEngine;

public class CraftRequirementsPanelManager : MonoBehaviour
{
    [Header("Referances")]
    public RectTransform panelRectTransform;

    [SerializeField] private TMPro.TextMeshProUGUI itemNameText;
    [SerializeField] private TMPro.TextMeshProUGUI itemNeedText;
    [SerializeField] private List<CraftRequiredItemManager> itemList;

    [Header("Settings")]
    [SerializeField] private Vector2 sizeOneRow;
    [SerializeField] private Vector2 sizeTwoRow;

    private Item _item;
    private int _totalAmount;

    public void ShowPanel(CraftListModel _craftingItem, List<CraftListModel> _requiredItemList)
    {
        itemNameText.SetText(Cache.GetItem(_craftingItem.ParentItemId).TitleKeywordId.Translate());

        // Slots beyond the number of required items are reset; required items beyond the number of
        // slots are not shown.
        for (int i = 0; i < itemList.Count; i++)
        {
            if (_requiredItemList.Count > i)
            {
                LoadItem(itemList[i], _requiredItemList[i]);
            }
            else
            {
                itemList[i].Reset();
            }
        }

        LoadNeedItemOrType(_craftingItem);

        // Three or more required items use the two-row size; zero to two use the one-row size.
        panelRectTransform.sizeDelta = _requiredItemList.Count > 2 ? sizeTwoRow : sizeOneRow;
    }

    private void LoadItem(CraftRequiredItemManager _itemSlot, CraftListModel _reqItem)
    {
        _item = Cache.GetItem(_reqItem.ChildItemId);
        _totalAmount = Inventory.instance.GetTotalAmountOf(_item.Id);

        _itemSlot.Load(_item.Title, _totalAmount, _reqItem.InputAmount, _item.Icon);
    }

    private void LoadNeedItemOrType(CraftListModel _craftingItem)
    {
        if ((int)_craftingItem.RequiredItemId != 0)
        {
            itemNeedText.SetText($"{Keyword.Need.Translate()} : {Cache.GetItem(_craftingItem.RequiredItemId).TitleKeywordId.Translate()}");
            return;
        }
        else if (_craftingItem.RequiredItemTypeId > 0)
        {
            // For a type requirement the label comes from the type keyword of the first item id
            // the cache returns for that type.
            itemNeedText.SetText($"{Keyword.Need.Translate()} : {Cache.GetItem(Cache.GetAllItemIdsByType((ItemType)Converter.ToInt32(_craftingItem.RequiredItemTypeId))[0]).ItemTypeKeywordId.Translate()}");
            return;
        }

        itemNeedText.SetText("");
        return;
    }
}
