// The jobs with the island's items, each from the start as the player plays it: a save of a player
// standing at the job's place (Continue), then keys, mouse and clicks.
using System.Collections.Generic;
using System.Linq;
using Common;
using Models;
using StandIn;
using UnityEngine;
using Xunit;
using static TestGame;

/// <summary>
/// Each fact starts from its own save, built with TestGame.Continue, then acts only through
/// scripted keys, mouse and pointer. It checks the results on game singletons, the island's
/// transforms, save records and the text that TestGame.Show reports for a UI path.
/// </summary>
public class ItemsTests
{


    /// <summary>Continue as a player standing at the island position, facing the bearing, with these
    /// slots.</summary>
    static void ContinueAt(Vector3 position, float bearing, params ItemData[] slots) =>
        TestGame.Continue(p =>
        {
            // The bearing is a yaw about the up axis, so 0 faces +Z, 90 faces +X and -90 faces -X.
            // For example, ContinueAt(..., 90) at x 4.2 looks along +X.
            p.Position = Converter.ToVector3Data(position);
            p.Rotation = Converter.ToQuaternionData(Quaternion.Euler(0, bearing, 0));
            // The slots become the inventory in the order given, so the first argument is
            // Slots[0]. With no slots the save's inventory is an empty list.
            p.inventory = slots.ToList();
        });

    /// <summary>
    /// The amount defaults to one. The third ItemData argument is 0 here. The gun test passes the
    /// gun's total life time in that place instead.
    /// </summary>
    static ItemData Slot(ItemId id, int amount = 1) => new ItemData(id, amount, 0);

    /// <summary>The pointer over the UI object for a moment.</summary>
    static void Hover(string path)
    {
        // After the pointer moves there, 0.1 s passes so the UI can react to the hover before the
        // caller clicks or reads it.
        Script.Execute("hover " + path);
        TestGame.Wait(0.1f);
    }

    /// <summary>
    /// Lookups through Island use Transform.Find, which takes a child's name or a slash path such
    /// as "LockedChest/Gold" and also finds inactive children.
    /// </summary>
    static Transform Island => BaseScene.Island;

    /// <summary>
    /// Indices follow the save's inventory order, so Slots[0] is the first slot given to ContinueAt
    /// or put in p.inventory.
    /// </summary>
    static List<Item> Slots => Inventory.instance.GetInventoryItems();

    /// <summary>
    /// Inactive children are searched too, and the last record with the id in hierarchy order wins.
    /// It is null when no object carries that id.
    /// </summary>
    static SaveDataItem Record(ItemId id) =>
        Island.GetComponentsInChildren<SaveDataObject>(true).Select(o => o.saveDataItem).LastOrDefault(r => r.Id == id);

    [Fact]
    public void PointingAtAnItemShowsItsPromptAndEPicksItUp()
    {
        // The wood lies just ahead at z 2.2. Quest4 is made active so that picking the wood up
        // counts toward its objective, which is checked below.
        TestGame.Continue(p =>
        {
            p.Position = Converter.ToVector3Data(new Vector3(0, 1, 2.2f));
            p.ActiveQuestIds.Add(QuestId.Quest4);
        });
        // The test waits 0.6 s, as every pointing test does, before it reads the interaction
        // prompt.
        TestGame.Wait(0.6f);
        Assert.Contains("to Pick Up", TestGame.Show("Canvas/HUD/InteractionPointer/Info"));

        Tap("<Keyboard>/e", 1.5f);

        // With nothing else in the save's inventory the wood lands in slot 0. The scene object is
        // gone, the pickup notice names it, and quest 4's progress reaches 1.
        Assert.Equal(ItemId.Wood, Slots[0].Id);
        Assert.Null(Island.Find("Wood"));
        Assert.Contains("Wood", TestGame.Show("Canvas/HUD/PickupManager"));
        Assert.Equal(1, PlayerData.instance.QuestObjectiveProgress.Single(q => q.Id == 4).Amount);
        // Taking a scene object records a Delete for it. TheIslandsChangesComeBackOnContinue shows
        // such a record keeping the object away after a Continue.
        Assert.Equal(ItemDataType.Delete, Record(ItemId.Wood).DataType);
    }

    [Fact]
    public void AFullInventoryRefusesWhatIsPointedAt()
    {
        // Twenty-four single axes take every slot, so nothing can be added and the wood stays
        // where it lies.
        ContinueAt(new Vector3(0, 1, 2.2f), 0, Enumerable.Repeat(Slot(ItemId.BasicStoneAxe), 24).ToArray());
        TestGame.Wait(0.6f);

        Tap("<Keyboard>/e", 1.5f);

        Assert.Equal(0, Inventory.instance.GetTotalAmountOf(ItemId.Wood));
        Assert.NotNull(Island.Find("Wood"));
        // The refusal reaches the player only as a subtitle containing "carry".
        Assert.Contains("carry", TestGame.Show("Canvas/HUD/SubTitleManager"));
    }

