// The scenes of the build, in build order, each built with the game's real classes as its scene file
// would hold them.
using StandIn;

public static class GameScenes
{
    public static void Register()
    {
        Scenes.Register(Keys.Scenes.MainMenu, MainMenuScene.Build);
        Scenes.Register(Keys.Scenes.Intro, CutsceneScenes.Intro);
        Scenes.Register(Keys.Scenes.Base, BaseScene.Build);
        Scenes.Register(Keys.Scenes.Outro, CutsceneScenes.Outro);
    }
}
