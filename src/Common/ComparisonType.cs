namespace Common
{
    /// <summary>
    /// How a DrawIf attribute compares its field with the given value.
    /// </summary>
    public enum ComparisonType
    {
        Equals,
        NotEqual,
    }
}
