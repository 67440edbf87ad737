namespace Common
{
    /// <summary>
    /// The edition a build ships as (build information). Demo is 0, so build information that
    /// names none stays a demo.
    /// </summary>
    public enum GameType
    {
        Demo = 0,
        Prologue = 1,
    }
}
