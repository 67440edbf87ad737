namespace Common
{
    /// <summary>
    /// The kind of storage a storage panel shows. A player ship's storage is paged.
    /// </summary>
    public enum StorageBoxType
    {
        PlayerShip,
    }
}
