// The Base scene's items: the HUD's pointer, hotbar, inventory, pickup notice, loot bag, crafting, building,
// storage and unlocking panels; the player's item animations; the structures' and tools' parts on their item
// models; and the island's things a few metres from the start point (0, 1, 0): items ahead (+z), the
// owner's stall to the right (+x), the loot bag and the gun's ammunition to the left (-x), the campfire and
// grill behind (-z) with a wall east of them, the tree with the axe back left, the storage box ahead right
// and the locked chest ahead left.
using System.Collections.Generic;
using Common;
using Models;
using StandIn;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static SceneKit;

public static class BaseItems
{
    public static void Build()
    {
        Pointer();
        Hotbar();
        Inventory();
        Loot();
        Crafting();
        Building();
        Storage();
        Unlocking();
        PlayerParts();
        Models();
        Island();
    }

    static Transform Hud => BaseScene.Hud;

    static CanvasGroup Group(string name, Transform parent) => UINode(name, parent).AddComponent<CanvasGroup>().Transparent();

    static Image Picture(string name, Transform parent) => UINode(name, parent).AddComponent<Image>();

    /// <summary>A UI row the cursor can point at: an image with a Button.</summary>
    static Button Row(string name, Transform parent)
    {
        var row = UINode(name, parent);
        row.AddComponent<Image>();
        return row.AddComponent<Button>();
    }

    /// <summary>The pointer over the target and its prompt.</summary>
    static void Pointer()
    {
        var pointer = UINode("InteractionPointer", Hud).AddComponent<InteractionPointer>();
        var panel = Group("Pointer", pointer.transform);
        Set(pointer, "pointerPanel", panel);
        Set(pointer, "pointerImage", panel.gameObject.AddComponent<Image>());
        var info = Group("Info", pointer.transform);
        Set(pointer, "infoPanel", info);
        Set(pointer, "infoPanelBackground", info.gameObject.AddComponent<Image>());
        Set(pointer, "infoPanelText", Text("Text", info.transform));
    }

    /// <summary>The hotbar's slots (the Slot prefab) and the notice of what was picked up; the items' icons.</summary>
    static void Hotbar()
    {
        var icons = new List<CacheManager.ItemSprite>();
        foreach (ItemId id in System.Enum.GetValues(typeof(ItemId)))
            icons.Add(new CacheManager.ItemSprite { itemId = id, sprite = new Sprite { name = id.ToString() } });
        Set(BaseScene.Find<CacheManager>(), "itemSprites", icons);

        var slot = Host.Prefab("Slot", true);
        var slotScript = slot.AddComponent<Slot>();
        Set(slotScript, "rect", slot.transform);
        Set(slotScript, "Icon", Picture("Icon", slot.transform));
        Set(slotScript, "Amount", Text("Amount", slot.transform));
        var lifeBar = UINode("LifeBar", slot.transform);
        Set(slotScript, "lifeBar", lifeBar.transform);
        Set(slotScript, "lifeBarValue", UINode("Value", lifeBar.transform).transform);
        var inventory = UINode("Inventory", Hud).AddComponent<Inventory>();
        inventory.SlotObj = slot;
        inventory.canvas = inventory.gameObject.AddComponent<CanvasGroup>();

        var item = Host.Prefab("PickupItem", true);
        var itemScript = item.AddComponent<PickupManagerItem>();
        itemScript.title = Text("Title", item.transform);
        itemScript.icon = item.AddComponent<Image>();
        var pickup = UINode("PickupManager", Hud).AddComponent<PickupManager>();
        pickup.animator = pickup.gameObject.AddComponent<Animator>();
        pickup.itemPanel = UINode("Items", pickup.transform);
        pickup.itemPrefab = item;
    }

    /// <summary>The rows of the inventory, storage and trade panels, named the name and their number from
    /// the first: each a button on its background, with the item's icon on its own background and its
    /// count.</summary>
    public static List<TradeItemManager> Slots(string name, Transform parent, int count, TradeItemType type, int first = 0)
    {
        var slots = new List<TradeItemManager>();
        for (int i = first; i < first + count; i++)
        {
            var row = Row(name + i, parent);
            var slot = row.gameObject.AddComponent<TradeItemManager>();
            slot.tradeItemType = type;
            Set(slot, "imageBackground", row.GetComponent<Image>());
            Set(slot, "iconBg", Picture("IconBackground", slot.transform));
            Set(slot, "icon", Picture("Icon", slot.transform));
            Set(slot, "countText", Text("Count", slot.transform));
            slots.Add(slot);
        }
        return slots;
    }