    [Fact]
    public void WithNoEmptySlotAPileFillsTheStacksThatHaveRoomForIt()
    {
        // No slot is empty; the two stacks of wood have room for 3 and 7 of the pile's 10.
        var slots = Enumerable.Repeat(Slot(ItemId.BasicStoneAxe), 22).Append(Slot(ItemId.Wood, 17)).Append(Slot(ItemId.Wood, 13));
        // Twenty-two axes plus the two wood stacks make 24 full slots. The pile ahead is at x
        // -0.5, z 19.2.
        ContinueAt(new Vector3(-0.5f, 1, 19.2f), 0, slots.ToArray());
        TestGame.Wait(0.6f);

        Tap("<Keyboard>/e", 1.5f);

        // The total is 17 + 13 + 10 = 40 wood. So the stacks of 17 and 13 took 3 and 7 and reached
        // 20 each, and the whole pile was taken.
        Assert.Equal(40, Inventory.instance.GetTotalAmountOf(ItemId.Wood));
        Assert.Null(Island.Find("WoodPile"));
    }

    [Fact]
    public void TakingAnOwnersItemIsStealing()
    {
        // Facing +X (bearing 90), the player points at an owned coconut. Taking it raises the
        // stolen count and logs "Stealed!".
        ContinueAt(new Vector3(4.2f, 1, 0), 90);
        TestGame.Wait(0.6f);

        Tap("<Keyboard>/e", 1.5f);

        Assert.Equal(ItemId.EatableCoconut, Slots[0].Id);
        Assert.Equal(1, PlayerData.instance.StealedItemNumber);
        Assert.Contains("Stealed!", Log.Lines);
    }

    [Fact]
    public void ALootBagGivesOneItemOrAll()
    {
        // The loot bag lies at -X, and a bearing of -90 faces it.
        ContinueAt(new Vector3(-4.2f, 1, 0), -90);
        TestGame.Wait(0.6f);

        Tap("<Keyboard>/e", 0.5f);
        Assert.Contains("Treasure Chest", TestGame.Show("Canvas/HUD/ViewBag/Title"));
        // Clicking the first listed bag item takes one branch. The bag's row then shows an amount
        // of 2.
        Hover("Canvas/HUD/ViewBag/Items/ViewBagItem(Clone)");
        Tap("<Mouse>/leftButton");
        Assert.Equal(1, Inventory.instance.GetTotalAmountOf(ItemId.Branch));
        Assert.Contains("Amount  TextMeshProUGUI: 2", TestGame.Show("Canvas/HUD/ViewBag/Items"));

        // Left Ctrl takes everything left: 1 + 2 branches make 3, along with 2 wood and 1 raw
        // fish. The bag's view closes and the bag object is deactivated, though Find still reaches
        // it.
        Tap("<Keyboard>/leftCtrl");
        Assert.Equal(3, Inventory.instance.GetTotalAmountOf(ItemId.Branch));
        Assert.Equal(2, Inventory.instance.GetTotalAmountOf(ItemId.Wood));
        Assert.Equal(1, Inventory.instance.GetTotalAmountOf(ItemId.RawFish));
        Assert.False(ViewBag.instance.IsVisible());
        Assert.False(Island.Find("LootBag").gameObject.activeSelf);
    }

