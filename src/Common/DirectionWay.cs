namespace Common
{
    /// <summary>
    /// A direction of movement. LeftRandom and RightRandom are Left and Right chosen at random.
    /// </summary>
    public enum DirectionWay
    {
        Up,
        Down,
        Left,
        Right,
        LeftRandom,
        RightRandom,
    }
}
