namespace Common
{
    /// <summary>
    /// The text the loading panel shows.
    /// </summary>
    public enum LoadingTextType
    {
        Loading,
    }
}