    [Fact]
    public void TheHotbarSelectsCarriesAndDrops()
    {
        // Slot 0 holds two wood and slot 1 the axe. At the start the selected wood is what the
        // right hand carries.
        ContinueAt(new Vector3(0, 1, -2), 180, Slot(ItemId.Wood, 2), Slot(ItemId.BasicStoneAxe));
        Assert.Equal("Wood(Clone)", Player.instance.RightHandObject.name);

        // selectedSlotIndex counts from 1 here: index 2 is Slots[1], the axe. Period steps forward
        // and comma steps back.
        Tap("<Keyboard>/period");
        Assert.Equal(2, Player.instance.selectedSlotIndex);
        Assert.Equal("BasicStoneAxe(Clone)", Player.instance.RightHandObject.name);
        Tap("<Keyboard>/comma");
        Assert.Equal(1, Player.instance.selectedSlotIndex);
        // The scroll value is set and then zeroed, so each turn counts once. A value of -120 steps
        // forward like period, and +120 steps back to the wood.
        Script.Execute("value <Mouse>/scroll/y -120");
        TestGame.Wait(0.05f);
        Script.Execute("value <Mouse>/scroll/y 0");
        TestGame.Wait(0.3f);
        Assert.Equal(2, Player.instance.selectedSlotIndex);
        Script.Execute("value <Mouse>/scroll/y 120");
        TestGame.Wait(0.05f);
        Script.Execute("value <Mouse>/scroll/y 0");
        TestGame.Wait(0.3f);
        Assert.Equal("Wood(Clone)", Player.instance.RightHandObject.name);

        // F drops one of the two wood. The dropped clone carries an Insert record, so a save would
        // add it to the island.
        Tap("<Keyboard>/f", 0.5f);
        Assert.Equal(1, Slots[0].Amount);
        var dropped = Island.Find("Wood(Clone)");
        Assert.NotNull(dropped);
        Assert.Equal(ItemDataType.Insert, dropped.GetComponent<SaveDataObject>().saveDataItem.DataType);
        // It falls onto the ground ahead, where E picks it up again.
        TestGame.Wait(3);
        // A height between 1 and 1.5 after 3 s shows that it came to rest on the ground. Pressing
        // E then takes it back, and the stack is 2 again.
        Assert.InRange(dropped.position.y, 1f, 1.5f);
        Tap("<Keyboard>/e", 1.5f);
        Assert.Equal(2, Slots[0].Amount);

        Tap("<Keyboard>/i");
        // Show reports an Image's sprite as "sprite <name>", so this checks the axe's icon in the
        // inventory's second cell.
        Assert.Contains("sprite BasicStoneAxe", TestGame.Show("Canvas/HUD/SubInventoryManager/Main2"));
    }

    [Fact]
    public void EatingAndDrinkingRaiseHungerAndThirstAndUseTheItemUp()
    {
        TestGame.Continue(p =>
        {
            p.Position = Converter.ToVector3Data(new Vector3(0, 1, -2));
            p.inventory = new List<ItemData> { Slot(ItemId.EatableCoconut, 2), Slot(ItemId.DrinkableCoconut) };
            // Both needs start at 40, so each rise below can be read as a difference.
            p.Hunger = 40;
            p.Thirst = 40;
        });

        // The eatable coconut in slot 0 is held, and a left click eats it. Forty becomes about
        // 64–65, roughly +25 for each coconut.
        Tap("<Mouse>/leftButton", 2.5f);
        Assert.InRange(PlayerData.instance.Hunger, 64, 65);
        Assert.Equal(1, Slots[0].Amount);
        Tap("<Mouse>/leftButton", 2.5f);
        // The second coconut brings hunger to 88–90 and empties the slot, so its id is None.
        Assert.InRange(PlayerData.instance.Hunger, 88, 90);
        Assert.Equal(ItemId.None, Slots[0].Id);

        // Period selects the drinkable coconut. Drinking it takes thirst from 40 to 64–65, empties
        // slot 1 and leaves the right hand empty.
        Tap("<Keyboard>/period");
        Tap("<Mouse>/leftButton", 2.5f);
        Assert.InRange(PlayerData.instance.Thirst, 64, 65);
        Assert.Equal(ItemId.None, Slots[1].Id);
        Assert.Null(Player.instance.RightHandObject);
    }

    [Fact]
    public void CraftingListsWhatTheLevelAllowsAndMakesItFromItsRequirements()
    {
        TestGame.Continue(p =>
        {
            p.Position = Converter.ToVector3Data(new Vector3(0, 1, -2));
            p.inventory = new List<ItemData> { Slot(ItemId.Branch, 3) };
            // At level 1 the Wood recipe is listed, and the three branches meet its need, shown as
            // 3/3.
            p.Level = 1;
        });

        Tap("<Keyboard>/tab");
        Assert.Contains("Wood  (New) [1]", TestGame.Show("Canvas/HUD/CraftingManager/List"));
        Hover("Canvas/HUD/CraftingManager/List/CraftListItem(Clone)");
        Assert.Contains("3/3", TestGame.Show("Canvas/HUD/CraftingManager/Requirements"));
        // The click crafts over the 3.5 s wait. All three branches are spent for one wood, and
        // Wood joins the crafted ids.
        Tap("<Mouse>/leftButton", 3.5f);

        Assert.Equal(1, Inventory.instance.GetTotalAmountOf(ItemId.Wood));
        Assert.Equal(0, Inventory.instance.GetTotalAmountOf(ItemId.Branch));
        Assert.Contains(ItemId.Wood, PlayerData.instance.CraftedItemIds);

        // On the Tools tab the first recipe, a stone knife, is refused with a subtitle about
        // requirements, and nothing is made.
        TestGame.Click("Canvas/HUD/CraftingManager/Tools");
        Hover("Canvas/HUD/CraftingManager/List/CraftListItem(Clone)");
        Tap("<Mouse>/leftButton");
        Assert.Contains("requirements", TestGame.Show("Canvas/HUD/SubTitleManager"));
        Assert.Equal(0, Inventory.instance.GetTotalAmountOf(ItemId.BasicStoneKnife));

        // A recipe that needs a kind of tool, and no one tool, names the kind.
        var requirements = Object.FindObjectsOfType<CraftRequirementsPanelManager>(true)[0];
        // The panel is driven directly with a recipe that names a required item type but no parent
        // tool. The empty list means no other requirements.
        requirements.ShowPanel(new CraftListModel { ParentItemId = ItemId.Wood, RequiredItemTypeId = (int)ItemType.Tool }, new List<CraftListModel>());
        Assert.Equal("Need : Tool", requirements.transform.Find("Need").GetComponent<TMPro.TextMeshProUGUI>().text);
    }