    /// <summary>The inventory panel (I), and the panels manager with its tabs (Tab).</summary>
    static void Inventory()
    {
        var sub = UINode("SubInventoryManager", Hud).AddComponent<SubInventoryManager>();
        Set(sub, "canvas", sub.gameObject.AddComponent<CanvasGroup>());
        Set(sub, "titleText", Text("Title", sub.transform));
        Set(sub, "InstructionMesege", Text("Instructions", sub.transform));
        Set(sub, "MainSlots", Slots("Main", sub.transform, 8, TradeItemType.Player, 1));
        Set(sub, "SubSlots", Slots("Sub", sub.transform, 16, TradeItemType.Player, 1));

        var panels = UINode("PanelsManager", Hud).AddComponent<PanelsManager>();
        var tabs = panels.gameObject.AddComponent<TabManager>();
        var tabItems = new List<TabManager.TabItem>();
        foreach (var type in new[] { PanelType.Crafting, PanelType.QuestLog, PanelType.SkillTree })
        {
            var tab = Row(type.ToString(), panels.transform);
            tab.onClick.AddListener(() => panels.ShowPanel(type));
            tabItems.Add(new TabManager.TabItem { tabButton = tab, image = tab.GetComponent<Image>(), rectTrans = (RectTransform)tab.transform });
        }
        Set(tabs, "tabItems", tabItems);
        Set(panels, "AllTabs", tabItems.ConvertAll(t => t.tabButton.gameObject));
    }

    /// <summary>The loot bag's panel: a row per item (the ViewBagItem prefab).</summary>
    static void Loot()
    {
        var row = Host.Prefab("ViewBagItem", true);
        row.AddComponent<Image>();
        row.AddComponent<Button>();
        var rowScript = row.AddComponent<ViewBagItem>();
        Set(rowScript, "itemImage", Picture("Icon", row.transform));
        Set(rowScript, "itemAmountTxt", Text("Amount", row.transform));

        var bag = UINode("ViewBag", Hud).AddComponent<ViewBag>();
        Set(bag, "canvas", bag.gameObject.AddComponent<CanvasGroup>());
        Set(bag, "ViewBagRectTrans", bag.transform);
        Set(bag, "panelTitleText", Text("Title", bag.transform));
        Set(bag, "InnerPanel", UINode("Items", bag.transform));
        Set(bag, "instractionText", Text("Instructions", bag.transform));
        Set(bag, "ViewBagItemPrefab", row);
        Set(bag, "PanelHeights", new List<float> { 150, 250, 350 });
    }

    /// <summary>The crafting panel: the tabs, the list (rows of the CraftListItem prefab) and the
    /// requirements popup.</summary>
    static void Crafting()
    {
        var row = Host.Prefab("CraftListItem", true);
        row.AddComponent<Image>();
        row.AddComponent<Button>();
        var rowScript = row.AddComponent<CraftListItemManager>();
        Set(rowScript, "itemImage", Picture("Icon", row.transform));
        Set(rowScript, "itemNameText", Text("Name", row.transform));
        Set(rowScript, "itemTypeText", Text("Type", row.transform));

        var crafting = UINode("CraftingManager", Hud).AddComponent<CraftingManager>();
        Set(crafting, "canvas", crafting.gameObject.AddComponent<CanvasGroup>());
        Set(crafting, "txtPanelTitle", Text("Title", crafting.transform));
        Set(crafting, "InstructionsText", Text("Instructions", crafting.transform));
        foreach (var (field, tab) in new[] { ("btnTabResources", CraftingTabs.Resources), ("btnTabTools", CraftingTabs.Tools),
                     ("btnTabWeapons", CraftingTabs.Weapons), ("btnTabStructures", CraftingTabs.Structures), ("btnTabFoodsAndDrinks", CraftingTabs.FoodsAndWaters) })
        {
            var button = Row(tab.ToString(), crafting.transform);
            Picture("Icon", button.transform);
            button.onClick.AddListener(() => crafting.OnFilterTabCliked((int)tab));
            Set(crafting, field, button);
        }
        Set(crafting, "ListContentObj", UINode("List", crafting.transform));
        Set(crafting, "craftItemPrefabObj", row);

        var requirements = UINode("Requirements", crafting.transform, false).AddComponent<CraftRequirementsPanelManager>();
        requirements.panelRectTransform = (RectTransform)requirements.transform;
        Set(requirements, "itemNameText", Text("Name", requirements.transform));
        Set(requirements, "itemNeedText", Text("Need", requirements.transform));
        Set(requirements, "itemList", Requirements(requirements.transform));
        Set(crafting, "reqsPanelMng", requirements);
    }

