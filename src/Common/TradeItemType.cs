namespace Common
{
    /// <summary>
    /// Which side of a trade a listed item belongs to.
    /// </summary>
    public enum TradeItemType
    {
        Player,
        Trader,
    }
}