    [Fact]
    public void ChoppingTheTreeWithTheAxeFellsItForItsWood()
    {
        // The palm tree is west of this spot, at bearing -90, and the axe is the only slot.
        ContinueAt(new Vector3(-4.2f, 1, -5), -90, Slot(ItemId.BasicStoneAxe));
        TestGame.Wait(0.6f);
        Assert.Contains("to Cut", TestGame.Show("Canvas/HUD/InteractionPointer/Info"));

        Tap("<Keyboard>/e", 1.3f);
        // One chop takes the tree's life from 5 to 4, as the missing-tool test shows it starts at
        // 5. The change is saved as an Update.
        Assert.Equal(4, Island.Find("PalmTree").GetComponent<ItemBase>().item.CurrentLifeTime);
        Assert.Equal(ItemDataType.Update, Record(ItemId.PalmTree).DataType);
        for (int i = 0; i < 4; i++) Tap("<Keyboard>/e", 1.3f);

        // Four more chops make five in all and fell the tree. Its record becomes a Delete and the
        // felled-tree count reaches 1.
        Assert.Null(Island.Find("PalmTree"));
        Assert.Equal(ItemDataType.Delete, Record(ItemId.PalmTree).DataType);
        Assert.Equal(1, PlayerData.instance.CutDownTreesNumber);
        // A chop gives one of the tree's drops while they last (4 to 8 of them, drawn at random).
        Assert.InRange(Slots.Skip(1).Sum(s => s.Amount), 4, 5);
        // Five chops cost the axe five points of life, one each.
        Assert.Equal(Cache.GetItem(ItemId.BasicStoneAxe).TotalLifeTime - 5, Slots[0].CurrentLifeTime);
    }

    [Fact]
    public void TheStorageBoxTakesItemsInAndGivesThemBack()
    {
        // The storage chest lies north-east at bearing 45, with three wood in the bag.
        ContinueAt(new Vector3(4.3f, 1, 4.3f), 45, Slot(ItemId.Wood, 3));
        TestGame.Wait(0.6f);

        Tap("<Keyboard>/e");
        Assert.Contains("Storage Chest", TestGame.Show("Canvas/HUD/StorageBoxManager/Panel/Title"));
        // With the pointer on the player's first cell, a left then a right click moves all three
        // wood into the box.
        Hover("Canvas/HUD/StorageBoxManager/Panel/Mine1");
        Tap("<Mouse>/leftButton");
        Tap("<Mouse>/rightButton");
        Assert.Equal(0, Inventory.instance.GetTotalAmountOf(ItemId.Wood));
        // A left click on the box's first cell takes one back, which leaves 1 in the bag and a
        // count of 2 in the box.
        Hover("Canvas/HUD/StorageBoxManager/Panel/Box1");
        Tap("<Mouse>/leftButton");
        Assert.Equal(1, Inventory.instance.GetTotalAmountOf(ItemId.Wood));
        Assert.Contains("Count  TextMeshProUGUI: 2", TestGame.Show("Canvas/HUD/StorageBoxManager/Panel/Box1"));

        Tap("<Keyboard>/escape");
        Assert.False(StorageBoxManager.instance.IsVisible());
        // Closing the box saves its contents in the chest's Update record, with 2 wood in the
        // first stored slot.
        var record = Record(ItemId.StorageChest);
        Assert.Equal(ItemDataType.Update, record.DataType);
        Assert.Equal(2, record.StorageItemDatas[0].Amount);
    }

