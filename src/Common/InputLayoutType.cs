namespace Common
{
    /// <summary>
    /// The button glyphs shown for the device in use.
    /// </summary>
    public enum InputLayoutType
    {
        Pc,
        Xbox,
        PlayStation,
    }
}
