// The Base scene's items on the island: the HUD's inventory, crafting, building, panels, pickup, loot
// bag, storage and unlocking parts, and the island's items.
using UnityEngine;
using static SceneKit;

public static class BaseItems
{
    public static void Build()
    {
        var hud = BaseScene.Hud;
        var slot = StandIn.Host.Prefab("Slot", true);
        slot.AddComponent<Slot>();
        Set(UINode("Inventory", hud).AddComponent<Inventory>(), "SlotObj", slot);
        UINode("CraftingManager", hud).AddComponent<CraftingManager>();
        UINode("BuildingManager", hud).AddComponent<BuildingManager>();
        var placer = Node("BuildingPlacer").AddComponent<BuildingPlacer>();
        Set(placer, "model", null);
        UINode("PanelsManager", hud).AddComponent<PanelsManager>();
        UINode("ViewBag", hud).AddComponent<ViewBag>();
        UINode("SubInventoryManager", hud).AddComponent<SubInventoryManager>();
        Hidden(UINode("UnlockingManager", hud).AddComponent<UnlockingManager>(), "canvas");
        Hidden(UINode("StorageBoxManager", hud).AddComponent<StorageBoxManager>(), "panel");
        UINode("PickupManager", hud).AddComponent<PickupManager>();
        UINode("InteractionPointer", hud).AddComponent<InteractionPointer>();
        BaseScene.Player.AddComponent<PlayerInteractionManager>();
    }
}