    /// <summary>The rows of what a craft, a building, a repair or an upgrade needs.</summary>
    public static List<CraftRequiredItemManager> Requirements(Transform parent, int count = 4)
    {
        var rows = new List<CraftRequiredItemManager>();
        for (int i = 1; i <= count; i++)
        {
            var row = UINode("Requirement" + i, parent, false).AddComponent<CraftRequiredItemManager>();
            Set(row, "image", row.gameObject.AddComponent<Image>());
            Set(row, "itemNameText", Text("Name", row.transform));
            Set(row, "itemAmountText", Text("Amount", row.transform));
            Set(row, "highlighter", row.gameObject.AddComponent<CanvasGrupHighlighter>());
            rows.Add(row);
        }
        return rows;
    }

    /// <summary>The building panel of a structure left unbuilt, and the placer of a crafted one.</summary>
    static void Building()
    {
        var building = UINode("BuildingManager", Hud).AddComponent<BuildingManager>();
        Set(building, "canvas", building.gameObject.AddComponent<CanvasGroup>());
        Set(building, "TitleText", Text("Title", building.transform));
        Set(building, "instructionText", Text("Instructions", building.transform));
        Set(building, "reqItemList", Requirements(building.transform));

        var placer = UINode("BuildingPlacer", Hud).AddComponent<BuildingPlacer>();
        Set(placer, "model", null);
        Set(placer, "canvas", placer.gameObject.AddComponent<CanvasGroup>());
        Set(placer, "instructionText", Text("Instructions", placer.transform));
    }

    /// <summary>The storage box's panel: its slots and the player's.</summary>
    static void Storage()
    {
        var storage = UINode("StorageBoxManager", Hud).AddComponent<StorageBoxManager>();
        var panel = UINode("Panel", storage.transform, false);
        Set(storage, "panel", panel);
        Set(storage, "TraderNameTitle", Text("Title", panel.transform));
        Set(storage, "InstructionMesege", Text("Instructions", panel.transform));
        Set(storage, "StorageItems", Slots("Box", panel.transform, 10, TradeItemType.Trader, 1));
        Set(storage, "PlayerItems", Slots("Mine", panel.transform, 24, TradeItemType.Player, 1));
    }

    /// <summary>The lock-picking play: three level bars, the two locks sweeping a track and the main bar.</summary>
    static void Unlocking()
    {
        var unlocking = UINode("UnlockingManager", Hud).AddComponent<UnlockingManager>();
        Set(unlocking, "canvas", unlocking.gameObject.AddComponent<CanvasGroup>().Transparent());
        Set(unlocking, "InstructionsText", Text("Instructions", unlocking.transform));
        Set(unlocking, "TopLockSpeedsForLevels", new List<float> { 0.5f, 0.5f, 0.5f });
        Set(unlocking, "BottomLockSpeedsForLevels", new List<float> { 0.5f, 0.5f, 0.5f });
        Set(unlocking, "MainBarSpeedsForLevels", new List<float> { 0.2f, 0.2f, 0.2f });
    }

    /// <summary>The player's search for what is near, and the states and clip events of the item actions.</summary>
    static void PlayerParts()
    {
        var player = BaseScene.Player;
        Set(player.AddComponent<PlayerInteractionManager>(), "nearbyFinderLayers", (LayerMask)LayerMask.GetMask("Default", "Building", "Npc"));
        // What leaves no space to drop an item; rum's alcohol wears off 0.2 a second.
        Set(player.GetComponent<Player>(), "dropPointObstacles", (LayerMask)LayerMask.GetMask("Ground", "Building"));
        Set(player.GetComponent<PlayerForGame>(), "recoveryAlcoholSpeed", 0.02f);

        // Eating and drinking end in the head's layer's empty state.
        var animator = player.GetComponent<Animator>();
        foreach (var pickup in new[] { "Pickup.PickupDefault", "Pickup.PickupRunning", "Pickup.PickupSwimming" })
            Animations.AddEvent(animator, pickup, 0.5f, "Animator_Pickup");
        Animations.AddEvent(animator, "Action.ChopTree", 0.7f, "Animator_WoodCut");
        foreach (var loop in new[] { "Action.CraftGroundLoop", "Action.CraftStandUpLoop", "Action.HammeringLowLoop", "Action.CookWithStickLoop", "Action.FireWithStickLoop", "CookingStandUpLoop" })
            Animations.SetClip(animator, loop, 1, true);
        Animations.SetClip(animator, "Action.FireWithStickStart", 4.5f);
        foreach (var consume in new[] { "Eat", "Drink" })
        {
            Animations.SetClip(animator, consume, 2);
            Animations.AddEvent(animator, consume, 0, "Animator_StartConsuming");
            Animations.AddEvent(animator, consume, 2, "Animator_Consume");
            Animations.AddTransition(animator, consume, Keys.Animator.EmptyState, layer: Keys.Animator.Player.Layers.RightHandWithHead);
        }
        Animations.AddEvent(animator, "Eat", 1, "EatSoundEffect");
    }

