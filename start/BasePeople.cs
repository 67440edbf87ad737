// The Base scene's people: the quests and their HUD, trading and gold, the wanted level and the
// restricted areas, the NPCs on the island.
using static SceneKit;

public static class BasePeople
{
    public static void Build()
    {
        var hud = BaseScene.Hud;
        Node("QuestManager").AddComponent<QuestManager>();
        UINode("QuestListManager", hud).AddComponent<QuestListManager>();
        UINode("QuestDetailManager", hud).AddComponent<QuestDetailManager>();
        UINode("ActiveQuestTracker", hud).AddComponent<ActiveQuestTracker>();
        Hidden(UINode("TradeManager", hud).AddComponent<TradeManager>(), "panel");
        UINode("GoldPanelManager", hud).AddComponent<GoldPanelManager>();
        UINode("WantedManager", hud).AddComponent<WantedManager>();
        Node("RestrictedAreaManager").AddComponent<RestrictedAreaManager>();
        Hidden(UINode("CCManager", hud).AddComponent<CCManager>(), "panel");
    }
}
