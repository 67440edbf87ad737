// The Base scene's story: the cutscenes and their story beats, the story places, the bone form's timer.
using static SceneKit;

public static class BaseStory
{
    public static void Build()
    {
        BaseScene.Player.AddComponent<TimelineAsistantReciver>();
        Hidden(UINode("BoneModeTimerManager", BaseScene.Hud).AddComponent<BoneModeTimerManager>(), "canvas");
    }
}
