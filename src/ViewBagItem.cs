/*
 * One slot in the ViewBag panel. ViewBag assigns item and slot, Load draws the icon and count, and
 * TakeItem moves units into Inventory one at a time. TakeItem refreshes the shown count, asks
 * ViewBag to drop the entry at zero, and hides or destroys tagged weapon and key children of the
 * viewed object. It returns a new Item holding the amount actually taken.
 */
using Common;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ViewBagItem : MonoBehaviour
{
    [Header("Referances")]
    [SerializeField] Image itemImage;
    [SerializeField] TextMeshProUGUI itemAmountTxt;

    [HideInInspector] public Item item;
    [HideInInspector] public GameObject slot;
    private int _amount;
    private bool _isAnySuccess;
    private Item _lootedItem;
    private List<GameObject> _attachedGameObjects;
    private ItemBase _iBase;

    /// <summary>
    /// Playere tek bir item verir
    /// </summary>
    public Item TakeItem(bool isAll)
    {
        // Example: a stack of 5 with isAll false makes one attempt, while a stack of 5 gold makes
        // five.
        _amount = (isAll || item.Id == ItemId.Gold) ? item.Amount : 1;
        _isAnySuccess = false;
        // Starts at zero and counts only accepted units, so the return value reports what the
        // inventory took.
        _lootedItem = new Item(item.Id, 0);

        // Toplayacağı item adedinde dön
        for (int i = 0; i < _amount; i++)
        {
            // Each unit is added separately and keeps the item's CurrentLifeTime. The first
            // rejection, a result not above 0, ends the loop and leaves the remainder in the slot.
            if (Inventory.instance.AddItem(new Item(item.Id, 1, item.CurrentLifeTime)) > 0)
            {
                _isAnySuccess = true;
                item.Amount--;
                // The count is shown only above 1, so 1 and 0 show blank text.
                if (item.Amount > 1)
                {
                    itemAmountTxt.text = item.Amount.ToString();
                }
                else
                    itemAmountTxt.text = "";

                _lootedItem.Amount++;

                if (item.Amount == 0)
                {
                    itemImage.enabled = false;
                    itemAmountTxt.enabled = false;
                    // Child objects are removed through RemoveItem only for single takes, where
                    // isAll is false.
                    ViewBag.instance.RemoveItem(item.Id, isAll == false);
                }
                #region Sahipli eşyayı alınca sahibindeki itembase durumunu güncelle
                // Eşya aldığında bu alan, itembasedeki alanı zorla güncelleyecek
                if (item.ItemType == ItemType.Weapon)
                {
                    // Runs once per unit taken. Every child tagged Weapon that has an ItemBase is
                    // deactivated, and a steal is reported first when that child is flagged.
                    _attachedGameObjects = Extensions.FindObjectsWithTag(ViewBag.instance.GetViewingObject().transform, "Weapon", true);
                    foreach (GameObject _child in _attachedGameObjects)
                    {
                        _iBase = _child.GetComponent<ItemBase>();
                        if (_iBase != null)
                        {
                            if (_iBase.isStealingWhenPickup)
                            {
                                QuestManager.instance.Steal(_iBase.itemId);
                            }
                            _child.SetActive(false);
                        }
                    }
                }
                else if (item.ItemType == ItemType.Object)
                {
                    // Children tagged Key get the same handling, except that they are destroyed
                    // rather than deactivated.
                    _attachedGameObjects = Extensions.FindObjectsWithTag(ViewBag.instance.GetViewingObject().transform, "Key", true);
                    foreach (GameObject _child in _attachedGameObjects)
                    {
                        _iBase = _child.GetComponent<ItemBase>();
                        if (_iBase != null)
                        {
                            if (_iBase.isStealingWhenPickup)
                            {
                                QuestManager.instance.Steal(_iBase.itemId);
                            }
                            Destroy(_child);
                        }
                    }
                }
                #endregion

            }
            else
                break;
        }

        // Returns null and plays no sound when the inventory accepted nothing.
        if (_isAnySuccess == true)
        {
            SoundManager.instance.GameAudioPlayer.Play(SoundType.GrabItem);
            return _lootedItem;
        }
        return null;
    }
    public void Load()
    {
        itemImage.sprite = item.Icon;
        itemAmountTxt.SetText((item.Amount > 1) ? item.Amount.ToString() : "", true);
    }


}
