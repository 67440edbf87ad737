namespace Common
{
    /// <summary>
    /// Subtitle sizes, from the smallest.
    /// </summary>
    public enum SubtitleTextSize
    {
        Small,
        Medium,
        Large,
    }
}