    [Fact]
    public void LockPickingOpensTheChestOnThreeHitsAndFailsOnAMiss()
    {
        // The locked chest lies north-west at bearing -45.
        ContinueAt(new Vector3(-4.3f, 1, 4.3f), -45);
        TestGame.Wait(0.6f);
        Assert.Contains("to Unlock", TestGame.Show("Canvas/HUD/InteractionPointer/Info"));

        // A miss on the first level loses.
        Tap("<Keyboard>/e", 0.3f);
        Assert.True(UnlockingManager.instance.IsVisible());
        // The click comes 0.3 s into the first level, well before the locks meet at 1.65 s. The
        // panel closes without a find.
        Tap("<Mouse>/leftButton", 1.2f);
        Assert.False(UnlockingManager.instance.IsVisible());
        Assert.Equal(0, PlayerData.instance.FoundChestNumber);

        // The locks meet 1.65 s into the first level, 0.3 s into the second and 1 s into the third.
        Tap("<Keyboard>/e", 1.65f);
        Tap("<Mouse>/leftButton", 1.3f);
        Tap("<Mouse>/leftButton", 2f);
        Tap("<Mouse>/leftButton", 1.5f);
        Assert.False(UnlockingManager.instance.IsVisible());
        // Three timed hits open it. The found-chest count reaches 1 and the gold inside is shown.
        Assert.Equal(1, PlayerData.instance.FoundChestNumber);
        Assert.True(Island.Find("LockedChest/Gold").gameObject.activeSelf);
    }

    [Fact]
    public void AStructureIsPlacedWhereItFitsAndBuiltFromItsMaterials()
    {
        TestGame.Continue(p =>
        {
            p.Position = Converter.ToVector3Data(new Vector3(0, 1, -8));
            p.Rotation = Converter.ToQuaternionData(Quaternion.Euler(0, 180, 0));
            p.inventory = new List<ItemData> { Slot(ItemId.Branch, 3), Slot(ItemId.Wood, 2) };
            // Level 5 lists the campfire under Structures, and three branches with two wood are
            // its materials.
            p.Level = 5;
        });
        // Opens crafting, switches to the Structures tab and clicks the first recipe, which starts
        // placing a campfire.
        void Craft()
        {
            Tap("<Keyboard>/tab");
            TestGame.Click("Canvas/HUD/CraftingManager/Structures");
            Hover("Canvas/HUD/CraftingManager/List/CraftListItem(Clone)");
            Tap("<Mouse>/leftButton", 0.5f);
        }

        // Three metres ahead, on open ground, it is placed (its own flames are no obstacle).
        Craft();
        // E sets it down as a clone, unbuilt, with an Insert record, and closes the placer.
        Tap("<Keyboard>/e");
        var placed = Island.Find("CampFire(Clone)").GetComponent<ItemBase>();
        Assert.False(BuildingPlacer.instance.IsVisible());
        Assert.Equal(ItemDataType.Insert, placed.GetComponent<SaveDataObject>().saveDataItem.DataType);
        // Another one cannot be placed where it stands.
        Craft();
        Tap("<Keyboard>/e");
        // A second fire overlapping the first is refused with a "build here" subtitle, and Escape
        // cancels the placement.
        Assert.Contains("build here", TestGame.Show("Canvas/HUD/SubTitleManager"));
        Tap("<Keyboard>/escape");
        Assert.False(BuildingPlacer.instance.IsVisible());

        // After half a second of S, E opens the building panel for the placed fire. Its first
        // requirement reads 3/3, and holding on through 5.5 s builds it.
        Walk("<Keyboard>/s", 0.5f);
        Tap("<Keyboard>/e");
        Assert.Contains("3/3", TestGame.Show("Canvas/HUD/BuildingManager/Requirement1"));
        Tap("<Keyboard>/e", 5.5f);

        Assert.True(placed.isBuilded);
        Assert.True(placed.GetComponent<SaveDataObject>().saveDataItem.IsBuilded);
        // Building spends every branch and wood, and the built state is also written to the fire's
        // save record.
        Assert.Equal(0, Inventory.instance.GetTotalAmountOf(ItemId.Branch) + Inventory.instance.GetTotalAmountOf(ItemId.Wood));
        Assert.Contains("Light the Fire", TestGame.Show("Canvas/HUD/InteractionPointer/Info"));
    }

