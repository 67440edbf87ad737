namespace Common
{
    /// <summary>
    /// Location ids: each value is the Id of a row in the Location table (JsonData/Location.json).
    /// The code only casts objective ids to it; 0 means no location.
    /// </summary>
    public enum LocationId
    {
    }
}
