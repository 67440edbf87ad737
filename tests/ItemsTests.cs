// The jobs with the island's items, each from the start as the player plays it: a save of a player
// standing at the job's place (Continue), then keys, mouse and clicks.
using System.Collections.Generic;
using System.Linq;
using Common;
using Models;
using StandIn;
using UnityEngine;
using Xunit;

public class ItemsTests
{

    /// <summary>Continue as a player standing at the island position, facing the bearing, with these
    /// slots.</summary>
    static void ContinueAt(Vector3 position, float bearing, params ItemData[] slots) =>
        TestGame.Continue(p =>
        {
            p.Position = Converter.ToVector3Data(position);
            p.Rotation = Converter.ToQuaternionData(Quaternion.Euler(0, bearing, 0));
            p.inventory = slots.ToList();
        });

    static ItemData Slot(ItemId id, int amount = 1) => new ItemData(id, amount, 0);

    static void Tap(string control, float wait = 0.2f)
    {
        Script.Execute("tap " + control);
        TestGame.Wait(wait);
    }

    /// <summary>The pointer over the UI object for a moment.</summary>
    static void Hover(string path)
    {
        Script.Execute("hover " + path);
        TestGame.Wait(0.1f);
    }

    static Transform Island => BaseScene.Island;

    static List<Item> Slots => Inventory.instance.GetInventoryItems();

    static SaveDataItem Record(ItemId id) =>
        Island.GetComponentsInChildren<SaveDataObject>(true).Select(o => o.saveDataItem).LastOrDefault(r => r.Id == id);

    [Fact]
    public void PointingAtAnItemShowsItsPromptAndEPicksItUp()
    {
        TestGame.Continue(p =>
        {
            p.Position = Converter.ToVector3Data(new Vector3(0, 1, 2.2f));
            p.ActiveQuestIds.Add(QuestId.Quest4);
        });
        TestGame.Wait(0.6f);
        Assert.Contains("to Pick Up", TestGame.Show("Canvas/HUD/InteractionPointer/Info"));

        Tap("<Keyboard>/e", 1.5f);

        Assert.Equal(ItemId.Wood, Slots[0].Id);
        Assert.Null(Island.Find("Wood"));
        Assert.Contains("Wood", TestGame.Show("Canvas/HUD/PickupManager"));
        Assert.Equal(1, PlayerData.instance.QuestObjectiveProgress.Single(q => q.Id == 4).Amount);
        Assert.Equal(ItemDataType.Delete, Record(ItemId.Wood).DataType);
    }

    [Fact]
    public void AFullInventoryRefusesWhatIsPointedAt()
    {
        ContinueAt(new Vector3(0, 1, 2.2f), 0, Enumerable.Repeat(Slot(ItemId.BasicStoneAxe), 24).ToArray());
        TestGame.Wait(0.6f);

        Tap("<Keyboard>/e", 1.5f);

        Assert.Equal(0, Inventory.instance.GetTotalAmountOf(ItemId.Wood));
        Assert.NotNull(Island.Find("Wood"));
        Assert.Contains("carry", TestGame.Show("Canvas/HUD/SubTitleManager"));
    }

    [Fact]
    public void TakingAnOwnersItemIsStealing()
    {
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
        ContinueAt(new Vector3(-4.2f, 1, 0), -90);
        TestGame.Wait(0.6f);

        Tap("<Keyboard>/e", 0.5f);
        Assert.Contains("Treasure Chest", TestGame.Show("Canvas/HUD/ViewBag/Title"));
        Hover("Canvas/HUD/ViewBag/Items/ViewBagItem(Clone)");
        Tap("<Mouse>/leftButton");
        Assert.Equal(1, Inventory.instance.GetTotalAmountOf(ItemId.Branch));
        Assert.Contains("Amount  TextMeshProUGUI: 2", TestGame.Show("Canvas/HUD/ViewBag/Items"));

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
        ContinueAt(new Vector3(0, 1, -2), 180, Slot(ItemId.Wood, 2), Slot(ItemId.BasicStoneAxe));
        Assert.Equal("Wood(Clone)", Player.instance.RightHandObject.name);

        Tap("<Keyboard>/period");
        Assert.Equal(2, Player.instance.selectedSlotIndex);
        Assert.Equal("BasicStoneAxe(Clone)", Player.instance.RightHandObject.name);
        Tap("<Keyboard>/comma");
        Assert.Equal(1, Player.instance.selectedSlotIndex);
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

        Tap("<Keyboard>/f", 0.5f);
        Assert.Equal(1, Slots[0].Amount);
        var dropped = Island.Find("Wood(Clone)");
        Assert.NotNull(dropped);
        Assert.Equal(ItemDataType.Insert, dropped.GetComponent<SaveDataObject>().saveDataItem.DataType);

        Tap("<Keyboard>/i");
        Assert.Contains("sprite BasicStoneAxe", TestGame.Show("Canvas/HUD/SubInventoryManager/Main2"));
    }

    [Fact]
    public void EatingAndDrinkingRaiseHungerAndThirstAndUseTheItemUp()
    {
        TestGame.Continue(p =>
        {
            p.Position = Converter.ToVector3Data(new Vector3(0, 1, -2));
            p.inventory = new List<ItemData> { Slot(ItemId.EatableCoconut, 2), Slot(ItemId.DrinkableCoconut) };
            p.Hunger = 40;
            p.Thirst = 40;
        });

        Tap("<Mouse>/leftButton", 2.5f);
        Assert.InRange(PlayerData.instance.Hunger, 64, 65);
        Assert.Equal(1, Slots[0].Amount);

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
            p.Level = 1;
        });

        Tap("<Keyboard>/tab");
        Assert.Contains("Wood  (New) [1]", TestGame.Show("Canvas/HUD/CraftingManager/List"));
        Hover("Canvas/HUD/CraftingManager/List/CraftListItem(Clone)");
        Assert.Contains("3/3", TestGame.Show("Canvas/HUD/CraftingManager/Requirements"));
        Tap("<Mouse>/leftButton", 3.5f);

        Assert.Equal(1, Inventory.instance.GetTotalAmountOf(ItemId.Wood));
        Assert.Equal(0, Inventory.instance.GetTotalAmountOf(ItemId.Branch));
        Assert.Contains(ItemId.Wood, PlayerData.instance.CraftedItemIds);

        TestGame.Click("Canvas/HUD/CraftingManager/Tools");
        Hover("Canvas/HUD/CraftingManager/List/CraftListItem(Clone)");
        Tap("<Mouse>/leftButton");
        Assert.Contains("requirements", TestGame.Show("Canvas/HUD/SubTitleManager"));
        Assert.Equal(0, Inventory.instance.GetTotalAmountOf(ItemId.BasicStoneKnife));
    }
}