    [Fact]
    public void TheCampfireIsLitFuelledCooksAndSaves()
    {
        TestGame.Continue(p =>
        {
            p.Position = Converter.ToVector3Data(new Vector3(0, 1, -4.2f));
            p.inventory = new List<ItemData> { Slot(ItemId.FireStick), Slot(ItemId.Wood, 3), Slot(ItemId.RawFish), Slot(ItemId.Branch) };
            p.Level = 5;
            // The save holds a built campfire at z -5, just ahead of the player at z -4.2.
            SaveIsland(Saved(ItemDataType.Update, ItemId.CampFire, new Vector3(0, 1.25f, -5), built: true));
        });
        var fire = Island.Find("CampFire").GetComponent<ItemBase>();
        TestGame.Wait(0.6f);
        Assert.Contains("to Light the Fire", TestGame.Show("Canvas/HUD/InteractionPointer/Info"));

        // The fire stick's wind-up (4.5 s), then the drilling until the bar is full.
        Tap("<Keyboard>/e", 7);
        // The same object turns from CampFire into FiringCampFire. Lighting it marks the camp-out
        // and wears the fire stick.
        Assert.Equal(ItemId.FiringCampFire, fire.itemId);
        Assert.True(PlayerData.instance.IsCampOuted);
        Assert.True(Cache.GetItem(ItemId.FireStick).CurrentLifeTime > Slots[0].CurrentLifeTime);

        Tap("<Keyboard>/period", 0.6f);
        Assert.Contains("to Add Fuel", TestGame.Show("Canvas/HUD/InteractionPointer/Info"));
        // E with wood selected adds one piece as fuel, so 3 becomes 2, and a popup mentions "5
        // Minutes".
        Tap("<Keyboard>/e");
        Assert.Equal(2, Slots[1].Amount);
        Assert.Contains("5 Minutes", TestGame.Show("Canvas/HUD/PopupTextManager"));
        Assert.Contains("8", fire.item.SpecialInfo);

        // Cooked on a stick over the fire; crafting all takes half the time.
        Tap("<Keyboard>/tab");
        TestGame.Click("Canvas/HUD/CraftingManager/FoodsAndWaters");
        // The third FoodsAndWaters recipe is crafted with the right button, and the raw fish in
        // slot 2 becomes cooked fish.
        Hover("Canvas/HUD/CraftingManager/List/CraftListItem(Clone)[2]");
        Tap("<Mouse>/rightButton", 8);
        Assert.Equal(ItemId.CookedFish, Slots[2].Id);
        // Index 3 counts from 1, so the selection is on Slots[2], where the cooked fish is.
        Assert.Equal(3, Player.instance.selectedSlotIndex);

        // A lit fire also offers saving. The checks read the saves back through SaveSystem, not
        // the live state.
        Assert.Contains("to Save Game", TestGame.Show("Canvas/HUD/InteractionPointer/Info"));
        Tap("<Keyboard>/e");
        Assert.Contains("Zone Saved!", Log.Lines);
        Assert.Contains(ItemId.CookedFish, SaveSystem.LoadPlayer().inventory.Select(x => x.Id));
        Assert.Contains(SaveSystem.LoadEnvironment(ZoneId.Zone01), r => r.Id == ItemId.CampFire && r.IsBuilded);

        // Who stands in the flames is burnt.
        var health = PlayerData.instance.Health;
        Walk("<Keyboard>/s", 0.2f);
        TestGame.Wait(2);
        Assert.True(PlayerData.instance.Health < health);
    }

    [Fact]
    public void CrabMeatCooksAtABuiltGrillAndNotAwayFromIt()
    {
        TestGame.Continue(p =>
        {
            // The grill is saved built at (3, 1.25, -5), three metres from the player at z -2.
            p.Position = Converter.ToVector3Data(new Vector3(3, 1, -2));
            p.inventory = new List<ItemData> { Slot(ItemId.CrabMeat, 2) };
            p.Level = 5;
            SaveIsland(Saved(ItemDataType.Update, ItemId.CookingGrill, new Vector3(3, 1.25f, -5), built: true));
        });
        // Opens crafting, switches to FoodsAndWaters and clicks the fourth recipe, which cooks
        // crab meat.
        void Cook()
        {
            Tap("<Keyboard>/tab");
            TestGame.Click("Canvas/HUD/CraftingManager/FoodsAndWaters");
            Hover("Canvas/HUD/CraftingManager/List/CraftListItem(Clone)[3]");
            Tap("<Mouse>/leftButton", 1);
        }

        Cook();
        // From here the cooking is refused with a subtitle naming the cooking grill. After half a
        // second of S the grill offers "to Craft".
        Assert.Contains("cooking grill", TestGame.Show("Canvas/HUD/SubTitleManager"));
        Tap("<Keyboard>/escape");

        Walk("<Keyboard>/s", 0.5f);
        Assert.Contains("to Craft", TestGame.Show("Canvas/HUD/InteractionPointer/Info"));
        Cook();
        // Layer 2 of the player's animation plays the cooking loop, and the grill's effects are
        // active while it cooks.
        Assert.Contains("layer 2 CookingStandUpLoop", TestGame.Show("Player"));
        Assert.True(Island.Find("CookingGrill/CookingEffects").gameObject.activeSelf);
        TestGame.Wait(8);
        // After 8 s one of the two crab meats is a meal and the effects are off again.
        Assert.Equal(1, Inventory.instance.GetTotalAmountOf(ItemId.CrabMeal));
        Assert.Equal(1, Inventory.instance.GetTotalAmountOf(ItemId.CrabMeat));
        Assert.False(Island.Find("CookingGrill/CookingEffects").gameObject.activeSelf);
    }

