namespace Common
{
    /// <summary>
    /// A setting that is on or off, or Null when it is left as it is.
    /// </summary>
    public enum OnOffNull
    {
        On,
        Off,
        Null,
    }
}
