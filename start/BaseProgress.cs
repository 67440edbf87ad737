// The Base scene's progress and pastimes: achievements, the skill tree, celebrations, fishing, the
// world map and treasures, photo mode and the player's look.
using static SceneKit;

public static class BaseProgress
{
    public static void Build()
    {
        var hud = BaseScene.Hud;
        Node("AchievementManager").AddComponent<AchievementManager>();
        UINode("SkillPointManager", hud).AddComponent<SkillPointManager>();
        UINode("SkillTreePanelManager", hud).AddComponent<SkillTreePanelManager>();
        UINode("CelebrateManager", hud).AddComponent<CelebrateManager>();
        Hidden(UINode("FishingGameManager", hud).AddComponent<FishingGameManager>(), "canvas");
        UINode("WorldMapManager", hud).AddComponent<WorldMapManager>();
        Hidden(UINode("PhotoModeManager", BaseScene.Screen).AddComponent<PhotoModeManager>(), "canvas");
        Node("TreasureMapManager").AddComponent<TreasureMapManager>();
    }
}