    [Fact]
    public void TheRawCoconutHasItsIconAndIsCutWithTheKnife()
    {
        TestGame.Continue(p =>
        {
            p.Position = Converter.ToVector3Data(new Vector3(0, 1, -2));
            p.inventory = new List<ItemData> { Slot(ItemId.RawCoconut), Slot(ItemId.BasicStoneKnife) };
            p.Level = 3;
        });
        Tap("<Keyboard>/i");
        // The raw coconut's icon is read through the Image sprite name in the first inventory
        // cell.
        Assert.Contains("sprite RawCoconut", TestGame.Show("Canvas/HUD/SubInventoryManager/Main1"));
        Tap("<Keyboard>/escape");

        Tap("<Keyboard>/tab");
        TestGame.Click("Canvas/HUD/CraftingManager/FoodsAndWaters");
        Hover("Canvas/HUD/CraftingManager/List/CraftListItem(Clone)[2]");
        // The knife recipe puts the coconut in the left hand. Three seconds later it has become a
        // drinkable coconut.
        Tap("<Mouse>/leftButton", 1);
        Assert.Equal("RawCoconut(Clone)", Player.instance.LeftHandObject.name);
        TestGame.Wait(3);
        Assert.Equal(1, Inventory.instance.GetTotalAmountOf(ItemId.DrinkableCoconut));
        Assert.Equal(0, Inventory.instance.GetTotalAmountOf(ItemId.RawCoconut));
    }

    [Fact]
    public void TheAmmunitionBesideTheGunIsCountedAndTheGunSpendsIt()
    {
        // The gun is given its full life. The ammunition lies to the west, at bearing -90.
        ContinueAt(new Vector3(-2.2f, 1, 2), -90, new ItemData(ItemId.BasicGun, 1, Cache.GetItem(ItemId.BasicGun).TotalLifeTime));
        TestGame.Wait(0.6f);

        // Picking up the ammunition gives two rounds, shows them in the ammunition UI and removes
        // the pickup.
        Tap("<Keyboard>/e", 1.5f);
        Assert.Equal(2, PlayerData.instance.Ammo);
        Assert.Contains("Amount  TextMeshProUGUI: 2", TestGame.Show("Canvas/HUD/AmmunitionUI"));
        Assert.Null(Island.Find("Ammunition"));

        // The right button is held for a second to aim. One left click fires and takes the ammo
        // from 2 to 1.
        Script.Execute("press <Mouse>/rightButton");
        TestGame.Wait(1);
        Tap("<Mouse>/leftButton", 1);
        Script.Execute("release <Mouse>/rightButton");
        Assert.Equal(1, PlayerData.instance.Ammo);
    }

    [Fact]
    public void RumRaisesAlcoholAndInTheBoneFormTheFourthBottleSleepsUntilMorning()
    {
        // The bone form is the curse's, which ends this demo: the full game's path.
        TestGame.InTheFullGame(() => TestGame.Continue(p =>
        {
            p.Position = Converter.ToVector3Data(new Vector3(0, 1, -2));
            p.inventory = new List<ItemData> { Slot(ItemId.BottleOfDrink, 4) };
            // HasBeenCursed turns on the bone form. Level 20 and hour 22 set up a night to sleep
            // through.
            p.HasBeenCursed = true;
            p.Level = 20;
            p.DayTime = 22;
        }));
        Assert.True(Player.instance.isBoneModeActive);

        Tap("<Mouse>/leftButton", 2.5f);
        // One bottle raises alcohol to 29–30. Three more bottles put him into a drunk sleep.
        Assert.InRange(PlayerData.instance.Alcohol, 29, 30);
        for (int i = 0; i < 3; i++) Tap("<Mouse>/leftButton", 2.5f);
        Assert.True(PlayerData.instance.HasBeenDrunkSlept);
        TestGame.Wait(1);
        Assert.True(Player.instance.isSleeping);
        Assert.Contains("Action.DrunkAndSleepFall", TestGame.Show("Player"));

        // The night passes at the game's skipping speed; in the morning he wakes and gets up.
        for (int i = 0; i < 600 && Player.instance.isSleeping; i++) Host.Frame();
        Assert.False(Player.instance.isSleeping);
        Assert.InRange(TimeManager.instance.HourOfDay, 6, 7);
        Assert.Equal(1, Time.timeScale);
        Host.Frame();
        // One more frame lets the get-up action start, and 1.5 s later no action remains.
        Assert.Contains("Action.DrunkAndGetUp", TestGame.Show("Player"));
        TestGame.Wait(1.5f);
        Assert.Equal(ActionType.None, Player.instance.actionType);
    }

