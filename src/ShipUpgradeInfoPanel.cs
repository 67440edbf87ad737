/*
 * Fills the info panel for one ship upgrade. The title and description come from any entry of that
 * upgrade type for the player's current ship. The entry for the exact level supplies the benefit
 * line and the requirement rows, which show how many of each item the inventory holds against the
 * amount needed. The panel height is picked by how many rows were filled.
 */
using Models;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public class ShipUpgradeInfoPanel : MonoBehaviour
{
    [Header("Referances")]
    public RectTransform panelRectTransform;
    [SerializeField] TextMeshProUGUI titleText;
    [SerializeField] TextMeshProUGUI descText;
    [SerializeField] TextMeshProUGUI benefitText;
    [SerializeField] List<CraftRequiredItemManager> requiredItems;

    [Header("Settings")]
    [SerializeField] List<float> panelHeightsForItemNumbers;

    //Properties
    private int _loadItemNumber;
    private int _totalAmount;
    private Item _item;
    private ShipUpgradeItem _upgradeItem;
    private List<ItemData> _requirementItems;
    private List<ShipUpgradeItem> _upgradeItemList;

    public void ShowPanel(Common.ShipUpgradeType _upgradeType, int _level)
    {
        _upgradeItemList = Cache.GetShipUpgradeItems(PlayerData.instance.Ship.ShipId);
        if (_upgradeItemList.Count > 0)
        {
            // Any level of this type supplies the texts; the exact level is looked up next.
            _upgradeItem = _upgradeItemList.Where(x => x.typeId == _upgradeType).FirstOrDefault();
            if (_upgradeItem != null)
            {
                //Title and Desc
                titleText.SetText(Common.Helper.Translate(_upgradeItem.titleKeywordId));
                descText.SetText(Common.Helper.Translate(_upgradeItem.descKeywordId));

                _loadItemNumber = 0;

                _upgradeItem = _upgradeItemList
                    .Where(x => x.typeId == _upgradeType && x.level == _level)
                    .FirstOrDefault();

                if (_upgradeItem != null)
                {
                    _requirementItems = Cache.GetShipUpgradeRequirements(
                        PlayerData.instance.Ship.ShipId,
                        _upgradeType,
                        _level);

                    //Benefit
                    if (_upgradeType != Common.ShipUpgradeType.NextShip)
                    {
                        // For example, a benefitValue of 5 prints the translated benefit word, " :
                        // +5 " and the translated benefit name. A next-ship upgrade gets no
                        // benefit line.
                        benefitText.SetText(string.Format("{0} : +{1} {2}",
                            Common.Helper.Translate(Common.Keyword.Benefit), _upgradeItem.benefitValue,
                            Common.Helper.Translate(_upgradeItem.benefitKeywordId)));
                    }
                    else
                    {
                        benefitText.SetText("");
                    }

                    //Requirements
                    for (int a = 0; a < requiredItems.Count; a++)
                    {
                        // Rows past the requirement count are hidden; filled rows are counted for
                        // the height.
                        if (_requirementItems.Count > a)
                        {
                            _item = Cache.GetItem(_requirementItems[a].Id);
                            _totalAmount = Inventory.instance.GetTotalAmountOf(_item.Id);
                            requiredItems[a].Load(_item.Title, _totalAmount, _requirementItems[a].Amount, _item.Icon);
                            _loadItemNumber++;
                        }
                        else
                        {
                            requiredItems[a].gameObject.SetActive(false);
                        }
                    }
                }
                else
                {
                    benefitText.SetText("");
                    for (int a = 0; a < requiredItems.Count; a++)
                    {
                        requiredItems[a].gameObject.SetActive(false);
                    }
                }
            }
        }

        // The height list is indexed by the filled row count, so it needs one more entry than
        // there are rows. With no matching upgrade the index stays 0, and two requirements use the
        // third height.
        panelRectTransform.sizeDelta = new Vector2(panelRectTransform.sizeDelta.x, panelHeightsForItemNumbers[_loadItemNumber]);
    }

    /// <summary>
    /// Adds to the inventory whatever is missing of each requirement from the last shown level; for
    /// example, needing 5 of an item with 2 held adds 3. It does nothing before any requirements
    /// were loaded.
    /// </summary>
    internal void _CheatAddAllRequirementItems()
    {
        if (_requirementItems == null)
        {
            return;
        }

        foreach (var item in _requirementItems)
        {
            var restAmount = item.Amount - Inventory.instance.GetTotalAmountOf(item.Id);

            if (restAmount > 0)
            {
                Inventory.instance.AddItem(item.Id, restAmount);
            }
        }
    }
}
