namespace Common
{
    /// <summary>
    /// The situations the music follows.
    /// </summary>
    public enum GameMusicType
    {
        IdleNormal,
        IdleBonesMode,
        IdleUnderwater,
        IdleRaftOrShip,
        RestrictedArea,
        CombatInTheSea,
        CombatOnTheRaft,
        CombatOnTheShip,
        CombatOnTheGround,
    }
}