    /// <summary>A structure's model: its collider a trigger, so that while it is placed it tells what it
    /// touches (ItemBase.collidingTag).</summary>
    static GameObject Structure(ItemId id)
    {
        var model = BaseScene.Find<CacheManager>().GetItemModel(id);
        model.GetComponent<Collider>().isTrigger = true;
        return model;
    }

    /// <summary>What the item models of the tools and structures hold: the axe's effect, the campfire, the
    /// grill built in place, the storage chest.</summary>
    static void Models()
    {
        var cache = BaseScene.Find<CacheManager>();
        var axe = cache.GetItemModel(ItemId.BasicStoneAxe).AddComponent<BasicStoneAxe>();
        axe.woodEffect = Node("WoodEffect", axe.transform).AddComponent<ParticleSystem>();
        axe.audioPlayer = axe.GetComponent<RandomAudioPlayer>();

        foreach (var id in new[] { ItemId.CampFire, ItemId.FiringCampFire })
        {
            var model = Structure(id);
            var fire = model.AddComponent<CampFire>();
            Set(fire, "itemBase", model.GetComponent<ItemBase>());
            Set(fire, "info", model.GetComponent<InteractionInfo>());
            Set(fire, "audioSource", model.AddComponent<AudioSource>());
            var effects = Node("FireEffects", model.transform, false);
            Set(fire, "fireEffects", effects);
            Set(fire, "fireParticleSystem", Node("Fire", model.transform).AddComponent<ParticleSystem>());
            Set(fire, "navIcon", Node("NavIcon", model.transform, false));
            Set(fire, "fireLight", Node("Light", model.transform).AddComponent<Light>());
            Set(fire, "maxLightRange", 8f);
            Set(fire, "drillSpeed", 50f);
            Set(fire, "delayBeforeBurnDamage", 1f);
            Set(fire, "firstBurningTimeMin", 3);
            Interaction(model, Keyword.BuildInteraction, fire.Interaciton);
            // The flames, shown with the fire's effects once it is lit, a body of their own: what touches
            // them, the fire burns (their collisions forwarded to it). The unlit campfire that the placer
            // carries has none to stand in its way.
            var flames = Node("Flames", effects.transform);
            flames.AddComponent<BoxCollider>().size = Vector3.one * 0.6f;
            flames.AddComponent<Rigidbody>().isKinematic = true;
            flames.AddComponent<CollisionEventBroadcaster>().target = model;
        }

        var grill = Structure(ItemId.CookingGrill);
        var builder = grill.AddComponent<StaticItemBuilder>();
        var cooking = grill.AddComponent<CookingGrill>();
        Set(builder, "itemBase", grill.GetComponent<ItemBase>());
        Set(builder, "info", grill.GetComponent<InteractionInfo>());
        Set(cooking, "itemBase", grill.GetComponent<ItemBase>());
        Set(cooking, "info", grill.GetComponent<InteractionInfo>());
        Set(cooking, "cookingEffects", Node("CookingEffects", grill.transform, false));
        Set(builder, "AfterBuildEvents", Event(cooking.AfterBuildActions));
        Interaction(grill, Keyword.BuildInteraction, builder.Interaction);

        var chest = Structure(ItemId.StorageChest);
        var box = chest.AddComponent<StorageBox>();
        Set(box, "itemBase", chest.GetComponent<ItemBase>());
        chest.GetComponent<ItemBase>().storageItemDatas = new List<ItemData>();
        for (int i = 0; i < 10; i++) chest.GetComponent<ItemBase>().storageItemDatas.Add(new ItemData());
        Interaction(chest, Keyword.UseItemInteraction, box.Open);
    }

    /// <summary>The model's prompt and what it does, in place of being picked up.</summary>
    static void Interaction(GameObject model, Keyword action, UnityAction call)
    {
        var info = model.GetComponent<InteractionInfo>();
        info.Action = action;
        info.Event = Event(call);
    }

