// The Base scene's sea: the raft and the player's ship at the shore, the dock and repair points, the
// enemy ship out at sea, and the ships' HUD.
using static SceneKit;

public static class BaseSea
{
    public static void Build()
    {
        var hud = BaseScene.Hud;
        Node("PlayerShipsManager").AddComponent<PlayerShipsManager>();
        UINode("RepairPointManager", hud).AddComponent<RepairPointManager>();
        UINode("ShipPanelsManager", hud).AddComponent<ShipPanelsManager>();
        Hidden(UINode("ShipUpgradePanel", hud).AddComponent<ShipUpgradePanel>(), "canvas");
        Hidden(UINode("ShipTradeManager", hud).AddComponent<ShipTradeManager>(), "panel");
        UINode("ShipCombatUIManager", hud).AddComponent<ShipCombatUIManager>();
        UINode("ShipHealthBarManager", hud).AddComponent<ShipHealthBarManager>();
    }
}