    [Fact]
    public void NoItemIsDroppedIntoAWall()
    {
        // Facing +X at x 5.6, a wall is directly ahead.
        ContinueAt(new Vector3(5.6f, 1, -5), 90, Slot(ItemId.RawFish));

        Tap("<Keyboard>/f", 0.5f);
        // F is refused with a subtitle, and the fish stays in the bag with no clone made.
        Assert.Contains("no space in front of me", TestGame.Show("Canvas/HUD/SubTitleManager"));
        Assert.Equal(1, Inventory.instance.GetTotalAmountOf(ItemId.RawFish));
        Assert.Null(Island.Find("RawFish(Clone)"));
    }

    [Fact]
    public void TheIslandsChangesComeBackOnContinue()
    {
        // There are ten storage slots: the first holds 2 wood and the rest are empty ItemData.
        var stored = Enumerable.Range(0, 10).Select(i => i == 0 ? Slot(ItemId.Wood, 2) : new ItemData()).ToArray();
        TestGame.Continue(p =>
        {
            p.Position = Converter.ToVector3Data(new Vector3(4.3f, 1, 4.3f));
            // The fourth argument of Saved is the object's life, so the tree is restored at 3.
            // Inserts create clones at the positions given.
            SaveIsland(
                Saved(ItemDataType.Delete, ItemId.Wood, new Vector3(0, 1.25f, 3)),
                Saved(ItemDataType.Update, ItemId.PalmTree, new Vector3(-5, 1.25f, -5), 3),
                Saved(ItemDataType.Update, ItemId.StorageChest, new Vector3(5, 1.25f, 5), 200, false, stored),
                Saved(ItemDataType.Update, ItemId.CookingGrill, new Vector3(3, 1.25f, -5), built: true),
                Saved(ItemDataType.Insert, ItemId.Branch, new Vector3(1, 1, 1)),
                Saved(ItemDataType.Insert, ItemId.CampFire, new Vector3(0, 1, 20), built: true));
        });

        // The Delete removes the scene's wood, and the Updates restore the tree's life and the
        // grill's built state.
        Assert.Null(Island.Find("Wood"));
        Assert.Equal(3, Island.Find("PalmTree").GetComponent<ItemBase>().item.CurrentLifeTime);
        Assert.True(Island.Find("CookingGrill").GetComponent<ItemBase>().isBuilded);
        Assert.Equal(new Vector3(1, 1, 1), Island.Find("Branch(Clone)").position);
        var placed = Island.Find("CampFire(Clone)");
        Assert.Equal(new Vector3(0, 1, 20), placed.position);
        // The built campfire created from an Insert also shows its map icon.
        Assert.True(placed.Find("NavIcon").gameObject.activeSelf);

        TestGame.Wait(0.6f);
        // The player starts at the chest, so E opens it and shows the two stored wood.
        Tap("<Keyboard>/e");
        Assert.Contains("Count  TextMeshProUGUI: 2", TestGame.Show("Canvas/HUD/StorageBoxManager/Panel/Box1"));
    }

    [Fact]
    public void TheTreeAndTheCampfireAskForTheirToolsWhenTheyAreMissing()
    {
        TestGame.Continue(p =>
        {
            p.Position = Converter.ToVector3Data(new Vector3(-4.2f, 1, -5));
            p.inventory = new List<ItemData> { Slot(ItemId.Wood) };
            // Only wood is carried, so neither the axe nor the fire stick is at hand.
            SaveIsland(Saved(ItemDataType.Update, ItemId.CampFire, new Vector3(0, 1.25f, -5), built: true));
        });
        TestGame.Wait(0.6f);

        Tap("<Keyboard>/e", 1.3f);
        Assert.Contains("axe", TestGame.Show("Canvas/HUD/SubTitleManager"));
        // The tree is untouched, still at its full 5 life.
        Assert.Equal(5, Island.Find("PalmTree").GetComponent<ItemBase>().item.CurrentLifeTime);

        // A step to the side brings the player to the saved campfire. E there asks for a fire
        // stick and leaves it unlit.
        Walk("<Keyboard>/d", 1.05f);
        Tap("<Keyboard>/e", 1);
        Assert.Contains("fire stick", TestGame.Show("Canvas/HUD/SubTitleManager"));
        Assert.Equal(ItemId.CampFire, Island.Find("CampFire").GetComponent<ItemBase>().itemId);
    }
}
