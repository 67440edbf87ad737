namespace Common
{
    /// <summary>
    /// The game's scenes. A member's name is the scene name it loads.
    /// </summary>
    public enum Scenes
    {
        MainMenu,
        Intro,
        Base,
        Outro,
    }
}
