namespace Common
{
    /// <summary>
    /// Zone ids: each value is the Id of a row in the Zone table (JsonData/Zone.json); ZoneNN is NN.
    /// None (0) is no zone. The id also names the zone's save file.
    /// </summary>
    public enum ZoneId
    {
        None = 0,
        Zone01 = 1,
        Zone02 = 2,
        Zone04 = 4,
    }
}
