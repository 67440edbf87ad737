/*
 * Drives the crafting panel: it lists the recipes unlocked at the player's level for the active
 * tab, tracks the hovered recipe, and runs the timed craft that consumes ingredients and adds the
 * product. Each frame, Update advances the craft in Crafting, refreshes the button hints, and
 * reads the hovered list entry into selectedItem, but only while the panel is shown or a cooking
 * action runs. A craft starts through CraftItem and CraftNow, which validate the recipe and set
 * Player.isCrafting. Crafting then fills GameLoadingBar to 100 and calls AddItem, and either
 * repeats for craft-all or ends in StopCraftingNow. Most availability and validation checks read
 * itemList, so they only see recipes loaded for the current tab.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Common;
using static Common.Helper;

public class CraftingManager : MonoBehaviour
{
    /// <summary>
    /// Set in OnEnable, so it points at the most recently enabled instance.
    /// </summary>
    public static CraftingManager instance;

    [Header("Referances")]
    [SerializeField]
    private CanvasGroup canvas;
    [SerializeField]
    private TextMeshProUGUI txtPanelTitle;
    [SerializeField]
    private Image InstructionsBgImage;
    [SerializeField]
    private TextMeshProUGUI InstructionsText;
    [SerializeField]
    private RandomAudioPlayer audioPlayer;
    [SerializeField]
    private CraftRequirementsPanelManager reqsPanelMng;

    [SerializeField]
    private GameObject craftItemPrefabObj, ListContentObj;

    [Header("Left Tab Buttons")]
    [SerializeField]
    private Color tabIconActiveColor, tabIconPassiveColor;
    [SerializeField]
    private Button btnTabResources, btnTabTools, btnTabWeapons, btnTabStructures, btnTabFoodsAndDrinks;

    /// <summary>
    /// Rewritten every frame by GetCursorInputs from the hovered list entry, except while crafting,
    /// when it stays fixed on the recipe being crafted.
    /// </summary>
    [HideInInspector]
    public Models.CraftListModel selectedItem;

    /// <summary>
    /// True when the current craft repeats until materials run out; it also halves the craft time
    /// in Crafting.
    /// </summary>
    private bool isCraftingAll;
    /// <summary>
    /// Number of items finished in the current craft run. At zero, failures show a subtitle and
    /// cooking animations empty the hand first; later rounds of a craft-all skip both.
    /// </summary>
    private int totalCraftItems;

    /// <summary>
    /// Seconds left before the requirements popup hides; refreshed to 0.15 while an entry is
    /// hovered.
    /// </summary>
    private float itemInfoTimeLeft;

    private CraftingTabs activeFilterType = CraftingTabs.None;
    /// <summary>
    /// One row per ingredient per recipe, filtered to the active tab; several rows can share a
    /// ParentItemId.
    /// </summary>
    private List<Models.CraftListModel> itemList;

    #region Values to be temporarily assigned
    private int _amount,
        _totalAmountInventory,
        _avaibleAmount,
        _intResult;
    private int? _newAmount;
    private string _stringResult;
    private Item _item,
        _requiredItemData,
        _newAddedItem;
    private CraftListItemManager _activeItem,
        _newItemMngr;
    private List<Models.ItemData>
        _checkSpaceOutput,
        _checkSpaceInput;
    private List<Models.CraftListModel>
        _requireItemList,
        _reqItemList,
        _avaibleCraftItems,
        _newAddedReqItemList;
    /// <summary>
    /// Last recipe shown in the requirements popup, so the popup is only rebuilt when the hovered
    /// recipe changes.
    /// </summary>
    private ItemId lastItemInfoForPopup;
    private IEnumerable<Models.CraftListModel> _itemListRaw;
    #endregion
    private void Awake()
    {
        // Starts the panel hidden and click-through.
        SetOnlyVisible(false);
    }
    private void OnEnable()
    {
        instance = this;
    }
    void Update()
    {
        // The cooking actions hide the panel through SetOnlyVisible(false), so this extra check
        // keeps the craft progressing while the panel is invisible.
        if (IsVisible() ||
            Player.instance.actionType.Equals(ActionType.CookWithStick) ||
            Player.instance.actionType.Equals(ActionType.CookingStandUpLoop))
        {
            Crafting();
            RefreshInstructions();
            GetCursorInputs();
        }
        // Runs every frame so the popup can time out even after the panel closes.
        UpdateForItemInfoPopUp();
    }
    void GetCursorInputs()
    {
        // While crafting, returning here keeps selectedItem on the recipe in progress, even if the
        // cursor moves to another entry.
        if (Player.instance.isCrafting)
        {
            return;
        }
        // Cleared each frame, so selectedItem is null whenever nothing in the list is hovered.
        selectedItem = null;//Selected item reset
        if (CursorController.instance.GetButton() != null)
        {
            _activeItem = CursorController.instance.GetButtonComponent<CraftListItemManager>();
            if (_activeItem != null)
            {
                selectedItem = _activeItem.GetCraftListModel();
                ShowItemInfo(_activeItem);
            }
        }
    }
    private void ShowItemInfo(CraftListItemManager _input)
    {
        // Keeps the popup alive for 0.15 seconds after each frame of hovering, which hides it
        // shortly after the cursor leaves the entry.
        itemInfoTimeLeft = .15f;
        if (lastItemInfoForPopup != _input.GetCraftListModel().ParentItemId)
        {
            lastItemInfoForPopup = _input.GetCraftListModel().ParentItemId;
            reqsPanelMng.ShowPanel(_input.GetCraftListModel(), _input.GetRequiredItems());
        }
        // Moves the popup to the cursor every frame, even when its content is not rebuilt.
        CursorController.instance.SetAnchorToCursor(ref reqsPanelMng.panelRectTransform, reqsPanelMng.panelRectTransform);
    }
    void UpdateForItemInfoPopUp()
    {
        // Unscaled time lets the popup expire even when the game's time scale is zero.
        itemInfoTimeLeft -= Time.unscaledDeltaTime;
        reqsPanelMng.gameObject.SetActive(itemInfoTimeLeft > 0 && IsVisible());
    }
    public void CraftItem(bool craftAll = false)
    {
        if (Player.instance.IsSuitableForCraftingOrBuilding(true))
        {
            // Resets the counter so a new run shows failure subtitles and the first-item cooking
            // behaviour again.
            totalCraftItems = 0;
            CraftNow(craftAll);
        }
        else
        {
            // The refusal subtitle only appears when a real recipe is hovered.
            if (selectedItem != null && !selectedItem.ParentItemId.Equals(ItemId.None))
            {
                SubTitleManager.instance.Show(Keyword.ICantDoThatRightNow, true, 0);
            }
        }
    }
    private void CraftNow(bool craftAll = false)
    {
        if (selectedItem == null ||
            selectedItem.ParentItemId.Equals(ItemId.None))
        {
            return;
        }
        // Ignores the request while a craft is already running.
        if (!Player.instance.isCrafting)
        {
            if (CheckValidations(selectedItem.parentItemTypeId == ItemType.Structure))
            {
                // Craft-all mode is stored only after validation passes.
                isCraftingAll = craftAll;
                Player.instance.isCrafting = true;
                canvas.blocksRaycasts = false;
                // Hides the bar and resets it to 0 of 100. On the next frame Crafting sees the bar
                // hidden with a value under 100, shows it and starts the animation.
                GameLoadingBar.instance.SetVisible(false, 100, 0);
            }
            else
            {
                // A failed check ends the run, including the later rounds of a craft-all once
                // materials run out.
                StopCraftingNow();
            }
        }
    }
    private bool CheckValidations(bool isBuilding)
    {
        // Structures skip every check here; placing them is handled by BuildingPlacer.
        if (!isBuilding)//If we do not craft to build
        {
            if (GetItemAvaibleAmount(selectedItem.ParentItemId).Equals(0))
            {
                // In craft-all after at least one item, running out of materials ends the run
                // without a subtitle.
                if (!isCraftingAll ||
                    totalCraftItems.Equals(0))
                {
                    SubTitleManager.instance.Show(Keyword.IDontHaveAllRequirements, true, 0);
                }
                return false;
            }
            // Fails only when a tool or station is needed (a specific item id or a positive type
            // id) and the player neither has it nor is near it.
            if (!Player.instance.IsHaveOrNearThatItem(
                selectedItem.RequiredItemId, selectedItem.RequiredItemTypeId, totalCraftItems, true) &&
                (!selectedItem.RequiredItemId.Equals(ItemId.None) || selectedItem.RequiredItemTypeId > 0))//Need tool
            {
                // A requirement given only by type id gets the generic message.
                if (selectedItem.RequiredItemId.Equals(ItemId.None))
                {
                    SubTitleManager.instance.Show(Keyword.IDontHaveAllRequirements, true, 0);
                    return false;
                }
                _requiredItemData = Cache.GetItem(selectedItem.RequiredItemId);
                // A required structure produces a message asking the player to go near it, filled
                // with that structure's translated, lowercase name.
                if (_requiredItemData.ItemType.Equals(ItemType.Structure))
                {
                    SubTitleManager.instance.Show(
                        string.Format(Helper.Translate(Keyword.IHaveToBeNear), Helper.Translate(_requiredItemData.TitleKeywordId).ToLower()), 0);
                }
                else
                {
                    // Required ids not listed below show no subtitle but still fail the check.
                    switch (selectedItem.RequiredItemId)
                    {
                        case ItemId.BasicStoneKnife:
                            SubTitleManager.instance.Show(Keyword.INeedKnife, true, 0);
                            break;
                        case ItemId.BasicStoneHammer:
                            SubTitleManager.instance.Show(Keyword.INeedHammer, true, 0);
                            break;
                        case ItemId.FiringCampFire:
                            SubTitleManager.instance.Show(Keyword.INeedCampfire, true, 0);
                            break;
                        case ItemId.CookingGrill:
                            SubTitleManager.instance.Show(Keyword.INeedCookingGrill, true, 0);
                            break;
                    }
                }
                return false;
            }
            // The recipe's ingredients and amounts, which leave the inventory when crafted.
            _checkSpaceOutput =
                itemList.Where(x => x.ParentItemId.Equals(selectedItem.ParentItemId))
                .Select(x => new Models.ItemData { Id = x.ChildItemId, Amount = x.InputAmount }).ToList();

            // The crafted product and its output amount, which enters the inventory.
            _checkSpaceInput = new List<Models.ItemData> {
                            new Models.ItemData {
                                Id = selectedItem.ParentItemId, Amount = selectedItem.OutputAmount} };

            // The space check is given both lists, ingredients first and the product second.
            if (!Inventory.instance.IsThereEnoughSpaceFor(_checkSpaceOutput, _checkSpaceInput))
            {
                SubTitleManager.instance.Show(Keyword.INeedFreeSpaceInTheInventory, true, 0);
                return false;
            }
        }
        return true;
    }
    public void Stop()
    {
        StopCraftingNow();
        // Puts the previously held item back in the player's hands after the craft animation
        // changed them.
        Player.instance.CarryItem(Player.instance.selectedItem, true, true);//Return Holding
        ShowPanel();
    }
    public void LoadAvaibleItems()
    {
        if (activeFilterType.Equals(CraftingTabs.None))
        {
            activeFilterType = CraftingTabs.Resources;
            btnTabResources.onClick.Invoke();
        }
        // Destroys the current list entries before rebuilding them.
        ClearGameObject(ref ListContentObj);

        //This is for item info popup
        lastItemInfoForPopup = ItemId.None;

        // Only recipes unlocked at the player's level and flagged visible in the panel are listed.
        _itemListRaw = Cache.GetAvaibleCraftItems(PlayerData.instance.Level).Where(x => x.IsVisibleInPanel == true);
        switch (activeFilterType)
        {
            case CraftingTabs.Resources:
                itemList = _itemListRaw.Where(x => x.parentItemTypeId.Equals(ItemType.Resource)).ToList();
                break;
            case CraftingTabs.Tools:
                itemList = _itemListRaw.Where(x => x.parentItemTypeId.Equals(ItemType.Tool)).ToList();
                break;
            case CraftingTabs.Weapons:
                itemList = _itemListRaw.Where(x => x.parentItemTypeId.Equals(ItemType.Weapon)).ToList();
                break;
            case CraftingTabs.Structures:
                itemList = _itemListRaw.Where(x => x.parentItemTypeId.Equals(ItemType.Structure)).ToList();
                break;
            case CraftingTabs.FoodsAndWaters:
                itemList = _itemListRaw.Where(x => x.parentItemTypeId.Equals(ItemType.Food) ||
                                            x.parentItemTypeId.Equals(ItemType.Water)).ToList();
                break;
        }
        // Keeps the first row for each product, giving one list entry per recipe; the full
        // ingredient rows are passed to each entry separately.
        _avaibleCraftItems = itemList.GroupBy(g => new { Id = g.ParentItemId }).Select(x => x.FirstOrDefault()).ToList();

        foreach (var _item in _avaibleCraftItems)
        {
            _newItemMngr = Instantiate(craftItemPrefabObj, ListContentObj.transform).GetComponent<CraftListItemManager>();
            _newAddedItem = Cache.GetItem(_item.ParentItemId);
            _newAddedReqItemList = itemList.Where(x => x.ParentItemId.Equals(_item.ParentItemId)).ToList();
            // The entry's label includes the "New" tag and the craftable count from GetItemName.
            _newItemMngr.Load(_newAddedItem.Icon, GetItemName(_item), _newAddedItem.ItemTypeKeywordId, _item, _newAddedReqItemList);
        }
    }
    public void PlayAudio(SoundType soundType, bool isSingle = true, bool loop = true)
    {
        // Sound plays only while crafting, building or repairing; calls at other times are
        // ignored.
        if (Player.instance.isCrafting ||
            BuildingManager.instance.IsBuildingRunning() ||
            RepairPointManager.instance.IsRepairingRunning())
        {
            audioPlayer.Play(soundType, true, isSingle, loop);
        }
    }
    public void StopAudio()
    {
        audioPlayer.Stop();
    }
    /// <summary>
    /// Adds the product without consuming ingredients or checking tools or space, and reports one
    /// craft to the quest system whatever the output amount.
    /// </summary>
    public void _CheatCraftItem()
    {
        Inventory.instance.AddItem(selectedItem.ParentItemId, selectedItem.OutputAmount, true);
        PlayerData.instance.AddItemToCraftingHistory(selectedItem.ParentItemId);
        QuestManager.instance.Craft(selectedItem.ParentItemId, 1);
        SoundManager.instance.GameAudioPlayer.Play(SoundType.GrabItem, true, false, false);
    }
    private void Crafting()
    {
        if (!Player.instance.isCrafting)
        {
            return;
        }
        // Non-structure recipes use the timed progress bar; structures are handed straight to
        // placement.
        if (!selectedItem.parentItemTypeId.Equals(ItemType.Structure))
        {
            if (GameLoadingBar.instance.Value < 100)
            {
                // Fills the bar so it reaches 100 in TimeSec seconds, or half that in craft-all.
                // For example, TimeSec 4 adds 25 per second alone, but 50 per second in craft-all,
                // which finishes in 2 seconds.
                GameLoadingBar.instance.Value +=
                    Time.deltaTime * (1 / (selectedItem.TimeSec * (isCraftingAll ? .5f : 1))) * 100;
                if (GameLoadingBar.instance.Value > 100)
                {
                    GameLoadingBar.instance.Value = 100;
                }
                // The hidden bar marks the first frame of a craft, so the animation starts once
                // per item.
                if (!GameLoadingBar.instance.IsVisible())
                {
                    GameLoadingBar.instance.SetVisible(true);
                    PlayItemCraftAnimation();
                }
            }
            else
            {
                // The visibility check means the finished item is added only once; each branch
                // below then hides or resets the bar.
                if (GameLoadingBar.instance.IsVisible())
                {
                    if (AddItem())
                    {
                        totalCraftItems++;
                        if (isCraftingAll)
                        {
                            // Cleared so CraftNow accepts the next round, after the list is
                            // reloaded with the new counts that CheckValidations reads.
                            Player.instance.isCrafting = false;
                            LoadAvaibleItems();
                            CraftNow(isCraftingAll);
                        }
                        else
                        {
                            StopCraftingNow();
                        }
                        // With object lifetime on, each finished item uses up the required tool,
                        // by specific id or otherwise by type.
                        if (SettingsManager.instance.gameSetting.objectLifetime.Equals(OnOffNull.On))
                        {
                            if (!selectedItem.RequiredItemId.Equals(ItemId.None))
                            {
                                Player.instance.UseItemById((int)selectedItem.RequiredItemId);
                            }
                            else if (selectedItem.RequiredItemTypeId > 0)
                            {
                                Player.instance.UseItemByTypeId(Common.Converter.ToInt32(selectedItem.RequiredItemTypeId));
                            }
                        }
                    }
                    else//Not enough space in inventory
                    {
                        // AddItem returned false, so the run ends with the player's hands emptied.
                        Player.instance.EmptyHand(false, true, true);
                        StopCraftingNow();
                    }
                }
            }
        }
        else
        {
            // Structures are not crafted here: a one-unit model is spawned under the island and
            // handed to BuildingPlacer, and the panels close.
            Item _input = new Item(selectedItem.ParentItemId, 1);
            GameObject _model = Instantiate(_input.Model, Player.instance.ActiveZoneManager.islandManager.transform);
            _model.GetComponent<ItemBase>().item = _input;
            BuildingPlacer.instance.model = _model;
            PanelsManager.instance.HidePanels();
        }
    }
    private void StopCraftingNow()
    {
        GameLoadingBar.instance.SetVisible(false);
        Player.instance.isCrafting = false;
        // Raycasts come back only if the panel is still shown; when a cooking action had hidden
        // it, it stays click-through.
        canvas.blocksRaycasts = IsVisible();
        totalCraftItems = 0;
        Player.instance.SetActionType(ActionType.None);
        // Reloads the list so the amounts reflect the ingredients just used.
        LoadAvaibleItems();
        Player.instance.GetLastSelectedSlot();
        StopAudio();

    }
    private bool AddItem()
    {
        _reqItemList = itemList.Where(x => x.ParentItemId.Equals(selectedItem.ParentItemId)).ToList();

        // Ingredients are removed first; the product is added only if that succeeds.
        if (Inventory.instance.UseItems(
            Models.ItemData.ToList(_reqItemList)))
        {
            _intResult = Inventory.instance.AddItem(selectedItem.ParentItemId, selectedItem.OutputAmount, true);
            // A positive result marks a successful add and is treated below as a 1-based inventory
            // slot number.
            if (_intResult > 0)
            {
                LoadAvaibleItems();
                // The player holds the product after a single craft, or after the last item of a
                // craft-all, not between rounds.
                if (!isCraftingAll || (isCraftingAll && GetItemAvaibleAmount(selectedItem.ParentItemId) == 0))
                {
                    // A result within the main slot capacity selects that slot, and the item is
                    // fetched from index result - 1. Otherwise the previous slot is restored.
                    if (_intResult <= PlayerData.instance.MainSlotCapacity)
                    {
                        Player.instance.selectedSlotIndex = _intResult;
                        Player.instance.selectedItem =
                            Inventory.instance.GetItemByIndex(Player.instance.selectedSlotIndex - 1);
                    }
                    else
                    {
                        Player.instance.GetLastSelectedSlot();
                    }
                    Player.instance.CarryItem(Player.instance.selectedItem, true, true);
                }
                PlayerData.instance.AddItemToCraftingHistory(selectedItem.ParentItemId);
                // Quests count the full output amount, so a recipe producing 3 counts 3.
                QuestManager.instance.Craft(selectedItem.ParentItemId, selectedItem.OutputAmount);
                SoundManager.instance.GameAudioPlayer.Play(SoundType.GrabItem, true, false, false);

                return true;
            }

        }
        return false;
    }
    private string GetItemName(Models.CraftListModel item)
    {
        _stringResult = Helper.Translate(Cache.GetItem(item.ParentItemId).TitleKeywordId);
        // Recipes the player has never crafted get a translated "New" tag.
        if (!PlayerData.instance.CraftedItemIds.Contains(item.ParentItemId))
        {
            _stringResult += "  (" + Helper.Translate(Keyword.New) + ")";
        }
        _stringResult += GetItemAvaibleAmountStr(item.ParentItemId);
        return _stringResult;
    }
    private int GetItemAvaibleAmount(ItemId itemId)
    {
        _item = Cache.GetItem(itemId);
        // Structures always report 1, so they pass the availability check and show " [1]" in the
        // list.
        if (_item.ItemType.Equals(ItemType.Structure))
        {
            return 1;
        }
        _newAmount = null;
        // Each ingredient row limits how many times the recipe can run; the lowest limit wins.
        _requireItemList = itemList.Where(i => i.ParentItemId.Equals(itemId)).ToList();
        foreach (Models.CraftListModel i in _requireItemList)
        {
            _totalAmountInventory = Inventory.instance.GetTotalAmountOf(i.ChildItemId);
            // Integer division: 7 of an ingredient needing 3 per craft allows 2 crafts.
            _avaibleAmount = _totalAmountInventory / i.InputAmount;
            // Any ingredient allowing zero crafts makes the whole recipe unavailable.
            if (_avaibleAmount == 0)
            {
                _newAmount = 0;
                break;
            }

            // While _newAmount is still null this comparison is false, so the first ingredient
            // falls through to the null branch.
            if (_avaibleAmount < _newAmount)
            {
                _newAmount = _avaibleAmount;
            }
            else if (_newAmount == null)
            {
                _newAmount = _avaibleAmount;
            }
        }

        // A recipe with no ingredient rows in itemList counts as 0, as does a product not in the
        // active tab's list.
        if (_newAmount == null) return 0;
        // Converts crafts into product count. With 10 wood at 3 each and 5 stone at 2 each, the
        // limits are 3 and 2, so 2 crafts at output 2 give 4.
        return (int)_newAmount * _requireItemList.First().OutputAmount;

    }
    private string GetItemAvaibleAmountStr(ItemId itemId)
    {
        _amount = GetItemAvaibleAmount(itemId);
        // Zero or less shows no bracket at all.
        if (_amount <= 0) return "";
        return " [" + _amount.ToString() + "]";
    }
    private void PlayItemCraftAnimation()
    {
        PlayCraftingAnimation(selectedItem);
    }
    public void PlayCraftingAnimation(Models.CraftListModel craftListModel)
    {
        switch (craftListModel.AnimationTypeId)
        {
            case AnimationType.HammeringLow:
                Player.instance.SetActionType(ActionType.HammeringLow);
                StartCoroutine(HoldItems(craftListModel));
                break;
            case AnimationType.CraftGround:
                Player.instance.SetActionType(ActionType.CraftGround);
                StartCoroutine(HoldItems(craftListModel));
                break;
            case AnimationType.CraftStandUp:
                Player.instance.SetActionType(ActionType.CraftStandUp);
                StartCoroutine(HoldItems(craftListModel));
                break;
            case AnimationType.CookingWithStickStart:
                SetOnlyVisible(false);
                Player.instance.SetActionType(ActionType.CookWithStick);
                // On the first item the hand is emptied and holding the tools waits 3.6 seconds;
                // later rounds of a craft-all hold them at once.
                if (totalCraftItems.Equals(0))
                {
                    Player.instance.EmptyHand();
                    StartCoroutine(HoldItems(craftListModel, 3.6f));
                }
                else
                {
                    StartCoroutine(HoldItems(craftListModel));
                }
                break;
            case AnimationType.CookingStandUpLoop:
                SetOnlyVisible(false);
                Player.instance.SetActionType(ActionType.CookingStandUpLoop);
                if (totalCraftItems.Equals(0))
                {
                    Player.instance.EmptyHand();
                }
                StartCoroutine(HoldItems(craftListModel));
                break;
        }
    }
    private IEnumerator HoldItems(Models.CraftListModel _model, float delayTimeSec = 0)
    {
        // After the delay, holding is skipped if the craft was stopped in the meantime.
        yield return new WaitForSeconds(delayTimeSec);
        if (Player.instance.isCrafting)
        {
            Player.instance.HoldItemInHands(_model.RightHandItemId, true, true);//Right Hand
            Player.instance.HoldItemInHands(_model.LeftHandItemId, false, false);//Left Hand
        }

    }
    public void ShowPanel()
    {
        if (!IsVisible())
        {
            // Closes other panels first, then rebuilds the list before showing it.
            PanelsManager.instance.HidePanels();
            LoadAvaibleItems();
            SetOnlyVisible(true);
            InteractionPointer.instace?.StopPointer();
            SoundManager.instance.UIAudioPlayer.Play(SoundType.ViewBagOpen);
            CursorController.instance.SetVisible(true);
        }
    }
    public void SetOnlyVisible(bool isVisible)
    {
        canvas.alpha = isVisible ? 1 : 0;
        canvas.blocksRaycasts = isVisible;
        // Always hides the cursor, even when showing; ShowPanel turns it back on afterwards.
        CursorController.instance.SetVisible(false);
    }
    public void HidePanel()
    {
        SetOnlyVisible(false);
        InteractionPointer.instace?.StartPointer();
        CursorController.instance.SetVisible(false);
        SoundManager.instance.UIAudioPlayer.Play(SoundType.ViewBagOpen);
        // Closing mid-craft stops the craft and restores the held item.
        if (Player.instance.isCrafting)
        {
            StopCraftingNow();
            Player.instance.CarryItem(Player.instance.selectedItem, true, true);//Return Holding
        }
    }
    void RefreshInstructions()
    {
        // While crafting, only the stop hint is shown.
        if (Player.instance.isCrafting)
        {
            Helper.SetTextMeshProUGUI(string.Format("{0}",
                GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.StopInteraction,
                Buttons.UIBack)), ref InstructionsBgImage, ref InstructionsText);
        }
        else
        {
            Helper.SetTextMeshProUGUI(string.Format("{0}   {1}   {2}   {3}",
                GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.Create,
                    Buttons.UIMainAction),
                GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.CreateAll,
                    Buttons.UISideAction),
                GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.ScrollInteraction, Buttons.VerticalScroll),
                GetInteractionText(Keyword.OnlyButtonAndAction, Keyword.CloseInteraction,
                Buttons.UIBack)),
                ref InstructionsBgImage, ref InstructionsText);
        }
    }
    public bool IsVisible()
    {
        // Visibility is read from the canvas alpha, which SetOnlyVisible sets to 0 or 1.
        return canvas.alpha > 0;
    }
    public void OnFilterTabCliked(int filterTypeId)
    {
        // The integer is cast straight to CraftingTabs, so callers pass that enum's underlying
        // value.
        activeFilterType = (CraftingTabs)filterTypeId;
        // Every tab icon is set passive, then only the active tab is highlighted below.
        btnTabResources.transform.GetChild(0).GetComponent<Image>().color = tabIconPassiveColor;
        btnTabTools.transform.GetChild(0).GetComponent<Image>().color = tabIconPassiveColor;
        btnTabWeapons.transform.GetChild(0).GetComponent<Image>().color = tabIconPassiveColor;
        btnTabStructures.transform.GetChild(0).GetComponent<Image>().color = tabIconPassiveColor;
        btnTabFoodsAndDrinks.transform.GetChild(0).GetComponent<Image>().color = tabIconPassiveColor;
        switch (activeFilterType)
        {
            case CraftingTabs.Resources:
                txtPanelTitle.SetText(Helper.Translate(Keyword.CraftingPanelFilterTitleResources));
                btnTabResources.transform.GetChild(0).GetComponent<Image>().color = tabIconActiveColor;
                break;
            case CraftingTabs.Tools:
                txtPanelTitle.SetText(Helper.Translate(Keyword.CraftingPanelFilterTitleTools));
                btnTabTools.transform.GetChild(0).GetComponent<Image>().color = tabIconActiveColor;
                break;
            case CraftingTabs.Weapons:
                txtPanelTitle.SetText(Helper.Translate(Keyword.CraftingPanelFilterTitleWeapons));
                btnTabWeapons.transform.GetChild(0).GetComponent<Image>().color = tabIconActiveColor;
                break;
            case CraftingTabs.Structures:
                txtPanelTitle.SetText(Helper.Translate(Keyword.CraftingPanelFilterTitleStructures));
                btnTabStructures.transform.GetChild(0).GetComponent<Image>().color = tabIconActiveColor;
                break;
            case CraftingTabs.FoodsAndWaters:
                txtPanelTitle.SetText(Helper.Translate(Keyword.CraftingPanelFilterTitleFoodAndWater));
                btnTabFoodsAndDrinks.transform.GetChild(0).GetComponent<Image>().color = tabIconActiveColor;
                break;
        }
        // Rebuilds the list for the new tab; CheckValidations, AddItem and GetItemAvaibleAmount
        // read this new list afterwards.
        LoadAvaibleItems();
        SoundManager.instance.UIAudioPlayer.Play(SoundType.MenuHover);
    }
}
