namespace Common
{
    /// <summary>
    /// A side relative to a heading. Front is neither side; the values are also the horizontal
    /// combat animator parameter (-1 left, 1 right).
    /// </summary>
    public enum DirectionSide
    {
        Left = -1,
        Front = 0,
        Right = 1,
    }
}
