/*
 * Shows the contents of an item list in a cursor-driven panel and moves those items into the
 * player's inventory. ShowPanel stores the caller's list, the source ItemBase and the world
 * object, builds one ViewBagItem slot per stocked item and makes the canvas visible. While the
 * panel is open, Update tracks which slot the cursor is over. Take and LootAll pull items out
 * through ViewBagItem.TakeItem and pass them to PickupManager. A slot calls back into RemoveItem
 * when its stack runs out, and once the list is empty the world object is disabled or destroyed
 * and the panel hides.
 */
using Common;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ViewBag : MonoBehaviour
{
    #region Definitions
    /// <summary>
    /// Set in OnEnable, so the most recently enabled ViewBag is the one that slots and other
    /// classes reach.
    /// </summary>
    public static ViewBag instance;
    [Header("Referances")]
    [SerializeField] CanvasGroup canvas;
    [SerializeField] GameObject InnerPanel;
    [SerializeField] Image instractionPanel;
    [SerializeField] TextMeshProUGUI instractionText;
    [SerializeField] GameObject ViewBagItemPrefab;
    [SerializeField] RectTransform ViewBagRectTrans;
    [SerializeField] TextMeshProUGUI panelTitleText;
    /// <summary>
    /// PanelHeights needs at least three entries, because ResizePanel reads index 0, 1 or 2
    /// depending on the item count.
    /// </summary>
    [Header("Settings")]
    [SerializeField] List<float> PanelHeights;
    #endregion Definitions

    /// <summary>
    /// Holds the same list object that was passed to ShowPanel, so entries removed here are also
    /// removed from the caller's list.
    /// </summary>
    [HideInInspector] public List<Item> itemList;
    private ItemBase itemBase;

    private GameObject viewingObject;
    private GameObject _itemObj;
    private Item _item;
    private ItemBase[] _itemBaseList;
    private InteractionInfo _info;
    private List<Item> _lootedItemsList;
    private List<Item> _deleteList;
    /// <summary>
    /// activeItem is the slot under the cursor in the current frame, or null if there is none.
    /// </summary>
    private ViewBagItem activeItem, _vbItem;
    private ViewBagItem[] _slots;

    private void Awake()
    {
        // The panel starts hidden and does not catch clicks; IsVisible reads only this alpha.
        canvas.alpha = 0;
        canvas.blocksRaycasts = false;
    }
    [RuntimeInitializeOnLoadMethod]
    private void OnEnable()
    {
        instance = this;
    }
    private void Update()
    {
        HidePanelWhenPlayerFarAway();
        // The movement check runs first, so a panel that closes in this frame does not also
        // process cursor input.
        if (IsVisible()) // viewbag is open
        {
            HintManager.instance.LockWorking();
            GetCursorInput();
        }
    }

    /// <summary>
    /// Kursor texte değip textben cekilen değeri aktif kabul ediyoruz
    /// yeni basılan itemi aktif olarak cekiyoruz.
    /// </summary>
    void GetCursorInput()
    {
        // Reset every frame so that Take acts only on the slot the cursor is over right now; with
        // no hovered slot, Take returns early.
        activeItem = null;

        // Kursor herhangi bie butona denk geldimi
        if (CursorController.instance.GetButton() != null)
        {
            activeItem = CursorController.instance.GetButtonComponent<ViewBagItem>();
            if (activeItem && activeItem.item.Id != ItemId.None)
            {
                if (QuestManager.instance.IsQuestItem(activeItem.item.Id) == true)
                {
                    // The translated quest label is written onto the item itself before the info
                    // text is built, so the item keeps the label afterwards.
                    activeItem.item.SpecialInfo = Helper.Translate(Keyword.QuestItem);
                }
                CursorController.instance.ShowItemInfo(Helper.GetItemRichInfoText(activeItem.item, 0, false));
            }
        }
    }

    /// <summary>
    /// Envanterde ki herhangi bir body un içindeki ItemBase niteliğini sildiriyoruz
    /// </summary>
    internal void RemoveItem(ItemId _itemId, bool removeObjectToo)
    {
        for (int i = 0; i < itemList.Count; i++)
        {
            // Only the first entry with a matching Id is removed; the break also stops the loop
            // before RemoveAt can shift the remaining indices.
            if (itemList[i].Id.Equals(_itemId))
            {
                itemList.RemoveAt(i);
                if (removeObjectToo && viewingObject != null)
                {
                    // Every ItemBase child with this id under the viewed object is destroyed, not
                    // only the first one found.
                    _itemBaseList = viewingObject.GetComponentsInChildren<ItemBase>();
                    for (int ib = 0; ib < _itemBaseList.Length; ib++)
                    {
                        if (_itemBaseList[ib].itemId == _itemId)
                        {
                            Destroy(_itemBaseList[ib].gameObject);
                        }
                    }
                }
                break;
            }
        }
        // Runs even when no entry matched, so the empty check follows every call.
        DestroyObjWhenEmpty();
    }
    public void Take(bool isAll)
    {
        if (activeItem == null || activeItem.item.Id == ItemId.None)
            return;

        // isAll takes the whole stack and false takes one unit, although gold is always taken
        // whole.
        _item = activeItem.TakeItem(isAll);
        if (_item != null)
        {
            // Toplanan itemları topla sirayla hint paneline gönder
            PickupManager.instance.PickupItem(_item);
        }
    }
    public void LootAll()
    {
        // A fresh list on each call means PickupManager receives only this call's loot.
        _lootedItemsList = new List<Item>();

        // Collects the slots that currently exist under this object, each one built by LoadPanel.
        _slots = GetComponentsInChildren<ViewBagItem>();
        for (int i = 0; i < _slots.Length; i++)
        {
            _item = _slots[i].TakeItem(true);
            if (_item != null)
            {
                _lootedItemsList.Add(_item);
            }
        }
        // Toplanan itemları topla sirayla hint paneline gönder
        PickupManager.instance.PickupItems(_lootedItemsList);
    }
    private void LoadInstractions()
    {
        // İmleç menüsünde gözüken eylemleri sırayla dizdiriyoruz
        Helper.SetTextMeshProUGUI(string.Format("{0}    {1}    {2}    {3}",
            Helper.GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.Take, Buttons.UIMainAction),
            Helper.GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.QuickActionInteraction, Buttons.UISideAction),
            Helper.GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.TakeAll, Buttons.Roll),
            Helper.GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.CloseInteraction, Buttons.UIBack)), ref instractionPanel, ref instractionText);
    }
    private void LoadPanel(List<Item> _itemList)
    {
        // Steps run as clear, resize, then build. The resize counts zero-amount items too, so four
        // items with one of them at zero still get PanelHeights[1].
        ClearPanel();
        ResizePanel(_itemList);
        _deleteList = new List<Item>();
        for (int i = 0; i < _itemList.Count; i++)
        {
            _item = _itemList[i];
            // An item with an amount of zero or less gets no slot.
            if (_item.Amount > 0)
            {
                _itemObj = Instantiate(ViewBagItemPrefab, InnerPanel.transform);
                _itemObj.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                _vbItem = _itemObj.GetComponent<ViewBagItem>();
                _vbItem.item = _item;
                _vbItem.slot = _itemObj;
                _vbItem.Load();
            }
            else
            {
                // listede ki itemlerin sayısı 0 kalmişsa bu item listeden silinmesi gerek
                // 3 gün boyunca süren rezil "sayıyı düşüren vs vs" itemlerin listeden silinmemesinden
                // kaynaklanıyordu.
                _deleteList.Add(_item);
            }
        }
        // Removal waits until after the loop so that indices do not shift while the loop is still
        // iterating.
        foreach (Item _delItem in _deleteList)
        {
            _itemList.Remove(_delItem);
        }
    }
    private void ResizePanel(List<Item> _itemList)
    {
        // Example: 3 items pick PanelHeights[0], 5 items pick [1], and 7 items pick [2].
        if (_itemList.Count <= 3)
        {
            ViewBagRectTrans.sizeDelta = new Vector2(ViewBagRectTrans.sizeDelta.x, PanelHeights[0]);
        }
        else if (_itemList.Count <= 6)
        {
            ViewBagRectTrans.sizeDelta = new Vector2(ViewBagRectTrans.sizeDelta.x, PanelHeights[1]);
        }
        else
        {
            ViewBagRectTrans.sizeDelta = new Vector2(ViewBagRectTrans.sizeDelta.x, PanelHeights[2]);
        }
    }
    private void ClearPanel()
    {
        foreach (Transform child in InnerPanel.transform)
        {
            // Unity destroys these objects at the end of the frame, so the old slots are still
            // children for the rest of this frame.
            Destroy(child.gameObject);
        }
    }
    public void ShowPanel(ref List<Item> _sourceItems, ItemBase _itemBase, string _title, GameObject obj = null)
    {
        viewingObject = obj;
        itemList = _sourceItems;
        itemBase = _itemBase;
        // With a null list nothing is shown, but viewingObject, itemList and itemBase have already
        // been overwritten.
        if (itemList != null)
        {
            // An empty list is never displayed and goes straight to the cleanup in
            // DestroyObjWhenEmpty.
            if (itemList.Count > 0)
            {
                LoadPanel(itemList);
                LoadInstractions();
                canvas.alpha = 1;
                canvas.blocksRaycasts = true;
                panelTitleText.SetText(_title, true);

                // The interaction pointer is stopped while the panel is open, and HidePanel starts
                // it again.
                InteractionPointer.instace?.StopPointer();

                SoundManager.instance.UIAudioPlayer.Play(SoundType.ViewBagOpen, isDefault: true);
                CursorController.instance.SetVisible(true);
            }
            else
                DestroyObjWhenEmpty();
        }
    }
    public GameObject GetViewingObject()
    {
        return viewingObject;
    }
    public void HidePanel()
    {
        canvas.alpha = 0;
        canvas.blocksRaycasts = false;

        InteractionPointer.instace?.StartPointer();

        CursorController.instance.SetVisible(false);

        SoundManager.instance.UIAudioPlayer.Play(SoundType.ViewBagOpen, isDefault: true);

        ClearPanel();
    }
    public bool IsVisible()
    {
        // The exact comparison works because this class only ever sets the alpha to 0 or 1.
        return canvas.alpha == 1;
    }
    private void DestroyObjWhenEmpty()
    {
        // Objeyi kapat
        if (itemList.Count == 0 && viewingObject != null)
        {
            // The source is first hidden from the pointer, then handled by kind: an NPC stays in
            // the world with its interaction disabled, crabs and chests are deactivated, and
            // anything else is destroyed.
            itemBase.hidenForPointer = true;

            if (itemBase.item.ItemType.Equals(ItemType.NPC))
            {
                _info = itemBase.GetComponent<InteractionInfo>();
                if (_info != null)
                    _info.isDisabled = true;
            }
            else if (itemBase.itemId.Equals(ItemId.Crab))
            {
                viewingObject.SetActive(false);
            }
            else if (itemBase.itemId.Equals(ItemId.StorageChest) || itemBase.itemId.Equals(ItemId.TreasureChest))
            {
                viewingObject.SetActive(false);
            }
            else
                Destroy(viewingObject);

            // Paneli kapat
            HidePanel();
        }
    }
    private void HidePanelWhenPlayerFarAway()
    {
        // Closes on any player movement, but only when the panel is tied to a world object.
        if (IsVisible() && viewingObject != null && Player.instance.isMoving)
        {
            HidePanel();
        }
    }
}
