// The Base scene's fights: aiming, the trajectory line and the ammunition, the enemies, the creatures
// and the dungeon's traps.
using static SceneKit;

public static class BaseFights
{
    public static void Build()
    {
        var hud = BaseScene.Hud;
        UINode("AimManager", hud).AddComponent<AimManager>();
        Node("TrajectoryManager").AddComponent<TrajectoryManager>();
        UINode("AmmunitionUI", hud).AddComponent<AmmunitionUI>();
    }
}
