/*
 * Fills one craft list row with a sprite, a name and a translated type label, and keeps that row's
 * craft model and required-item models so a later caller can read them back.
 */
using System.Collections.Generic;
using Common;
using Models;
using UnityEngine;
using UnityEngine.UI;

public class CraftListItemManager : MonoBehaviour
{
    [Header("Referances")]
    [SerializeField] private Image itemImage;
    [SerializeField] private TMPro.TextMeshProUGUI itemNameText;
    [SerializeField] private TMPro.TextMeshProUGUI itemTypeText;

    private List<CraftListModel> requiredItems;
    private CraftListModel craftItemData;

    public void Load(Sprite _itemSprite, string _itemName, Keyword _itemTypeKeywordId, CraftListModel _craftItemData, List<CraftListModel> _requiredItems)
    {
        itemImage.sprite = _itemSprite;
        itemNameText.SetText(_itemName);
        itemTypeText.SetText(_itemTypeKeywordId.Translate());

        craftItemData = _craftItemData;
        // The list is stored by reference, so later changes to the caller's list show up here.
        requiredItems = _requiredItems;
    }

    public CraftListModel GetCraftListModel()
    {
        return craftItemData;
    }

    public List<CraftListModel> GetRequiredItems()
    {
        return requiredItems;
    }
}