    /// <summary>The island's things near the start point, in the island's coordinates (the ground's top at y 1).</summary>
    static void Island()
    {
        // Ahead: wood, branches, food and water, a fire stick and a raw fish.
        Item(ItemId.Wood, new Vector3(0, 1.25f, 3));
        Item(ItemId.Branch, new Vector3(0, 1.25f, 5));
        Item(ItemId.EatableCoconut, new Vector3(0, 1.25f, 7));
        Item(ItemId.DrinkableCoconut, new Vector3(0, 1.25f, 9));
        Item(ItemId.FireStick, new Vector3(0, 1.25f, 11));
        Item(ItemId.RawFish, new Vector3(0, 1.25f, 13));

        // Right: an owner's stall, whose goods are stolen when taken: a coconut and four bottles of rum.
        Item(ItemId.EatableCoconut, new Vector3(5, 1.25f, 0), "StallCoconut").isStealingWhenPickup = true;
        Item(ItemId.BottleOfDrink, new Vector3(7, 1.25f, 0), "StallBottle", 4).isStealingWhenPickup = true;

        // Left: a loot bag.
        var bag = Item(ItemId.TreasureChest, new Vector3(-5, 1.25f, 0), "LootBag");
        bag.DropItemList = new List<Item> { new Item(ItemId.Branch, 3), new Item(ItemId.Wood, 2), new Item(ItemId.RawFish, 1) };
        bag.GetComponent<InteractionInfo>().Action = Keyword.LootIInteraction;
        // Beside the gun (the fights' weapons lie at x -3): its ammunition, two rounds.
        Item(ItemId.Ammunition, new Vector3(-3, 1.25f, 2), null, 2);

        // Behind: the campfire and the grill, both to be built; behind the grill, branches for its building,
        // by it crab meat to cook on it, and east of it a wall.
        Item(ItemId.CampFire, new Vector3(0, 1.25f, -5));
        Item(ItemId.CookingGrill, new Vector3(3, 1.25f, -5));
        Item(ItemId.Branch, new Vector3(3, 1.25f, -7), null, 2);
        Item(ItemId.CrabMeat, new Vector3(5, 1.25f, -5), null, 2);
        Wall(BaseScene.Island, new Vector3(6.5f, 1, -5), new Vector3(1, 2.5f, 2)).gameObject.layer = LayerMask.NameToLayer("Building");

        // Back left: a palm tree, and the stone axe by it.
        var tree = Item(ItemId.PalmTree, new Vector3(-5, 1.25f, -5), "PalmTree");
        var chop = tree.gameObject.AddComponent<TreeObj>();
        Set(chop, "info", tree.GetComponent<InteractionInfo>());
        Set(chop, "itemBase", tree);
        Interaction(tree.gameObject, Keyword.CutInteraction, chop.Interaction);
        Item(ItemId.BasicStoneAxe, new Vector3(-3, 1.25f, -5));

        // Ahead right: the storage box; ahead left: the locked chest, a gold coin in it.
        Item(ItemId.StorageChest, new Vector3(5, 1.25f, 5));
        var chest = Item(ItemId.Lock, new Vector3(-5, 1.25f, 5), "LockedChest");
        var unlock = chest.gameObject.AddComponent<UnlockSystemForItems>();
        var gold = Item(ItemId.Gold, Vector3.zero);
        gold.transform.SetParent(chest.transform, false);
        gold.gameObject.SetActive(false);
        Set(unlock, "info", chest.GetComponent<InteractionInfo>());
        Set(unlock, "mainCollider", chest.GetComponent<Collider>());
        Set(unlock, "activeAfterOpened", gold.gameObject);
        Set(unlock, "passiveAfterOpened", null);
        Set(unlock, "mainRotatingPart", Node("Lid", chest.transform).transform);
        Set(unlock, "animationType", UnlockSystemForItems.UnlockingAnimType.Ground);
        Set(unlock, "openingSpeed", 10f);
        Set(unlock, "maxOpeningAngle", 90f);
        Interaction(chest.gameObject, Keyword.UnlockInteraction, unlock.TryToUnlock);
        chest.GetComponent<InteractionInfo>().SpecialEvent.AddListener(unlock.Open);
    }

    /// <summary>An item on the island (or under the parent given): a copy of its model from CacheManager,
    /// lying still (its collider a trigger, which the pointer finds and the player does not step onto), a
    /// stack of the amount given.</summary>
    public static ItemBase Item(ItemId id, Vector3 position, string name = null, int amount = 0, Transform parent = null)
    {
        var item = Object.Instantiate(BaseScene.Find<CacheManager>().GetItemModel(id), parent ?? BaseScene.Island);
        item.name = name ?? id.ToString();
        item.transform.localPosition = position;
        item.GetComponent<Collider>().isTrigger = true;
        Set(item.GetComponent<ItemBase>(), "subAmount", amount);
        return item.GetComponent<ItemBase>();
    }
}
